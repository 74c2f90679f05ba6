/*
 * Lists incoming friend requests, each as an entry keyed by its request id. Initialize must run
 * before AddRequest because it creates the dictionary and the texture loader. On submit, a checked
 * gift adds a life while lives stay below MaxLives. A checked "ask for" request is removed and its
 * sender gets a life back through SendGift. The request ids removed on submit stay in
 * requestsToRemove, so the gift callback can delete them on the server. Show and dismiss share the
 * PauseDialog.NoDialogs counter with the other dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InviteFriendAcceptDialog : MonoBehaviour {

	
	[SerializeField]
	private InviteFriendAcceptMessage inviteFriendMessageDialog;

	[SerializeField]
	private Text heartsText;

	[SerializeField]
	private Text messagesText;

	[SerializeField]
	private GameObject messagesContainer;

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private Toggle checkAllToggle;
	
	[SerializeField]
	private GameObject requestPrefab;
	
	[SerializeField]
	private GameObject requestsContainer;

	private bool hasData = false;
	public bool HasData {
		get {
			return hasData;
		}
		set {
			hasData = value;
		}
	}

	private Dictionary<string, InviteFriendAcceptEntry> gameObjectsRequests;

	private Animator anim;

	private WWWTextureLoader textureLoader;
	
	public void Awake()
	{
		requestsToRemove = new ArrayList();
		anim = GetComponent<Animator> ();
	}
	
	public void OnEnable()
	{
		checkAllToggle.isOn = false;
	}
	
	public void Initialize()
	{
		gameObjectsRequests = new Dictionary<string, InviteFriendAcceptEntry>();
		textureLoader = WWWTextureLoader.Create();
	}
	
	public void AddRequest(FBAppRequest request)
	{
		GameObject newRequest = Instantiate(requestPrefab);
		newRequest.SetActive(true);
		newRequest.transform.SetParent(requestsContainer.transform,false);
		InviteFriendAcceptEntry entry = newRequest.GetComponent<InviteFriendAcceptEntry>();
		
		// Dictionary.Add throws if the same request id is added twice.
		gameObjectsRequests.Add(request.Id,entry);
		
		entry.SetUserName(request.FromName);
		entry.FromId = request.FromId;
		if (request.ActionType == FBAppRequestActionType.Send)
		{
			entry.IsAccept = true;
		}
		else if (request.ActionType == FBAppRequestActionType.AskFor)
		{
			entry.IsAccept = false;
		}
		
		// A cached profile picture is used directly. Otherwise the image is loaded asynchronously,
		// tagged with the request id so the callback can find the entry.
		if (SA_Singleton<SPFacebook>.instance.friends.ContainsKey(request.FromId) && SA_Singleton<SPFacebook>.instance.friends[request.FromId].GetProfileImage(FacebookProfileImageSize.normal) != null)
		{
			entry.SetImage(SA_Singleton<SPFacebook>.instance.friends[request.FromId].GetProfileImage(FacebookProfileImageSize.normal));
		}
		else {
			SA_Singleton<SPFacebook>.instance.LoadProfileImage(request.Id,request.FromId,OnProfileImageLoaded,textureLoader);
		}
	}
	
	private int noTextures = 0;
	private void OnProfileImageLoaded(UnionAssets.FLE.CEvent e)
	{
		// Counts every callback, including ones without data. Once there is one for each entry,
		// the loader is destroyed and the count restarts.
		noTextures++;

		// The loaded data is expected as an object array holding the request id and then the
		// texture. The check that destroys the loader runs only for callbacks whose id is still
		// listed.
		if (e.data != null)
		{
			object[] arr = e.data as object[];
			
			string request_id = arr[0] as string;
			Texture2D texture = arr[1] as Texture2D;
			
			if (gameObjectsRequests.ContainsKey(request_id))
			{
				InviteFriendAcceptEntry entry = gameObjectsRequests[request_id];
				
				if (texture != null)
				{
					entry.SetImage(texture);
				}

				if (noTextures >= gameObjectsRequests.Count)
				{
					Destroy(textureLoader);
					noTextures = 0;
				}
			}
		}
	}
	
	public void OnCheckAllToggle()
	{
		foreach (KeyValuePair<string,InviteFriendAcceptEntry> pair in gameObjectsRequests) 
		{
			pair.Value.SetChecked(checkAllToggle.isOn);
		}
	}
	
	private ArrayList requestsToRemove;
	
	public void OnSubmitClicked()
	{
		requestsToRemove.Clear ();
		ArrayList giftBackRequests = new ArrayList();
		int newLives = 0;
		foreach (KeyValuePair<string,InviteFriendAcceptEntry> pair in gameObjectsRequests) 
		{
			if (pair.Value.IsChecked())
			{
			    InviteFriendAcceptEntry entry = pair.Value;
				
				pair.Value.SetChecked(false);

				if (entry.IsAccept)
				{
					// newLives counts the lives granted in this pass, so the cap also covers
					// pending ones. For example, with 3 lives and MaxLives 5, two checked gifts
					// are accepted, and a third opens the message dialog and stays listed.
					if (DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount + newLives < DataManager.Instance.MaxLives)
					{
						newLives ++;
						
						requestsToRemove.Add(pair.Key);
						// The life is added only when the server delete completes. The cap is
						// checked again there, since other lives may have arrived in the meantime.
						SA_Singleton<SPFacebook>.instance.DeleteRequest(pair.Key, (FBResult result) => {
							if (DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount < DataManager.Instance.MaxLives)
							{
								DataManager.Instance.AddLife();
								heartsText.text = ""+DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount;
							}
							return;
						});
					}
					else {
						if (!inviteFriendMessageDialog.gameObject.activeInHierarchy)
						{
							inviteFriendMessageDialog.ShowDialog();
						}
					}
				}
				else {

					requestsToRemove.Add(pair.Key);//delete it

					giftBackRequests.Add(entry.FromId);
				}
			}
		}

		// Entries are destroyed and unkeyed after the loop, because a dictionary cannot be changed
		// while it is being enumerated.
		foreach(string request_id in requestsToRemove)
		{
			Destroy(gameObjectsRequests[request_id].gameObject);
			gameObjectsRequests.Remove(request_id);
		}

		SA_Singleton<SPFacebook>.instance.AppRequests.Clear();

		CheckMessages(gameObjectsRequests.Count);
		
		if (giftBackRequests.Count > 0)
		{
			// The handler is subscribed before SendGift so the completion result is not missed.
			// The handler unsubscribes itself, so it runs only once per submit.
			SA_Singleton<SPFacebook>.instance.OnAppRequestCompleteAction += OnAppRequestCompleteAction;
			SA_Singleton<SPFacebook>.instance.SendGift("Life","Just sent you a life",InviteFriendDialog.GIFT_OBJECT_FACEBOOK_ID,string.Empty,(string[])giftBackRequests.ToArray(typeof(string)));
		}
	}

	private void CheckMessages(int noMessages)
	{
		if (noMessages <= 0)
		{
			// At zero or fewer messages the badge container is hidden; otherwise it shows the
			// remaining count.
			messagesContainer.gameObject.SetActive(false);
		}
		else {
			messagesText.text = ""+noMessages;
		}
	}

	private void OnAppRequestCompleteAction(FBAppRequestResult result)
	{
		if (result.IsSucceeded)
		{
			// requestsToRemove holds the accepted ids as well as the answered ones, so a
			// successful gift also deletes those on the server.
			foreach(string request_id in requestsToRemove)
			{
				SA_Singleton<SPFacebook>.instance.DeleteRequest(request_id,delegate {
					return;
				});
			}
			
		}
		SA_Singleton<SPFacebook>.instance.OnAppRequestCompleteAction -= OnAppRequestCompleteAction;
	}
	
	public void ShowDialog()
	{
		// Returning early while active keeps the shared counter from being raised twice for one
		// dialog.
		if (gameObject.activeInHierarchy) return;

		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);  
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
