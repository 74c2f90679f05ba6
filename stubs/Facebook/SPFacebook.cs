// Social login stand-in (SPFacebook plug-in and SDK): login, user and friend data, app requests and pictures, served from the local social data file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;
using UnityEngine;

/// <summary>
/// Every answer but DeleteRequest's comes at once, inside the call: named events through
/// addEventListener, and the C# events.
/// </summary>
public class SPFacebook : SA_Singleton<SPFacebook>
{
	private const string Inited = "facebook_inited";
	private const string AuthenticationSucceeded = "authentication_succeeded";
	private const string UserDataLoaded = "user_data_loaded";
	private const string UserDataFailedToLoad = "user_data_failed_to_load";
	private const string FriendsDataLoaded = "friends_data_loaded";
	private const string FriendsFailedToLoad = "friends_failed_to_load";

	private readonly Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();
	private readonly List<FBAppRequest> appRequests = new List<FBAppRequest>();
	private bool loggedIn;

	/// <summary>
	/// Each request written, as "Type to id", for the host to read.
	/// </summary>
	public static readonly List<string> SentRequests = new List<string>();

	public event Action<FBResult> OnAppRequestsLoaded;
	public event Action<FBAppRequestResult> OnAppRequestCompleteAction;

	public bool IsInited { get; private set; }
	public bool IsLoggedIn { get { return loggedIn; } }

	/// <summary>
	/// The file's player id while logged in, otherwise null.
	/// </summary>
	public string UserId { get { return loggedIn ? SocialDataFile.Load().Player.Id : null; } }

	/// <summary>
	/// Null until LoadUserData, and again after Logout.
	/// </summary>
	public FacebookUserInfo userInfo { get; private set; }

	/// <summary>
	/// Null until LoadFriendsInfo, and again after Logout.
	/// </summary>
	public Dictionary<string, FacebookUserInfo> friends { get; private set; }
	public List<FacebookUserInfo> friendsList { get; private set; }

	/// <summary>
	/// Empty until LoadPendingRequests; emptied by Logout.
	/// </summary>
	public List<FBAppRequest> AppRequests { get { return appRequests; } }

	/// <summary>
	/// Restores the logged-in state saved in the file.
	/// </summary>
	public void Init()
	{
		IsInited = true;
		loggedIn = SocialDataFile.Load().LoggedIn;
		Dispatch(Inited);
	}

	/// <summary>
	/// Logs in as the file's player and saves it; the scopes are not checked.
	/// </summary>
	public void Login(string scopes)
	{
		SocialDataFile data = SocialDataFile.Load();
		data.LoggedIn = true;
		data.Save();
		loggedIn = true;
		Dispatch(AuthenticationSucceeded);
	}

	public void Logout()
	{
		SocialDataFile data = SocialDataFile.Load();
		data.LoggedIn = false;
		data.Save();
		loggedIn = false;
		userInfo = null;
		friends = null;
		friendsList = null;
		appRequests.Clear();
	}

	public void LoadUserData()
	{
		if (!loggedIn)
		{
			Dispatch(UserDataFailedToLoad);
			return;
		}
		SocialDataUser player = SocialDataFile.Load().Player;
		userInfo = new FacebookUserInfo(player.Id, player.Name);
		Dispatch(UserDataLoaded);
	}

	/// <summary>
	/// The first limit friends of the file, in its order; a repeated id is kept once.
	/// </summary>
	public void LoadFriendsInfo(int limit)
	{
		if (!loggedIn)
		{
			Dispatch(FriendsFailedToLoad);
			return;
		}
		Dictionary<string, FacebookUserInfo> byId = new Dictionary<string, FacebookUserInfo>();
		List<FacebookUserInfo> list = new List<FacebookUserInfo>();
		foreach (SocialDataUser friend in SocialDataFile.Load().Friends)
		{
			if (list.Count >= limit) break;
			if (byId.ContainsKey(friend.Id)) continue;
			FacebookUserInfo info = new FacebookUserInfo(friend.Id, friend.Name);
			byId.Add(friend.Id, info);
			list.Add(info);
		}
		friends = byId;
		friendsList = list;
		Dispatch(FriendsDataLoaded);
	}

	/// <summary>
	/// The file's requests addressed to the player; a sender who is not a friend has an empty
	/// name. Logged out, the list is left empty.
	/// </summary>
	public void LoadPendingRequests()
	{
		appRequests.Clear();
		if (loggedIn)
		{
			SocialDataFile data = SocialDataFile.Load();
			foreach (SocialDataRequest request in data.Requests.Where(r => r.To == data.Player.Id))
			{
				SocialDataUser sender = data.Friends.FirstOrDefault(f => f.Id == request.From);
				appRequests.Add(new FBAppRequest(request.Id, request.From, sender == null ? string.Empty : sender.Name, ParseType(request.Type)));
			}
		}
		if (OnAppRequestsLoaded != null) OnAppRequestsLoaded(new FBResult());
	}

	public void SendGift(string title, string message, string objectId, string data, string[] to)
	{
		WriteRequests(FBAppRequestActionType.Send, to);
	}

	public void AskGift(string title, string message, string objectId, string data, string[] to)
	{
		WriteRequests(FBAppRequestActionType.AskFor, to);
	}

	/// <summary>
	/// Logged in, one request from the player to each recipient is written to the file; logged
	/// out, nothing is written and the result is a failure.
	/// </summary>
	private void WriteRequests(FBAppRequestActionType type, string[] to)
	{
		if (loggedIn && to != null)
		{
			SocialDataFile file = SocialDataFile.Load();
			foreach (string recipient in to.Where(r => !string.IsNullOrEmpty(r)))
			{
				file.Requests.Add(new SocialDataRequest { Id = Guid.NewGuid().ToString("N"), From = file.Player.Id, To = recipient, Type = type.ToString() });
				SentRequests.Add(type + " to " + recipient);
			}
			file.Save();
		}
		if (OnAppRequestCompleteAction != null) OnAppRequestCompleteAction(new FBAppRequestResult(loggedIn));
	}

	/// <summary>
	/// Logged in, removes the request from the file and from AppRequests. The callback is called
	/// either way, also when no request had that id, on a later frame as over the network.
	/// </summary>
	public void DeleteRequest(string id, Action<FBResult> callback)
	{
		if (loggedIn)
		{
			SocialDataFile data = SocialDataFile.Load();
			if (data.Requests.RemoveAll(r => r.Id == id) > 0) data.Save();
			appRequests.RemoveAll(r => r.Id == id);
		}
		if (callback != null) StartCoroutine(AnswerLater(callback));
	}

	private IEnumerator AnswerLater(Action<FBResult> callback)
	{
		yield return null;
		callback(new FBResult());
	}

	/// <summary>
	/// Calls back with data { requestId, texture }, the texture a blank 50x50 picture.
	/// </summary>
	public void LoadProfileImage(string requestId, string userId, Action<CEvent> callback, WWWTextureLoader loader)
	{
		Texture2D texture = FacebookUserInfo.BlankPicture(userId);
		if (callback != null) callback(new CEvent(new object[] { requestId, texture }));
	}

	public void addEventListener(string name, Action listener)
	{
		List<Action> list;
		if (!listeners.TryGetValue(name, out list))
		{
			list = new List<Action>();
			listeners[name] = list;
		}
		list.Add(listener);
	}

	public void removeEventListener(string name, Action listener)
	{
		List<Action> list;
		if (listeners.TryGetValue(name, out list)) list.Remove(listener);
	}

	/// <summary>
	/// Removes the named-event listeners; the C# events keep theirs.
	/// </summary>
	public void clearEvents()
	{
		listeners.Clear();
	}

	/// <summary>
	/// Calls the listeners registered when the event is raised; one removed by an earlier
	/// listener during the dispatch is skipped.
	/// </summary>
	private void Dispatch(string name)
	{
		List<Action> list;
		if (!listeners.TryGetValue(name, out list)) return;
		foreach (Action listener in list.ToArray())
		{
			List<Action> now;
			if (listeners.TryGetValue(name, out now) && now.Contains(listener)) listener();
		}
	}

	/// <summary>
	/// The file's "Send" or "AskFor", in any case; any other type is Undefined.
	/// </summary>
	private static FBAppRequestActionType ParseType(string type)
	{
		foreach (FBAppRequestActionType value in Enum.GetValues(typeof(FBAppRequestActionType)))
			if (string.Equals(value.ToString(), type, StringComparison.OrdinalIgnoreCase)) return value;
		return FBAppRequestActionType.Undefined;
	}
}
