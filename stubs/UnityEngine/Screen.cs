// Stands in for UnityEngine.Screen: the screen size the host sets (default 720x1280).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 720;
		public static int height { get; internal set; } = 1280;
	}
}
