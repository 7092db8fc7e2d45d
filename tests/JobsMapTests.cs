using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// Jobs 7-13 (main menu, map, level modes, roadblocks, rewards, dashboard, map-start popups), run from the start with the host.
public class JobsMapTests
{
	const string Friends = "\"ListGameFriendsRequest\":{\"friends\":[{\"id\":\"p201\",\"displayName\":\"Bob\",\"externalIds\":{\"FB\":\"fb201\"}},"
		+ "{\"id\":\"p202\",\"displayName\":\"Cid\",\"externalIds\":{\"FB\":\"fb202\"}},{\"id\":\"p203\",\"displayName\":\"Dee\",\"externalIds\":{\"FB\":\"fb203\"}}]}";

	// A save folder of player1 with Casual levels 1..stars.Length finished at those stars, as a run would leave it (with its checksum).
	static string Save(int[] stars, int hardCoins = 0, string playerStatus = "", int justUnlocked = 0, int launches = 1, int energy = 5, long energyFillStart = 0, int collectedEnergy = 0, string version = "1.2.0")
	{
		string data = HostRun.NewDataPath();
		Directory.CreateDirectory(data);
		string items = string.Concat(new[] { "Energy," + energy + "," + energyFillStart, "ExtraEnergySlot,0", "SaveMe,0", "RoadblockPassCasual,0", "RoadblockPassNinja,0", "Bomb,2", "Shield,2", "ExtraBamboo,1" }
			.Select(i => "<Item key=\"" + i.Split(',')[0] + "\"><count>" + i.Split(',')[1] + "</count><fillStartTime>" + (i.Split(',').ElementAtOrDefault(2) ?? "0") + "</fillStartTime></Item>"));
		string xml = "<UserData><Player><PlayerId>player1</PlayerId><DisplayName>guest</DisplayName><UserName>u1</UserName><Password>p1</Password>"
			+ "<LastPlayedVersion>" + version + "</LastPlayedVersion><DidRegisterUserName>1</DidRegisterUserName></Player><PlayerStatus>" + playerStatus + "</PlayerStatus>"
			+ "<Resources><SoftCoin>100</SoftCoin><HardCoin>" + hardCoins + "</HardCoin><CollectedEnergy>" + collectedEnergy + "</CollectedEnergy></Resources><InGameItems>" + items + "</InGameItems>"
			+ "<Roadblocks><Unlocked><Casual /><Ninja /></Unlocked><FriendPass><Casual /><Ninja /></FriendPass></Roadblocks><CompletedTutorials><Slash /></CompletedTutorials>"
			+ "<LevelsStatus><LastFinishedLevels><Casual>" + stars.Length + "</Casual></LastFinishedLevels><IsCurrentLevelJustUnlocked><Casual>" + justUnlocked
			+ "</Casual></IsCurrentLevelJustUnlocked></LevelsStatus><LevelsProgress><Casual>"
			+ string.Concat(stars.Select(s => "<Level><stars>" + s + "</stars><score>10000</score></Level>")) + "</Casual></LevelsProgress></UserData>";
		File.WriteAllText(Path.Combine(data, "UserData_player1"), xml);
		string checksum = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml))).ToLowerInvariant();
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"GameLaunchCount\":\"" + launches + "\",\"CurrentPlayerId\":\"player1\",\"UserData_player1_CheckSum\":\"" + checksum + "\"}");
		return data;
	}

	// A server answers file with the registration, the handshake's script data and more entries.
	static string Answers(string handshake = "", string more = "")
	{
		string path = HostRun.NewDataPath() + ".json";
		File.WriteAllText(path, "{\"RegistrationRequest\":{\"userId\":\"player1\"},\"AuthenticationRequest\":{\"userId\":\"player1\"},"
			+ "\"HandShake\":{\"scriptData\":{\"playerId\":\"player1\"" + handshake + "}}" + more + "}");
		return path;
	}

	static string FacebookUser()
	{
		string path = HostRun.NewDataPath() + "-fb.json";
		File.WriteAllText(path, "{\"id\":\"fb100\",\"token\":\"tok\",\"name\":\"Ann\",\"email\":\"ann@example.com\"}");
		return path;
	}

	static string Saved(string data)
	{
		return File.ReadAllText(Path.Combine(data, "UserData_player1"));
	}

	[Fact]
	public void MainMenuConnectsFacebookHidesItsButtonAndBackQuits()
	{
		string output = HostRun.Run("wait 3\ntap Facebook\nwait 2\nscreen\nback\nscreen\n", null, "FACEBOOK_USER", FacebookUser());

		Assert.Contains("GameAnalytics Design: Social:Facebook:Connect:Home", output);
		Assert.Contains("[server] FacebookConnectRequest {\"accessToken\":\"tok\"", output);
		Assert.Contains("\n  MainMenu\n    Play\n", output);
		Assert.DoesNotContain("\n    Facebook\n", output.Substring(output.IndexOf("> screen", StringComparison.Ordinal)));
		Assert.EndsWith("> back\n", output.Replace("\r", ""));
	}

	[Fact]
	public void MapShowsStarsCurrentLevelAndUnlockThenLevelPointOpensLevelStartAndHomeGoesBack()
	{
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\nscreen\ntap Level 3\nwait 1\nscreen\ntap Close\nwait 1\ntap Home\nwait 1\nscreen\n",
			Save(new[] { 3, 1 }, justUnlocked: 1));

		string map = output.Substring(output.IndexOf("> screen", StringComparison.Ordinal));
		Assert.Contains("Level 1\n          stars 1\n          stars 2\n          stars 3\n          label: 1\n        Level 2\n          stars 3\n          label: 2\n"
			+ "        Level 3\n          label: 3\n          Map Point Current(Clone)\n", map);
		Assert.Contains("\nMap Point Unlock(Clone)\n", map);
		Assert.Contains("UI:LevelStart:Casual_Level0003:Open:ByUser", output);
		string levelStart = output.Substring(output.IndexOf("Popup - Level Start", StringComparison.Ordinal));
		Assert.DoesNotMatch(@"\n\s+stars \d", levelStart.Substring(0, levelStart.IndexOf("> tap Close", StringComparison.Ordinal)));
		Assert.Contains("GameAnalytics Design: UI:Map:Home", output);
		Assert.Contains("\n  MainMenu\n    Play\n", HostRun.LastScreen(output));
	}

	[Fact]
	public void NinjaTabOpensItsRequirementPopupUntilLevelFiveThenItsTutorialAndMap()
	{
		string locked = HostRun.LastScreen(HostRun.Run("wait 3\ntap Play\nwait 3\ntap LevelMode\nwait 1\nscreen\n"));
		Assert.Contains("Reach level 5 to unlock Ninja Mode.", locked);
		Assert.Contains("LevelMode\n        lockIcon\n", locked);

		string data = Save(new[] { 2, 2, 2, 2, 2 });
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Ok\nwait 2\nscreen\ntap LevelMode\nwait 2\ntap Store\nwait 1\n", data);
		Assert.Contains("\nTutorial Ninja Mode(Clone)\n  Tutorial Hand(Clone)\n", output);
		Assert.Contains("Tutorial:NinjaMode:Start", output);
		Assert.Contains("Tutorial:NinjaMode:Complete", output);
		Assert.Contains("UI:Map:Main:LevelMode:Ninja", output);
		Assert.Contains("StoreOpened {\"Reason\":\"Dashboard\"}", output);
		Assert.Contains("<IsNinjaLevelsTutorialShowed>1</IsNinjaLevelsTutorialShowed>", Saved(data));
	}

	[Fact]
	public void RoadblockPassIsBoughtWithHardCoinsElseTheStoreOpens()
	{
		const string tutorialShown = "<IsNinjaLevelsTutorialShowed>1</IsNinjaLevelsTutorialShowed>";
		const string input = "wait 3\ntap Play\nwait 3\ntap Roadblock1\nwait 1\nscreen\ntap Purchase\nwait 3\n";
		string answers = Answers("", ",\"BuyRoadBlockPassH\":{\"scriptData\":{\"playerId\":\"player1\",\"hardCoins\":30,\"RoadBlocksUnlocked\":{\"C_Roadblock1\":true}}}");
		string data = Save(Enumerable.Repeat(1, 10).ToArray(), 50, tutorialShown);
		string output = HostRun.Run(input, data, "GAMESPARKS_ANSWERS", answers);

		Assert.Contains("starDescLabel: Collect 10 more stars to pass.", output);
		Assert.Contains("[server] LogEventRequest BuyRoadBlockPassH {\"DataVersion\":\"V1\",\"RoadBlockID\":\"C_Roadblock1\",\"HCost\":20}", output);
		Assert.Contains("<Unlocked><Casual><Roadblock1 /></Casual>", Saved(data));
		Assert.Contains("<HardCoin>30</HardCoin>", Saved(data));

		string early = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Roadblock1\nwait 1\ntap AskFriendsOff\nwait 1\nscreen\n");
		Assert.Contains("descLabel: Reach level 10 to pass this roadblock.", early);

		string poor = HostRun.Run(input, Save(Enumerable.Repeat(1, 10).ToArray(), 5, tutorialShown));
		Assert.Contains("Purchase:CoinStore:Open:RoadblockPopup", poor);
		Assert.DoesNotContain("BuyRoadBlockPassH", poor);
	}

	// A save of an older version, finished past Roadblock1 (level 10) with too few stars to pass it: the repair unlocks it.
	[Fact]
	public void AnOlderSaveFinishedPastARoadblockHasItUnlockedByTheRepairAtStart()
	{
		string data = Save(Enumerable.Repeat(1, 11).ToArray(), version: "1.1.9");
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\n", data);

		Assert.Contains("[server] LogEventRequest UnlockRoadBlock {\"DataVersion\":\"V1\",\"RoadBlockID\":\"C_Roadblock1\",\"UnlockReason\":\"FIXED_BY_LEVEL\"}", output);
		Assert.Contains("<Unlocked><Casual><Roadblock1 /></Casual>", Saved(data));
		Assert.Contains("<LastPlayedVersion>1.2.0</LastPlayedVersion>", Saved(data));
	}

	[Fact]
	public void FacebookConnectAndThreeFriendsPlayingGiveTheirRewards()
	{
		string data = HostRun.NewDataPath();
		string output = HostRun.Run("wait 3\ntap Facebook\nwait 2\ntap Play\nwait 3\ntap FriendInvite\nwait 1\ntap Collect\nwait 1\ntap Collect\nwait 2\n", data,
			"FACEBOOK_USER", FacebookUser(), "GAMESPARKS_ANSWERS", Answers("", "," + Friends));

		Assert.Contains("[server] LogEventRequest ProcessGift {\"GiftCodePrefix\":\"facebook_connect\",\"GiftCodeParameter\":0,\"HGain\":10", output);
		Assert.Contains("[server] LogEventRequest ProcessGift {\"GiftCodePrefix\":\"facebook_friends\",\"GiftCodeParameter\":0,\"HGain\":0,\"SGain\":500", output);
		Assert.Contains("<HardCoin>10</HardCoin><SoftCoin>500</SoftCoin>", Saved(data));
		Assert.Contains("<Collected><facebook_connect /><facebook_friends /></Collected>", Saved(data));
	}

	[Fact]
	public void DashboardShowsEnergyAndCoinsAndItsButtonsOpenEnergyAndStorePopups()
	{
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\nscreen\ntap Energy/Plus\nwait 1\nscreen\ntap Close\nwait 1\ntap Soft Coin/Plus\nwait 1\ntap Close\nwait 1\ntap Store\nwait 1\n",
			Save(new[] { 3 }, 7));

		Assert.Contains("Energy\n        Plus\n        icon\n        contenLabel: 5/5\n", output);
		Assert.Contains("Soft Coin\n        Plus\n        icon\n        contenLabel: 100\n", output);
		Assert.Contains("Hard Coin\n        Plus\n        icon\n        contenLabel: 7\n", output);
		Assert.Contains("\nPopup - Energy Buy Big\n", output);
		Assert.Equal(2, output.Split("[server] LogEventRequest StoreOpened {\"Reason\":\"Dashboard\"}").Length - 1);
		Assert.DoesNotContain("energyTimer", output);
	}

	[Fact]
	public void DashboardEnergyTimerCountsDownFromTheSavedRefillStartBelowTheMaximum()
	{
		string screen = HostRun.LastScreen(HostRun.Run("wait 3\ntap Play\nwait 3\nscreen\n",
			Save(new[] { 3 }, energy: 2, energyFillStart: DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 120)));

		Assert.Contains("contenLabel: 2/5", screen);
		Assert.Contains("energyTimer\n      flexLabel\n        label: 27:", screen);
	}

	[Fact]
	public void MapStartWithNoEnergyUsesTheEnergyGiftedByFriends()
	{
		string data = Save(new[] { 3 }, energy: 0, collectedEnergy: 3);
		string output = HostRun.Run("wait 3\ntap Play\nwait 1.2\nscreen\nwait 1\nscreen\n", data);

		Assert.Contains("\nCollected Energy Use(Clone)\n  Energy Icon(Clone)\n", output);
		Assert.Contains("GameAnalytics Design: Social:Energy:GiftUsed | 3", output);
		Assert.Contains("contenLabel: 3/5", HostRun.LastScreen(output));
		Assert.Contains("<CollectedEnergy>0</CollectedEnergy>", Saved(data));
	}

	[Fact]
	public void LevelRewardChestOpensOnceItsLevelIsFinishedAndCollectGivesItsCoins()
	{
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Chest - LevelReward10\ntap Chest - LevelReward5\nwait 1\ntap Collect\nwait 2\nscreen\n",
			Save(Enumerable.Repeat(3, 6).ToArray(), playerStatus: "<IsNinjaLevelsTutorialShowed>1</IsNinjaLevelsTutorialShowed>"));

		Assert.DoesNotContain("Reward:Chest:Open:LevelReward10", output);
		Assert.Contains("[server] LogEventRequest ProcessGift {\"GiftCodePrefix\":\"LevelReward\",\"GiftCodeParameter\":5,\"HGain\":0,\"SGain\":200", output);
		Assert.Contains("Soft Coin\n        Plus\n        icon\n        contenLabel: 300\n", HostRun.LastScreen(output));
	}

	[Fact]
	public void MapStartShowsNewsAndSpecialOfferButtonOrWelcomeSocialPopup()
	{
		string news = ",\"SessionData\":{\"news\":[{\"newsId\":3,\"title\":\"Spring event\",\"text\":\"New levels are here!\",\"buttonText\":\"OK\"}]}"
			+ ",\"specialOffers\":{\"InfiniteEnergyPack\":{\"name\":\"InfiniteEnergyPack\",\"offerId\":1,\"duration\":3600}}";
		string screen = HostRun.LastScreen(HostRun.Run("wait 3\ntap Play\nwait 3\nscreen\n", null, "GAMESPARKS_ANSWERS", Answers(news)));
		Assert.Contains("descLabel: New levels are here!", screen);
		Assert.Contains("label: Spring event", screen);
		Assert.Matches("StoreOfferPack\n      timerLabel: (01:00:00|00:5[89]:)", screen);

		string social = HostRun.Run("wait 3\ntap Facebook\nwait 2\ntap Play\nwait 2\nscreen\n", Save(new[] { 3 }, launches: 3),
			"FACEBOOK_USER", FacebookUser(), "GAMESPARKS_ANSWERS", Answers("", "," + Friends));
		Assert.Contains("Social:SendEnergy:Open:Game", social);
		Assert.Contains("labelTitle: Send energy to your friends.", HostRun.LastScreen(social));
	}

	[Fact]
	public void EachNewsShowsOnceThoughAnOlderOneFollowsANewerOne()
	{
		string news = ",\"SessionData\":{\"news\":[{\"newsId\":3,\"title\":\"Spring event\",\"text\":\"New levels\"},{\"newsId\":2,\"title\":\"Old news\",\"text\":\"Older\"}]}";
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Close\nwait 1\ntap Home\nwait 2\ntap Play\nwait 3\ntap Close\nwait 1\ntap Home\nwait 2\ntap Play\nwait 3\n",
			null, "GAMESPARKS_ANSWERS", Answers(news));

		Assert.Equal(1, output.Split("UI:News:3:Open").Length - 1);
		Assert.Equal(1, output.Split("UI:News:2:Open").Length - 1);
	}

	[Fact]
	public void FriendListSelectButtonFollowsTheFriendsTickedByHand()
	{
		string output = HostRun.Run("wait 3\ntap Facebook\nwait 2\ntap Play\nwait 2\ntap SelectAll\ntap checkbox\nscreen\ntap checkbox\nscreen\n",
			Save(new[] { 3 }, launches: 3), "FACEBOOK_USER", FacebookUser(), "GAMESPARKS_ANSWERS", Answers("", "," + Friends));

		int first = output.IndexOf("> screen", StringComparison.Ordinal);
		Assert.Contains("label: Select All\n", output.Substring(first, output.LastIndexOf("> screen", StringComparison.Ordinal) - first));
		Assert.Contains("label: Select None\n", HostRun.LastScreen(output));
	}
}
