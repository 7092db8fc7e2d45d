// Stands in for the GameAnalytics SDK's static GameAnalytics: each event is printed as one line.
// The enums it takes live in src (GameAnalyticsSDK/GAEnums.cs), which this assembly cannot see, so they come in as System.Enum.
using System;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Print("Business", currency, amount, itemType, itemId, cartType, receipt != null ? "receipt" : "no receipt", signature != null ? "signed" : "unsigned");
		}

		public static void NewResourceEvent(Enum flowType, string currency, float amount, string itemType, string itemId)
		{
			Print("Resource", flowType, currency, amount, itemType, itemId);
		}

		public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02)
		{
			Print("Progression", progressionStatus, progression01, progression02);
		}

		public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, int score)
		{
			Print("Progression", progressionStatus, progression01, progression02, score);
		}

		public static void NewDesignEvent(string eventName)
		{
			Print("Design", eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Print("Design", eventName, eventValue);
		}

		public static void NewErrorEvent(Enum severity, string message)
		{
			Print("Error", severity, message);
		}

		public static void SetGender(Enum gender)
		{
			Print("Gender", gender);
		}

		public static void SetFacebookId(string facebookId)
		{
			Print("FacebookId", facebookId);
		}

		static void Print(string kind, params object[] values)
		{
			Debug.Log("GameAnalytics " + kind + ": " + string.Join(" | ", values));
		}
	}
}
