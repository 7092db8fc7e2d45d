public static class BundleInfo
{
	public const string productName = "Shape Slicer";
	public const string version = "1.2.0";
	public const long buildNumber = 120;

	// Versions of the game data that ship in Resources/Data
	public const int builtInLevelDataVersion = 1;
	public const int builtInGameSettingsVersion = 1;
}
