// Social login stand-in (SPFacebook plug-in and SDK): the local JSON file that replaces the social network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

internal sealed class SocialDataUser
{
	[JsonPropertyName("id")] public string Id { get; set; }
	[JsonPropertyName("name")] public string Name { get; set; }
	[JsonPropertyName("level")] public int Level { get; set; }
	[JsonPropertyName("score")] public float Score { get; set; }
}

internal sealed class SocialDataRequest
{
	[JsonPropertyName("id")] public string Id { get; set; }
	[JsonPropertyName("from")] public string From { get; set; }
	[JsonPropertyName("to")] public string To { get; set; }

	/// <summary>
	/// "Send" or "AskFor".
	/// </summary>
	[JsonPropertyName("type")] public string Type { get; set; }
}

/// <summary>
/// The player, the friends, the pending app requests and whether the player is logged in, read
/// fresh on every Load so edits by a test or a second player are seen.
/// </summary>
internal sealed class SocialDataFile
{
	private static readonly JsonSerializerOptions options = new JsonSerializerOptions
	{
		PropertyNameCaseInsensitive = true,
		NumberHandling = JsonNumberHandling.AllowReadingFromString,
		WriteIndented = true
	};

	[JsonPropertyName("player")] public SocialDataUser Player { get; set; }
	[JsonPropertyName("loggedIn")] public bool LoggedIn { get; set; }
	[JsonPropertyName("friends")] public List<SocialDataUser> Friends { get; set; }
	[JsonPropertyName("requests")] public List<SocialDataRequest> Requests { get; set; }

	/// <summary>
	/// SOCIAL_DATA_FILE, or social.json under the persistent data folder.
	/// </summary>
	internal static string FilePath
	{
		get
		{
			string path = Environment.GetEnvironmentVariable("SOCIAL_DATA_FILE");
			return string.IsNullOrEmpty(path) ? Path.Combine(Application.persistentDataPath, "social.json") : path;
		}
	}

	/// <summary>
	/// Without a file: a player "player" named "Player", no friends, no requests.
	/// </summary>
	internal static SocialDataFile Load()
	{
		string path = FilePath;
		SocialDataFile data = File.Exists(path) ? JsonSerializer.Deserialize<SocialDataFile>(File.ReadAllText(path), options) : null;
		if (data == null) data = new SocialDataFile();
		if (data.Player == null || string.IsNullOrEmpty(data.Player.Id)) data.Player = new SocialDataUser { Id = "player", Name = "Player" };
		data.Friends = (data.Friends ?? new List<SocialDataUser>()).Where(f => f != null && !string.IsNullOrEmpty(f.Id)).ToList();
		data.Requests = (data.Requests ?? new List<SocialDataRequest>()).Where(r => r != null).ToList();
		return data;
	}

	internal void Save()
	{
		string path = FilePath;
		string folder = Path.GetDirectoryName(Path.GetFullPath(path));
		if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
		File.WriteAllText(path, JsonSerializer.Serialize(this, options));
	}

	/// <summary>
	/// The player or the friend with that id, or null.
	/// </summary>
	internal SocialDataUser FindUser(string id)
	{
		if (Player.Id == id) return Player;
		return Friends.FirstOrDefault(f => f.Id == id);
	}
}
