// Stands in for HOTween's callback delegates (Holoville.HOTween.Core.TweenDelegate).
namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent e);
	}
}
