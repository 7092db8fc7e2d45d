using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 33, 34 and 38-43 of shared/JOBS.md run from the start (the host), or in-process where the host has no command for them (43).
[Collection("Engine")]
public class JobsServicesTests
{
	// A file holding this text, for a setting that names a file (GAMESPARKS_ANSWERS, FACEBOOK_USER).
	static string TempFile(string text)
	{
		string path = Path.Combine(Path.GetTempPath(), "jobs-services-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, text);
		return path;
	}

	static int IndexOf(string output, string text)
	{
		int index = output.IndexOf(text, StringComparison.Ordinal);
		Assert.True(index >= 0, "missing: " + text);
		return index;
	}

	// Job 33: a level started while the handshake fails is queued in the save folder; after a restart it is
	// re-sent before the handshake, whose server data reach the dashboard and whose session data the news.
	[Fact]
	public void QueuedRequestIsResentAfterARestartAndTheHandshakeFillsTheSaveAndTheNews()
	{
		string dataPath = HostRun.NewDataPath();
		string failing = TempFile("{\"HandShake\": {\"error\": {\"DETAILS\": \"BUSY\"}}}");
		HostRun.Run("wait 3\ntap Play\nwait 3\ntap Level 1\nwait 2\ntap Play\nwait 1\n", dataPath, "GAMESPARKS_ANSWERS", failing);
		Assert.Contains("LevelStarted", File.ReadAllText(Path.Combine(dataPath, "UserReqQueue_guest")));

		string answers = TempFile("{\"HandShake\": {\"scriptData\": {\"playerId\": \"player1\", \"hardCoins\": 25, \"softCoins\": 700, "
			+ "\"SessionData\": {\"news\": [{\"newsId\": 3, \"title\": \"Spring levels\", \"text\": \"Ten new levels are out\"}]}}}}");
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\nscreen\n", dataPath, "GAMESPARKS_ANSWERS", answers);

		Assert.True(IndexOf(output, "[server] LogEventRequest LevelStarted") < IndexOf(output, "[server] LogEventRequest HandShake"));
		Assert.Equal("<Queue></Queue>", File.ReadAllText(Path.Combine(dataPath, "UserReqQueue_player1")));
		string screen = HostRun.LastScreen(output);
		Assert.Contains("contenLabel: 700", screen);
		Assert.Contains("contenLabel: 25", screen);
		Assert.Contains("descLabel: Ten new levels are out", screen);
	}

	// Job 34: a Facebook login links the account, the server's data come in, the profile goes to the server;
	// the login is back at the next start (the friends are loaded, no Connect), and the Settings' Facebook button
	// logs out for good: the main menu offers to connect again.
	[Fact]
	public void FacebookLoginLinksTheAccountSendsTheProfileStaysAfterARestartAndSettingsLogsOut()
	{
		string dataPath = HostRun.NewDataPath();
		string answers = TempFile("{\"HandShake\": {\"scriptData\": {\"playerId\": \"player1\"}}, "
			+ "\"FacebookConnectRequest\": {\"scriptData\": {\"playerId\": \"player1\", \"facebookId\": \"10001\", \"softCoins\": 4321}}}");
		string user = TempFile("{\"id\": \"10001\", \"token\": \"tok-10001\", \"name\": \"Ada Stone\", \"email\": \"ada@example.com\", "
			+ "\"gender\": \"female\", \"age_range\": {\"min\": 21, \"max\": 30}}");
		string output = HostRun.Run("wait 3\ntap Facebook\nwait 2\n", dataPath, "GAMESPARKS_ANSWERS", answers, "FACEBOOK_USER", user);
		string restart = HostRun.Run("wait 3\nscreen\ntap Settings\nwait 1\ntap Facebook\nwait 1\ntap Close\nwait 1\nscreen\n",
			dataPath, "GAMESPARKS_ANSWERS", answers, "FACEBOOK_USER", user);

		Assert.Contains("[server] FacebookConnectRequest {\"accessToken\":\"tok-10001\"", output);
		Assert.Contains("[server] LogEventRequest UpdateMiscData {\"UserInfo\":{\"email\":\"ada@example.com\",\"gender\":\"female\",\"minAge\":21,\"maxAge\":30}}", output);
		Assert.Contains("[server] ListGameFriendsRequest", restart);
		Assert.DoesNotContain("label: Connect", restart.Substring(0, restart.IndexOf("> tap Settings", StringComparison.Ordinal)));
		Assert.Contains("Social:Facebook:Disconnect:Settings", restart);
		Assert.Matches(@"MainMenu\n(.*\n)*?    Facebook\n.*\n      label: Connect", HostRun.LastScreen(restart));
		Assert.False(File.Exists(Path.Combine(dataPath, "FacebookAccessToken.json")));
	}

	// Jobs 34 and 41: a Facebook login that the server answers with another player switches to it; the contact mail
	// lists both players used on the device.
	[Fact]
	public void AFacebookLoginToAnotherPlayerKeepsBothPlayersInTheContactMail()
	{
		string answers = TempFile("{\"HandShake\": {\"scriptData\": {\"playerId\": \"player1\"}}, "
			+ "\"FacebookConnectRequest\": {\"scriptData\": {\"playerId\": \"player2\", \"facebookId\": \"10001\"}}}");
		string user = TempFile("{\"id\": \"10001\", \"token\": \"tok-10001\", \"name\": \"Ada Stone\"}");
		string output = HostRun.Run("wait 3\ntap Facebook\nwait 3\ntap Settings\nwait 1\ntap Info\nwait 1\ntap Contact\n", null,
			"GAMESPARKS_ANSWERS", answers, "FACEBOOK_USER", user);

		Assert.Contains("Inquiry [player2]", output);
		Assert.Contains("<br>player1,player2<br>", output);
	}

	// Job 38: the phone leaving the game in a level sets the energy-full and come-back notifications and opens Pause;
	// coming back clears them.
	[Fact]
	public void PauseSetsTheEnergyAndComeBackNotificationsAndOpensPauseAndResumeClearsThem()
	{
		string answers = TempFile("{\"HandShake\": {\"scriptData\": {\"playerId\": \"player1\", \"VGoods\": {\"Energy\": 2}}}}");
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Level 1\nwait 2\ntap Play\nwait 3\npause\nscreen\nresume\n", null, "GAMESPARKS_ANSWERS", answers);

		Assert.Matches(@"Notification 4500 scheduled in \d+ s: .* \| Your energy is full", output);
		Assert.Contains("Notification 4503 scheduled", output);
		Assert.Contains("Popup - Pause", HostRun.LastScreen(output));
		Assert.EndsWith("> resume\nFB.ActivateApp\nAll notifications cancelled", output.Trim());
	}

	// Job 38: with the notifications switched off in Settings, leaving the game sets no come-back reminders.
	[Fact]
	public void NotificationsSwitchedOffSetNoComeBackReminders()
	{
		string output = HostRun.Run("wait 3\ntap Settings\nwait 1\ntap Info\nwait 1\ntap Notifications\ntap Close\nwait 1\npause\n");

		Assert.Contains("UI:Settings:Notifications:Off", output);
		Assert.DoesNotContain("Notification 450", output);
	}

	// Job 39: opening and closing the store and changing the language are sent to the server, with their design events.
	[Fact]
	public void StoreOpenAndCloseAndALanguageChangeAreSentToTheServer()
	{
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Store\nwait 1\ntap Close\nwait 1\ntap Settings\nwait 1\ntap Language\ntap Close\nwait 1\n");

		Assert.Contains("GameAnalytics Design: Purchase:CoinStore:Open:Dashboard", output);
		Assert.Contains("[server] LogEventRequest StoreOpened {\"Reason\":\"Dashboard\"}", output);
		Assert.Matches("\\[server\\] LogEventRequest StoreClosed \\{\"Duration\":\\d+,.*\"OpenReason\":\"Dashboard\"\\}", output);
		Assert.Contains("GameAnalytics Design: UI:Settings:Language:ar", output);
		Assert.Contains("[server] LogEventRequest SettingsChange {\"LanguageCode\":\"ar\"}", output);
	}

	// Job 40: a level completed with three stars counts towards its achievement, and reports its progress.
	[Fact]
	public void LevelCompletedWithThreeStarsCountsTowardsItsAchievement()
	{
		string dataPath = HostRun.NewDataPath();
		string output = HostRun.Run("wait 3\ntap Play\nwait 3\ntap Level 1\nwait 2\ntap Play\nwait 2.5\nswipe 60 740 660 740\nswipe 60 620 660 620\nwait 5\n", dataPath);

		Assert.Contains("\"Stars\":3", output);
		Assert.Contains("\"Achievement_THREE_STARS\":\"1\"", File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.json")));
		Assert.Contains("Social.ReportProgress THREE_STARS 10", output);
	}

	// Job 41: sound and music switched off in Settings are still off after a restart.
	[Fact]
	public void SoundAndMusicSwitchedOffStayOffAfterARestart()
	{
		string dataPath = HostRun.NewDataPath();
		HostRun.Run("wait 3\ntap Settings\nwait 1\ntap Sound\ntap Music\ntap Close\nwait 1\n", dataPath);
		string screen = HostRun.LastScreen(HostRun.Run("wait 3\ntap Settings\nwait 1\nscreen\n", dataPath));

		Assert.Matches(@"\n *Sound\n.*\n *label: Off\n", screen);
		Assert.Matches(@"\n *Music\n.*\n *label: Off\n", screen);
	}

	// Job 41: a quality changed before a visit to the Info panel is still logged when Settings closes.
	[Fact]
	public void QualityChangedBeforeTheInfoPanelIsLoggedWhenSettingsCloses()
	{
		string output = HostRun.Run("wait 3\ntap Settings\nwait 1\ntap Quality\ntap Info\ntap Back\ntap Close\nwait 1\n");

		Assert.Contains("GameAnalytics Design: UI:Settings:Quality:Low", output);
	}

	// Job 42: a handshake naming a newer required version opens the App Update popup; Update opens the store page.
	[Fact]
	public void RequiredAppUpdateOpensItsPopupAndUpdateOpensTheStorePage()
	{
		string answers = TempFile("{\"HandShake\": {\"scriptData\": {\"playerId\": \"player1\", \"minForceVersion\": \"9.0.0\"}}}");
		string output = HostRun.Run("wait 3\nscreen\ntap Update\n", null, "GAMESPARKS_ANSWERS", answers);

		string screen = HostRun.LastScreen(output);
		Assert.Contains("Popup - App Update", screen);
		Assert.Contains("titleLabel: Update required", screen);
		Assert.Contains("OpenURL: market://details", output);
	}

	// Job 43: the editor draws the selected level's shape (an iron edge in red), its pods' paths and their link,
	// and builds the shape as a mesh.
	[Fact]
	public void LevelEditorDrawsTheSelectedLevelAndBuildsItsShapeAsAMesh()
	{
		TestWorld.Start();
		LevelData level = DataManager.Instance.GetLevelData(Level.mainLevelSetName, 14);
		LevelEditor editor = new GameObject("Level Editor").AddComponent<LevelEditor>();
		editor.levels.Add(level);
		editor.selectedLevel = 0;
		Gizmos.lines.Clear();

		editor.SendMessage("OnDrawGizmosSelected");

		Assert.Equal(3, Gizmos.lines.Count(l => l.color == Color.green));
		Assert.Equal(1, Gizmos.lines.Count(l => l.color == Color.red || l.color == Color.magenta));
		Assert.Contains(Gizmos.lines, l => l.from == new Vector3(-1.5f, 1f, 0f) && l.to == new Vector3(-1.5f, -1f, 0f));
		Assert.Contains(Gizmos.lines, l => l.from == new Vector3(-1.5f, 1f, 0f) && l.to == new Vector3(1.5f, 1f, 0f));

		GameObject shapeObject = new GameObject("Editor Shape");
		MeshFilter filter = shapeObject.AddComponent<MeshFilter>();
		shapeObject.AddComponent<MeshRenderer>();
		shapeObject.AddComponent<LevelEditorShape>().DrawShape(level.shape.points);

		Assert.Equal(4, filter.sharedMesh.vertices.Length);
		Assert.Equal(6, filter.sharedMesh.triangles.Length);
	}
}
