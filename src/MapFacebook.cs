/*
 * Runs the map scene's Facebook side. On Start it loads or reuses the current user's data and the
 * friends list. It attaches per-user handlers for level data and profile pictures, and fans the
 * results out to the invite dialog, the leaderboard, the levels map and the app-request dialog.
 * Level and picture results may arrive in either order, so CheckUserLevelData places a user on the
 * map once both are present. A level counter decides when the leaderboard is ready. Update maps
 * the Escape key to closing the top-most open dialog. OnDisable detaches every handler this class
 * may have attached.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using SimpleJSON;
using Prime31;

using UnionAssets.FLE;

public class MapFacebook : MonoBehaviour {

	[SerializeField]
	private LevelSelectDialog	levelSelDialog;
	[SerializeField]
	private SettingsBar			settingsBar;
	[SerializeField]
	private BonusWheel			bonusWheel;
	[SerializeField]
	private Button leaderBoardButton;
	[SerializeField]
	private IntroDialog			introDialog;
	[SerializeField]
	private SettingsDialog		settingsDialog;

	[SerializeField]
	private Text noRequestsText;
	[SerializeField]
	private GameObject messagesObject;

	[SerializeField]
	private BuyItemDialog		buyItemDialog;
	[SerializeField]
	private IAPDialog			IAPDialog;


	[SerializeField]
	private	GameObject			dialogBg;
	[SerializeField]
	private LivesDialog			livesDialog;

	[SerializeField]
	private InviteFriendAcceptDialog appRequestsDialog;
	[SerializeField]
	private LeaderBoardDialog leaderBoardDialog;
	[SerializeField]
	private InviteFriendDialog inviteFriendsDialog;

	[SerializeField]
	private LevelsMenu levelsMenu;

	/// <summary>
	/// Only the keys matter; each value repeats its key.
	/// </summary>
	Dictionary<string,string> placedUserIds;

	/// <summary>
	/// noFriendsPicsLoaded is reset in MakeFBRequests. noFriendsLevelsLoaded also counts the
	/// current user's level and gates the leaderboard in onUserLevelLoaded.
	/// </summary>
	int noFriendsPicsLoaded = 0, noFriendsLevelsLoaded = 0;

	private WWWTextureLoader textureLoader;

	public void MakeFBRequests()
	{
		
		// Listeners left on the shared singleton are cleared before this scene registers its own.
		SA_Singleton<SPFacebook>.instance.clearEvents ();
		inviteFriendsDialog.Initialize ();
		appRequestsDialog.Initialize ();
		placedUserIds = new Dictionary<string,string>();
		noFriendsPicsLoaded = 0;
		// For each of user data and friends, cached data is handled at once. Otherwise the code
		// waits for the load event.
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			if (SA_Singleton<SPFacebook>.instance.userInfo == null) {
				LoadUserData();
			} else {
				OnUserDataLoaded();
			}
			if (SA_Singleton<SPFacebook>.instance.friendsList == null) {
				LoadFriends();
			} else {
				OnFriendsDataLoaded();
			}
		} else {
			// When not logged in, this only makes sure the SDK is initialized. OnInit continues
			// only if a login already exists.
			if (!SA_Singleton<SPFacebook>.instance.IsInited) {
				SA_Singleton<SPFacebook>.instance.addEventListener("facebook_inited", OnInit);
				SA_Singleton<SPFacebook>.instance.Init();
			} else {
				OnInit();
			}
		}
	}

	private void OnInit() {			
		SA_Singleton<SPFacebook>.instance.removeEventListener ("facebook_inited", OnInit);
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			OnAuth();
		}
    }
	private void OnAuth() {
		SA_Singleton<SPFacebook>.instance.removeEventListener ("authentication_succeeded", OnAuth);
		
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			string tok = FB.AccessToken;
			if (SA_Singleton<SPFacebook>.instance.userInfo == null) {
				LoadUserData();
			} else {
				OnUserDataLoaded();
			}
			if (SA_Singleton<SPFacebook>.instance.friendsList == null) {
				LoadFriends();
			} else {
				OnFriendsDataLoaded();
			}
			
		}
    }
	private void OnUserDataLoadFailed()
	{
	}
	
	private void OnUserDataLoaded(){
		
		// Pending app requests are loaded for the current user. OnAppRequestsLoaded detaches
		// itself after the first result.
		SA_Singleton<SPFacebook>.instance.OnAppRequestsLoaded += OnAppRequestsLoaded;
		SA_Singleton<SPFacebook>.instance.LoadPendingRequests();
		
		SA_Singleton<SPFacebook>.instance.userInfo.OnProfilePictureEvent += onUserImageLoaded;
		SA_Singleton<SPFacebook>.instance.userInfo.LoadProfileImage(FacebookProfileImageSize.normal, true);
		
		// If the level is already known, the handler is called at once. Otherwise it waits for the
		// level event.
		if (SA_Singleton<SPFacebook>.instance.userInfo.CurrentLevelDataInfo == null) {
			SA_Singleton<SPFacebook>.instance.userInfo.OnCurrentLevelEvent += onUserLevelLoaded;
		} else {
			onUserLevelLoaded(SA_Singleton<SPFacebook>.instance.userInfo, SA_Singleton<SPFacebook>.instance.userInfo.CurrentLevelDataInfo);
		}
	}

	private void OnFriendDataLoadFailed()
	{
	}

	private void OnFriendsDataLoaded(){
		// HasData makes sure friends are added to the invite dialog only once, even though this
		// runs from both MakeFBRequests and OnAuth.
		if( inviteFriendsDialog.HasData == false) {
			inviteFriendsDialog.HasData = true;
			foreach (FacebookUserInfo info in SA_Singleton<SPFacebook>.instance.friendsList) 
			{
				inviteFriendsDialog.AddFriend(info);

				if (info.CurrentLevelDataInfo != null) {
					onUserLevelLoaded(info, info.CurrentLevelDataInfo);
				} else {
					// The handler is attached before QueryLevelAsFriend so its result is not missed.
					info.OnCurrentLevelEvent += onUserLevelLoaded;
					info.QueryLevelAsFriend(false);
				}
				if (info.GetProfileImage(FacebookProfileImageSize.normal) != null)
				{
					onUserImageLoaded(info,info.GetProfileImage(FacebookProfileImageSize.normal));
				} else {
					// Likewise before LoadProfileImage, whether the level was cached or not.
					info.OnProfilePictureEvent += onUserImageLoaded;
					info.LoadProfileImage(FacebookProfileImageSize.normal, true);
				}
				
			}
		}
	}

	void Start(){
		MakeFBRequests();
		if (InviteFriendDialog.ShowAskFriend) {
			InviteFriendDialog.ShowAskFriend = false;
			inviteFriendsDialog.ShowDialog();
		}
	}

	void Update()
	{
		// Only the first open dialog in this order is closed per key press. If none is open, scene
		// 0 is loaded asynchronously.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if(appRequestsDialog.gameObject.activeInHierarchy == true){
				appRequestsDialog.DismissDialog();
            } else if(inviteFriendsDialog.gameObject.activeInHierarchy == true) {
                inviteFriendsDialog.DismissDialog();
			}else if (buyItemDialog.gameObject.activeInHierarchy == true) {
				buyItemDialog.DismissDialog ();
			}else if (IAPDialog.gameObject.activeInHierarchy == true) {
				IAPDialog.DismissDialog ();
			}else if (introDialog.gameObject.activeInHierarchy == true) {
				introDialog.DismissDialog ();
			} else if (settingsDialog.gameObject.activeInHierarchy == true) {
				settingsDialog.DismissDialog ();
			} else if (bonusWheel.gameObject.activeInHierarchy == true) {
				bonusWheel.HideDialog ();
			} else if (settingsBar.gameObject.activeInHierarchy == true) {
				settingsBar.ShowBarMap();
			} else if (livesDialog.gameObject.activeInHierarchy == true) {
				this.DismissLivesDialog();
			} else if (levelSelDialog.gameObject.activeInHierarchy == true) {
				levelsMenu.DismissGameDialog ();
			} else {
				Application.LoadLevelAsync (0);
			}
		}
	}	
	/// <summary>
	/// These methods only subscribe to the result and failure events. They issue no load request
	/// themselves.
	/// </summary>
	private void LoadUserData ()
	{
		SA_Singleton<SPFacebook>.instance.addEventListener ("user_data_loaded", OnUserDataLoaded);
		SA_Singleton<SPFacebook>.instance.addEventListener ("user_data_failed_to_load", OnUserDataLoadFailed);
	}
	private void LoadFriends ()
	{
		SA_Singleton<SPFacebook>.instance.addEventListener ("friends_data_loaded", OnFriendsDataLoaded);
		SA_Singleton<SPFacebook>.instance.addEventListener ("friends_failed_to_load", OnFriendDataLoadFailed);
	}
	private void onUserImageLoaded (FacebookUserInfo userInfo, Texture2D textureImage) {

		// The handler detaches itself, so each user's picture event is handled once.
		userInfo.OnProfilePictureEvent -= onUserImageLoaded;
		
		// Only friends count toward the picture total and update the invite list. Each friend
		// picture rechecks app requests, because that check also needs friends to be loaded.
		if (userInfo.id.Equals (SA_Singleton<SPFacebook>.instance.UserId) == false) {
			noFriendsPicsLoaded++;
			inviteFriendsDialog.SetImageForFriend(userInfo,userInfo.GetProfileImage(FacebookProfileImageSize.normal));
			CheckAppRequestsLoaded();
		}
		// The leaderboard ignores ids with no row. The map placement check runs now that a picture
		// exists.
		leaderBoardDialog.SetImage(userInfo.id, textureImage);
		CheckUserLevelData(userInfo);
	}

	private void onUserLevelLoaded (FacebookUserInfo userInfo, FacebookUserInfo.CurrentLevelData levelData) {

		// Unity's overloaded == also treats a destroyed object as null, so a late callback after
		// the map is gone returns early.
		if (gameObject == null) {
			return;
				}
		
		userInfo.OnCurrentLevelEvent -= onUserLevelLoaded;

		CheckUserLevelData (userInfo);
		if (SA_Singleton<SPFacebook>.instance.friends != null) {
			// The count must exceed the friend count. For example, with 3 friends, the fourth
			// level result (user plus friends) makes it 4 > 3, so the leaderboard is built and its
			// button shown. Calls made while friends is null are not counted.
			if (++noFriendsLevelsLoaded > SA_Singleton<SPFacebook>.instance.friends.Count) {
				leaderBoardDialog.Initialize();
				leaderBoardButton.gameObject.SetActive(true);
			}
		}
	}

	private void OnAppRequestsLoaded( FBResult result ) {

		SA_Singleton<SPFacebook>.instance.OnAppRequestsLoaded -= OnAppRequestsLoaded;
		
		CheckAppRequestsLoaded ();
	 }
	private void CheckAppRequestsLoaded(){
		// Requests are shown only when there is at least one request and friends are loaded.
		// HasData then stops them from being added again.
		if (SA_Singleton<SPFacebook>.instance.AppRequests.Count > 0 && SA_Singleton<SPFacebook>.instance.friends != null) {
			if (appRequestsDialog.HasData == true) {
				return;
			}
			else {
				messagesObject.SetActive(true);
				// The badge shows the number of pending requests.
				noRequestsText.text = "" + SA_Singleton<SPFacebook>.instance.AppRequests.Count;
				appRequestsDialog.HasData = true;
				foreach (FBAppRequest req in SA_Singleton<SPFacebook>.instance.AppRequests) {
					appRequestsDialog.AddRequest (req);
				}
			}
		}
	}

	// Helper functions
	public void CheckUserLevelData(FacebookUserInfo userInfo){

			bool isCurrentUser = userInfo.id.Equals(SA_Singleton<SPFacebook>.instance.UserId);	
		
			// placedUserIds acts as a set of ids already placed on the map. A user is placed once,
			// and only with both a level and a picture.
			if (userInfo.CurrentLevelDataInfo != null && placedUserIds.ContainsKey(userInfo.id) == false && userInfo.GetProfileImage(FacebookProfileImageSize.normal) != null){
				placedUserIds.Add(userInfo.id, userInfo.id);
				// The current user's picture goes to the map without a level. A friend is placed
				// at their CurrentLevel.
				if(isCurrentUser){
					levelsMenu.OnUserImageLoaded(userInfo.GetProfileImage(FacebookProfileImageSize.normal));
				} else {
					levelsMenu.OnFriendsPicLoaded(userInfo, userInfo.CurrentLevelDataInfo.CurrentLevel, userInfo.GetProfileImage(FacebookProfileImageSize.normal));
				}
			}
	}

	// UI ACTIONS
	public void ShowFriendsDialog(){
		inviteFriendsDialog.ShowDialog ();
	}
	public void ShowAcceptRequestsDialog(){
		appRequestsDialog.ShowDialog();
	}
	public void ShowLeaderboard(){
		leaderBoardDialog.ShowDialog ();
	}
	public void ShowLivesDiloag(){
		// When the Lives upgrade amount is above zero, this opens the friends dialog. Otherwise it
		// opens the lives dialog.
		if(DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount > 0){
			this.ShowFriendsDialog();
		}
		else {
			livesDialog.ShowDialog ();
		}
	}
	public void DismissLivesDialog()
	{
		// Uses the same shared open-dialog counter as the other dialogs. The background hides when
		// it reaches zero.
		if (--PauseDialog.NoDialogs <= 0) {
			dialogBg.SetActive(false);
		}
		livesDialog.GetComponent<Animator>().SetTrigger( "exit");
	}
	
	public void OnDisable() 
	{
		if( SA_Singleton<SPFacebook>.instance != null ) {
			// In C#, removing a handler that was never attached does nothing, so every possible
			// subscription is detached without tracking which ones were made.
			SA_Singleton<SPFacebook>.instance.clearEvents();
			SA_Singleton<SPFacebook>.instance.OnAppRequestsLoaded -= OnAppRequestsLoaded;
			
			if (SA_Singleton<SPFacebook>.instance.userInfo != null) {
				SA_Singleton<SPFacebook>.instance.userInfo.OnCurrentLevelEvent -= onUserLevelLoaded;
				SA_Singleton<SPFacebook>.instance.userInfo.OnProfilePictureEvent -= onUserImageLoaded;
			}
			
			// Friends are walked only when the list exists, matching the handlers
			// OnFriendsDataLoaded may have attached.
			if (SA_Singleton<SPFacebook>.instance.friendsList != null) {
				foreach (FacebookUserInfo info in SA_Singleton<SPFacebook>.instance.friendsList) {
					info.OnCurrentLevelEvent -= onUserLevelLoaded;
					info.OnProfilePictureEvent -= onUserImageLoaded;
				}
			}
		}
	}
}
