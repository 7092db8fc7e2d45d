using miraTo;

// Keys of the in-game items; each must have an item in the game settings' <inGameItems>.
public static class InGameItemKeys
{
	public static string GetEnergyKey()
	{
		return "Energy";
	}

	public static string GetExtraEnergySlotKey()
	{
		return "ExtraEnergySlot";
	}

	public static string GetSaveMeKey()
	{
		return "SaveMe";
	}

	public static string GetRoadblockKey(LevelMode levelMode)
	{
		return "RoadblockPass" + levelMode.ToString();
	}

	// A booster's key is its name, so that Booster.GetType reads it back.
	public static string GetBoosterKey(BoosterType boosterType)
	{
		return boosterType.ToString();
	}

	public static BoosterType GetBoosterType(string key)
	{
		return Booster.GetType(key);
	}
}
