// Cloud save stand-in (the Amazon Cognito Sync service): a folder on this machine, CLOUD_SAVE_DIR
// or persistentDataPath/cloud, holding each identity's record sets as JSON files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Amazon.CognitoIdentity;
using UnityEngine;

namespace Amazon.CognitoSync.SyncManager
{
	internal sealed class StoredRecord
	{
		public string Value { get; set; }
		public long SyncCount { get; set; }
		public bool IsDeleted { get; set; }
	}

	/// <summary>
	/// The store could not be used; it carries the IO or JSON error.
	/// </summary>
	internal sealed class CloudStoreException : Exception
	{
		public CloudStoreException(Exception inner) : base(inner.Message, inner) { }
	}

	/// <summary>
	/// Under the root: &lt;identity&gt;/datasets/&lt;dataset&gt;.json (the records by key),
	/// &lt;identity&gt;/merged.json (names of the datasets merged into the identity and not yet
	/// handled) and .lock (held while writing). Names are escaped as in URLs, so ':' is %3A. Files
	/// are replaced whole, so a reader sees the old or the new one.
	/// </summary>
	internal static class CloudStore
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };

		private static string Root
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("CLOUD_SAVE_DIR");
				return string.IsNullOrEmpty(folder) ? Path.Combine(Application.persistentDataPath, "cloud") : folder;
			}
		}

		private static string IdentityFolder(string root, string identityId) { return Path.Combine(root, Uri.EscapeDataString(identityId)); }

		private static string DatasetsFolder(string root, string identityId) { return Path.Combine(IdentityFolder(root, identityId), "datasets"); }

		private static string DatasetFile(string root, string identityId, string dataset)
		{
			return Path.Combine(DatasetsFolder(root, identityId), Uri.EscapeDataString(dataset) + ".json");
		}

		private static string MergedFile(string root, string identityId) { return Path.Combine(IdentityFolder(root, identityId), "merged.json"); }

		/// <summary>
		/// Does what the service does when credentials are used: takes over the data of an
		/// unauthenticated identity they left for a login, and makes sure the identity exists.
		/// </summary>
		internal static void Prepare(CognitoAWSCredentials credentials, string identityId)
		{
			Use(() =>
			{
				string root = Root;
				string from = credentials.pendingMergeFrom;
				if (from != null && from != identityId)
				{
					using (Lock(root)) TakeOver(root, from, identityId, credentials);
				}
				credentials.pendingMergeFrom = null;
				Directory.CreateDirectory(DatasetsFolder(root, identityId));
				return true;
			});
		}

		/// <summary>
		/// A login seen for the first time gets the old identity's data as it is; a login that
		/// already has an identity gets each old dataset with live records as
		/// "&lt;dataset&gt;.&lt;old identity&gt;", listed as merged. The old identity is removed.
		/// </summary>
		private static void TakeOver(string root, string from, string to, CognitoAWSCredentials credentials)
		{
			string fromFolder = IdentityFolder(root, from);
			string toFolder = IdentityFolder(root, to);
			if (!Directory.Exists(fromFolder)) return;
			if (!Directory.Exists(toFolder))
			{
				Directory.Move(fromFolder, toFolder);
				credentials.carriedOver[from] = to;
				return;
			}
			List<string> merged = Read<List<string>>(MergedFile(root, to)) ?? new List<string>();
			int listed = merged.Count;
			string fromDatasets = DatasetsFolder(root, from);
			if (Directory.Exists(fromDatasets))
			{
				foreach (string file in Directory.GetFiles(fromDatasets, "*.json"))
				{
					Dictionary<string, StoredRecord> records = Read<Dictionary<string, StoredRecord>>(file);
					if (records == null || records.Values.All(r => r == null || r.IsDeleted)) continue;
					string name = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(file)) + "." + from;
					Directory.CreateDirectory(DatasetsFolder(root, to));
					Write(DatasetFile(root, to, name), records);
					if (!merged.Contains(name)) merged.Add(name);
				}
			}
			if (merged.Count != listed) Write(MergedFile(root, to), merged);
			Directory.Delete(fromFolder, true);
		}

		internal static List<string> ReadMerged(string identityId)
		{
			return Use(() => Read<List<string>>(MergedFile(Root, identityId)) ?? new List<string>());
		}

		internal static void RemoveMerged(string identityId, List<string> names)
		{
			Use(() =>
			{
				string root = Root;
				using (Lock(root))
				{
					string path = MergedFile(root, identityId);
					List<string> merged = Read<List<string>>(path) ?? new List<string>();
					if (merged.RemoveAll(names.Contains) > 0) Write(path, merged);
				}
				return true;
			});
		}

		internal static Dictionary<string, StoredRecord> ReadDataset(string identityId, string dataset)
		{
			return Use(() => Read<Dictionary<string, StoredRecord>>(DatasetFile(Root, identityId, dataset)) ?? new Dictionary<string, StoredRecord>());
		}

		/// <summary>
		/// Writes each change whose base is still the store's record, one sync count up, and
		/// returns the new sync counts by key (0 for a removal of a record the store never had).
		/// A change left out was overtaken in the store since it was pulled.
		/// </summary>
		internal static Dictionary<string, long> Push(string identityId, string dataset, List<Record> changes)
		{
			return Use(() =>
			{
				string root = Root;
				Dictionary<string, long> pushed = new Dictionary<string, long>();
				using (Lock(root))
				{
					string path = DatasetFile(root, identityId, dataset);
					Dictionary<string, StoredRecord> records = Read<Dictionary<string, StoredRecord>>(path) ?? new Dictionary<string, StoredRecord>();
					bool written = false;
					foreach (Record change in changes)
					{
						StoredRecord stored;
						records.TryGetValue(change.Key, out stored);
						long current = stored == null ? 0 : stored.SyncCount;
						if (current != change.SyncCount) continue;
						if (stored == null && change.IsDeleted)
						{
							pushed[change.Key] = 0;
							continue;
						}
						records[change.Key] = new StoredRecord { Value = change.Value, SyncCount = current + 1, IsDeleted = change.IsDeleted };
						pushed[change.Key] = current + 1;
						written = true;
					}
					if (written) Write(path, records);
				}
				return pushed;
			});
		}

		private static T Use<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
			{
				throw new CloudStoreException(e);
			}
		}

		/// <summary>
		/// Waits up to two seconds for another program holding the lock.
		/// </summary>
		private static FileStream Lock(string root)
		{
			Directory.CreateDirectory(root);
			string path = Path.Combine(root, ".lock");
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				}
				catch (IOException) when (attempt < 100 && File.Exists(path))
				{
					Thread.Sleep(20);
				}
			}
		}

		private static T Read<T>(string path) where T : class
		{
			return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : null;
		}

		private static void Write<T>(string path, T value)
		{
			string temporary = path + ".tmp";
			File.WriteAllText(temporary, JsonSerializer.Serialize(value, options));
			File.Move(temporary, path, true);
		}
	}
}
