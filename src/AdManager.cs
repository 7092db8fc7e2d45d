/*
 * Rewarded videos and interstitials through the ad network. Where and how often an interstitial
 * may show comes from the session data the server sends (SessionDataManager); an ad location's
 * interstitial is cached once the session data names the location. Rewarded videos are shown on
 * the player's request, and their start and end are told to whoever listens.
 */
using System;
using Ads;

public class AdManager
{
	public enum AdLocation
	{
		Map,
		LevelComplete,
		LevelQuit,
		LevelFail
	}

	public enum RewardedVideoStatus
	{
		Finished,
		Failed
	}

	public enum RewardedVideoWatchStatus
	{
		Complete,
		Incomplete
	}

	public delegate void RewardedVideoStatusChangedDelegate(bool ready);
	public static event RewardedVideoStatusChangedDelegate OnRewardedVideoStatusChanged;

	public delegate void RewardedVideoStartDelegate();
	public static event RewardedVideoStartDelegate OnRewardedVideoStart;

	public delegate void RewardedVideoDidFinishDelegate(RewardedVideoStatus status, RewardedVideoWatchStatus watchStatus);
	public static event RewardedVideoDidFinishDelegate OnRewardedVideoDidFinish;

	private static AdManager _instance;

	public static AdManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AdManager();
				_instance.Init();
			}
			return _instance;
		}
	}

	private int _interstitialImpressions;
	private bool _wasRewardedVideoReady;

	// Interstitials shown in this session.
	public int interstitialImpressions
	{
		get { return _interstitialImpressions; }
	}

	public bool isRewardedVideoReady
	{
		get { return AdNetwork.IsRewardedVideoAvailable; }
	}

	private void Init()
	{
		_wasRewardedVideoReady = isRewardedVideoReady;
		AdNetwork.RewardedVideoAvailabilityChanged += UpdateRewardedVideoStatus;
		GSEventManager.OnAdsChanged += CacheInterstitials;
		CacheInterstitials();
	}

	public void ShowRewardedVideo(Action<RewardedVideoStatus, RewardedVideoWatchStatus> finishCallback)
	{
		if (!isRewardedVideoReady)
		{
			RewardedVideoDidFinish(finishCallback, RewardedVideoStatus.Failed, RewardedVideoWatchStatus.Incomplete);
			return;
		}

		if (OnRewardedVideoStart != null)
		{
			OnRewardedVideoStart();
		}
		AdNetwork.ShowRewardedVideo(watchedToEnd =>
		{
			RewardedVideoDidFinish(finishCallback, RewardedVideoStatus.Finished, watchedToEnd ? RewardedVideoWatchStatus.Complete : RewardedVideoWatchStatus.Incomplete);
		});
	}

	private void RewardedVideoDidFinish(Action<RewardedVideoStatus, RewardedVideoWatchStatus> finishCallback, RewardedVideoStatus status, RewardedVideoWatchStatus watchStatus)
	{
		if (finishCallback != null)
		{
			finishCallback(status, watchStatus);
		}
		if (OnRewardedVideoDidFinish != null)
		{
			OnRewardedVideoDidFinish(status, watchStatus);
		}
	}

	private void UpdateRewardedVideoStatus()
	{
		bool ready = isRewardedVideoReady;
		if (ready != _wasRewardedVideoReady)
		{
			_wasRewardedVideoReady = ready;
			if (OnRewardedVideoStatusChanged != null)
			{
				OnRewardedVideoStatusChanged(ready);
			}
		}
	}

	// Each call counts as one chance to show an ad in the location (see SessionDataManager).
	public bool ShouldShowAdInLocation(AdLocation location)
	{
		string locationName = location.ToString();
		return SessionDataManager.Instance.ShouldShowAdInLocation(locationName) && AdNetwork.IsInterstitialAvailable(locationName);
	}

	// The callback runs when the ad closes, or at once when there is none to show.
	public void ShowAdInLocation(AdLocation location, Action closedCallback)
	{
		string locationName = location.ToString();
		if (!AdNetwork.IsInterstitialAvailable(locationName))
		{
			if (closedCallback != null)
			{
				closedCallback();
			}
			return;
		}

		SessionDataManager.Instance.DidShowAdInLocation(locationName);
		_interstitialImpressions++;
		AdNetwork.ShowInterstitial(locationName, closedCallback);
	}

	private void CacheInterstitials()
	{
		SessionDataManager sessionDataManager = SessionDataManager.Instance;
		foreach (AdLocation location in Enum.GetValues(typeof(AdLocation)))
		{
			string locationName = location.ToString();
			if (sessionDataManager.ShouldCallInitialCacheForAdLocation(locationName))
			{
				AdNetwork.CacheInterstitial(locationName);
				sessionDataManager.DidCallInitialCacheForAdLocation(locationName);
			}
		}
	}
}
