// Stands in for HOTween's TweenEvent: the data a callback with parameters gets.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		public readonly object[] parms;

		internal TweenEvent(object[] parms)
		{
			this.parms = parms;
		}
	}
}
