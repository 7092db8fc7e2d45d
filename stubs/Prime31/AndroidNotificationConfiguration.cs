// Stands in for Prime31's AndroidNotificationConfiguration: one local notification's settings.
namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		internal readonly long secondsFromNow;
		internal readonly string title, subtitle, tickerText;
		internal int id;
		public int cancelsNotificationId = -1;
		public string smallIcon;
		public int color;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}
}
