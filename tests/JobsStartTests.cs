using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

// Jobs 1-6 (start, saves, scene changes, game data update, special events, segments), run from the start with the host.
public class JobsStartTests
{
	const string ToLevelOne = "wait 3\ntap Play\nwait 2\ntap Level 1\nwait 1\n";

	// A server answers file in its own folder: the registration and the handshake's script data.
	static string Answers(string folder, string handshake, string more = "")
	{
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, "answers.json");
		File.WriteAllText(path, "{\"RegistrationRequest\":{\"userId\":\"player1\"},\"AuthenticationRequest\":{\"userId\":\"player1\"},"
			+ "\"HandShake\":{\"scriptData\":{\"playerId\":\"player1\"" + handshake + "}}" + more + "}");
		return path;
	}

	// A zip file of named text entries.
	static string Zip(string path, params string[] namesAndTexts)
	{
		using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			for (int i = 0; i + 1 < namesAndTexts.Length; i += 2)
				using (Stream s = zip.CreateEntry(namesAndTexts[i]).Open())
					s.Write(Encoding.UTF8.GetBytes(namesAndTexts[i + 1]));
		return path;
	}

	[Fact]
	public void StartLoadsDataAndSaveThenShowsTheMainMenu()
	{
		string data = HostRun.NewDataPath();
		string output = HostRun.Run("wait 3\nscreen\n", data);

		Assert.Contains("User Data Created!", output);
		Assert.Contains("[server] LogEventRequest HandShake", output);
		Assert.Contains("\n  MainMenu\n    Play\n", HostRun.LastScreen(output));
		Assert.True(File.Exists(Path.Combine(data, "UserData_player1")));
	}

	[Fact]
	public void CoinsAndProgressAreBackAfterRestartAndASaveFailingItsChecksumIsSetAside()
	{
		string data = HostRun.NewDataPath();
		const string map = "wait 3\ntap Play\nwait 3\nscreen\n";
		HostRun.Run(ToLevelOne + "tap Play\nwait 2.5\nswipe 60 740 660 740\nswipe 60 620 660 620\nwait 8\n", data);

		string restored = HostRun.LastScreen(HostRun.Run(map, data));
		Assert.Contains("Soft Coin\n        Plus\n        icon\n        contenLabel: 30\n", restored);
		Assert.Contains("starLabel: 3\n", restored);

		string save = Path.Combine(data, "UserData_player1");
		File.WriteAllText(save, File.ReadAllText(save).Replace("<SoftCoin>30<", "<SoftCoin>999<"));
		string fresh = HostRun.LastScreen(HostRun.Run(map, data));
		Assert.Contains("<SoftCoin>999<", File.ReadAllText(save + "_CheckSum_Error"));
		Assert.Contains("Soft Coin\n        Plus\n        icon\n        contenLabel: 0\n", fresh);
	}

	[Fact]
	public void LoaderOpensTheGameAtTheChosenLevelAndQuittingOpensTheMap()
	{
		string output = HostRun.Run(ToLevelOne + "tap Play\nwait 2\nback\nwait 1\ntap quitButton\nwait 1\ntap quitButton\nwait 3\nscreen\n");

		Assert.Contains("[server] LogEventRequest LevelStarted {\"DataVersion\":\"V1\",\"LevelsVersion\":\"V1\",\"Mode\":\"Casual\",\"LevelNumber\":1}", output);
		string screen = HostRun.LastScreen(output);
		Assert.Contains("\n  MapMenu\n", screen);
		Assert.DoesNotContain("MainMenu", screen);
	}

	[Fact]
	public void HandshakeNamingNewerLevelDataDownloadsAndLoadsItAndAppUpdatesArePromptedARecommendedOneOnce()
	{
		string data = HostRun.NewDataPath();
		string folder = data + "-server";
		Directory.CreateDirectory(folder);
		string levels = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "LevelData.xml"))
			.Replace("<version>1</version>", "<version>2</version>").Replace("<tp>0.5</tp>", "<tp>0.6</tp>");
		string zip = Zip(Path.Combine(folder, "levels.zip"), "LevelData.xml", levels);
		string answers = Answers(folder, ",\"minWarnVersion\":\"1.3.0\",\"levelsVersionToUse\":2,\"levelsXmlURL\":\"file://" + zip + "\"");

		string output = HostRun.Run("wait 3\nscreen\ntap Cancel\nwait 0.5\ntap Play\nwait 2\ntap Level 1\nwait 1\nscreen\n", data, "GAMESPARKS_ANSWERS", answers);
		Assert.Contains("titleLabel: New update", output);
		Assert.Contains("label: Cut 40% of the bamboo", HostRun.LastScreen(output));
		Assert.True(File.Exists(Path.Combine(data, "Data", "LevelData")));
		Assert.DoesNotContain("titleLabel: New update", HostRun.Run("wait 3\nscreen\n", data, "GAMESPARKS_ANSWERS", answers));

		string forced = HostRun.Run("wait 3\nscreen\n", null, "GAMESPARKS_ANSWERS", Answers(folder + "-forced", ",\"minForceVersion\":\"1.3.0\""));
		string popup = forced.Substring(forced.IndexOf("Popup - App Update", StringComparison.Ordinal));
		Assert.Contains("titleLabel: Update required", popup);
		Assert.DoesNotContain("Cancel", popup);
	}

	[Fact]
	public void SpecialEventFromTheServerGetsItsTabTimerMapAndLevelsAndASecondStartFindsItsBundleInTheCache()
	{
		string data = HostRun.NewDataPath();
		string folder = data + "-server";
		Directory.CreateDirectory(folder);
		const string square = "<shape><p><v>-2,-2</v></p><p><v>-2,2</v></p><p><v>2,2</v></p><p><v>2,-2</v></p></shape><stars><str><t>1</t><pos>0,-1</pos></str></stars>";
		string bundle = Zip(Path.Combine(folder, "event.zip"), "event_data.xml", "<eventData><levels>"
			+ "<level><sid>0</sid><settings><gm>0</gm><tp>0.75</tp><sc>4</sc></settings>" + square + "</level>"
			+ "<level><sid>0</sid><settings><gm>0</gm><tp>0.5</tp><sc>4</sc></settings>" + square + "</level></levels>"
			+ "<mapPoint type=\"LevelPoint\" level=\"1\" x=\"0\" y=\"-3\"/><mapPoint type=\"LevelPoint\" level=\"2\" x=\"1\" y=\"0\"/></eventData>",
			"map_tab.png", "", "map_tab_off.png", "", "map_piece_1.prefab", "", "level_bg.png", "");
		string answers = Answers(folder, ",\"specialEvents\":{\"Autumn\":{\"version\":1,\"startDate\":\"2020-01-01 00:00\",\"endDate\":\"2099-01-01 00:00\",\"usesLocalTime\":false,\"minLevel\":0}}",
			",\"GetEventAssetURLs\":{\"scriptData\":{\"specialEvents\":{\"Autumn\":{\"version\":1,\"url\":\"file://" + bundle + "\"}}}}");

		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap LevelMode\nwait 2\ntap Level - 1\nwait 1\nscreen\ntap Play\nwait 2.5\n", data, "GAMESPARKS_ANSWERS", answers);
		string screen = HostRun.LastScreen(output);
		Assert.Contains("infoLabel: 0/<#bfc3c2>2</color>\n        timerLabel: 26", screen);
		Assert.Contains("\n    Map Autumn\n      pointContainer\n        Level - 1\n          label: 1\n", screen);
		Assert.Contains("\n        Level - 2\n          label: 2\n", screen);
		Assert.Contains("label: Cut 25% of the bamboo", screen);
		Assert.Contains("[server] LogEventRequest LevelStarted {\"DataVersion\":\"V1\",\"LevelsVersion\":\"V1\",\"Mode\":\"Autumn_Casual\",\"LevelNumber\":1}", output);

		// The cache keeps the bundle in the save folder: the next start asks for no URL, and the event's map opens with the file gone.
		File.Delete(bundle);
		string again = HostRun.Run("wait 3\ntap Play\nwait 3\ntap LevelMode\nwait 2\nscreen\n", data, "GAMESPARKS_ANSWERS", answers);
		Assert.DoesNotContain("GetEventAssetURLs", again);
		Assert.Contains("\n    Map Autumn\n", HostRun.LastScreen(again));
	}

	[Fact]
	public void ServerSegmentChoosesTheSettingsBranchAndAnUnknownOneTheDefault()
	{
		string folder = HostRun.NewDataPath() + "-server";
		const string levelFour = "wait 3\ntap Play\nwait 2\ntap Level 4\nwait 1\nscreen\n";

		string easy = HostRun.LastScreen(HostRun.Run(levelFour, null, "GAMESPARKS_ANSWERS", Answers(folder + "-easy", ",\"hcl\":{\"Casual\":3},\"segments\":{\"Difficulty\":\"Easy\"}")));
		string unknown = HostRun.LastScreen(HostRun.Run(levelFour, null, "GAMESPARKS_ANSWERS", Answers(folder + "-hard", ",\"hcl\":{\"Casual\":3},\"segments\":{\"Difficulty\":\"Hard\"}")));

		Assert.Contains("label: Level 4", easy);
		Assert.DoesNotContain("energyCostLabel", easy);
		Assert.Contains("energyCostLabel\n          label: 1\n", unknown);
	}
}
