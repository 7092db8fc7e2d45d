// Stands in for Unity's game-service sign-in (UnityEngine.Social, UnityEngine.SocialPlatforms): no service is reachable, so sign-in fails;
// an achievement report is printed (and fails).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	class LocalUser : ILocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		// Progress is only kept for a signed-in user; none is, so the report fails.
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void ShowAchievementsUI()
		{
		}
	}
}
