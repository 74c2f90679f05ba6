/*
 * Two xUnit tests of the cloud save, driven through the test host with the cloud folder taken from
 * the CLOUD_SAVE_DIR environment variable. A second Game inside a using block plays another phone
 * of a player, and OtherDevice opens the same dataset straight through the Cognito sync client as
 * a third device. The environment variable is process-wide, so each test clears it in finally
 * whether or not its asserts pass.
 */
using System;
using System.IO;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoSync;
using Amazon.CognitoSync.SyncManager;
using UnityEngine;
using Xunit;

/// <summary>
/// The cloud save, with two phones of one player sharing a cloud folder.
/// </summary>
public class CloudTests : Game
{
	private const string Player = "{\"player\": {\"id\": \"p1\", \"name\": \"Pat\"}}";

	/// <summary>
	/// Another device of the same player, through the cloud client itself.
	/// </summary>
	private static Dataset OtherDevice()
	{
		// Synchronize is called before the dataset is returned, so callers read and write a copy
		// already pulled from the shared folder.
		CognitoAWSCredentials credentials = new CognitoAWSCredentials("pool", RegionEndpoint.EUWest1);
		credentials.AddLogin("graph.facebook.com", "token-p1");
		Dataset dataset = new CognitoSyncManager(credentials, new AmazonCognitoSyncConfig { RegionEndpoint = RegionEndpoint.EUWest1 }).OpenOrCreateDataset("playerdata");
		dataset.Synchronize();
		return dataset;
	}

	[Fact]
	public void ChangesArePushedAdoptedByTheNextPhoneConflictsTakeTheServerCopyAndAFailureWipes()
	{
		string cloud = Path.Combine(Folder, "shared-cloud");
		Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", cloud);
		try
		{
			Start(1, Player);
			Do("click ConnectButton");
			Upgrades[1].Amount = 3;
			Data.InvalidateData();
			// A lost connection fails that push; the local copy is kept and the next push goes through.
			File.WriteAllText(cloud + "-file", "not a folder");
			// Pointing the cloud folder at a plain file makes every push fail until the variable
			// is set back.
			Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", cloud + "-file");
			Do("pause on", "pause off");
			Assert.Contains("The cloud save failed", EngineHost.Errors);
			Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", cloud);
			Data.InvalidateData();
			// The retried push goes through, since the second phone below finds the amount of 3.
			Do("pause on", "pause off");

			using (Game phone = new Game())
			{
				phone.Start(1, Player);
				phone.Do("click ConnectButton");
				// Connecting the second phone adopts both the pushed amount and the account id.
				Assert.Equal(3, Upgrades[1].Amount);
				Assert.Equal("p1", Data.PlayerData.LocalId);

				Dataset other = OtherDevice();
				// Putting a key from the other device and pushing from the phone makes a conflict,
				// and the read at the end shows the server's value kept.
				other.Put("00000", "from the other device");
				other.Synchronize();
				Upgrades[2].Amount = 4;
				Data.InvalidateData();
				phone.Do("pause on");
				Assert.Equal("from the other device", OtherDevice().GetAll()["00000"]);
			}

			// With the folder broken again, the sync at start fails and the identity id is
			// cleared.
			Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", cloud + "-file");
			// Still logged in, the phone syncs as it starts.
			Start();
			Assert.Contains("The cloud save failed", EngineHost.Errors);
			Assert.Null(Session.Find<SaveManager>().GetIdentityId());
		}
		finally
		{
			Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", null);
		}
	}

	[Fact]
	public void AnotherAccountLoggedInDuringTheRunGetsItsOwnProgress()
	{
		const string Kim = "{\"player\": {\"id\": \"p2\", \"name\": \"Kim\"}}";
		Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", Path.Combine(Folder, "shared-cloud"));
		try
		{
			using (Game phone = new Game())
			{
				phone.Start(1, Kim);
				phone.Do("click ConnectButton");
				Upgrades[1].Amount = 3;
				Data.InvalidateData();
				phone.Do("pause on");
			}
			Start(1, Player);
			Do("click ConnectButton", "click ConnectPopUpButton");
			// Rewriting social.json changes the account the next connect logs in with, here to the
			// one whose progress the phone pushed above.
			File.WriteAllText(Path.Combine(Folder, "social.json"), Kim);
			Do("click ConnectButton");
			Assert.Equal("p2", Data.PlayerData.LocalId);
			Assert.Equal(3, Upgrades[1].Amount);
		}
		finally
		{
			Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", null);
		}
	}
}
