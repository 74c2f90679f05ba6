// Social login stand-in (SPFacebook plug-in and SDK): app requests, results, the SDK's login state, the texture loader and the plug-in's event.
using UnityEngine;

public class FBAppRequest
{
	internal FBAppRequest(string id, string fromId, string fromName, FBAppRequestActionType actionType)
	{
		Id = id;
		FromId = fromId;
		FromName = fromName;
		ActionType = actionType;
	}

	public string Id { get; private set; }
	public string FromId { get; private set; }
	public string FromName { get; private set; }
	public FBAppRequestActionType ActionType { get; private set; }
}

public class FBAppRequestResult
{
	internal FBAppRequestResult(bool succeeded) { IsSucceeded = succeeded; }

	public bool IsSucceeded { get; private set; }
}

public class FBResult
{
	internal FBResult() { }
}

/// <summary>
/// The SDK's view of the plug-in's login: logged out while no plug-in instance exists.
/// </summary>
public static class FB
{
	public static bool IsLoggedIn
	{
		get
		{
			SPFacebook plugin = SA_Singleton<SPFacebook>.Existing;
			return plugin != null && plugin.IsLoggedIn;
		}
	}

	/// <summary>
	/// The player's id while logged in, otherwise null.
	/// </summary>
	public static string UserId { get { return IsLoggedIn ? SA_Singleton<SPFacebook>.Existing.UserId : null; } }

	/// <summary>
	/// "token-" and the player's id while logged in, otherwise null.
	/// </summary>
	public static string AccessToken
	{
		get
		{
			string id = UserId;
			return id == null ? null : "token-" + id;
		}
	}
}

public class WWWTextureLoader : MonoBehaviour
{
	public static WWWTextureLoader Create()
	{
		return new GameObject("WWWTextureLoader").AddComponent<WWWTextureLoader>();
	}
}

namespace UnionAssets.FLE
{
	public class CEvent
	{
		internal CEvent(object data) { this.data = data; }

		public object data { get; private set; }
	}
}
