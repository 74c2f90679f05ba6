// Cloud save stand-in (Amazon Cognito Sync client; its service is a folder on this machine): the
// config, the sync manager that hands out datasets, and the identity look-up.
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoIdentity;

namespace Amazon.CognitoSync
{
	public class AmazonCognitoSyncConfig
	{
		public RegionEndpoint RegionEndpoint { get; set; }
	}
}

namespace Amazon.CognitoSync.SyncManager
{
	/// <summary>
	/// Keeps one local copy per dataset name, in memory only: a new start pulls everything from the
	/// store.
	/// </summary>
	public class CognitoSyncManager
	{
		private readonly CognitoAWSCredentials credentials;
		private readonly Dictionary<string, Dataset> datasets = new Dictionary<string, Dataset>();

		public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config)
		{
			if (credentials == null) throw new ArgumentNullException("credentials");
			if (config == null) throw new ArgumentNullException("config");
			this.credentials = credentials;
		}

		/// <summary>
		/// The same name gives the same Dataset; nothing is read until it syncs.
		/// </summary>
		public Dataset OpenOrCreateDataset(string datasetName)
		{
			if (string.IsNullOrEmpty(datasetName)) throw new ArgumentException("A dataset name is needed.", "datasetName");
			Dataset dataset;
			if (!datasets.TryGetValue(datasetName, out dataset))
			{
				dataset = new Dataset(datasetName, credentials);
				datasets[datasetName] = dataset;
			}
			return dataset;
		}

		/// <summary>
		/// Forgets the local records and sync state of every dataset opened here; the Dataset
		/// objects and their handlers stay, and the store is untouched.
		/// </summary>
		public void WipeData()
		{
			foreach (Dataset dataset in datasets.Values.ToList()) dataset.Wipe();
		}
	}
}

namespace Amazon.CognitoSync.SyncManager.Internal
{
	public static class DatasetUtils
	{
		/// <summary>
		/// Fixes the identity on first use (see CognitoAWSCredentials); null after Clear until a
		/// login is added.
		/// </summary>
		public static string GetIdentityId(CognitoAWSCredentials credentials)
		{
			if (credentials == null) throw new ArgumentNullException("credentials");
			return credentials.GetIdentityId();
		}
	}
}
