// Stands in for the ad network SDK (rewarded videos and interstitials): an ad is always there, shows at once and is watched to its end.
using System;
using System.Collections.Generic;

namespace Ads
{
	public static class AdNetwork
	{
		static readonly HashSet<string> cachedInterstitials = new HashSet<string>();

		public static bool IsRewardedVideoAvailable
		{
			get { return true; }
		}

		// The callback hears whether the video was watched to its end.
		public static void ShowRewardedVideo(Action<bool> onClosed)
		{
			Console.WriteLine("[ads] rewarded video shown, watched to its end");
			onClosed(true);
		}

		public static void CacheInterstitial(string location)
		{
			cachedInterstitials.Add(location);
		}

		public static bool IsInterstitialAvailable(string location)
		{
			return cachedInterstitials.Contains(location);
		}

		// Shows the interstitial cached for the location; the next one is cached again as it closes.
		public static void ShowInterstitial(string location, Action onClosed)
		{
			Console.WriteLine("[ads] interstitial shown at " + location);
			if (onClosed != null)
			{
				onClosed();
			}
		}
	}
}
