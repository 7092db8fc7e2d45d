using System;

public static class Level
{
	public const string mainLevelSetName = "Main";

	// The id of a level set in a mode: the mode name for the main set, "<set>_<mode>" for the others.
	// It is an XML element name and a server key.
	public static string GetLevelSetId(string levelSetName, LevelMode levelMode)
	{
		if (levelSetName == mainLevelSetName)
			return levelMode.ToString();

		return levelSetName + "_" + levelMode.ToString();
	}

	public static bool GetLevelSetNameAndMode(string levelSetId, out string levelSetName, out LevelMode levelMode)
	{
		levelSetName = null;
		levelMode = LevelMode.Casual;

		if (string.IsNullOrEmpty(levelSetId))
			return false;

		int separator = levelSetId.LastIndexOf('_');
		string modeName = separator < 0 ? levelSetId : levelSetId.Substring(separator + 1);
		if (!Enum.IsDefined(typeof(LevelMode), modeName))
			return false;

		levelMode = (LevelMode)Enum.Parse(typeof(LevelMode), modeName);
		levelSetName = separator < 0 ? mainLevelSetName : levelSetId.Substring(0, separator);
		return levelSetName.Length > 0;
	}
}
