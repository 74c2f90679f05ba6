/*
 * Lists Facebook friends to ask for lives. Initialize must run before AddFriend because it creates
 * the dictionary, keyed by friend id. OnEnable shows the friends view or the logged-out view,
 * based on the login state. A search box hides the names that do not match. Submit sends one
 * AskGift to every checked friend and closes the dialog. Show and dismiss keep the shared
 * PauseDialog.NoDialogs counter, so the background hides only when it reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InviteFriendDialog : MonoBehaviour {

	public const string GIFT_OBJECT_FACEBOOK_ID = "YOUR_GIFT_OBJECT_ID";

	[SerializeField]
	private MapFacebook mapFacebook;

	[SerializeField]
	private MainMenuFacebook mainMenuFacebook;

	public static bool ShowAskFriend = false;

	[SerializeField]
	private GameObject noFacebookView;

	[SerializeField]
	private GameObject facebookView;

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private InputField searchInputField;

	[SerializeField]
	private Toggle checkAllToggle;
	
	[SerializeField]
	private GameObject friendPrefab;
	
	[SerializeField]
	private GameObject friendsContainer;

	private bool hasData = false;
	public bool HasData {
		get {
			return hasData;
		}
		set {
			hasData = value;
		}
	}
	
	private Animator anim;

	private Dictionary<string, InviteFriendEntry> gameObjectsFriends;

	public void Awake()
	{
		anim = GetComponent<Animator> ();
	}

	private void Start()
	{
	}

	public void Initialize()
	{
		gameObjectsFriends = new Dictionary<string, InviteFriendEntry>();
	}
	
	public void OnEnable()
	{
		checkAllToggle.isOn = false;

		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn)
		{
			noFacebookView.SetActive(false);
			facebookView.SetActive(true);
		}
		else {
			noFacebookView.SetActive(true);
			facebookView.SetActive(false);
		}
	}
		
	public void AddFriend(FacebookUserInfo friend)
	{
		GameObject newFriend = Instantiate(friendPrefab);
		newFriend.SetActive(true);
		newFriend.transform.SetParent(friendsContainer.transform,false);
		InviteFriendEntry entry = newFriend.GetComponent<InviteFriendEntry>();
		entry.SetUserName(friend.name);
		// Dictionary.Add throws if the same friend id is added twice.
		gameObjectsFriends.Add(friend.id,entry);
	}

	public void SetImageForFriend(FacebookUserInfo friend,Texture2D image)
	{
		// Images for friends that were never added are ignored.
		if (gameObjectsFriends.ContainsKey(friend.id))
		{
			InviteFriendEntry entry = gameObjectsFriends[friend.id];
			entry.SetImage(image);
		}
	}

	public void OnCheckAllToggle()
	{
		foreach (KeyValuePair<string,InviteFriendEntry> pair in gameObjectsFriends) 
		{
			pair.Value.SetChecked(checkAllToggle.isOn);
		}
	}
	
	public void OnEditTextChanged()
	{
		// Only the blank check trims the input. The match uses the full text without case, so "an"
		// keeps both "Dan" and "Anna" visible.
		if (searchInputField.text.Trim().Length == 0)
		{
			foreach (KeyValuePair<string,InviteFriendEntry> pair in gameObjectsFriends) 
			{
				pair.Value.gameObject.SetActive(true);
			}
		}
		else {
			foreach (KeyValuePair<string,InviteFriendEntry> pair in gameObjectsFriends) 
			{
				if (!pair.Value.GetUserName().ToLower().Contains(searchInputField.text.ToLower()))
				{
					pair.Value.gameObject.SetActive(false);
				}
				else {
					pair.Value.gameObject.SetActive(true);
				}
			}
		}
	}
	
	public void ShowDialog()
	{
		if (gameObject.activeInHierarchy) return;

		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);  
	}
	
	public void OnSubmitClicked()
	{
		ArrayList toIds = new ArrayList();
		foreach (KeyValuePair<string,InviteFriendEntry> pair in gameObjectsFriends) 
		{
			if (pair.Value.IsChecked())
			{
				toIds.Add(pair.Key);

				pair.Value.SetChecked(false);
			}
		}
		

		// With nothing checked, no request is sent and the dialog stays open.
		if (toIds.Count > 0)
		{
			SA_Singleton<SPFacebook>.instance.AskGift("Life","I need Lives",GIFT_OBJECT_FACEBOOK_ID,string.Empty,(string[])toIds.ToArray(typeof(string)));
			DismissDialog();
		}
	}
	
	public void DismissDialog()
	{
		anim.SetTrigger("exit");
		if (--PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
	}
	
}
