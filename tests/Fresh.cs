using System;
using System.IO;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The game's singletons are shared, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new phone for one test: its own data folder, the engine and the game's shared state new,
/// Random seeded.
/// </summary>
public class Fresh : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	public Fresh(int seed = 1)
	{
		Directory.CreateDirectory(Folder);
		NewProcess(seed);
	}

	public static DataManager Data { get { return DataManager.Instance; } }

	public static UpgradesData Upgrades { get { return DataManager.Instance.PlayerData.UpgradesData; } }

	/// <summary>
	/// As if the program started again on the same data folder.
	/// </summary>
	public void NewProcess(int seed = 1)
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Folder;
		UnityEngine.Random.InitState(seed);
		SetStatic(typeof(DataManager), "instance", Activator.CreateInstance(typeof(DataManager), true));
		SetStatic(typeof(GameLogic), "instance", null);
		PauseDialog.NoDialogs = 0;
		InviteFriendDialog.ShowAskFriend = false;
		StoreInventory.ForgetPayments();
		Ads.InterstitialAd.Reset();
	}

	private static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	/// <summary>
	/// A level asset with the given fields; the others keep their defaults.
	/// </summary>
	public static LevelData Level(params (string field, object value)[] fields)
	{
		LevelData level = ScriptableObject.CreateInstance<LevelData>();
		foreach (var f in fields) SceneBuilder.Set(level, f.field, f.value);
		return level;
	}

	[Serializable]
	public class Foreign
	{
	}

	/// <summary>
	/// A save file holding a type that is not the game's.
	/// </summary>
	public void WriteForeignSave()
	{
		using (FileStream file = File.Create(Path.Combine(Folder, "info.dat")))
		{
#pragma warning disable SYSLIB0011
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, new Foreign());
#pragma warning restore SYSLIB0011
		}
	}

	public void Dispose()
	{
		try
		{
			Directory.Delete(Folder, true);
		}
		catch (IOException)
		{
		}
	}
}
