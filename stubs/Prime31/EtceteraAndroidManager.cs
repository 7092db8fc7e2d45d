// Stands in for Prime31's EtceteraAndroidManager events; no device here delivers a local notification.
using System;

namespace Prime31
{
	public static class EtceteraAndroidManager
	{
		public static event Action<string> notificationReceivedEvent;
	}
}
