/*
 * Google Play sign-in and achievements through Unity's game service (Social). The game reports
 * its moments here: a level won or failed, a shield caught, the dragon breath used, a star blown
 * up by a bonus. Counted achievements keep their counts in PlayerPrefs and report their progress
 * in percent; the others are reported complete when they happen.
 */
using System;
using UnityEngine;

public static class AchievementManager
{
	const int LevelsForThreeStars = 10;
	const int FailsForNeverGiveUp = 25;
	const int ShieldsForShieldBearer = 10;
	const int DragonBreathsForDragonMaster = 10;
	const int StarsForStarBreaker = 50;
	const int StarsInOneLevelForChainReaction = 3;

	public static event Action OnGameServiceLoggedIn;

	static LevelStats starsDestroyedLevel;
	static int starsDestroyedInLevel;

	public static bool IsAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	public static void GooglePlayLogin()
	{
		Social.localUser.Authenticate(success =>
		{
			if (success && OnGameServiceLoggedIn != null)
			{
				OnGameServiceLoggedIn();
			}
		});
	}

	// Signs in first when no one is signed in.
	public static void ShowAchievementsViewController()
	{
		if (IsAuthenticated())
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			GooglePlayLogin();
		}
	}

	public static void ReportAchievement(Achievement achievement)
	{
		ReportProgress(achievement, 100.0);
	}

	public static void LevelCompleted(int level, GameController gameController)
	{
		if (gameController.levelMode == LevelMode.Casual)
		{
			if (level >= 10)
				ReportAchievement(Achievement.LEVEL_10);
			if (level >= 50)
				ReportAchievement(Achievement.LEVEL_50);
			if (level >= 100)
				ReportAchievement(Achievement.LEVEL_100);
		}
		if (gameController.gameMode == GameMode.Boss)
			ReportAchievement(Achievement.BOSS_SLAYER);
		if (gameController.scoreKeeper.numStars >= 3)
			Count(Achievement.THREE_STARS, LevelsForThreeStars);
	}

	public static void LevelFailed(int level, GameController gameController)
	{
		Count(Achievement.NEVER_GIVE_UP, FailsForNeverGiveUp);
	}

	public static void ShieldBonusUsed()
	{
		Count(Achievement.SHIELD_BEARER, ShieldsForShieldBearer);
	}

	public static void DragonBreathUsed(bool used)
	{
		if (used)
			Count(Achievement.DRAGON_MASTER, DragonBreathsForDragonMaster);
	}

	// The level's stats tell one level from the next.
	public static void StartDestroyedByBonus(StarType starType, LevelStats levelStats)
	{
		if (levelStats != starsDestroyedLevel)
		{
			starsDestroyedLevel = levelStats;
			starsDestroyedInLevel = 0;
		}
		starsDestroyedInLevel++;
		if (starsDestroyedInLevel == StarsInOneLevelForChainReaction)
			ReportAchievement(Achievement.CHAIN_REACTION);
		Count(Achievement.STAR_BREAKER, StarsForStarBreaker);
	}

	static void Count(Achievement achievement, int target)
	{
		string key = "Achievement_" + achievement;
		int count = PlayerPrefs.GetInt(key, 0);
		if (count >= target)
			return;
		count++;
		PlayerPrefs.SetInt(key, count);
		ReportProgress(achievement, 100.0 * count / target);
	}

	static void ReportProgress(Achievement achievement, double progress)
	{
		Social.ReportProgress(achievement.ToString(), progress, null);
	}
}
