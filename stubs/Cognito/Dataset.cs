// Cloud save stand-in (Amazon Cognito Sync dataset; its service is a folder on this machine): a
// local copy of one record set, kept in memory and brought in step with the store by Synchronize.
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoIdentity;

namespace Amazon.CognitoSync.SyncManager
{
	/// <summary>
	/// Each local record keeps the store's sync count it is based on and whether it changed
	/// locally. Synchronize does all its work, and raises every handler, inside the call; handlers
	/// may sync other datasets, or this one again.
	/// </summary>
	public class Dataset
	{
		private readonly string name;
		private readonly CognitoAWSCredentials credentials;
		private Dictionary<string, Record> local = new Dictionary<string, Record>();
		private readonly Dictionary<string, Record> unresolved = new Dictionary<string, Record>();
		private string syncedIdentityId;
		private bool inMergedHandler;

		internal Dataset(string name, CognitoAWSCredentials credentials)
		{
			this.name = name;
			this.credentials = credentials;
		}

		public event EventHandler<SyncSuccessEvent> OnSyncSuccess;
		public event EventHandler<SyncFailureEvent> OnSyncFailure;

		/// <summary>
		/// Given the keys changed both in the store and locally. It must pass a record for each to
		/// Resolve and return true; otherwise the sync fails and nothing is pushed.
		/// </summary>
		public Func<Dataset, List<SyncConflict>, bool> OnSyncConflict { get; set; }

		/// <summary>
		/// Given the datasets merged into this identity; returning true drops them from the store's
		/// list. Not called again while it runs.
		/// </summary>
		public Func<Dataset, List<string>, bool> OnDatasetMerged { get; set; }

		/// <summary>
		/// Called when the store's records were all deleted since the last sync; true or no handler
		/// clears the local copy, false keeps it and pushes it back.
		/// </summary>
		public Func<Dataset, bool> OnDatasetDeleted { get; set; }

		/// <summary>
		/// A local change, pushed by the next sync.
		/// </summary>
		public void Put(string key, string value)
		{
			if (string.IsNullOrEmpty(key)) throw new ArgumentException("A key is needed.", "key");
			if (value == null) throw new ArgumentNullException("value");
			Record record;
			local.TryGetValue(key, out record);
			if (record != null && !record.IsDeleted && record.Value == value) return;
			local[key] = new Record(key, value, record == null ? 0 : record.SyncCount, false, true);
		}

		/// <summary>
		/// Marks the local record deleted, to be pushed by the next sync; a key this copy does not
		/// have is ignored.
		/// </summary>
		public void Remove(string key)
		{
			Record record;
			if (key == null || !local.TryGetValue(key, out record) || record.IsDeleted) return;
			local[key] = new Record(key, null, record.SyncCount, true, true);
		}

		public IDictionary<string, string> GetAll()
		{
			return local.Values.Where(r => !r.IsDeleted).ToDictionary(r => r.Key, r => r.Value);
		}

		/// <summary>
		/// Marks every local record deleted, to be pushed by the next sync.
		/// </summary>
		public void Delete()
		{
			foreach (string key in local.Keys.ToList()) Remove(key);
		}

		/// <summary>
		/// Writes the records locally. One handed out for a conflict of the running sync counts as
		/// synced if it is the store's record, and is pushed over it if not; any other counts as
		/// synced.
		/// </summary>
		public void Resolve(List<Record> records)
		{
			if (records == null) throw new ArgumentNullException("records");
			foreach (Record record in records)
			{
				Record remote;
				if (unresolved.TryGetValue(record.Key, out remote))
				{
					unresolved.Remove(record.Key);
					bool differs = record.IsDeleted != remote.IsDeleted || record.Value != remote.Value;
					local[record.Key] = new Record(record.Key, record.Value, remote.SyncCount, record.IsDeleted, differs);
				}
				else
				{
					local[record.Key] = new Record(record.Key, record.Value, record.SyncCount, record.IsDeleted, false);
				}
			}
		}

		/// <summary>
		/// Takes in the merged datasets, pulls what changed in the store since the last sync
		/// (conflicts to OnSyncConflict), pushes the local changes, then raises OnSyncSuccess; or
		/// raises OnSyncFailure when the credentials were cleared or the store cannot be used.
		/// </summary>
		public void Synchronize()
		{
			bool synced;
			try
			{
				synced = Run();
			}
			catch (CloudStoreException)
			{
				synced = false;
			}
			if (!synced)
			{
				EventHandler<SyncFailureEvent> handler = OnSyncFailure;
				if (handler != null) handler(this, new SyncFailureEvent());
			}
			else
			{
				EventHandler<SyncSuccessEvent> handler = OnSyncSuccess;
				if (handler != null) handler(this, new SyncSuccessEvent());
			}
		}

		internal void Wipe()
		{
			local = new Dictionary<string, Record>();
			unresolved.Clear();
			syncedIdentityId = null;
		}

		/// <summary>
		/// False when the credentials were cleared or changed, or a conflict was left unresolved.
		/// </summary>
		private bool Run()
		{
			string identityId = credentials.GetIdentityId();
			if (identityId == null) return false;
			CloudStore.Prepare(credentials, identityId);
			if (syncedIdentityId != identityId)
			{
				string carried;
				if (syncedIdentityId != null && !(credentials.carriedOver.TryGetValue(syncedIdentityId, out carried) && carried == identityId))
				{
					ForgetSyncState();
				}
				syncedIdentityId = identityId;
			}

			Func<Dataset, List<string>, bool> mergedHandler = OnDatasetMerged;
			if (mergedHandler != null && !inMergedHandler)
			{
				List<string> merged = CloudStore.ReadMerged(identityId);
				if (merged.Count > 0)
				{
					bool handled;
					inMergedHandler = true;
					try
					{
						handled = mergedHandler(this, new List<string>(merged));
					}
					finally
					{
						inMergedHandler = false;
					}
					if (handled) CloudStore.RemoveMerged(identityId, merged);
				}
			}

			while (true)
			{
				if (credentials.CurrentIdentityId != identityId) return false;

				Dictionary<string, StoredRecord> remote = CloudStore.ReadDataset(identityId, name);
				List<SyncConflict> conflicts = new List<SyncConflict>();
				List<Record> changes = new List<Record>();
				foreach (KeyValuePair<string, StoredRecord> pair in remote)
				{
					if (pair.Value == null) continue;
					Record mine;
					local.TryGetValue(pair.Key, out mine);
					if (pair.Value.SyncCount <= (mine == null ? 0 : mine.SyncCount)) continue;
					Record theirs = new Record(pair.Key, pair.Value.Value, pair.Value.SyncCount, pair.Value.IsDeleted, false);
					if (mine != null && mine.Modified) conflicts.Add(new SyncConflict(theirs));
					else changes.Add(theirs);
				}

				if (conflicts.Count > 0)
				{
					foreach (SyncConflict conflict in conflicts) unresolved[conflict.Key] = conflict.remoteRecord;
					Func<Dataset, List<SyncConflict>, bool> conflictHandler = OnSyncConflict;
					bool proceed = conflictHandler != null && conflictHandler(this, conflicts);
					bool left = false;
					foreach (SyncConflict conflict in conflicts) left |= unresolved.Remove(conflict.Key);
					if (!proceed || left) return false;
					continue;
				}

				if (remote.Values.Any(r => r != null) && remote.Values.All(r => r == null || r.IsDeleted) && changes.Any(c => c.IsDeleted && IsLive(c.Key)))
				{
					Func<Dataset, bool> deletedHandler = OnDatasetDeleted;
					if (deletedHandler == null || deletedHandler(this))
					{
						local = remote.Where(p => p.Value != null).ToDictionary(p => p.Key, p => new Record(p.Key, null, p.Value.SyncCount, true, false));
					}
					else
					{
						foreach (Record change in changes)
						{
							Record mine;
							if (local.TryGetValue(change.Key, out mine) && !mine.IsDeleted) local[change.Key] = new Record(change.Key, mine.Value, change.SyncCount, false, true);
							else local[change.Key] = change;
						}
					}
					continue;
				}

				foreach (Record change in changes) local[change.Key] = change;
				List<Record> outgoing = local.Values.Where(r => r.Modified).ToList();
				Dictionary<string, long> pushed = CloudStore.Push(identityId, name, outgoing);
				foreach (Record record in outgoing)
				{
					long syncCount;
					if (!pushed.TryGetValue(record.Key, out syncCount)) continue;
					if (syncCount == 0) local.Remove(record.Key);
					else local[record.Key] = new Record(record.Key, record.Value, syncCount, record.IsDeleted, false);
				}
				// A change overtaken in the store is pulled again, as a conflict.
				if (pushed.Count == outgoing.Count) return true;
			}
		}

		private bool IsLive(string key)
		{
			Record record;
			return local.TryGetValue(key, out record) && !record.IsDeleted;
		}

		/// <summary>
		/// The identity changed to one with other data: only the local changes are kept, on no base,
		/// so a key the new identity has comes back as a conflict.
		/// </summary>
		private void ForgetSyncState()
		{
			local = local.Values.Where(r => r.Modified).ToDictionary(r => r.Key, r => new Record(r.Key, r.Value, 0, r.IsDeleted, true));
			unresolved.Clear();
		}
	}
}
