/*
 * Drives the sound and music toggle buttons of a settings bar, flipping AudioManager state and
 * keeping each button's sprite in step with it. It also starts scene loads and shows or hides the
 * bar with animator triggers.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsBar : MonoBehaviour
{
	[SerializeField] private Image soundOnButton;
	[SerializeField] private Image musicOnButton;
	[SerializeField] private Sprite[] soundSprites;
	[SerializeField] private Sprite[] musicSprites;
	
	void Start()
	{
		// Passing false only refreshes the icons, so at startup they match the stored settings.
		SetSound(false);
		SetMusic(false);
	}

	public void SetSound(bool toggle)
	{
		if(toggle)
		{
			if(AudioManager.HasSound())
			{
				AudioManager.SetSoundOff();
			}
			else
			{
				AudioManager.SetSoundOn();
			}
		}

		// Sprite index 1 marks the enabled state and index 0 the disabled state.
		if(AudioManager.HasSound())
		{
			soundOnButton.sprite = soundSprites[1];
		}
		else
		{
			soundOnButton.sprite = soundSprites[0];
		}
	}

	public void SetMusic(bool toggle)
	{
		if(toggle)
		{
			if(AudioManager.HasMusic())
			{
				AudioManager.SetMusicOff();
				AudioManager.Instance.StopMenuMusic();
			}
			else
			{
				AudioManager.SetMusicOn();
				AudioManager.Instance.PlayMenuMusic();
			}
		}
		
		if(AudioManager.HasMusic())
		{
			musicOnButton.sprite = musicSprites[1];
		}
		else
		{
			musicOnButton.sprite = musicSprites[0];
		}
	}

	/// <summary>
	/// Works like SetMusic but starts or stops the in-game track rather than the menu track.
	/// </summary>
	public void SetMusicGame(bool toggle)
	{
		if(toggle)
		{
			if(AudioManager.HasMusic())
			{
				AudioManager.SetMusicOff();
				AudioManager.Instance.StopGameMusic();
			}
			else
			{
				AudioManager.SetMusicOn();
				AudioManager.Instance.PlayGameMusic();
			}
		}
		
		if(AudioManager.HasMusic())
		{
			musicOnButton.sprite = musicSprites[1];
		}
		else
		{
			musicOnButton.sprite = musicSprites[0];
		}
	}

    public void LoadStage(int stage)
    {
        Application.LoadLevelAsync(stage);
    }

	public void ShowBarMap()
	{
		Animator animator = GetComponent<Animator>();
		
		// An inactive bar is activated and given the enter trigger; an active one only gets the
		// exit trigger and stays active here.
		if(!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(true);
			animator.SetTrigger("enterMap");
		}
		else
		{
			animator.SetTrigger("exitMap");
		}
	}
}
