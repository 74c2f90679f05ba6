// Social login stand-in (SPFacebook plug-in and SDK): a user's name, pictures and game level, served from the local social data file.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookUserInfo
{
	public class CurrentLevelData
	{
		/// <summary>
		/// The third argument is not used.
		/// </summary>
		public CurrentLevelData(int level, float score, object extra)
		{
			CurrentLevel = level;
			Score = score;
		}

		public int CurrentLevel { get; set; }
		public float Score { get; set; }
	}

	private const int PictureSize = 50;

	private readonly Dictionary<FacebookProfileImageSize, Texture2D> pictures = new Dictionary<FacebookProfileImageSize, Texture2D>();

	internal FacebookUserInfo(string id, string name)
	{
		this.id = id;
		this.name = name;
	}

	public string id { get; private set; }
	public string name { get; private set; }

	/// <summary>
	/// Null until QueryLevelAsFriend, SubmitNewLevel with updateMain, or the caller sets it.
	/// </summary>
	public CurrentLevelData CurrentLevelDataInfo { get; set; }

	public event Action<FacebookUserInfo, Texture2D> OnProfilePictureEvent;
	public event Action<FacebookUserInfo, CurrentLevelData> OnCurrentLevelEvent;

	internal static Texture2D BlankPicture(string userId)
	{
		return new Texture2D(PictureSize, PictureSize) { name = userId ?? string.Empty };
	}

	/// <summary>
	/// Null until LoadProfileImage for that size.
	/// </summary>
	public Texture2D GetProfileImage(FacebookProfileImageSize size)
	{
		Texture2D picture;
		return pictures.TryGetValue(size, out picture) ? picture : null;
	}

	/// <summary>
	/// A blank picture becomes this size's picture; with useCached a picture already loaded is
	/// kept instead.
	/// </summary>
	public void LoadProfileImage(FacebookProfileImageSize size, bool useCached)
	{
		Texture2D picture = GetProfileImage(size);
		if (!useCached || picture == null)
		{
			picture = BlankPicture(id);
			pictures[size] = picture;
		}
		if (OnProfilePictureEvent != null) OnProfilePictureEvent(this, picture);
	}

	/// <summary>
	/// Reads this user's level and score from the file (0 and 0 for a user the file does not
	/// hold); the flag is not used, as the user is found by id.
	/// </summary>
	public void QueryLevelAsFriend(bool isPlayer)
	{
		SocialDataUser user = SocialDataFile.Load().FindUser(id);
		CurrentLevelDataInfo = user == null ? new CurrentLevelData(0, 0f, null) : new CurrentLevelData(user.Level, user.Score, null);
		if (OnCurrentLevelEvent != null) OnCurrentLevelEvent(this, CurrentLevelDataInfo);
	}

	/// <summary>
	/// Writes the level and score to the file's player entry when this user is the player (no one
	/// may write a friend's); with updateMain, CurrentLevelDataInfo takes them too.
	/// </summary>
	public void SubmitNewLevel(int level, float score, bool updateMain)
	{
		SocialDataFile data = SocialDataFile.Load();
		if (data.Player.Id == id)
		{
			data.Player.Level = level;
			data.Player.Score = score;
			data.Save();
		}
		if (updateMain) CurrentLevelDataInfo = new CurrentLevelData(level, score, null);
	}
}
