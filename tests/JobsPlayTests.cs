using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 21-27 (bonuses, boosters, combo and score, bosses, clouds, pause, tutorials), run from the start with the host.
public class JobsPlayTests
{
	const string AllBoosters = "Shield,Bomb,Thunderbolt,PowerSlash,DragonBreath,ExtraSlash,ExtraBamboo";

	// A save folder of player1 with Casual levels 1..finished done at 3 stars, these boosters (all by default), bonuses
	// and tutorials done, these item counts ("Bomb:0"; "Shield:0:1700000000" with a fill start time), and its checksum, so that
	// `tap Level N` opens level finished + 1 (or a replay).
	internal static string Save(int finished, string tutorials = "", string items = "", int hardCoins = 0, string bonuses = "", string boosters = AllBoosters)
	{
		string data = HostRun.NewDataPath();
		Directory.CreateDirectory(data);
		string Tags(string names) => string.Concat(names.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n => "<" + n + " />"));
		string xml = "<UserData><Player><PlayerId>player1</PlayerId><DisplayName>guest</DisplayName><UserName>u1</UserName><Password>p1</Password>"
			+ "<DidRegisterUserName>1</DidRegisterUserName></Player><PlayerStatus><IsNinjaLevelsTutorialShowed>1</IsNinjaLevelsTutorialShowed></PlayerStatus>"
			+ "<Resources><SoftCoin>0</SoftCoin><HardCoin>" + hardCoins + "</HardCoin></Resources><InGameItems>"
			+ string.Concat(items.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(i => "<Item key=\"" + i.Split(':')[0] + "\"><count>" + i.Split(':')[1] + "</count><fillStartTime>" + (i.Split(':').ElementAtOrDefault(2) ?? "0") + "</fillStartTime></Item>"))
			+ "</InGameItems><UnlockedBoosters>" + Tags(boosters) + "</UnlockedBoosters><UnlockedBonuses>" + Tags(bonuses) + "</UnlockedBonuses>"
			+ "<Roadblocks><Unlocked><Casual><Roadblock1 /></Casual><Ninja /></Unlocked><FriendPass><Casual /><Ninja /></FriendPass></Roadblocks>"
			+ "<CompletedTutorials>" + Tags(tutorials) + "</CompletedTutorials><LevelsStatus><LastFinishedLevels><Casual>" + finished + "</Casual></LastFinishedLevels></LevelsStatus>"
			+ "<LevelsProgress><Casual>" + string.Concat(Enumerable.Repeat("<Level><stars>3</stars><score>1000</score></Level>", finished)) + "</Casual></LevelsProgress></UserData>";
		File.WriteAllText(Path.Combine(data, "UserData_player1"), xml);
		string checksum = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml))).ToLowerInvariant();
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"CurrentPlayerId\":\"player1\",\"UserData_player1_CheckSum\":\"" + checksum + "\"}");
		return data;
	}

	// The map, level N's Level Start and Play; the level is playable 1.7 s later (the stars have hardly moved yet).
	static string Play(int level, string commands)
	{
		return "wait 3\ntap Play\nwait 3\ntap Level " + level + "\nwait 2\ntap Play\nwait 1.7\n" + commands;
	}

	// A boss level: the Level Boss popup's free choice, then 1.2 s until playable, and a cut of the top left corner.
	internal static string PlayBoss(int level, string commands)
	{
		return "wait 3\ntap Play\nwait 3\ntap Level " + level + "\nwait 2\ntap Play\nwait 0.1\ntap BoosterPurchase0\nwait 1.2\nswipe 100 700 300 900 0.1\n" + commands;
	}

	// The bomb comes 1 s after the cut, rises to about (360, 985) 0.6 s later and falls: a touch there catches it.
	[Fact]
	public void ABombThrownFromACutPieceRisesOnScreenAndATouchAtItsPlaceCatchesItToExplodeAStar()
	{
		string output = HostRun.Run(Play(2, "swipe 60 760 660 760 0.1\nwait 1.6\nscreen\nswipe 360 980 360 980 0.05\nwait 1\nscreen\n"), Save(1, "BonusTouch", "", 0, "Bomb"));

		string thrown = output.Substring(output.IndexOf("> screen", StringComparison.Ordinal));
		Assert.Contains("Bonus - Bomb", thrown.Substring(0, thrown.IndexOf("> swipe", StringComparison.Ordinal)));
		Assert.Single(Regex.Matches(HostRun.LastScreen(output), @"Star \d - Standard"));
	}

	// Level 8's Bamboo bonus turns a star to bamboo; once in, it is a normal star: two bombs explode both stars.
	[Fact]
	public void ABambooStarFromTheBambooBonusCanBeBombed()
	{
		string output = HostRun.Run(Play(8, "swipe 60 795 660 795 0.1\nwait 1.2\ntap Bonus - Bamboo\nwait 2\nscreen\ntap Booster 2\nwait 1\ntap Booster 2\nwait 1\nscreen\n"),
			Save(7, "Slash,BonusTouch,BombBooster", "Bomb:3", 0, "Bomb,Buddha,Shield,Ice,Bamboo"));

		Assert.Matches(@"Star \d - Bamboo", output.Substring(output.IndexOf("> screen", StringComparison.Ordinal)));
		Assert.Equal(2, Regex.Matches(output, "UseBooster \\{\"DataVersion\":\"V1\",\"BName\":\"Bomb\"").Count);
		Assert.DoesNotContain("Star ", HostRun.LastScreen(output));
	}

	[Fact]
	public void ABoosterWithNoneInStockOpensItsBuyPopupAndBuysItWithHardCoins()
	{
		string output = HostRun.Run(Play(5, "tap Booster 2\nwait 1\nscreen\ntap Purchase\nwait 1\n"), Save(4, "BonusTouch", "Bomb:0", 20));

		string popup = HostRun.LastScreen(output);
		Assert.Contains("Popup - Booster Buy", popup);
		Assert.Contains("descLabel: Blows away the stars near the blast.", popup);
		Assert.Contains("priceLabel: 8", popup);
		Assert.Contains("[server] LogEventRequest BuyBoosterH {\"DataVersion\":\"V1\",\"BName\":\"Bomb\",\"BAmount\":3,\"HCost\":8}", output);
	}

	// Shield refills one in 60 s of real time (the wall clock, which the host's fast frames outrun): 59 s have passed.
	[Fact]
	public void AnEmptyBoosterWithARefillTimerIsRefilledWhenItsTimeIsUp()
	{
		string fillStart = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 59).ToString();
		string output = HostRun.Run(Play(5, "wait 90\nscreen\n"), Save(4, "BonusTouch", "Shield:0:" + fillStart));

		string shield = HostRun.LastScreen(output);
		Assert.Contains("label: 1", shield.Substring(shield.IndexOf("Booster 1", StringComparison.Ordinal), 60));
	}

	[Fact]
	public void QuickCutsChainAComboAndTheScoreGivesTwoStars()
	{
		// Level 1 replayed (combos open at level 3) with an Extra Bamboo in stock, used at the start: three strips off the top
		// and one off the left within half a second.
		string output = HostRun.Run(Play(1, "swipe 60 800 660 800 0.05\nswipe 60 760 660 760 0.05\nswipe 60 720 660 720 0.05\nswipe 240 1000 240 280 0.05\nwait 8\nscreen\n"), Save(4, "Slash", "ExtraBamboo:1"));

		Assert.Contains("UseBooster {\"DataVersion\":\"V1\",\"BName\":\"ExtraBamboo\",\"BAmount\":1}", output);
		Assert.Matches("\"ComboBaseScore\":[1-9][0-9]*,\"ComboExtraSliceScore\":[1-9]", output);
		Assert.Contains("LevelComplete {\"DataVersion\":\"V1\",\"Mode\":\"Casual\",\"LevelNumber\":1,\"Stars\":2,", output);
		string levelComplete = HostRun.LastScreen(output).Substring(HostRun.LastScreen(output).IndexOf("Popup - Level Complete", StringComparison.Ordinal));
		Assert.Matches(new Regex(@"starBgs 2\n\s+stars 2\n\s+starBgs 3\n"), levelComplete);
		Assert.Contains("countLabel: x4\n", HostRun.LastScreen(output));
	}

	[Fact]
	public void TheSmokeBossIsHitByACutAndThrowsSmokeThatDragonBreathBlowsAway()
	{
		string output = HostRun.Run(PlayBoss(12, "wait 11\ntap Booster 5\nwait 1\ntap Pause\nwait 1\ntap quitButton\nwait 1\ntap quitButton\nwait 1\n"),
			Save(11, "Slash,BonusTouch,Cloud,SmokeBomb"));

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("Stats:Slices:Casual:Level_0012 | 1", output);
		Assert.Contains("Stats:BossAttacked:Smoke:Casual:Level_0012 | 1", output);
		Assert.Contains("Stats:BoosterUsed:DragonBreath:Casual:Level_0012 | 1", output);
	}

	[Fact]
	public void CloudsComeOverTheShapeAndDragonBreathBlowsThemAway()
	{
		string output = HostRun.Run(Play(9, "wait 7\nscreen\ntap Booster 5\nwait 3.2\nscreen\n"), Save(8, "Slash,BonusTouch,FireObstacleWind,Cloud"));

		string before = output.Substring(output.IndexOf("> screen", StringComparison.Ordinal), output.IndexOf("> tap Booster 5", StringComparison.Ordinal) - output.IndexOf("> screen", StringComparison.Ordinal));
		Assert.Contains("Clouds(Clone)", before);
		Assert.Contains("UseBooster {\"DataVersion\":\"V1\",\"BName\":\"DragonBreath\",\"BAmount\":1}", output);
		Assert.DoesNotContain("Clouds(Clone)", HostRun.LastScreen(output));
	}

	// By 10 s the clouds have slowed to a third over the shape; blown away, they speed up again and are gone in 2.2 s.
	[Fact]
	public void CloudsSlowedOverTheShapeSpeedUpWhenBlownAway()
	{
		string output = HostRun.Run(Play(9, "wait 10\ntap Booster 5\nwait 2.2\nscreen\n"), Save(8, "Slash,BonusTouch,FireObstacleWind,Cloud"));

		Assert.DoesNotContain("Clouds(Clone)", HostRun.LastScreen(output));
	}

	[Fact]
	public void PauseAndTheBackKeyPauseTheLevelAndQuitGoesBackToTheMap()
	{
		string output = HostRun.Run(Play(2, "tap Pause\nwait 1\nscreen\ntap resumeButton\nwait 1\nback\nwait 1\ntap quitButton\nwait 1\ntap quitButton\nwait 3\nscreen\n"), Save(1));

		string paused = output.Substring(output.IndexOf("> screen", StringComparison.Ordinal));
		Assert.Contains("Popup - Pause", paused);
		Assert.Contains("label: Resume", paused);
		Assert.Contains("GameAnalytics Design: UI:QuitLevel:Level0002:Quit", output);
		Assert.Contains("MapMenu", HostRun.LastScreen(output));
		Assert.DoesNotContain("GameBoard", HostRun.LastScreen(output));
	}

	// Booster tutorials end when their booster is used: Thunderbolt's, on level 4 where it is unlocked, with its
	// confirm bar's Ok; the Cloud tutorial when clouds come over level 10; the Smoke Bomb one when the boss throws smoke.
	[Theory]
	[InlineData("ThunderboltBooster", 4, "Shield,Bomb", "tap Collect\nwait 3\ntap Booster 3\nwait 2\ntap Ok\nwait 1\n")]
	[InlineData("Cloud", 10, AllBoosters, "wait 10\ntap Booster 5\nwait 1\n")]
	[InlineData("SmokeBomb", 12, AllBoosters, "wait 11\ntap Booster 5\nwait 1\n")]
	public void ABoosterTutorialEndsWhenItsBoosterIsUsed(string tutorial, int level, string boosters, string commands)
	{
		string output = HostRun.Run(level == 12 ? PlayBoss(level, commands) : Play(level, commands), Save(level - 1, "Slash,BonusTouch", boosters: boosters));

		Assert.Contains("Tutorial:" + tutorial + ":Start", output);
		Assert.Contains("Tutorial:" + tutorial + ":Complete", output);
	}

	[Fact]
	public void TheIceBonusTutorialAsksForACutThenForTheIceBonusAndIsSaved()
	{
		string data = Save(6, "Slash,BonusTouch", "", 0, "Bomb,Shield,Buddha,Ice");
		string output = HostRun.Run(Play(7, "wait 0.5\nswipe 60 790 660 790 0.1\nwait 3\nscreen\ntap Bonus - Ice\nwait 1\nscreen\n"), data);

		Assert.Contains("Tutorial:IceBonus:Action_1_Slash:Complete", output);
		Assert.Contains("Tutorial:IceBonus:Action_2_Bonus:Complete", output);
		Assert.Contains("<IceBonus />", File.ReadAllText(Path.Combine(data, "UserData_player1")));
		// each action's hand goes at the end of its clip: the slash hand before the bonus hand shows, the bonus hand after the tap
		int screen = output.IndexOf("> screen", StringComparison.Ordinal);
		Assert.Single(Regex.Matches(output.Substring(screen, output.IndexOf("> tap Bonus", StringComparison.Ordinal) - screen), "Tutorial Hand"));
		Assert.DoesNotContain("Tutorial Hand", HostRun.LastScreen(output));
	}
}
