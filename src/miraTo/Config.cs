namespace miraTo
{
	public static class Config
	{
		// Scenes
		public const string sceneNameMenu = "Menu";

		// Game data files, loaded from Resources "Data/<name>" (the settings name must not contain the level data name)
		public const string levelDataFilename = "LevelData";
		public const string gameSettingsFilename = "GameSettings";
		public const int totalLevel = 15;
		public const bool FORCE_TO_USE_LOCAL_GAME_DATA = false;
		public const bool LOAD_DATA_FROM_DOCUMENTS = false;

		// Build
		public const bool TestBuild = false;
		public const bool SEND_ANALYTICS_DATA = true;
		public const string googlePlayId = "com.duellogames.mirato2";

		// Layers
		public const string layerName3D = "3D";
		public const string layerNameUI = "UI";
		public const string sortingLayerNameGUI = "GUI";
		public const string sortinglayerNameGameGUI = "GameGUI";

		// Tweens
		public const int tweenIdGame = 1;

		// UI
		public const float uiContentMargin = 0.3f;
		public const float pixelToPointRatio = 0.01f;
		public const float dashlineThickness = 4f;

		// Score
		public const int maxScore = 50000;

		// Facebook profile pictures
		public const string profilePictureCachePath = "Cache/ProfilePictures/";
		public const int profilePictureExpireDays = 7;
	}
}
