/*
 * Drives the main menu's Facebook connect and disconnect button. Awake resets the SPFacebook
 * singleton's events, listens for init, login and user data, and then either starts init or
 * handles the already-initialized case at once. Once logged in, it hides the connect button,
 * relabels the pop-up button, starts any user or friend loads that are still missing, and passes
 * the access token to IABHandler. When user data arrives, the player's last level and score from
 * DataManager are stored on the Facebook user info. IsAuth decides whether Connect logs in or logs
 * out.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;
using UnionAssets.FLE;

public class MainMenuFacebook : MonoBehaviour {
	bool	IsAuth;
	
	[SerializeField]
	private Button connectButton;
	[SerializeField]
	private GameObject connectButtonContainer;
	[SerializeField]
	private Button connectPopUpButton;
	[SerializeField]
	private Text connectPopUpButtonText;
	[SerializeField]
	private GameObject connectPopUpButtonContainer;

	// Use this for initialization
	private void Awake () {
	
	// Clears whatever listeners the singleton already holds before this menu's three are added.
	SA_Singleton<SPFacebook>.instance.clearEvents ();
	
	SA_Singleton<SPFacebook>.instance.addEventListener ("facebook_inited", OnInit);
	SA_Singleton<SPFacebook>.instance.addEventListener ("authentication_succeeded", OnAuth);
	SA_Singleton<SPFacebook>.instance.addEventListener ("user_data_loaded", OnUserDataLoaded);
		
		// If the SDK was initialized earlier, the init event may not come again, so OnInit is
		// called directly.
		if (!SA_Singleton<SPFacebook>.instance.IsInited) {
			SA_Singleton<SPFacebook>.instance.Init ();
		} else {
			OnInit();
		}
	}

	
	private void Start()
	{
		// Both buttons are optional in the scene. Each one that is assigned calls Connect.
		if (connectButton != null) {
			connectButton.onClick.AddListener( ()=> {Connect ();});
		}
		if (connectPopUpButton != null) {
			connectPopUpButton.onClick.AddListener( ()=> {Connect ();});
		}
	}

	private void OnInit() {			
		// OnInit and OnUserDataLoaded remove themselves so they run at most once per registration;
		// OnAuth stays registered for the menu's life, as Connect may log in again.
		SA_Singleton<SPFacebook>.instance.removeEventListener ("facebook_inited", OnInit);
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			OnAuth();
		}
    }

	private void OnAuth() {
		// This runs both from the authentication event and from OnInit, so it checks the login
		// state again.
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			string tok = FB.AccessToken;
			IsAuth = true;
			if(connectButtonContainer != null){
				connectButtonContainer.SetActive(false);
			}
			if(connectPopUpButtonText != null){
				connectPopUpButtonText.text = "Disconnect";
			}
			// Data already loaded is not requested again.
			if (SA_Singleton<SPFacebook>.instance.userInfo == null){
				LoadUserData();
			}
			if (SA_Singleton<SPFacebook>.instance.friends == null){
				LoadFriends();
			}
			IABHandler.Instance.InitializeSavesWithFacebook(tok);
		}
    }

	private void OnUserDataLoaded(){
		SA_Singleton<SPFacebook>.instance.removeEventListener("user_data_loaded", OnUserDataLoaded);

		// Copies the player's local progress into the Facebook user info, so other code reading
		// CurrentLevelDataInfo sees this player's last level and score.
		SA_Singleton<SPFacebook>.instance.userInfo.CurrentLevelDataInfo = new FacebookUserInfo.CurrentLevelData (DataManager.Instance.LastLevelIndex, DataManager.Instance.LastLevelScore, null);
		SA_Singleton<SPFacebook>.instance.userInfo.QueryLevelAsFriend (true);
	}
	
	public void Connect()
	{
		// IsAuth is set only by OnAuth and cleared only by LogOut, so the same button toggles
		// between logging in and logging out.
		if(!IsAuth){
			IABHandler.Instance.LogFacebook();
			
			SA_Singleton<SPFacebook>.instance.Login("email,user_friends,publish_actions");
		} else {
			IABHandler.Instance.LogOutCloud ();
			LogOut();
		}
	}
	private void LoadUserData ()
	{
		SA_Singleton<SPFacebook>.instance.LoadUserData ();
	}
	private void LoadFriends ()
	{
		SA_Singleton<SPFacebook>.instance.LoadFriendsInfo (350);
	}
	private void LogOut()
	{
		// IsAuth is cleared first, so the next Connect takes the login path.
		IsAuth = false;
		SA_Singleton<SPFacebook>.instance.Logout();
		if (connectButtonContainer != null) {
			connectButtonContainer.SetActive(true);
		}
		if(connectPopUpButtonText != null){
			connectPopUpButtonText.text = "Connect";
		}
		
	}
	
	public void OnDisable() {
		
		// Guards against the singleton being gone when the menu is disabled.
		if( SA_Singleton<SPFacebook>.instance != null ) {
			SA_Singleton<SPFacebook>.instance.clearEvents();
		}
		
	}
	

}
