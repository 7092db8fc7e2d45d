/*
 * Drives the save-me offer shown during a level, built on GameHelperContent's purchase popup. Init
 * picks a title from the offer reason and enlarges the button hit areas. It decides through a
 * chain of settings gates whether a rewarded-video button appears beside the purchase button, then
 * reports the offer and hands the texts to the base Init. The reason, cost, affordability and
 * video flag captured in Init are reused by every result report. Each outcome reports its own
 * result string and notifies the game controller: a completed video, a purchase or a dismissal.
 */
using UnityEngine;
using System;

public class SaveMeContent : GameHelperContent {
	private AdManager adManager;

	/// <summary>
	/// Captured once in Init so the shown report and the later result report carry the same values.
	/// </summary>
	int hardCoinCost;
	bool hasEnoughCoin;
	bool isRewardedVideoActive;
	SaveMe.SaveMeOfferReason offerReason;

	[Header("Linked Objects - Save Me")]
	public StandardButton rewardVideoButton;
	
	protected override void Awake() {
		base.Awake();
		adManager = AdManager.Instance;
	}

	public void Init(GameController gameCtrl, SaveMe.SaveMeOfferReason anOfferReason) {
		offerReason = anOfferReason;
		LevelStats stats = gameCtrl.levelStats;
		stats.SaveMePopupOpened();
		
		// Any other offer reason leaves the title null.
		string title = null;
		if (offerReason == SaveMe.SaveMeOfferReason.Percentage) {
			title = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SO_CLOSE");
		} else if (offerReason == SaveMe.SaveMeOfferReason.BoosterUsed) {
			title = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/TITLE_BOOSTER_USED");
		} else if (offerReason == SaveMe.SaveMeOfferReason.LevelTime) {
			title = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/TITLE_LEVEL_TIME");
		}

		string purchaseTitle = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
		string purchaseSecondaryButtonTitle = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SKIP");

		// Enlarges the hit area only; for example, a 2 by 1 collider becomes 2.5 by 1.8.
		Vector3 scale;
		Vector2 scaleMultipler = new Vector2(1.25f, 1.8f);
		BoxCollider2D purchaseButtonCollider = purchaseButton.GetComponent<BoxCollider2D>();
		scale = purchaseButtonCollider.size;
		scale.x *= scaleMultipler.x;
		scale.y *= scaleMultipler.y;
		purchaseButtonCollider.size = scale;
		
		if (ShouldShowRewardVideoButton(gameCtrl.leftPercent, stats.saveMeAppearCountBeforeLevelFailOrComplete)) {
			rewardVideoButton.gameObject.SetActive(true);
			rewardVideoButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/BUTTON_REWARD_VIDEO"));

			BoxCollider2D rewardVideButtonCollider = rewardVideoButton.GetComponent<BoxCollider2D>();
			scale = rewardVideButtonCollider.size;
			scale.x *= scaleMultipler.x;
			scale.y *= scaleMultipler.y;
			rewardVideButtonCollider.size = scale;

			// With the video button shown, the two buttons sit side by side at the same height:
			// purchase at x 1.4 and video at x -1.4.
			Vector3 pos = purchaseButton.transform.localPosition;
			pos.x = 1.4f;
			purchaseButton.transform.localPosition = pos;
			pos.x *= -1;
			rewardVideoButton.transform.localPosition = pos;

			LogRewardVideoEvent("ButtonAppear");
			isRewardedVideoActive = true;
		} else {
			rewardVideoButton.gameObject.SetActive(false);
			// "VideoNotReady" is logged only when the ad is missing. A button hidden by the caps
			// or the chance roll logs nothing.
			if (!adManager.isRewardedVideoReady) {
				LogRewardVideoEvent("VideoNotReady");
			}
			isRewardedVideoActive = false;
		}

		InGameItemCost cost = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()).settings.cost;
		hardCoinCost = cost.cost;
		// A soft-coin cost never counts as affordable. For a hard cost of 10, a balance of exactly
		// 10 is enough.
		hasEnoughCoin = cost.coinType == CoinType.Hard && dataManager.hardCoin >= hardCoinCost;
		GSManager.Instance.SaveMeOfferShow(
			offerReason.ToString(),
			gameCtrl.leftPercent,
			hasEnoughCoin,
			hardCoinCost,
			isRewardedVideoActive,
			stats.levelFailByCollideCount,
			stats.levelTime,
			gameCtrl.levelMode.ToString(),
			gameCtrl.level
		);

		Init(gameCtrl, title, purchaseTitle, purchaseSecondaryButtonTitle, InGameItemKeys.GetSaveMeKey(), false);
	}
	
	/// <summary>
	/// Each gate passes when its setting is 0 or below, or when the value is within the limit. For
	/// example, a minimum of 0.8 passes with 0.85 remaining. A daily cap of 3 fails once 3 videos
	/// were shown. A chance of 1 or more always shows, 0 never shows, and 0.3 shows when the random
	/// roll is at most 0.3.
	/// </summary>
	bool ShouldShowRewardVideoButton(float leftShapePercent, int saveMeCountBeforeLevelFailed) {
		if (!adManager.isRewardedVideoReady) {
			return false;
		}

		UserData userData = dataManager.userData;
		SaveMeSettings settings = dataManager.saveMeSettings;

		if (settings.rewardedVideoMinNeededPercentageToShow <= 0 ||
		    settings.rewardedVideoMinNeededPercentageToShow <= leftShapePercent) {
			if (settings.rewardedVideoDailyCap <= 0 || userData.saveMeRewardVideoLastDayShowCount < settings.rewardedVideoDailyCap) {
				if (settings.rewardedVideofailBeforeLevelCap <= 0 || saveMeCountBeforeLevelFailed < settings.rewardedVideofailBeforeLevelCap) {
					if (settings.rewardedVideoOfferAppearChance >= 1 ||
					    (settings.rewardedVideoOfferAppearChance > 0 && UnityEngine.Random.Range(0f, 1f) <= settings.rewardedVideoOfferAppearChance)) {
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Input stays disabled until the ad callback, and "adWatch" is reported when the video starts
	/// rather than when it ends.
	/// </summary>
	void ShowRewardedVideo() {
		SetInterractions(false);
		adManager.ShowRewardedVideo(OnRewardedVideoDidFinish);
		LogRewardVideoEvent("Start");
		GSSaveMeOfferResultAnalytics("adWatch");
	}

	/// <summary>
	/// The save only counts when the video both finished and was fully watched. Any other
	/// combination re-enables the buttons so the player can still buy or skip.
	/// </summary>
	void OnRewardedVideoDidFinish(AdManager.RewardedVideoStatus status, AdManager.RewardedVideoWatchStatus watchStatus) {
		if (status == AdManager.RewardedVideoStatus.Finished && watchStatus == AdManager.RewardedVideoWatchStatus.Complete) {
			dataManager.userData.IncreaseSaveMeRewardVideoShowCount(true);
			gameController.OnSaveMeUsedOnHelperPopup(popup);
			ClosePopup();
			LogRewardVideoEvent("Complete");

			AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.SaveMe, 1, AnalyticsManager.ResourceItemType.Reward, "VideoAd");
		} else {
			SetInterractions(true);
			LogRewardVideoEvent("NotComplete");
		}
	}

	protected override void On_ButtonUp(Button button) {
		base.On_ButtonUp(button);
		if (button.buttonName == "PlayRewardedVideo") {
			ShowRewardedVideo();
		}
	}

	/// <summary>
	/// A tap on the video button is never treated as a touch that dismisses the popup.
	/// </summary>
	protected override bool CanUserDismissByTouch(GameObject gameObject) {
		return base.CanUserDismissByTouch(gameObject) && gameObject != rewardVideoButton.gameObject;
	}

	protected override void SetButtonsEnabled(bool enabled) {
		base.SetButtonsEnabled(enabled);
		rewardVideoButton.isActive = enabled;
	}

	void LogRewardVideoEvent(string eventName) {
		AnalyticsManager.LogEvent(String.Format("Reward:SaveMe:WatchVideo:{0}", eventName));
	}

	void GSSaveMeOfferResultAnalytics(string result) {
		LevelStats stats = gameController.levelStats;
		
		GSManager.Instance.SaveMeOfferResult(
			offerReason.ToString(),
			gameController.leftPercent,
			hasEnoughCoin,
			hardCoinCost,
			isRewardedVideoActive,
			stats.levelFailByCollideCount,
			stats.levelTime,
			gameController.levelMode.ToString(),
			gameController.level,
			result
		);
	}
	
	/// <summary>
	/// Buying resets the dismissal counter to 0.
	/// </summary>
	protected override void OnItemSuccesfulyPurchased() {
		base.OnItemSuccesfulyPurchased();
		GSSaveMeOfferResultAnalytics("bought");
		gameController.OnSaveMeUsedOnHelperPopup(popup);
		dataManager.userData.SaveMeOfferDismissCountAfterUse(0, false);
	}

	/// <summary>
	/// Skipping increments the dismissal counter by one.
	/// </summary>
	protected override void OnItemPurchaseDismissed() {
		base.OnItemPurchaseDismissed();
		GSSaveMeOfferResultAnalytics("reject");
		gameController.OnSaveMeDismissedOnHelperPopup(popup);
		
		UserData user = dataManager.userData;
		user.SaveMeOfferDismissCountAfterUse(user.saveMeOfferDismissCountAfterUse + 1, false);
	}
}
