/*
 * A single persistent audio object owns twenty AudioSources, one per clip loaded from Resources,
 * and offers calls that play, pause or stop menu music, game music, clicks, special-move effects
 * and cheers. The Instance getter builds it lazily: it creates a GameObject, adds the twenty
 * sources, then adds the AudioManager. That component's Awake registers it, reads the sources,
 * loads and assigns clips by index, and starts menu music. Music and effects are gated separately
 * by the "music" and "sound" PlayerPrefs flags, which count as on when never saved. Source indices
 * are the contract between loadResources and every Play method.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour {
	private AudioClip menuMusicClip;
	private AudioClip gameMusicClip;
	private AudioClip clickMenuSound;
	private AudioClip soundEffectElec;
	private AudioClip gameOverFail;
	private AudioClip gameOverPass;
	private AudioClip specialMoves;
	private AudioClip specialSkipSeq;
	private AudioClip specialSwap;
	private AudioClip itemsAdded;
	private AudioClip seqRemoved;
	private AudioClip soundEffectLaser;
	private AudioClip sweetCheer;
	private AudioClip tastyCheer;
	private AudioClip deliciousCheer;
	private AudioClip mmmmCheer;
	private AudioClip sugarSweetCheer;
	private AudioClip specialBomb;
	private AudioClip specialCandyCane;
	private AudioClip specialChocolateWheel;

	/// <summary>
	/// Filled in Awake in the order GetComponents returns. It needs at least twenty entries, since
	/// loadResources writes indices 0 to 19.
	/// </summary>
	private AudioSource[] audioSources;
	/// <summary>
	/// Shared by the Instance getter and Awake. Awake also sets it when an AudioManager is created
	/// some other way.
	/// </summary>
	private static AudioManager instance;

	public static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject music = new GameObject ("AudioManager");
				// Awake reads the 20 sources, so they are added first.
				for (int i = 0; i < 20; i++) {
					music.AddComponent<AudioSource> ();
				}
				// AddComponent runs Awake at once, while instance is still null. Awake therefore
				// sets instance to this object and loads the clips before this assignment stores
				// the same reference again.
				instance = music.AddComponent<AudioManager> ();		
				
			}
			return instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// A later AudioManager that finds another instance already set destroys its own
		// GameObject. It returns before touching sources or music, so the first object keeps
		// playing.
		if (this != instance)
		{
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Destroy(gameObject);
				return;
			}
		}
		audioSources = this.GetComponents<AudioSource> ();
		// loadResources must run before PlayMenuMusic because source 0 has no clip until then.
		loadResources ();

		PlayMenuMusic ();

	}

	public void loadResources()
	{
		// Resources.Load returns null for a missing path, and "as AudioClip" yields null for an
		// asset of another type. In either case the matching source is left with a null clip.
		this.menuMusicClip = Resources.Load("Sound/musicmenuormap") as AudioClip;
		this.gameMusicClip = Resources.Load("Sound/musicinplay") as AudioClip;
		this.clickMenuSound = Resources.Load("Sound/clickmenu") as AudioClip;
		this.soundEffectElec = Resources.Load("Sound/electricity") as AudioClip;
		this.gameOverFail = Resources.Load("Sound/gameoverfail") as AudioClip;
		this.gameOverPass = Resources.Load("Sound/gameoverpass") as AudioClip;
		this.specialMoves = Resources.Load("Sound/help5moves") as AudioClip;
		this.specialSkipSeq = Resources.Load("Sound/helpboyeats") as AudioClip;
		this.specialSwap = Resources.Load("Sound/helpchange2") as AudioClip;
		this.itemsAdded = Resources.Load("Sound/newitemsaddedongrid") as AudioClip;
		this.seqRemoved = Resources.Load("Sound/sequenceremoved") as AudioClip;
        this.soundEffectLaser = Resources.Load("Sound/laser") as AudioClip;
		this.specialCandyCane = Resources.Load("Sound/candycane") as AudioClip;
		this.specialBomb = Resources.Load("Sound/bomb") as AudioClip;
		this.specialChocolateWheel = Resources.Load("Sound/chiocholatewheelanywin") as AudioClip;
        // Load some reusable AudioClips
		this.sweetCheer = Resources.Load("Sound/CheerText/sweet") as AudioClip;
		this.tastyCheer = Resources.Load("Sound/CheerText/tasty") as AudioClip;
		this.deliciousCheer = Resources.Load("Sound/CheerText/delicious") as AudioClip;
		this.mmmmCheer = Resources.Load("Sound/CheerText/Mmmmm") as AudioClip;
		this.sugarSweetCheer = Resources.Load("Sound/CheerText/sugarsweet") as AudioClip;
		
		
		// Assign clips to sources
		audioSources [0].clip = this.menuMusicClip;
		// Index map: 0 menu music, 1 game music, 2 click, 3 electricity, 4 and 5 game over, 6 to 8
		// special moves, 9 and 10 grid items, 11 laser, 12 to 16 cheers, 17 to 19 candy cane, bomb
		// and chocolate wheel. Changing an index here also requires changing the method that plays
		// it.
		audioSources [1].clip = this.gameMusicClip;
		audioSources [2].clip = this.clickMenuSound;
		audioSources [3].clip = this.soundEffectElec;
		audioSources [4].clip = this.gameOverFail;
		audioSources [5].clip = this.gameOverPass;
		audioSources [6].clip = this.specialMoves;
		audioSources [7].clip = this.specialSkipSeq;
		audioSources [8].clip = this.specialSwap;
		audioSources [9].clip = this.itemsAdded;
		audioSources [10].clip = this.seqRemoved;
        audioSources [11].clip = this.soundEffectLaser;
		audioSources [12].clip = this.sweetCheer;
		audioSources [13].clip = this.tastyCheer;
		audioSources [14].clip = this.deliciousCheer;
		audioSources [15].clip = this.mmmmCheer;
		audioSources [16].clip = this.sugarSweetCheer;
		audioSources [17].clip = this.specialCandyCane;
		audioSources [18].clip = this.specialBomb;
		audioSources [19].clip = this.specialChocolateWheel;

	}
	
	public float GetGameMusicVolume()
	{
		// Returns source 1's volume whether or not game music is playing.
		return audioSources[1].volume;
	}

	public void SetGameMusicVolume(float volume)

	{
		// When game music is paused or stopped, the call is ignored and the old volume stays.
		if (audioSources[1].isPlaying)//If Gamemusic plays, then change volume
		{
			audioSources[1].volume = volume;
		}
	}

	public void StopGameMusic()
	{
		if (audioSources[1].isPlaying)//If Gamemusic plays, then pause music
		{
            // The source is paused, not stopped, so isPlaying turns false and a later
            // PlayGameMusic passes its guard and calls Play.
            PauseSound(audioSources[1]);
		}
	}
	
	public void StopMenuMusic()
	{
		if (audioSources[0].isPlaying)//If Menumusic plays, then stop music
		{
			StopSound(audioSources[0]);
		}
	}
	
	public void PauseMenuMusic()
	{
		if (audioSources[0].isPlaying)//If Menumusic plays, then pause music
		{
			PauseSound(audioSources[0]);
		}
	}
	
	public void PlayMenuMusic()
	{
		// The guard keeps repeated calls from restarting a track that is already running.
		if (!audioSources[0].isPlaying)//If Menumusic not play, then play it
		{
			PlayMusic (audioSources[0]);
		}
	}

	public void PlayGameMusic()
	{
		if (!audioSources[1].isPlaying)//If Gamemusic not play, then play it
		{
			PlayMusic (audioSources[1]);
		}
	}

	public void PlayButtonClick()
	{
		// Effects have no isPlaying guard, so a repeated call restarts the clip on its single
		// source.
		PlaySound(audioSources[2]);
	}
	
	public void PlayCrusherEffectElec()
	{
		PlaySound(audioSources[3]);

	}

    public void PlayCrusherEffectLaser()
    {
		PlaySound(audioSources[11]);
    }

	public void PlayGameOverFail()
	{
		PlaySound(audioSources[4]);
	}

	public void PlayGameOverPass()
	{
		PlaySound(audioSources[5]);
	}

	public void PlaySpecialMoves()
	{
		PlaySound(audioSources[6]);
	}
	
	public void PlaySpecialSkipSeq()
	{
		PlaySound(audioSources[7]);
	}
	
	public void PlaySpecialSwapSeq()
	{
		PlaySound(audioSources[8]);
	}

	public void PlayCandyCane()
	{
		PlaySound (audioSources[17]);
	}

	public void PlayBomb()
	{
		PlaySound (audioSources[18]);
	}

	public void PlayChocolateWheel()
	{
		PlaySound (audioSources[19]);
	}

	public void PlayItemsAdded()
	{
		PlaySound(audioSources[9]);
	}

	public void PlaySeqRemoved()
	{
		PlaySound (audioSources [10]);
	}
	

	
	/// <summary>
	/// Cheer values 0 to 4 map to sources 12 to 16; for example, 2 plays source 14. Any other value
	/// does nothing. Each cheer is skipped while its own source plays, but different cheers can
	/// overlap.
	/// </summary>
	public void PlayCheerText(int cheer)
	{

		switch (cheer) 
		{
		case 0:
			if (!audioSources[12].isPlaying)//Make sure previous text sound is not playing at this moment.
			{
				PlaySound(audioSources[12]);
			}
			break;
		case 1:
			if (!audioSources[13].isPlaying)//Make sure previous text sound is not playing at this moment.
			{
				PlaySound(audioSources[13]);
			}
			break;
		case 2:
			if (!audioSources[14].isPlaying)//Make sure previous text sound is not playing at this moment.
			{
				PlaySound(audioSources[14]);
			}
			break;
		case 3:
			if (!audioSources[15].isPlaying)//Make sure previous text sound is not playing at this moment.
			{
				PlaySound(audioSources[15]);
			}
			break;
		case 4:
			if (!audioSources[16].isPlaying)//Make sure previous text sound is not playing at this moment.
			{
				PlaySound(audioSources[16]);
			}
			break;
		default:
			
			break;

		}


	}

	
	public static void SetMusicOn()
	{
		// Only the preference is saved; music already playing keeps playing until stopped or
		// paused.
		PlayerPrefs.SetInt("music", 1);
		PlayerPrefs.Save();
	}
	
	public static void SetMusicOff()
	{
		PlayerPrefs.SetInt("music", 0);
		PlayerPrefs.Save();
	}

	public static void SetSoundOn()
	{
		PlayerPrefs.SetInt("sound", 1);
		PlayerPrefs.Save();
	}
	
	public static void SetSoundOff()
	{
		PlayerPrefs.SetInt("sound", 0);
		PlayerPrefs.Save();
	}

	public static bool HasSound()
	{
		// A missing key defaults to 1, so sound is on until saved otherwise; any stored value
		// other than 1 means off.
		return PlayerPrefs.GetInt("sound", 1) == 1;
	}

	public static bool HasMusic()
	{
		return PlayerPrefs.GetInt("music", 1) == 1;
	}

	public static void PlaySound(AudioSource source)
	{
		// The flag is read from PlayerPrefs on every call, so a change takes effect on the next
		// sound.
		if (HasSound())
			source.Play();
	}

	public static void PlayMusic(AudioSource source)
	{
		if (HasMusic())
			source.Play();
	}

	public static void PauseSound(AudioSource source)
	{
		// Pause and Stop ignore both flags, so audio can always be silenced.
		source.Pause();
	}
	
	public static void StopSound(AudioSource source)
	{
		source.Stop();
	}
	
}
