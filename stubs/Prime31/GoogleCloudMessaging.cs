// Stands in for Prime31's GoogleCloudMessaging: registering gives a local push id at once.
using System;
using UnityEngine;

namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		static string registrationId;

		public static void register(string gcmSenderId)
		{
			if (registrationId == null)
				registrationId = "local-" + Guid.NewGuid().ToString("N");
			Debug.Log("Push registration for sender " + gcmSenderId + ": " + registrationId);
			GoogleCloudMessagingManager.RegistrationSucceeded(registrationId);
		}

		// No push message waits on this device.
		public static void checkForNotifications() { }

		public static void unRegister()
		{
			registrationId = null;
			Debug.Log("Push unregistered");
		}

		public static void cancelAll()
		{
			Debug.Log("Push notifications cancelled");
		}
	}
}
