/*
 * Schedules and cancels Android local notifications through EtceteraAndroid and registers for
 * Google Cloud Messaging, as a lazily created singleton. Construction reloads the ids of earlier
 * scheduled notifications from PlayerPrefs, then subscribes to the plugin events.
 * AddLocalNofifications cancels everything already scheduled. It then schedules energy,
 * special-offer, timed-gift and come-back reminders from DataManager state, and saves each new id
 * so a later run can cancel it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using I2.Loc;
using Ixtefen;


	public class NotificationManager
	{
		/// <summary>
		/// Ids must load first, because ClearLocalNotifications iterates notificationIds without a
		/// null check.
		/// </summary>
		public NotificationManager()
		{
			LoadNotificationIds();
			RegisterEvents();
		}
		
		const string gcmSenderId = "YOUR_GCM_SENDER_ID";
		
		/// <summary>
		/// Fixed ids passed as cancelsNotificationId per kind: energy uses 4500, special packs 4700
		/// and timed gifts 4800, while the come-back reminders use the literals 4501 to 4503.
		/// </summary>
		const int defaultNotificationStartIndex      = 4500;
		const int specialPackNotificationStartIndex  = 4700;
		const int timedGiftNotificationStartIndex    = 4800;
		
		#region Singleton

		static NotificationManager _instance = null;
		static readonly System.Object padlock = new object();
		/// <summary>
		/// Built under a lock so that concurrent first calls create only one instance; each
		/// construction subscribes the plugin handlers again.
		/// </summary>
		public static NotificationManager Instance
		{
			get
			{
				lock (padlock)
				{
					if (_instance == null)
					{
						_instance = new NotificationManager();
					}
					return _instance;
				}
			}
		}
		#endregion

		#region Remote Notifications
		bool _remoteNotificationRegisteredOnce = false;
		#region Public Remote Functions
		/// <summary>
		/// Starts registration with the sender id, asks the plugin to check for pending
		/// notifications and marks DataManager; the outcome arrives later through the registration
		/// events.
		/// </summary>
		public void RegisterRemoteNotification()
		{	
			GoogleCloudMessaging.register(gcmSenderId);
			GoogleCloudMessaging.checkForNotifications();
			
			DataManager.Instance.remoteNotificationRegisteredOnce = true;
		}
		
		public void UnregisterRemoteNotifications()
		{
			GoogleCloudMessaging.unRegister();
		}
		
		public void CancelAllRemoteNotifications()
		{
			GoogleCloudMessaging.cancelAll();
		}
		
		public int GetBadgeCount()
		{
			return 0;
		}
		
		public void SetBadgeCount(int count)
		{
		}

		#endregion
		#region Private Remote Functions
		bool remoteNotificationRegistedOnce       
		{
			get
			{
				return _remoteNotificationRegisteredOnce;
			}
		}
		#endregion
		#endregion
		
		#region Local Notifications
		List<int> notificationIds;
		string notificationIdsKey = "NotificationIds";
		
		#region Public Local Functions
		/// <summary>
		/// Rebuilds the whole schedule, so repeated calls do not stack duplicates. Energy, offer
		/// and gift reminders also need user data, while the come-back reminders need only the
		/// reminder setting.
		/// </summary>
		public void AddLocalNofifications()
		{
			ClearLocalNotifications();
			
			DataManager dm = DataManager.Instance;;
			if (dm.isReminderNotificationsEnabled && dm.userData != null)
			{
				long now = Ixtefen.Utils.GetGMTInSeconds();

				// Energy Notification
				InGameItem energyItem = dm.energyItem;
				if (energyItem != null)
				{				
					InGameItemSettings energyItemSettings = energyItem.settings;
					
					int currentEnergyCount = energyItem.count;
					int maxEnergyCount = energyItemSettings.timeCost.maxAutoFillCount;
					int minEnergyCount = dm.energySettings.minEnergyCountForCallBackNotification;
					
					bool callBackgroundNotification = false;
					// With a threshold below the cap, notify at or under the threshold: with
					// threshold 2 and cap 5, count 2 notifies and count 3 does not. Otherwise,
					// notify whenever energy is below the cap.
					if (minEnergyCount < maxEnergyCount)
					{
						if (currentEnergyCount <= minEnergyCount)
						{
							callBackgroundNotification = true;
						}
					}
					else
					{
						if (currentEnergyCount < maxEnergyCount)
						{
							callBackgroundNotification = true;
						}
					}
				
					if (callBackgroundNotification)
					{
						// Refill start plus one interval per missing unit, minus now. With a start
						// 100 seconds ago, interval 300, cap 5 and count 3, this gives -100 + 600
						// = 500 seconds.
						long seconds = energyItem.fillStartTime + energyItemSettings.timeCost.amount*(maxEnergyCount - currentEnergyCount) - now;
						if (seconds > 0)
						{
							AddLocalNotification(EnergyFullText(), DateTime.Now.AddSeconds(seconds), defaultNotificationStartIndex);
						}
					}
				}
				
				// Special Pack Stay Notification
				List<SpecialOfferData> sod = dm.storeOfferManager.GetSpecialOffers(false);
				if (sod != null)
				{
					foreach (SpecialOfferData data in sod)
					{
						if (data.status == SpecialOfferData.SpecialOfferStatus.Running)
						{
							// Only offers with more than an hour left get a reminder, fired an
							// hour before endTime: 5400 seconds left schedules it in 1800 seconds,
							// with text saying 60 minutes.
							long seconds = data.endTime - now;
							if (seconds > 3600)
							{
								AddLocalNotification(SpecialPackNotificationText(60), DateTime.Now.AddSeconds(seconds-3600), specialPackNotificationStartIndex);
							}
						}
					}
				}
				
				// Timed Gift Notification
				RewardManager rm = dm.rewardManager;
				List<TimedRewardStatusData> trd = rm.timedRewardsStatus; 
				if (trd != null)
				{
					foreach (TimedRewardStatusData data in trd)
					{
						if (data.status == TimedRewardStatusData.TimedRewardStatus.Running)
						{
							TimedRewardData trewd = rm.FindRawTimedLevelRewardData(data.id);
							
							// The reward ends at its start plus the raw duration, and the reminder
							// fires an hour earlier, which is why TimedGiftText gets 1 hour.
							long rewardEndTime = data.startTime + trewd.duration;
							long seconds = rewardEndTime - now;
							
							if (seconds > 3600)
							{
								// Levels still to clear in the main set for the reward's mode:
								// reward level 12 with level 9 finished gives 3. At 0 or less, no
								// reminder is sent.
								int levelDiff = trewd.level - dm.GetLastFinishedLevel(Level.mainLevelSetName, trewd.levelMode);
								if (levelDiff > 0)
								{
									AddLocalNotification(TimedGiftText(1, levelDiff), DateTime.Now.AddSeconds(seconds-3600), timedGiftNotificationStartIndex);
								}
							}
						}
					}
				}
			}

			// Random Notification
			if (dm.isReminderNotificationsEnabled)
			{
				// Int Range excludes the upper bound, so random is 0 to 2. The index wraps modulo
				// five, so random 2 gives COME_BACK_4, COME_BACK_5, then COME_BACK_1.
				int random = UnityEngine.Random.Range(0, 3);
				AddLocalNotification(RandomNotificationText(random + 1), DateTime.Now.AddDays(2), 4501);
				AddLocalNotification(RandomNotificationText(random + 2), DateTime.Now.AddDays(7), 4502);
				AddLocalNotification(RandomNotificationText(random + 3), DateTime.Now.AddMonths(1), 4503);
			}

			SaveNotificationIds();
			
		}
		
		/// <summary>
		/// Uses the plugin's cancel-all and also cancels each stored id, then empties the list and
		/// persists it as an empty string.
		/// </summary>
		public void ClearLocalNotifications()
		{
			EtceteraAndroid.cancelAllNotifications();
			for (int i = 0; i < notificationIds.Count; i++)
			{
				EtceteraAndroid.cancelNotification(notificationIds[i]);
			}
			ClearAllNotificationIds();
			SaveNotificationIds();
		}
		
		public void ClearRemoteNotifications()
		{
			SetBadgeCount(0);
			CancelAllRemoteNotifications();
		}
		#endregion
		#region Private Local Functions
		void AddLocalNotification(string alertBody, DateTime fireDate, int notificationId)
		{
			// The plugin takes a delay rather than a date, so the fire time is turned back into
			// seconds from now, truncated to whole seconds.
			AndroidNotificationConfiguration c = new AndroidNotificationConfiguration( (long)(fireDate.Subtract(DateTime.Now).TotalSeconds), BundleInfo.productName, alertBody, BundleInfo.productName );
			c.cancelsNotificationId = notificationId;
			c.smallIcon = "notification_icon";
			c.color = 693462;
			
			// The id returned by the plugin, not the fixed id passed in, is the one stored and
			// later cancelled.
			int locNotificationId = EtceteraAndroid.scheduleNotification( c );
			notificationIds.Add(locNotificationId);
		}
		
		void LoadNotificationIds()
		{
			notificationIds = new List<int>();
			string savedNotificationIds = PlayerPrefs.GetString(notificationIdsKey);
			if (!String.IsNullOrEmpty(savedNotificationIds))
			{
				int[] ids = Utils.ConvertToIntArray(savedNotificationIds);
				if (ids != null)
				{
					for (int i = 0; i < ids.Length; i++)
					{
						notificationIds.Add(ids[i]);
					}
				}
			}
		}
		
		void SaveNotificationIds()
		{
			string savedNotificationIds = String.Empty;
			// A null or empty list is saved as an empty string, which LoadNotificationIds reads
			// back as no ids.
			if (notificationIds != null && notificationIds.Count > 0)
			{
				savedNotificationIds = Utils.ConvertToString(notificationIds.ToArray());
			}
			PlayerPrefs.SetString(notificationIdsKey, savedNotificationIds);
		}
		
		void ClearAllNotificationIds()
		{
			if (notificationIds == null)
			{
				return;
			}
			notificationIds.Clear();
		}

		static string EnergyFullText()
		{
			return LocalizationManager.GetTermTranslation("NOTIFICATION/ENERGY_FULL");
		}

		static string RoadblockUnlockedText(LevelMode levelMode)
		{
			string term = levelMode == LevelMode.Casual ? "NOTIFICATION/ROADBLOCK_UNLOCKED" : "NOTIFICATION/NINJA_ROADBLOCK_UNLOCKED";
			return LocalizationManager.GetTermTranslation(term);
		}
		
		private static string RandomNotificationText(int index)
		{
			string[] termNames = new string[] {"NOTIFICATION/COME_BACK_1", "NOTIFICATION/COME_BACK_2", "NOTIFICATION/COME_BACK_3", "NOTIFICATION/COME_BACK_4", "NOTIFICATION/COME_BACK_5"};
			return LocalizationManager.GetTermTranslation(termNames[index%termNames.Length]);
		}
		
		static string SpecialPackNotificationText(int minutes)
		{
			string[] termNames = new string[] {"NOTIFICATION/STARTERPACK_X_MINUTES_1", "NOTIFICATION/STARTERPACK_X_MINUTES_2", "NOTIFICATION/STARTERPACK_X_MINUTES_3", "NOTIFICATION/STARTERPACK_X_MINUTES_4"};
			// Picks one of the four terms at random and fills its first placeholder with the
			// minute count.
			return string.Format(LocalizationManager.GetTermTranslation(termNames[UnityEngine.Random.Range(0, termNames.Length)]), minutes);
		}
		
		static string TimedGiftText(int hours, int leftLevel)
		{
			string[] termNames = new string[] {"NOTIFICATION/TIMED_GIFT_X_HOURS_Y_LEVELS_1"};
			return string.Format(LocalizationManager.GetTermTranslation(termNames[UnityEngine.Random.Range(0, termNames.Length)]), hours, leftLevel);
		}
		#endregion
		#endregion
		
		#region Delegates
		void OnRemoteRegistrationSucceeded(string registrationId)
		{
			Debug.Log("RemoteRegistrationSucceeded: " + registrationId);
			
			GSManager.Instance.RegisterPushId(registrationId);
		}
		
		void OnRemoteRegistrationFailed(string error)
		{
			Debug.Log("RemoteRegistrationFailed: " + error);
		}
		
		void OnRemoteNotificationReceived(Dictionary<string, object> notifications)
		{
			Debug.Log("RemoteNotificationReceived: " + notifications);
		}
		
		void OnLocalNotificationReceived(string extraData)
		{
			Debug.Log("LocalNotificationReceived: " + extraData);
		}
	
		#region Prime31
		void OnCoreRemoteRegistrationSucceeded(string registrationId)
		{
			OnRemoteRegistrationSucceeded(registrationId);
		}
		
		void OnCoreRemoteRegistrationFailed(string error)
		{
			OnRemoteRegistrationFailed(error);
		}
		
		void OnCoreRemoteNotificationReceived(Dictionary<string, object> dict)
		{
			OnRemoteNotificationReceived(dict);
		}
		
		void OnCoreLocalNotificationReceiventEvent(string extraData)
		{
			OnLocalNotificationReceived(extraData);
		}
		#endregion
		
		void RegisterEvents()
		{
			// listen for registration events
			
			// Google Cloud Service for Android
			GoogleCloudMessagingManager.notificationReceivedEvent += OnCoreRemoteNotificationReceived;
			GoogleCloudMessagingManager.registrationSucceededEvent += OnCoreRemoteRegistrationSucceeded;
			GoogleCloudMessagingManager.registrationFailedEvent += OnCoreRemoteRegistrationFailed;
			EtceteraAndroidManager.notificationReceivedEvent += OnCoreLocalNotificationReceiventEvent;
		}
		#endregion
	}
