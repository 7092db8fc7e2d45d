// Stand-in for UnityEngine.GUI (immediate-mode debug buttons): no pointer reaches it, so a button is never pressed.
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
	}
}
