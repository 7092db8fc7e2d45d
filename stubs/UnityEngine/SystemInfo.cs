// Stand-in for UnityEngine.SystemInfo and DeviceType: a fixed stand-in handheld device.
namespace UnityEngine
{
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class SystemInfo
	{
		public static string deviceModel => "stand-in device";
		public static DeviceType deviceType => DeviceType.Handheld;
	}
}
