// Stands in for Prime31's EtceteraAndroid: local notifications kept in a list and printed, and the mail composer printed.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		static readonly List<AndroidNotificationConfiguration> scheduled = new List<AndroidNotificationConfiguration>();
		static int nextId = 1;

		// The id is the one the configuration replaces, when it names one, else a new one.
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = config.cancelsNotificationId >= 0 ? config.cancelsNotificationId : nextId++;
			cancelNotification(id);
			config.id = id;
			scheduled.Add(config);
			Debug.Log("Notification " + id + " scheduled in " + config.secondsFromNow + " s: " + config.title + " | " + config.subtitle + " | " + config.tickerText);
			return id;
		}

		public static void cancelNotification(int notificationId)
		{
			if (scheduled.RemoveAll(c => c.id == notificationId) > 0)
				Debug.Log("Notification " + notificationId + " cancelled");
		}

		public static void cancelAllNotifications()
		{
			scheduled.Clear();
			Debug.Log("All notifications cancelled");
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			Debug.Log("Email to " + toAddress + ": " + subject + " | " + text);
		}
	}
}
