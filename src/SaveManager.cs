/*
 * Keeps a player's save data in an Amazon Cognito Sync dataset named playerdata, signed in either
 * as an unauthenticated identity or with a Facebook token. InitWithFacebook or InitUnauth builds
 * the credentials and sync manager, opens the dataset, hooks its sync events and starts a first
 * sync. The first successful sync after each sign-in loads the stored record into DataManager.
 * SaveToDataset later writes the current data under one fixed key and syncs it. Conflicts go to
 * the remote record, and merged datasets are emptied and deleted before the local one syncs again.
 */
using System;
using UnityEngine;
using System.Collections;
using Amazon.CognitoIdentity;
using Amazon;
using Amazon.CognitoSync;
using Amazon.CognitoSync.SyncManager;
using System.Collections.Generic;
using Amazon.CognitoSync.SyncManager.Internal;

public class SaveManager : MonoBehaviour
{
    //cache globals
    private CognitoAWSCredentials credentials;
    private CognitoSyncManager syncManager;
    private Dataset dataSet;

	/// <summary>
	/// Set while merged datasets are being emptied; sync-success events are ignored until that work
	/// ends.
	/// </summary>
	private bool mergeInCourse;
    /// <summary>
    /// Becomes true once a dataset is opened and stays true after that; SaveToDataset does nothing
    /// until then.
    /// </summary>
    private bool isInitiated;
	/// <summary>
	/// Reset by every Init, so only the first successful sync after a sign-in reads the stored data
	/// into DataManager.
	/// </summary>
	private bool hasSynched;

    /// <summary>
    /// Raised only when that first sync finds at least one record and DataManager is initialized;
    /// an empty dataset never raises it.
    /// </summary>
    public Action SyncSuccessAction;
    public Action SyncFailAction;

    //Replace with your identity pool id
    public string IDENTITY_POOL_ID = "eu-west-1:00000000-0000-0000-0000-000000000000";
    /// <summary>
    /// Used for both the credentials and the sync client, so the identity pool and the dataset
    /// service are reached in the same region.
    /// </summary>
    public RegionEndpoint ENDPOINT = RegionEndpoint.EUWest1;

    public bool HasSynched
    {
        get { return hasSynched; }
    }

    public bool IsInitiated { get { return isInitiated; } }

    public void InitWithFacebook(string fbAccessToken)
    {
        try {
            Init("graph.facebook.com", fbAccessToken);
        }
        catch (Exception exception){
            Debug.LogException(exception);
        }
    }

    public string GetIdentityId()
    {
        // Reads the id from the credentials built in Init, so Init must have run first.
        return DatasetUtils.GetIdentityId(credentials);
    }

    public void Clear()
    {
        // Both fields are assigned only in Init, so calling this earlier throws.
        credentials.Clear();
        syncManager.WipeData();
    }

    public void InitUnauth()
    {
        try{
            // A null token skips AddLogin in Init, so the credentials stay an unauthenticated
            // identity.
            Init(null, null);
        }
        catch (Exception exception){
            Debug.LogException(exception);
        }
    }

    private void Init(string authProvider, string accessToken)
    {
        // A failing Init throws before isInitiated changes, and the two public callers catch and
        // log it.
        enabled = true;
        // Cleared before the new dataset is opened, so the coming first sync is treated as a fresh
        // load.
        hasSynched = false;

        //Make sure your IDENTITY_POOL_ID is not an empty string
        if (string.IsNullOrEmpty(IDENTITY_POOL_ID)){
            throw new NotSupportedException("Please setup your the identity pool id in SceneController");
        }

        //Initial the Amazon CognitoSync
        credentials = new CognitoAWSCredentials(IDENTITY_POOL_ID, ENDPOINT);

        if (accessToken != null)
            credentials.AddLogin(authProvider, accessToken);

        syncManager = new CognitoSyncManager(credentials, new AmazonCognitoSyncConfig { 
            RegionEndpoint = ENDPOINT 
        }); 


        //Initialize the dataset
        InitializePlayerDataset();
    }

    /// <summary>
    /// Needs the sync manager from Init. It marks the manager as initiated before starting the
    /// sync, so a save made while that first sync is running is allowed.
    /// </summary>
    public void  InitializePlayerDataset()
    {
        //Open Or Create the dataset
        dataSet = syncManager.OpenOrCreateDataset("playerdata");

        //Setting Save values event
        dataSet.OnSyncSuccess += HandleSyncSuccess;
        dataSet.OnSyncFailure += HandleSyncFailure;
        // These three callbacks are assigned, so each replaces any earlier handler instead of
        // adding to it.
        dataSet.OnSyncConflict = HandleSyncConflict;                                                                           
        dataSet.OnDatasetMerged = HandleDatasetMerged;
        dataSet.OnDatasetDeleted = HandleDatasetDeleted;

		isInitiated = true;

        LoadFromDataset();
    }

    void FacebookLoginCallback(FBResult result)
    {
        // Adds the Facebook token to the current credentials and syncs again, but only when the
        // login went through.
        if (FB.IsLoggedIn == true){
            //Add Facebook's access token in login
            credentials.AddLogin("graph.facebook.com", FB.AccessToken); 

            //Perform AWS Action
            LoadFromDataset();
        }
    }

    void LoadFromDataset()
    {
        dataSet.Synchronize();
    }
    /// <summary>
    /// Returns the same key on every call, so each save overwrites one record instead of adding new
    /// ones.
    /// </summary>
    private string GetRecordKey()
    {
		return "00000";
    }

    public void SaveToDataset()
    {
		if (isInitiated){
			string toSave = DataManager.Instance.getPlayerDataToString ();
			dataSet.Put (GetRecordKey (), toSave);
			dataSet.Synchronize ();

			// Runs as soon as the sync has been started, not when it succeeds.
			DataManager.Instance.ResetLocalChange ();
		}
    }

    #region Sync_Items_Event_Methods

	void HandleSyncSuccess(object sender, SyncSuccessEvent e)
	{
		if (mergeInCourse)
			return;
		
		Dataset dataset = sender as Dataset;
		// Later successes after the first one change nothing here; they only confirm that saves
		// reached the server.
		if (isInitiated && !hasSynched) {
			hasSynched = true;
			IDictionary<string, string> records = dataset.GetAll ();
			if (records.Count > 0 && DataManager.Instance.Initialized) {
				string[] arr = new string[records.Count];
				records.Values.CopyTo (arr, 0);
				// Reads only the first value copied from the records; with every save under one
				// key, that is the single stored record.
				DataManager.Instance.readPlayerDataFromString (arr [0]);
				if (SyncSuccessAction != null)
					SyncSuccessAction.Invoke ();
			}
		}
	}

    private bool HandleDatasetDeleted(Dataset dataset)
    {
        // Always returns true for a dataset deleted on the server.
        return true;
    }

    private bool HandleDatasetMerged(Dataset localDataset, List<string> mergedDatasetNames)
    {
		// A second merge report while one is running returns false and starts no further work.
		if (mergeInCourse) {
			return false;
		}
		mergeInCourse = true;

        foreach (string datasetName in mergedDatasetNames) {
            Dataset remoteDataset = syncManager.OpenOrCreateDataset(datasetName);
            // Declared as null first so the lambda can refer to itself and unsubscribe after its
            // first run.
            EventHandler<SyncSuccessEvent> lambda = null;
            lambda = (sender, e) => {
                // After the remote dataset's first sync, its record is removed and the dataset
                // deleted. That is then pushed with one more sync, whose success clears
                // mergeInCourse and resyncs the local dataset. With several names, whichever
                // dataset finishes first clears the flag.
                remoteDataset.Remove(GetRecordKey());
                remoteDataset.Delete();
                remoteDataset.OnSyncSuccess -= lambda;

                remoteDataset.OnSyncSuccess += (s2, e2) => {
                    mergeInCourse = false;
                    localDataset.Synchronize();
                };
                remoteDataset.Synchronize();
            };
            remoteDataset.OnSyncSuccess += lambda;
            remoteDataset.Synchronize();
        }
        return true;
    }

    private bool HandleSyncConflict(Dataset dataset, List<SyncConflict> conflicts)
    {
        List<Record> resolveRecordList = new List<Record>();
        foreach (SyncConflict conflict in conflicts)
        {
            // Every conflict is settled by taking the server's record, so local edits that clash
            // with it are dropped.
            resolveRecordList.Add(conflict.ResolveWithRemoteRecord());
        }
        dataset.Resolve(resolveRecordList);

        return true;
    }

    void HandleSyncFailure(object sender, SyncFailureEvent e)
    {
        // A failure before this sign-in has synced once wipes credentials and local data, so the
        // next sign-in starts fresh. A later one, such as a lost connection, keeps both, and the
        // next sync pushes what is still local.
        if (!hasSynched)
            Clear ();

        if (SyncFailAction != null)
            SyncFailAction.Invoke ();
    } 
    #endregion
}
