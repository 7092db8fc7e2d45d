using System.Globalization;
using System.Xml;
using Xunit;

// The level data and game settings that ship in src/Resources/Data, loaded the way the game loads them.
[Collection("Engine")]
public class DataTests
{
	static DataManager LoadedDataManager()
	{
		TestWorld.Start();
		return DataManager.Instance;
	}

	[Fact]
	public void LevelDataLoadsEveryLevelWithItsParts()
	{
		DataManager dataManager = LoadedDataManager();

		Assert.Equal(miraTo.Config.totalLevel, dataManager.GetTotalLevelCount(Level.mainLevelSetName));
		LevelData first = dataManager.GetLevelData(Level.mainLevelSetName, 1);
		Assert.Equal(4, first.shape.points.Count);
		Assert.Single(first.GetStars(LevelMode.Casual));
		Assert.Equal(0.5f, first.settings.GetTargetPercent(LevelMode.Casual));
		Assert.Equal(BossType.Time, dataManager.GetLevelData(Level.mainLevelSetName, 6).boss.type);
		Assert.Equal(BossType.Smoke, dataManager.GetLevelData(Level.mainLevelSetName, 12).boss.type);
		Assert.NotNull(dataManager.GetRoadblockData(Level.mainLevelSetName, "Roadblock1"));
		Assert.Contains(dataManager.tutorialsData, t => t.name == Tutorial.TUTORIAL_SLASH && t.level == 1);
	}

	[Fact]
	public void GameSettingsLoadWithAnItemForEveryKey()
	{
		DataManager dataManager = LoadedDataManager();

		Assert.Equal(1, dataManager.settingsVersion);
		Assert.Equal(5, dataManager.basicSettings.ninjaModeMinLevel);
		Assert.Equal(5, dataManager.defaultEnergySlotCount);
		Assert.NotNull(dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()));
		Assert.NotNull(dataManager.GetRoadblockItem(LevelMode.Ninja));
		foreach (BoosterType type in System.Enum.GetValues(typeof(BoosterType)))
		{
			if (type != BoosterType.None)
				Assert.NotNull(dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type)));
		}
		Assert.NotNull(dataManager.GetCoinPack("com.duellogames.miraTo2.m_coin"));
		Assert.Equal(1, dataManager.energySettings.LevelStartEnergyCost(Level.mainLevelSetName, 4));
		Assert.NotNull(dataManager.GetBoss(BossType.Time));
	}

	[Fact]
	public void LevelDataReadsDotDecimalsUnderACommaCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<level><settings><tp>0.45</tp></settings><shape><p><v>-2.5,2</v></p></shape></level>");
			LevelData level = new LevelData(doc.DocumentElement.ChildNodes);

			Assert.Equal(0.45f, level.settings.GetTargetPercent(LevelMode.Casual));
			Assert.Equal(-2.5f, level.shape.points[0].point.x);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void RewardWhoseGoodsEndInACommaLoadsItsGoods()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<reward id=\"LevelReward5\"><softCoin>200</softCoin><vGoods>Energy,2,</vGoods></reward>");

		RewardData reward = new RewardData("LevelReward5", doc.DocumentElement.ChildNodes);

		Assert.Equal(200, reward.softCoin);
		Assert.Equal(2, reward.vGoods["Energy"]);
	}
}
