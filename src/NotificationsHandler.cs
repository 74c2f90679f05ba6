/*
 * Schedules and cancels lives and wheel-spin reminders through an Android native plugin, and does
 * nothing on other platforms. One instance persists across scene loads. When the app loses focus,
 * it reads counts and timestamps from DataManager, works out how long until lives or spins refill,
 * and schedules reminders with those delays. When focus returns, it cancels every pending
 * reminder. All of this is skipped unless DataManager reports the notification flag.
 */
using UnityEngine;

public class NotificationsHandler : MonoBehaviour
{
	static NotificationsHandler instance;

	AndroidNativeObjectInt androidNative;

	void Awake()
	{
		// The first instance becomes the shared one and persists across scenes; later copies
		// destroy themselves and return early, so they never create a plugin object.
		if (instance == null) 
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
			return;
		}

		// The plugin wrapper is created only on Android, which is why each public method repeats
		// the same platform check before using it.
		if(Application.platform == RuntimePlatform.Android)
			androidNative = new AndroidNativeObjectInt(string.Empty,
                                                       "notifications.zenderio.com.notificationservice.NotificationHandler");
	}

	public void SendLivesNotificationAfter(long period)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			androidNative.Plugin.Call("scheduleLifeNotificationAfter", new object[] { period });
		}
    }

	public void SendSpinsNotificationAfter(long period)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			androidNative.Plugin.Call("scheduleWheelNotificationAfter", new object[] { period });
		}
    }

	public void CancelLivesNotifications()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			androidNative.Plugin.Call("cancelLivesNotifications");
		}
	}

	public void CancelSpinsNotifications()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			androidNative.Plugin.Call("cancelSpinsNotifications");
		}
	}

	public void CancelAllNotifications()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			androidNative.Plugin.Call("cancelAllNotifications");
		}
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

	public void CheckNotifications()
	{
		if (DataManager.Instance != null && DataManager.Instance.Initialized)
		{
			int count;
			int spinTime, livesTime;
			bool overflow;

			DataManager.Instance.CheckAddWheelSpin(out count, out spinTime, out overflow);
			DataManager.Instance.CheckAddLives(out count, out livesTime, out overflow);

			// Compute difference from now to lastLostTime
			int now = DataManager.Instance.GetCurrentTime();
			livesTime = now - DataManager.Instance.PlayerData.LostLiveTime;


			// Calculate how many lives can be added right now
			int countReceivableLives = DataManager.Instance.MaxLives - DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount;

			// Notify when next life will be possible to add
			if (DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount == 0)
			{
				// Because Amount is zero here, countReceivableLives equals MaxLives. Example: with
				// a 600-second countdown and livesTime 1450, residual is 250, giving 350 seconds
				// to the next life plus 600 for each further one; with MaxLives 5 that is 2750,
				// sent as 2750000.
				int residual = (int)Mathf.Floor(livesTime % DataManager.Instance.MaxLivesCountDownSecs);
				int notificationPeriod = (DataManager.Instance.MaxLivesCountDownSecs - residual)
					+ ((countReceivableLives - 1) * DataManager.Instance.MaxLivesCountDownSecs);

				SendLivesNotificationAfter(notificationPeriod * 1000);
			}

			// Compute difference from now to lastWheelTime
			livesTime = now - DataManager.Instance.GetLastWheelTime();


			// Calculate how many spins can be added right now
			countReceivableLives = DataManager.Instance.MaxWheelSpins - DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.WheelSpin].Amount;

			// Spins are scheduled whenever they are below the maximum, unlike lives, which are
			// scheduled only once they reach zero.
			if (countReceivableLives > 0)
			{
				int residual = (int)Mathf.Floor(livesTime % DataManager.Instance.MaxWheelSpinsCountDownSecs);
				int notificationPeriod = (DataManager.Instance.MaxWheelSpinsCountDownSecs - residual)
					+ ((countReceivableLives - 1) * DataManager.Instance.MaxWheelSpinsCountDownSecs);

				SendSpinsNotificationAfter(notificationPeriod * 1000);
			}
		}
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// Losing focus schedules reminders from the current state, and regaining focus clears
		// them, so none fire while the game is in front.
		if (DataManager.HasNotificationFlag())
		{
			if (focusStatus)
			{
				CancelAllNotifications();
			}
			else
			{
				CheckNotifications();
			}
		}
	}
}
