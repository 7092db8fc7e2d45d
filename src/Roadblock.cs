using System.Collections.Generic;

public static class Roadblock
{
	// Roadblock id -> the level after which it stands on the main map.
	public static readonly Dictionary<string, int> unlockLevels = new Dictionary<string, int>()
	{
		{ "Roadblock1", 10 },
	};

	private const string casualPrefix = "C_";
	private const string ninjaPrefix = "N_";

	public static int GetRoadblockLevel(string roadblockId)
	{
		int level;
		return unlockLevels.TryGetValue(roadblockId, out level) ? level : int.MaxValue;
	}

	public static string GetRoadblockPrefix(LevelMode levelMode)
	{
		return levelMode == LevelMode.Casual ? casualPrefix : ninjaPrefix;
	}

	public static string GetRoadblockIdWithPrefix(LevelMode levelMode, string roadblockId)
	{
		return GetRoadblockPrefix(levelMode) + roadblockId;
	}

	public static void GetRoadblockIdAndLevelMode(string roadblockIdWithPrefix, out string roadblockId, out LevelMode levelMode)
	{
		levelMode = roadblockIdWithPrefix.StartsWith(casualPrefix) ? LevelMode.Casual : LevelMode.Ninja;
		roadblockId = roadblockIdWithPrefix.Substring(GetRoadblockPrefix(levelMode).Length);
	}

	public static int GetNeededLevelStarCount(string levelSetName, LevelMode levelMode, string roadblockId)
	{
		RoadblockData data = DataManager.Instance.GetRoadblockData(levelSetName, roadblockId);
		if (data == null)
			return 0;

		return levelMode == LevelMode.Casual ? data.casualStarCount : data.ninjaStarCount;
	}
}
