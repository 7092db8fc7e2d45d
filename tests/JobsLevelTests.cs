using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 14-20, playing a level, run from the start with the host. The screen is 720x1280; shape point (x, y)
// is near pixel (360 + 100x, 640 + 100y). Stars start moving at random angles: a star is hit for sure by
// seven swipes across the 4x4 square, 50 pixels apart; a corner cut with legs under 0.3 stays clear of them.
public class JobsLevelTests
{
	const string Menu = "wait 1\ntap Play\nwait 1\n";
	const string Quit = "wait 0.5\ntap Pause\nwait 0.5\ntap quitButton\nwait 0.5\ntap quitButton\nwait 1\n";
	const string TopRightCorner = "swipe 480 908 628 760\n";
	const string BottomRightCorner = "swipe 480 372 628 520\n";

	// A save past level 5: 3 stars each, 5 energy, 2000 soft and 50 hard coins, the boosters of level 6 unlocked
	// (Booster 1 Shield ... Booster 4 Power Slash), no pre-boosters in stock, the tutorials done.
	static string Save()
	{
		string data = HostRun.NewDataPath();
		Directory.CreateDirectory(data);
		string items = "";
		foreach (string item in new[] { "Energy 5", "Bomb 2", "PowerSlash 2", "Shield 2", "Thunderbolt 2", "DragonBreath 2", "ExtraSlash 0", "ExtraBamboo 0" })
			items += "<Item key=\"" + item.Split(' ')[0] + "\"><count>" + item.Split(' ')[1] + "</count><fillStartTime>0</fillStartTime></Item>";
		string levels = "";
		for (int i = 0; i < 5; i++)
			levels += "<Level><stars>3</stars><score>50000</score></Level>";
		string xml = "<UserData><Player><PlayerId>player1</PlayerId><DisplayName>guest</DisplayName><UserName>u1</UserName><Password>p1</Password>"
			+ "<LastPlayedVersion>1.2.0</LastPlayedVersion><DidRegisterUserName>1</DidRegisterUserName></Player>"
			+ "<PlayerStatus><IsNinjaLevelsTutorialShowed>1</IsNinjaLevelsTutorialShowed></PlayerStatus>"
			+ "<Resources><SoftCoin>2000</SoftCoin><HardCoin>50</HardCoin></Resources><InGameItems>" + items + "</InGameItems>"
			+ "<UnlockedBoosters><Shield /><Bomb /><Thunderbolt /><PowerSlash /></UnlockedBoosters><UnlockedPreBoosters><Shield /><ExtraSlash /></UnlockedPreBoosters>"
			+ "<UnlockedBonuses><Bomb /><Shield /><Buddha /></UnlockedBonuses>"
			+ "<CompletedTutorials><Slash /><BonusTouch /><IceBonus /><BambooStar /><FireObstacleWind /><Cloud /><SmokeBomb /><ShieldBooster /><BombBooster /><ThunderboltBooster /><PowerSlashBooster /></CompletedTutorials>"
			+ "<LevelsStatus><LastFinishedLevels><Casual>5</Casual></LastFinishedLevels></LevelsStatus><LevelsProgress><Casual>" + levels + "</Casual></LevelsProgress></UserData>";
		File.WriteAllText(Path.Combine(data, "UserData_player1"), xml);
		string checksum = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml))).ToLowerInvariant();
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"GameLaunchCount\":\"1\",\"CurrentPlayerId\":\"player1\",\"UserData_player1_CheckSum\":\"" + checksum + "\"}");
		return data;
	}

	static string Saved(string data)
	{
		return File.ReadAllText(Path.Combine(data, "UserData_player1"));
	}

	static string Start(int level)
	{
		return Menu + "tap Level " + level + "\nwait 0.6\ntap Play\n";
	}

	// Seven swipes across the square from its left edge, ending inside it (no cut): one of them touches each star.
	static string Sweep()
	{
		string sweep = "";
		for (int y = 490; y <= 790; y += 50)
			sweep += "swipe 100 " + y + " 550 " + y + "\n";
		return sweep;
	}

	static string Stat(string output, string name)
	{
		return Regex.Match(output, "Stats:" + name + ":[^|]*\\| ([0-9.]+)").Groups[1].Value;
	}

	[Fact]
	public void LevelStartShowsTheLevelStarsRequirementAndEnergyCostAndPlaySpendsTheEnergy()
	{
		string data = Save();
		string output = HostRun.Run(Menu + "tap Level 4\nwait 0.6\nscreen\ntap Play\nwait 1.5\n", data);
		string popup = HostRun.LastScreen(output);
		popup = popup.Substring(popup.IndexOf("Popup - Level Start", StringComparison.Ordinal));
		Assert.Contains("label: Level 4", popup);
		Assert.Contains("stars 3", popup);
		Assert.Contains("label: Cut 60% of the bamboo", popup);
		Assert.Matches(new Regex(@"energyCostLabel\n\s+label: 1\n"), popup);
		Assert.Contains("LevelStarted {\"DataVersion\":\"V1\",\"LevelsVersion\":\"V1\",\"Mode\":\"Casual\",\"LevelNumber\":4}", output);
		Assert.Contains("<Item key=\"Energy\"><count>4</count>", Saved(data));
	}

	[Fact]
	public void BossLevelOpensLevelBossPopupAndABossBoosterIsBoughtWithSoftCoins()
	{
		string data = Save();
		string output = HostRun.Run(Start(6) + "wait 1\nscreen\ntap BoosterPurchase1\nwait 2\n", data);
		string screen = HostRun.LastScreen(output);
		Assert.Contains("Popup - Level Boss", screen);
		Assert.Contains("titleLabel: Time Bender", screen);
		Assert.Matches(new Regex(@"BoosterPurchase1\n\s+coinIcon\n\s+priceLabel: 500\n"), screen);
		Assert.Contains("BuyBossHelpS {\"DataVersion\":\"V1\",\"HelpLevel\":\"BossBooster1\",\"SCost\":500}", output);
		Assert.Contains("\"LevelNumber\":6}", output);
		Assert.Contains("<SoftCoin>1500</SoftCoin>", Saved(data));
	}

	// Level 12's Smoke boss (hp 70) fought with Booster 2 (power 200): four corner cuts of about 9% each beat it, and the win
	// earns stars and coins. Dragon Breath ends the first smoke's tutorial.
	[Fact]
	public void ABossBeatenWithABoughtBoosterEarnsStarsAndCoins()
	{
		string answers = JobsEconomyTests.Answers("\"softCoins\":3000,\"hcl\":{\"Casual\":11},"
			+ "\"BoostersUnlocked\":{\"Shield\":true,\"Bomb\":true,\"Thunderbolt\":true,\"PowerSlash\":true,\"DragonBreath\":true}");
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Level 12\nwait 2\ntap Play\nwait 0.1\ntap BoosterPurchase2\nwait 1.2\n"
			+ "swipe 100 645 355 900 0.1\nwait 2\nswipe 365 380 620 635 0.1\nwait 2\ntap Booster 5\nwait 2\n"
			+ "swipe 100 635 355 380 0.1\nwait 2\nswipe 365 900 620 645 0.1\nwait 8\n", null, "GAMESPARKS_ANSWERS", answers);

		Assert.Contains("\"HelpLevel\":\"BossBooster2\"", output);
		Assert.Matches(new Regex(@"LevelComplete \{[^}]*""LevelNumber"":12,""Stars"":[1-3],""Score"":[0-9]+,""SGain"":[1-9]"), output);
	}

	// Level 2: two stars near (-1, -1) and (1, -1). The first cut, made as soon as the level is playable,
	// passes between them; the cut along y = 1.5 takes the star-free strip off; the slow corner cut times out.
	[Fact]
	public void CutBetweenStarsIsRefusedStarFreePieceFallsAwayAndSlowCutTimesOut()
	{
		string output = HostRun.Run(Start(2) + "wait 1.1\nswipe 360 900 360 380 0.05\nscreen\nswipe 60 790 660 790\nswipe 155 475 195 435 3\n" + Quit, Save());
		Assert.Contains("Warning Line", HostRun.LastScreen(output));
		Assert.DoesNotContain("Progression: Fail", output);
		Assert.Equal("1", Stat(output, "Slices"));
		Assert.InRange(float.Parse(Stat(output, "SlicedPercentage"), CultureInfo.InvariantCulture), 0.1f, 0.2f);
	}

	[Fact]
	public void WonLevelIsSavedAndNextOpensTheMapAtTheNextLevel()
	{
		string data = HostRun.NewDataPath();
		string output = HostRun.Run(Menu + "tap Level 1\nwait 0.6\ntap Play\nwait 2.2\nswipe 60 740 660 740\nswipe 60 620 660 620\nwait 5\ntap Next\nwait 3\nscreen\n", data);
		string screen = HostRun.LastScreen(output);
		Assert.Matches(new Regex(@"\n\s+Level 2\n\s+label: 2\n\s+Map Point Current"), screen);
		Assert.Contains("label: Level 2", screen.Substring(screen.IndexOf("Popup - Level Start", StringComparison.Ordinal)));
		string saved = Saved(data);
		Assert.Contains("<LevelsProgress><Casual><Level><stars>3</stars>", saved);
		Assert.Contains("<SoftCoin>30</SoftCoin>", saved);
	}

	// Level 4 after a shield and a cut: the first touch of a star uses the shield, the next offers Save Me;
	// skipping it fails the level, and the retry costs an energy (5, 4 at the start, 3: the board's badge counts it down).
	[Fact]
	public void TouchingAStarUsesTheShieldThenOffersSaveMeAndSkippingFailsTheLevelForAnEnergy()
	{
		string data = Save();
		string output = HostRun.Run(Start(4) + "wait 1.2\ntap Booster 1\n" + BottomRightCorner + Sweep() + Sweep() + "wait 1.5\nscreen\nwait 2\ntap Skip\nwait 2\nscreen\n", data);
		string screen = output.Substring(output.IndexOf("> screen", StringComparison.Ordinal), output.IndexOf("> tap Skip", StringComparison.Ordinal) - output.IndexOf("> screen", StringComparison.Ordinal));
		Assert.Contains("Popup - Save Me", screen);
		Assert.Matches(new Regex(@"priceLabel: 9\n\s+textLabel: Save Me\n"), screen);
		Assert.Contains("label: Watch a video", screen);
		Assert.Contains("\"OfferReason\":\"BoosterUsed\"", output);
		Assert.Contains("\"Result\":\"reject\"", output);
		Assert.Contains("Progression: Fail | Casual | Level 0004", output);
		Assert.Contains("<Item key=\"Energy\"><count>3</count>", Saved(data));
		Assert.Contains("    Energy\n      badgeLabel: 3\n", HostRun.LastScreen(output));
	}

	// Level 4's top edge is iron: a cut of the top right corner hits it; after Power Slash the same cut goes through.
	[Fact]
	public void IronEdgeStopsANormalCutAndNotAPowerSlash()
	{
		string output = HostRun.Run(Start(4) + "wait 1.2\n" + TopRightCorner + "wait 0.3\ntap Booster 4\nwait 0.5\n" + TopRightCorner + Quit, Save());
		Assert.Equal("1", Stat(output, "Collided:IronEdge"));
		Assert.Equal("1", Stat(output, "BoosterUsed:PowerSlash"));
		Assert.Equal("1", Stat(output, "Sliced:IronEdge"));
		Assert.Equal("1", Stat(output, "Slices"));
	}

	// Ninja level 1 allows 4 slashes: four corner cuts use them up; Extra Slash bought gives 5 more.
	[Fact]
	public void NinjaLevelOutOfSlashesOffersExtraSlash()
	{
		string corners = TopRightCorner + BottomRightCorner + "swipe 92 520 240 372\nswipe 92 760 240 908\n";
		string output = HostRun.Run(Menu + "tap LevelMode\nwait 1.5\ntap Level 1\nwait 0.6\ntap Play\nwait 1.2\n" + corners + "wait 2.5\nscreen\ntap Purchase\nwait 2\nscreen\n", Save());
		string offer = output.Substring(output.IndexOf("> screen", StringComparison.Ordinal));
		Assert.Matches(new Regex(@"Slash Counter\(Clone\)\n\s+label: 0\n"), offer);
		Assert.Contains("Popup - Extra Slash Buy", offer);
		Assert.Contains("titleLabel: Out of slashes!", offer);
		Assert.Contains("BuyExtraSlashH {\"DataVersion\":\"V1\",\"HCost\":6}", output);
		Assert.Matches(new Regex(@"Slash Counter\(Clone\)\n\s+label: 5\n"), HostRun.LastScreen(output));
	}
}
