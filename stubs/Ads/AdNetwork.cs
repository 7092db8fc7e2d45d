// Stands in for the ad network SDK (rewarded videos and interstitials): an ad is always there, shows at once and is watched to its end;
// a rewarded video shown is used up and the next one loads as it closes.
using System;
using System.Collections.Generic;

namespace Ads
{
	public static class AdNetwork
	{
		static readonly HashSet<string> cachedInterstitials = new HashSet<string>();
		static bool rewardedVideoLoaded = true;

		// Raised when the rewarded video's availability changes.
		public static event Action RewardedVideoAvailabilityChanged;

		public static bool IsRewardedVideoAvailable
		{
			get { return rewardedVideoLoaded; }
		}

		// The callback hears whether the video was watched to its end.
		public static void ShowRewardedVideo(Action<bool> onClosed)
		{
			Console.WriteLine("[ads] rewarded video shown, watched to its end");
			SetRewardedVideoLoaded(false);
			onClosed(true);
			SetRewardedVideoLoaded(true);
		}

		static void SetRewardedVideoLoaded(bool loaded)
		{
			rewardedVideoLoaded = loaded;
			if (RewardedVideoAvailabilityChanged != null)
			{
				RewardedVideoAvailabilityChanged();
			}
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
