// Cloud save stand-in (Amazon Cognito Sync records, conflicts and sync events): plain values
// handed out by Dataset.
using System;

namespace Amazon.CognitoSync.SyncManager
{
	/// <summary>
	/// A copy of one record; a deleted record has no value.
	/// </summary>
	public sealed class Record
	{
		internal Record(string key, string value, long syncCount, bool isDeleted, bool modified)
		{
			Key = key;
			Value = isDeleted ? null : value;
			SyncCount = syncCount;
			IsDeleted = isDeleted;
			Modified = modified;
		}

		public string Key { get; private set; }
		public string Value { get; private set; }

		/// <summary>
		/// The store's sync count of the record this copy is based on; 0 if it never was in the
		/// store.
		/// </summary>
		public long SyncCount { get; private set; }
		public bool IsDeleted { get; private set; }

		/// <summary>
		/// Changed locally since it was based on the store.
		/// </summary>
		internal bool Modified { get; private set; }
	}

	/// <summary>
	/// A key changed both in the store and locally since the last sync.
	/// </summary>
	public sealed class SyncConflict
	{
		internal readonly Record remoteRecord;

		internal SyncConflict(Record remoteRecord)
		{
			this.remoteRecord = remoteRecord;
		}

		internal string Key { get { return remoteRecord.Key; } }

		public Record ResolveWithRemoteRecord() { return remoteRecord; }
	}

	public class SyncSuccessEvent : EventArgs
	{
		internal SyncSuccessEvent() { }
	}

	public class SyncFailureEvent : EventArgs
	{
		internal SyncFailureEvent() { }
	}
}
