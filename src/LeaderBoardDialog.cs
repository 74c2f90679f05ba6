/*
 * Builds a Facebook leaderboard from the current user and every friend whose level data is known.
 * Rows are sorted by score, highest first, and are pooled UI entries in requestsContainer.
 * Initialize must run before the dialog is first enabled, because OnEnable fills the rows from the
 * sorted list only once. Later, SetImage finds a row by user id to fill in a picture that arrives
 * after the row was built. Show and Dismiss share the PauseDialog.NoDialogs counter that controls
 * the dark background.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LeaderBoardDialog : MonoBehaviour  {

	private NewObjectPoolerScript gameEntriesPooler;
	bool hasData;
	
	public bool HasData
	{
		get
		{
			return hasData;
		}
		set
		{
			hasData = value;
		}
	}

	[SerializeField]
	private	GameObject	dialogBg;

	[SerializeField]
	private GameObject requestPrefab;
	[SerializeField]
	private GameObject requestsContainer;
	
	ArrayList sortedFacebookUserInfo;
	/// <summary>
	/// Maps each Facebook user id to its row. OnEnable treats an empty map as "rows not built yet."
	/// </summary>
	Dictionary<string, LeaderBoardEntry> entriesByUserId;
	
	Animator anim;

	public void Awake(){
		anim = GetComponent<Animator> ();
		entriesByUserId = new Dictionary<string, LeaderBoardEntry>();
		
		// Awake reads friends.Count, so the friends collection must be loaded before this dialog
		// wakes. The pool is sized for the current user plus every friend.
		gameEntriesPooler = new NewObjectPoolerScript(requestsContainer,requestPrefab,0,SA_Singleton<SPFacebook>.instance.friends.Count + 1,true);
	}

	private void OnEnable()
	{
		if (entriesByUserId.Count == 0) {
			PopulateLeaderBoardEntries ();
		}
	}

	public void Initialize()
	{
		// The current user is always added. Friends are added only when CurrentLevelDataInfo is
		// set, because the comparer and AddEntry read its Score.
		sortedFacebookUserInfo = new ArrayList ();
		sortedFacebookUserInfo.Add (SA_Singleton<SPFacebook>.instance.userInfo);
		foreach (KeyValuePair<string, FacebookUserInfo> item in SA_Singleton<SPFacebook>.instance.friends) {
			if (item.Value.CurrentLevelDataInfo != null) {
				sortedFacebookUserInfo.Add (item.Value);
			}
		}
		SortLeaderBoards ();
	}

	/// <summary>
	/// Orders users by descending score. With x at 500 and y at 300, delta is 200, so x sorts
	/// first. Equal scores compare as 0, and ArrayList.Sort does not keep their original order.
	/// </summary>
	public class ScoreComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			FacebookUserInfo xx = (FacebookUserInfo) x;
			FacebookUserInfo yy = (FacebookUserInfo) y;
			
			float delta = xx.CurrentLevelDataInfo.Score - yy.CurrentLevelDataInfo.Score;
			if (delta > 0) return -1;
			else if (delta == 0) return 0;
			else return 1;
		}
	}
	public void SortLeaderBoards()
	{
		sortedFacebookUserInfo.Sort (new ScoreComparer());
	}

	public void PopulateLeaderBoardEntries()
	{
		// Existing rows are hidden first, so only the rows added below are shown.
		foreach (Transform child in requestsContainer.transform) {
					child.gameObject.SetActive (false);
				}

		for(int i = 0; i < sortedFacebookUserInfo.Count; i++){
			AddEntry(sortedFacebookUserInfo[i] as FacebookUserInfo, i);
		}
	}


	public void AddEntry(FacebookUserInfo user, int position)
	{
		GameObject entryObject = gameEntriesPooler.GetPooledObject();
		entryObject.SetActive (true);
		LeaderBoardEntry entryScript = entryObject.GetComponent<LeaderBoardEntry>();
		entryScript.SetUserName( user.name);
		// The float score is cast to int, which truncates: 1234.9 shows as "score: 1234".
		entryScript.SetScoreText("score: " + (int)user.CurrentLevelDataInfo.Score);
		// position is zero-based, so the top player shows "1".
		entryScript.SetPositionText("" + (position+1));
		// Dictionary.Add throws if the id is already present. This path runs only while the map is
		// empty.
		entriesByUserId.Add(user.id, entryScript);
		
		// Only an already cached picture is used here. Pictures loaded later come through
		// SetImage.
		if (user.GetProfileImage(FacebookProfileImageSize.normal) != null)
		{
			entryScript.SetImage(user.GetProfileImage(FacebookProfileImageSize.normal));
		}
	}

	public void SetImage(string friendId, Texture2D image)
	{
		// Ids with no row are ignored, so calls that arrive before the rows exist do nothing.
		if ((entriesByUserId != null) && (entriesByUserId.ContainsKey(friendId)))
		{
			LeaderBoardEntry entryScript = entriesByUserId[friendId];
			entryScript.SetImage (image);
		}
	}

	public void ShowDialog()
	{
		// An already open dialog returns early, so the shared counter is not raised twice.
		if (gameObject.activeInHierarchy) {
			return;
		}
		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);

	}
	private int noTextures = 0;
	public void DismissDialog()
	{
		anim.SetTrigger ("exit");
		// The counter is decremented before the comparison. The background is hidden only when no
		// dialog remains open. This method does not deactivate the object itself.
		if (--PauseDialog.NoDialogs <= 0) {
			dialogBg.SetActive(false);
		}
	}
}
