/*
 * Holds a player's account, currency, unlocks, offers, events and gifts, parsed from GameSparks
 * script data. InitWithResponse rejects a null or errored response and passes its ScriptData to
 * InitWithData, which fills the fields one section at a time. A section whose key is missing
 * leaves its field untouched, so a second call keeps the earlier values for that section. The
 * unlock, level-progress and timed-gift sections catch and log their own exceptions. An exception
 * in any other section escapes the method, and valid is then not set to true. HCLForKey and
 * ProgressDictionaryForKey are lookups that return null when the data or the key is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GameSparks.Core;
using UnityEngine;

public class ServerData
{
	#region special offers

	public struct SpecialOffer
	{
		public string name;
		public long offerId;
		public long duration;
		public long? endTS; //the end timestamp; null if no cooldown was initiated

		public SpecialOffer(string aName, long anOfferId, long aDuration, long? anEndTS)
		{
			name = aName;
			offerId = anOfferId;
			duration = aDuration;
			endTS = anEndTS;
		}
	}

	#endregion
	#region miraToEvents

	public class miraToEvent
	{
		public string name;
		public long? startTS;
		public long? endTS; //the end timestamp; null if no cooldown was initiated
		public int version; //the version of the event
		public string url;
		public long minLevel; //the level that the player has to have to see this event
	}
	#endregion
	#region timedGifts

	public struct TimedGift
	{
		public string name;
		public string status;
		public long endTS;
	}
	#endregion

	public ServerData ()
	{
	}

	public bool valid;
	public bool? isTestUser;
	public bool? disableAnalytics;

	public string playerId;
	public string displayName;
	public string userName;
	public string password;
	public string facebookId;
	public Dictionary<string, long> hcls;
	public Dictionary<string, IDictionary<string,object>> levelProgress;

	public List<string> roadBlocksUnlocked;
	public List<string> boostersUnlocked;
	public List<string> bonusesUnlocked;

	public long? hardCoins;
	public long? softCoins;

	public bool? didSpendMoney;
	public Dictionary<string, int> vGoods;
	public Dictionary<string, string> segments;
	public Dictionary<string, bool> gifts;
	public Dictionary<string, bool> offers;
	public Dictionary<string, SpecialOffer> specialOffers;
	public Dictionary<string, miraToEvent> specialEvents;
	public Dictionary<string, TimedGift> timedGifts;

	//============================================

	public long? HCLForKey(string key)
	{
		if (hcls != null && hcls.ContainsKey(key))
			return hcls[key];

		return null;
	}

	public IDictionary<string,object> ProgressDictionaryForKey(string key)
	{
		if (levelProgress != null && levelProgress.ContainsKey(key))
			return levelProgress[key];

		return null;
	}

	/// <summary>
	/// Reads a real boolean first, then falls back to the exact lowercase strings "true" and
	/// "false". Any other string, such as "True", gives null.
	/// </summary>
	private bool? ExtendedGetBoolean(GSData data, string key) {
		bool? result = data.GetBoolean(key);

		if (result == null) { //it might be a string being sent instead of a boolean
			string str = data.GetString(key);
			if (str != null) {
				if (str == "true") {
					result = true;
				} else if (str == "false") {
					result = false;
				}
			}
		}
		return result;
	}

	public void InitWithResponse(GSTypedResponse response)
	{
		if (response == null || response.HasErrors)
		{
			valid = false;
			return;
		}

		GSData scriptData = response.ScriptData;
		InitWithData(scriptData);
	}

	/// <summary>
	/// Sets valid to false and returns early on null data. It sets valid to true only after every
	/// section has been parsed without an uncaught exception.
	/// </summary>
	public void InitWithData(GSData scriptData) {
		
		if (scriptData == null)
		{
			valid = false;
			return;
		}

		playerId = scriptData.GetString("playerId");
		facebookId = scriptData.GetString("facebookId");
		userName = scriptData.GetString("uname");
		password = scriptData.GetString("pwd");
		displayName = scriptData.GetString("displayName");
		isTestUser = scriptData.GetBoolean("testUser");
		disableAnalytics = scriptData.GetBoolean("disableAnalytics");

		GSData segmentsDict = scriptData.GetGSData("segments");
		if (segmentsDict != null) {
			// A string "true" under IAP still counts as spending money. Because the loop below
			// copies only string values, that same entry also ends up in segments, while a real
			// boolean does not.
			didSpendMoney = ExtendedGetBoolean(segmentsDict, "IAP");

			segments = new Dictionary<string, string>();

			var dict = segmentsDict.BaseData;
			foreach(var key in dict.Keys) {
				object obj = dict[key];
				if (obj is string) {
					segments[key] = (string) obj;
				}
			}
		}

		GSData giftsDict = scriptData.GetGSData("gifts");
		if (giftsDict != null)
		{
			gifts = new Dictionary<string, bool>();
			var dict = giftsDict.BaseData;
			// Values are ignored: any key present in gifts is stored as true.
			foreach(var key in dict.Keys)
				gifts[key] = true;
		}

		GSData specialOffersDict = scriptData.GetGSData("specialOffers");
		if (specialOffersDict != null)
		{
			var dict = (Dictionary<string, object>) specialOffersDict.BaseData;
			specialOffers = new Dictionary<string, SpecialOffer>(1);
			foreach(var key in dict.Keys) {
				//exclude the _id field from dict

				if (key == "_id")
					continue;
				
				GSData data = specialOffersDict.GetGSData(key);
				
				if (data != null) {
					var offerName = data.GetString("name");
					long? offerId = data.GetNumber("offerId");
					long? offerDuration = data.GetNumber("duration");
					long? endTS = data.GetNumber("endTS");
					
					// An offer is kept only with a non-empty name, an offerId and a duration. A
					// null endTS is allowed and is stored as null.
					if (!string.IsNullOrEmpty(offerName) && offerDuration != null && offerId != null) {
						specialOffers[key] = new SpecialOffer(offerName, (long)offerId, (long)offerDuration, endTS);
					}
				}
			}
		}

		GSData hclDict = scriptData.GetGSData("hcl");
		if (hclDict != null)
		{
			var dict = hclDict.BaseData;
			hcls = new Dictionary<string, long>(2);
			foreach (var key in dict.Keys)
			{
				// Keys whose value is not a number are skipped.
				long? level = hclDict.GetNumber(key);
				if (level != null) {
					hcls[key] = (long)level;
				}
			}
		}

		// Each unlock list collects the keys whose value is true. A non-boolean value makes the
		// cast throw, and the catch then nulls the whole list and logs, while parsing goes on.
		try {
			GSData roadBlocksDict  = scriptData.GetGSData("RoadBlocksUnlocked");
			if (roadBlocksDict != null)
			{
				roadBlocksUnlocked = new List<string>(1);
				var dict = roadBlocksDict.BaseData;
				foreach (var key in dict.Keys)
				{
					if ((bool)dict[key]) {
						roadBlocksUnlocked.Add(key);
					}
				}
			}
		} catch (Exception e) {
			roadBlocksUnlocked = null;
			Debug.LogException(e);
		}

		try {
			GSData boostersDict  = scriptData.GetGSData("BoostersUnlocked");
			if (boostersDict != null)
			{
				boostersUnlocked = new List<string>(1);
				var dict = boostersDict.BaseData;
				foreach (var key in dict.Keys)
				{
					if ((bool)dict[key]) {
						boostersUnlocked.Add(key);
					}
				}
			}
		} catch (Exception e) {
			boostersUnlocked = null;
			Debug.LogException(e);
		}
		
		try {
			GSData bonusesDict  = scriptData.GetGSData("BonusesUnlocked");
			if (bonusesDict != null)
			{
				bonusesUnlocked = new List<string>(1);
				var dict = bonusesDict.BaseData;
				foreach (var key in dict.Keys)
				{
					if ((bool)dict[key]) {
						bonusesUnlocked.Add(key);
					}
				}
			}
		} catch (Exception e) {
			bonusesUnlocked = null;
			Debug.LogException(e);
		}

		// Either coin field becomes null when its key is missing.
		hardCoins = scriptData.GetNumber("hardCoins");
		softCoins = scriptData.GetNumber("softCoins");

		GSData vGoodsDict = scriptData.GetGSData("VGoods");
		if (vGoodsDict != null)
		{
			var dict = vGoodsDict.BaseData;
			vGoods = new Dictionary<string, int>(dict.Count);

			foreach (var key in dict.Keys)
			{
				// Values must be boxed doubles, or the cast throws outside any catch.
				// Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes
				// 2 and 3.5 becomes 4.
				double v = (double)dict[key];
				int value = Convert.ToInt32(v);

				vGoods[key] = value;
			}
		}

		GSData levelProgressDict  = scriptData.GetGSData("level_progress");
		if (levelProgressDict != null)
		{
			try {
				// Any failure here leaves levelProgress null instead of partly filled.
				Dictionary<string, object> dict = (Dictionary<string, object>) levelProgressDict.BaseData;
				levelProgress = new Dictionary<string, IDictionary<string,object>>(3);
				foreach (var key in dict.Keys)
				{
					//exclude the _id field from dict
					if (key == "_id")
						continue;

					// Entries that are not nested objects, such as plain values, are skipped.
					GSData dataForKey = levelProgressDict.GetGSData(key);
					if (dataForKey != null)
						levelProgress[key] = dataForKey.BaseData;
				}	
			} catch (Exception e) {
				Debug.LogException(e);
				levelProgress = null;
			}
		}

		//SPECIAL EVENTS
		
		GSData eventsDict = scriptData.GetGSData("specialEvents");
		if (eventsDict != null)
		{
			var dict = eventsDict.BaseData;
			specialEvents = new Dictionary<string, miraToEvent>(1);

			foreach(var key in dict.Keys) {
				//exclude the _id field from dict
				if (key == "_id")
					continue;

				GSData data = eventsDict.GetGSData(key);
				
				if (data != null) {
					var eventName = key;
					int? eventVersion = data.GetInt("version");
					string eventStart = data.GetString("startDate");
					string eventEnd = data.GetString("endDate");
					bool? localTime = data.GetBoolean("usesLocalTime");

					// An event needs a version, a start string, an end string and the
					// usesLocalTime flag, or it is dropped.
					if (eventName != null && eventVersion != null && eventStart != null && eventEnd != null && localTime != null) {

						DateTime startDate;
						DateTime endDate;

						// Both dates must match exactly, with a 24-hour clock and no seconds. If
						// either fails, the whole event is dropped.
						var startTest = DateTime.TryParseExact(eventStart, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate);
						var endTest = DateTime.TryParseExact(eventEnd, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate);

						if (startTest && endTest) {
							// With usesLocalTime, the given times are read on the device's local
							// clock and converted to UTC, so the event follows each player's
							// wall-clock time. Otherwise the times are taken as UTC.
							if (localTime == true) {
								startDate = DateTime.SpecifyKind(startDate, DateTimeKind.Local);
								startDate = TimeZoneInfo.ConvertTimeToUtc(startDate);

								endDate = DateTime.SpecifyKind(endDate, DateTimeKind.Local);
								endDate = TimeZoneInfo.ConvertTimeToUtc(endDate);
							} else {
								startDate = DateTime.SpecifyKind(startDate, DateTimeKind.Utc);
								endDate = DateTime.SpecifyKind(endDate, DateTimeKind.Utc);
							}

							// A missing minLevel becomes 0, so the event has no level requirement.
							long? minLevel = data.GetNumber("minLevel");
							long levelConverted = 0;

							if (minLevel != null) {
								levelConverted = (long) minLevel;
							}

							miraToEvent newEvent = new miraToEvent();
							newEvent.name = eventName;
							newEvent.version = (int)eventVersion;
							newEvent.startTS = Ixtefen.Utils.GetTimeStampInSeconds(startDate);
							newEvent.endTS = Ixtefen.Utils.GetTimeStampInSeconds(endDate);
							newEvent.minLevel = levelConverted;

							specialEvents[key] = newEvent;
						}
					}
				}
			}
		}


		//TIMED GIFTS
		
		GSData timedGiftsDict = scriptData.GetGSData("timedGifts");
		if (timedGiftsDict != null)
		{
			try {
				var dict = timedGiftsDict.BaseData;
				timedGifts = new Dictionary<string, TimedGift>(1);
				
				foreach(var key in dict.Keys) {
					//exclude the _id field from dict
					if (key == "_id")
						continue;
					
					GSData data = timedGiftsDict.GetGSData(key);
					
					if (data != null) {
						TimedGift newGift;

						newGift = new TimedGift();
						newGift.name = key;

						newGift.status = data.GetString("status");

						// The field cannot hold null, so a missing endTS is stored as -1. status
						// may still be null.
						var endTS = data.GetLong("endTS");

						if (endTS != null) {
							newGift.endTS = (long)endTS;
						} else {
							newGift.endTS = -1;	
						}

						timedGifts[key] = newGift;
					}
				}
				
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		valid = true;
	}
}
