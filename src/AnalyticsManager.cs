/*
 * Forwards gameplay, purchase and error analytics to the GameAnalytics SDK, and sends purchases
 * and completed levels to the Facebook SDK as well. Every call that sends data is gated by
 * Config.SEND_ANALYTICS_DATA, so clearing that flag silences all reporting. Resource gains and
 * losses use the same SDK call and differ only in flow type, with enum names sent as strings. The
 * level methods build the same level-set id and zero-padded level label, so start, complete and
 * fail events line up as one progression. The class keeps no state of its own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using miraTo;

public class AnalyticsManager
{
	/// <summary>
	/// Each member is sent through ToString(), so renaming a member changes the currency string
	/// that is reported.
	/// </summary>
	public enum ResourceCurrency
	{
		HardCoin,
		SoftCoin,
		Energy,
		RoadblockPass,
		SaveMe,
	}
	
	/// <summary>
	/// Sent through ToString() as the resource item type, so member names are the reported values.
	/// </summary>
	public enum ResourceItemType
	{
		IAP,
		Continuity,
		Gift,
		Reward,
		Booster,
		PreBooster,
		BossBooster,
		Energy,
		RoadblockUnlock,
		SoftCoin,
	}
	
	#region Utility
	
	public static void Init()
	{
	}
	
	#endregion

	#region Transaction
	
	/// <summary>
	/// GameAnalytics receives the amount in hundredths as an int, and Facebook receives it as a
	/// float. The decimal-to-int cast truncates, so 4.99 becomes 499 and 4.995 also becomes 499.
	/// </summary>
	public static void Transaction(string currency, decimal amount, string itemType, string itemId, string cartType, DLPurchase purchase)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		int amt = (int)(amount * 100);
		string receipt = null;
		string signature = null;
		// The receipt is parsed as a JSON object and its "json" and "signature" strings are passed
		// on. Either value stays null when its key is absent, when the receipt is not an object,
		// or when purchase or its receipt is null.
		if (purchase != null && purchase.receipt != null)
		{
			object obj = Json.Deserialize(purchase.receipt);
			Dictionary<string, object> objDict = obj as Dictionary<string, object>;
			if (objDict != null)
			{
				if (objDict.ContainsKey("json"))
					receipt = (string)objDict["json"];
				if (objDict.ContainsKey("signature"))
					signature = (string)objDict["signature"];
			}
		}
		
		GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(currency, amt, itemType, itemId, cartType, receipt, signature);

		var dict = new Dictionary<string,object>();
		dict["itemId"] = itemId;
		dict["itemType"] = itemType;
		
		// Facebook errors are caught and logged as warnings, so they do not propagate out of the
		// purchase flow after the GameAnalytics event has already been sent.
		try
		{
			Facebook.Unity.FB.LogPurchase((float)amount, currency, dict);
		}
		catch (Exception e)
		{
			Debug.LogWarning("FB - LogPruchase Error: " + e.Message);
		}
	}

	#endregion

	#region Resource
	
	/// <summary>
	/// Source flow means currency entering the player's balance. LoseResource is the Sink
	/// counterpart and takes identical arguments.
	/// </summary>
	public static void GainResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(
			GameAnalyticsSDK.GAResourceFlowType.Source,
			currency.ToString(),
			amount,
			itemType.ToString(),
			itemId);
	}
	
	public static void LoseResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(
			GameAnalyticsSDK.GAResourceFlowType.Sink,
			currency.ToString(),
			amount,
			itemType.ToString(),
			itemId);
	}

	#endregion

	#region Level

	/// <summary>
	/// Level 7 becomes "Level 0007". D4 sets a minimum width, so levels above 9999 get more digits.
	/// </summary>
	public static void StartLevel(string levelSetName, LevelMode levelMode, int level)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(
			GameAnalyticsSDK.GAProgressionStatus.Start,
			Level.GetLevelSetId(levelSetName, levelMode),
			"Level " + level.ToString("D4"));
	}
	
	public static void LevelCompleted(string levelSetName, LevelMode levelMode, int level, int score)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		string levelStr = "Level " + level.ToString("D4");

		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(
			GameAnalyticsSDK.GAProgressionStatus.Complete,
			levelSetId,
			levelStr,
			score);

		var dict = new Dictionary<string,object>();
		// For mode name M and level 12 this gives "M_0012". Unlike the progression events, it uses
		// the mode name rather than the level-set id.
		dict["fb_level"] = levelMode.ToString() + "_" + level.ToString("D4");
		Facebook.Unity.FB.LogAppEvent("fb_mobile_level_achieved", null, dict);
	}
	
	public static void LevelFailed(string levelSetName, LevelMode levelMode, int level)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(
			GameAnalyticsSDK.GAProgressionStatus.Fail,
			Level.GetLevelSetId(levelSetName, levelMode),
			"Level " + level.ToString("D4"));
	}
	
	/// <summary>
	/// Sends the fail count as the value of a design event with a colon-separated id. There is no
	/// flag check here because LogEvent performs it.
	/// </summary>
	public static void LevelFailCountBeforeComplete(string levelSetName, LevelMode levelMode, int level, int failCount)
	{
		string str = "Gameplay:LevelFailCountBeforeFinish:" + Level.GetLevelSetId(levelSetName, levelMode) + ":Level_" + level.ToString("D4");
		
		LogEvent(str, failCount);
	}

	#endregion
	
	#region Event
	
	public static void LogEvent(string eventName)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
	}

	public static void LogEvent(string eventName, float eventValue)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName, eventValue);
	}

	#endregion

	#region Debug Log

	public static void SetPlayerId(string playerId)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }
	}

	public static void SetPlayerGender(string gender)
	{
		if (!Config.SEND_ANALYTICS_DATA || string.IsNullOrEmpty(gender)) { return; }

		// The match ignores case, so "Male" maps to male. Any other value, such as "other", sets
		// nothing.
		if (gender.ToLowerInvariant() == "male" || gender.ToLowerInvariant() == "female")
			GameAnalyticsSDK.GameAnalytics.SetGender(gender.ToLowerInvariant() == "male" ? GameAnalyticsSDK.GAGender.male : GameAnalyticsSDK.GAGender.female);
	}

	public static void SetFacebookId(string facebookId)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.SetFacebookId(facebookId);
	}

	/// <summary>
	/// The Warning, Error and Critical methods differ only in the severity passed to the SDK error
	/// event.
	/// </summary>
	public static void LogWarning(string message)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Warning, message);
	}

	public static void LogError(string message)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Error, message);
	}

	public static void LogCriticalError(string message)
	{
		if (!Config.SEND_ANALYTICS_DATA) { return; }

		GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Critical, message);
	}

	#endregion
}
