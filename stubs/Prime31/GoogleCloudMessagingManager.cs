// Stands in for Prime31's GoogleCloudMessagingManager events.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleCloudMessagingManager
	{
		public static event Action<Dictionary<string, object>> notificationReceivedEvent;
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;

		internal static void RegistrationSucceeded(string registrationId)
		{
			if (registrationSucceededEvent != null)
				registrationSucceededEvent(registrationId);
		}
	}
}
