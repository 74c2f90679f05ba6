/*
 * Shows a star-rating dialog whose stars light up to the chosen index. RateDone opens the store
 * page when that index is 3 or higher, then dismisses. Show and dismiss share the
 * PauseDialog.NoDialogs counter with other dialogs.
 */
using UnityEngine;

public class RateDialog : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private GameObject[] starsCenterObjects;

	private Animator anim;

	private int starIndex;

	// Use this for initialization
	void Awake () 
	{
		anim = GetComponent<Animator>();
	}

	public void SetStar(int hitStarIndex)
	{
		starIndex = hitStarIndex;

		for (var i = 0; i < starsCenterObjects.Length; i++)
		{
			// With hitStarIndex 2, stars 0 to 2 show and the later ones hide.
			if (i > hitStarIndex)
			{
				starsCenterObjects[i].SetActive(false);
			}else
			{
				starsCenterObjects[i].SetActive(true);
			}
		}
	}

	public void RateDone()
	{
		if ( starIndex >= 3)
		{
			Application.OpenURL("market://details?id=com.example.puzzlegame");
		}
		DismissDialog();
	}

	public void ShowMarket()
	{
		Application.OpenURL("market://details?id=com.example.puzzlegame");
		CloseApp();
	}

	public void ShowDialog()
	{
		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);
	}

	public void DismissDialog()
	{
		// The background hides only once no counted dialog remains open.
		if ( --PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
		anim.SetTrigger("exit");
	}

	public void CloseApp()
	{
		DismissDialog();
		Application.Quit();
	}
}
