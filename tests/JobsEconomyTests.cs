using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Facebook.MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Jobs 28-32 and 35-37 (energy, store, boosters, special offers, ads, friends, leaderboard, invite), run from the start with the host.
public class JobsEconomyTests
{
	const string Map = "wait 3\ntap Play\nwait 3\n";
	const string FacebookMap = "wait 3\ntap Facebook\nwait 4\ntap Play\nwait 3\n";

	// A server answers file: the registration, the handshake's script data and more answers.
	internal static string Answers(string handshake, string more = "")
	{
		string path = Path.Combine(Path.GetTempPath(), "answers-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, "{\"RegistrationRequest\":{\"userId\":\"player1\"},\"AuthenticationRequest\":{\"userId\":\"player1\"},"
			+ "\"FacebookConnectRequest\":{\"userId\":\"player1\"},\"HandShake\":{\"scriptData\":{\"playerId\":\"player1\"," + handshake + "}}" + more + "}");
		return path;
	}

	// The signed-in Facebook user with two friends, and what the server knows of them: the friend list and the inbox.
	static string[] Social(string more = "")
	{
		string user = Path.Combine(Path.GetTempPath(), "fb-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(user, "{\"id\":\"fb100\",\"token\":\"t100\",\"name\":\"Ada\",\"friends\":[{\"id\":\"fb201\",\"name\":\"Ben\"},{\"id\":\"fb202\",\"name\":\"Cleo\"}]}");
		string answers = Answers("\"hcl\":{\"Casual\":4}",
			",\"ListGameFriendsRequest\":{\"friends\":[{\"id\":\"player2\",\"displayName\":\"Ben Friend\",\"externalIds\":{\"FB\":\"fb201\"}},"
			+ "{\"id\":\"player3\",\"displayName\":\"Cleo Friend\",\"externalIds\":{\"FB\":\"fb202\"}}]}"
			+ ",\"ListMessageRequest\":{\"messageList\":[{\"messageId\":\"m1\",\"playerId\":\"player2\",\"data\":{\"fromFBId\":\"fb201\",\"name\":\"Ben Friend\",\"type\":\"LifeSent\"}},"
			+ "{\"messageId\":\"m2\",\"playerId\":\"player3\",\"data\":{\"fromFBId\":\"fb202\",\"name\":\"Cleo Friend\",\"type\":\"LifeRequest\"}}]}" + more);
		return new[] { "FACEBOOK_USER", user, "GAMESPARKS_ANSWERS", answers };
	}

	[Fact]
	public void WithNoEnergyPlayOpensTheRefillBoughtWithHardCoinsThenALevelStartSpendsOne()
	{
		string answers = Answers("\"hardCoins\":15,\"hcl\":{\"Casual\":4},\"VGoods\":{\"Energy\":0}",
			",\"BuyEnergyRefillH\":{\"scriptData\":{\"playerId\":\"player1\",\"hardCoins\":5}}");
		string output = HostRun.Run(Map + "tap Level 5\nwait 2\ntap Play\nwait 1\nscreen\ntap EnergyPurchase\nwait 2\ntap Play\nwait 8\nscreen\n",
			null, "GAMESPARKS_ANSWERS", answers);

		string outOfEnergy = output.Substring(output.IndexOf("> screen"), output.IndexOf("> tap EnergyPurchase") - output.IndexOf("> screen"));
		Assert.Contains("Popup - Energy Buy", outOfEnergy);
		Assert.Contains("energyCountLabel: 0<#ff9572>/</color>5", outOfEnergy);
		Assert.Contains("[server] LogEventRequest BuyEnergyRefillH {\"DataVersion\":\"V1\",\"HCost\":10}", output);
		Assert.Contains("[server] LogEventRequest LevelStarted {\"DataVersion\":\"V1\",\"LevelsVersion\":\"V1\",\"Mode\":\"Casual\",\"LevelNumber\":5}", output);
		Assert.Contains("    Energy\n      badgeLabel: 4\n", HostRun.LastScreen(output));
	}

	// A rewarded video on the Energy Buy Big popup gives an energy, which the popup's count shows (set by its clip);
	// refillVideoMaxWatchCount is 3: after the third video the Watch button is off.
	[Fact]
	public void EnergyVideosGiveAnEnergyThatThePopupCountsUpToTheirCap()
	{
		string output = HostRun.Run(Map + "tap Energy/Plus\nwait 1\ntap Watch\nwait 1\nscreen\ntap Watch\nwait 1\ntap Watch\nwait 1\nscreen\ntap Watch\nwait 1\n",
			null, "GAMESPARKS_ANSWERS", Answers("\"hcl\":{\"Casual\":4},\"VGoods\":{\"Energy\":0}"));

		int first = output.IndexOf("> screen", StringComparison.Ordinal);
		Assert.Contains("energyCountLabel: 1<#ff9572>/</color>5", output.Substring(first, output.LastIndexOf("> screen", StringComparison.Ordinal) - first));
		Assert.Equal(3, Regex.Matches(output, @"\[ads\] rewarded video shown").Count);
		Assert.Matches(new Regex(@"WatchOff\n\s+bgRenderer\n\s+label: SOON\n"), HostRun.LastScreen(output));
	}

	[Fact]
	public void SoftCoinsBoughtForABoosterAddThreeToItsStock()
	{
		string data = HostRun.NewDataPath();
		string answers = Answers("\"hardCoins\":5,\"softCoins\":1000,\"hcl\":{\"Casual\":8},"
			+ "\"BoostersUnlocked\":{\"Pre_Shield\":true,\"Pre_ExtraBamboo\":true,\"Pre_Bomb\":true},\"VGoods\":{\"Shield\":0,\"ExtraBamboo\":0,\"Bomb\":0}");
		string output = HostRun.Run(Map + "tap Level 9\nwait 2\ntap PreBooster(Clone)\nwait 1\ntap Purchase\nwait 2\nscreen\n", data, "GAMESPARKS_ANSWERS", answers);

		Assert.Contains("[server] LogEventRequest BuyBoosterS {\"DataVersion\":\"V1\",\"BName\":\"Bomb\",\"BAmount\":3,\"SCost\":600}", output);
		Assert.Contains("      Soft Coin\n        Plus\n        icon\n        contenLabel: 400\n", HostRun.LastScreen(output));
		Assert.Contains("<Item key=\"Bomb\"><count>3</count>", File.ReadAllText(Path.Combine(data, "UserData_player1")));
	}

	[Fact]
	public void ASpecialOfferStartsWithItsTimerOnTheMapAndExpiresAfterARestart()
	{
		string data = HostRun.NewDataPath();
		string answers = Answers("\"hcl\":{\"Casual\":4},\"specialOffers\":{\"StarterPack\":{\"name\":\"StarterPack\",\"offerId\":1,\"duration\":10}}");
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		string first = HostRun.Run(Map + "screen\n", data, "GAMESPARKS_ANSWERS", answers);
		System.Threading.Thread.Sleep(System.Math.Max(0, 11000 - (int)clock.ElapsedMilliseconds));
		string second = HostRun.Run(Map + "screen\n", data, "GAMESPARKS_ANSWERS", answers);

		Assert.Contains("[server] LogEventRequest SpecialOfferStarted {\"Name\":\"StarterPack\"", first);
		Assert.Matches(new Regex("StoreOfferPack\n      timerLabel: 00:00:(0[1-9]|10)\n"), HostRun.LastScreen(first));
		Assert.Contains("[server] LogEventRequest SpecialOfferEnd {\"Name\":\"StarterPack\",\"Result\":\"Expired\"}", second);
		Assert.DoesNotContain("StoreOfferPack", HostRun.LastScreen(second));
	}

	[Fact]
	public void MapInterstitialFollowsTheSessionFrequencyAndQuittingALevelShowsOne()
	{
		string answers = Answers("\"hcl\":{\"Casual\":4},\"SessionData\":{\"adLocations\":{\"Map\":{\"frequency\":2,\"firstShow\":2,\"minSeconds\":1},"
			+ "\"LevelQuit\":{\"frequency\":1,\"firstShow\":1,\"minSeconds\":1}}}");
		string output = HostRun.Run(Map + "tap Home\nwait 3\ntap Play\nwait 3\ntap Home\nwait 3\ntap Play\nwait 3\n"
			+ "tap Level 1\nwait 2\ntap Play\nwait 3\ntap Pause\nwait 1\ntap quitButton\nwait 1\ntap quitButton\nwait 5\n", null, "GAMESPARKS_ANSWERS", answers);

		Assert.Single(Regex.Matches(output, "interstitial shown at Map"));
		Assert.Contains("[ads] interstitial shown at LevelQuit", output);
	}

	[Fact]
	public void InboxAcceptsOneRequestByGivingALifeBackAndAllTheRestByTakingTheLife()
	{
		string output = HostRun.Run(FacebookMap + "tap Avatar\nwait 2\nscreen\ntap btnAccept\nwait 2\ntap AcceptAll\nwait 3\n", null, Social());

		Assert.Matches(@"btnAccept\n *label: Accept\n", output);
		Assert.Contains("[server] DismissMessageRequest {\"messageId\":\"m2\"}", output);
		Assert.Contains("[server] LogEventRequest SendMessage {\"Type\":\"LifeSent\",\"DataToAttach\":{\"type\":\"LifeSent\"},\"FriendIds\":{\"toList\":[\"player3\"]}}", output);
		Assert.Contains("[server] DismissMessageRequest {\"messageId\":\"m1\"}", output);
		Assert.Contains("GameAnalytics Design: Social:Energy:GiftReceived | 1", output);
	}

	// The answers give each board's entries by its short code; a board with none shows no rows.
	[Fact]
	public void LevelStartShowsTheFriendsLeaderboardOfTheLevel()
	{
		string board = ",\"SocialLeaderboardDataRequest\":{\"LevelProgress.LevelNumber.1.Mode.Casual\":[{\"userId\":\"player4\",\"userName\":\"Dan\",\"Score\":1}],"
			+ "\"LevelProgress.LevelNumber.2.Mode.Casual\":[{\"userId\":\"player2\",\"userName\":\"Ben Friend\",\"rank\":1,\"externalIds\":{\"FB\":\"fb201\"},\"Score\":5200},"
			+ "{\"userId\":\"player3\",\"userName\":\"guest\",\"rank\":2,\"Score\":900}]}";
		string output = HostRun.Run(FacebookMap + "tap Level 2\nwait 3\nscreen\ntap Close\nwait 1\ntap Level 3\nwait 3\nscreen\n", null, Social(board));

		Assert.Contains("[server] SocialLeaderboardDataRequest {\"leaderboardShortCode\":\"LevelProgress.LevelNumber.2.Mode.Casual\",\"social\":true,\"dontErrorOnNotSocial\":true,\"entryCount\":15}", output);
		string screen = output.Substring(output.IndexOf("> screen"), output.IndexOf("> tap Close") - output.IndexOf("> screen"));
		Assert.Contains("labelNumber: 1\n        labelName: Ben\n        labelScore: 5200\n", screen);
		Assert.Contains("labelNumber: 2\n        labelName: Cleo\n        labelScore: 900\n", screen);
		Assert.DoesNotContain("labelNumber", HostRun.LastScreen(output));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void FriendInviteShowsHowManyFriendsPlayAndSendsTheAppInvite()
	{
		string output = HostRun.Run(FacebookMap + "tap FriendInvite\nwait 2\nscreen\ntap Invite\nwait 1\n", null, Social());

		Assert.Contains("progressLabel: 2<#ff9572>/</color>3", HostRun.LastScreen(output));
		Assert.Contains("FB.Mobile.AppInvite https://fb.me/", output);
		Assert.Contains("GameAnalytics Design: Social:Facebook:AppInvite:FriendInvite", output);
	}
}

// Job 29's paid purchase (and job 39's business event): only a test may make one, by handing the store listener a product with a receipt.
[Collection("Engine")]
public class JobsEconomyTestsInProcess
{
	static string RunSeconds(float seconds)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			EngineHost.RunSeconds(seconds);
		}
		finally
		{
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	[Fact]
	public void PaidCoinPackReceiptIsValidatedByTheServerAndRetriedUntilTaken()
	{
		TestWorld.Start();
		DataManager dataManager = DataManager.Instance;
		if (GSManager.Instance == null)
		{
			GameObject services = new GameObject("GSManager");
			UnityEngine.Object.DontDestroyOnLoad(services);
			services.AddComponent<GSManager>();
		}
		GSManager.Instance.Init(dataManager.userData);
		string playerId = dataManager.userData.playerId == UserData.guestPlayerName ? "player1" : dataManager.userData.playerId;
		string answers = Path.Combine(Path.GetTempPath(), "answers-" + Guid.NewGuid().ToString("N") + ".json");
		string start = "{\"RegistrationRequest\":{\"userId\":\"" + playerId + "\"},\"AuthenticationRequest\":{\"userId\":\"" + playerId + "\"},"
			+ "\"HandShake\":{\"scriptData\":{\"playerId\":\"" + playerId + "\"}},\"GooglePlayBuyGoodsRequest\":";
		string payload = Json.Serialize(new Dictionary<string, object> { { "json", "{\"orderId\":\"order-1\"}" }, { "signature", "signature-1" } });
		string receipt = Json.Serialize(new Dictionary<string, object> { { "Payload", payload } });
		Product product = new Product(new ProductDefinition("com.duellogames.miraTo2.s_coin", ProductType.Consumable), new ProductMetadata("$0.99", "USD", 0.99m), receipt, "transaction-1");
		string previous = Environment.GetEnvironmentVariable("GAMESPARKS_ANSWERS");
		try
		{
			Environment.SetEnvironmentVariable("GAMESPARKS_ANSWERS", answers);
			File.WriteAllText(answers, start + "{\"error\":{\"DLL_IAP_ERROR\":\"TRY_AGAIN\"}}}");
			RunSeconds(5f);
			int unprocessed = dataManager.userData.UnprocessedPurchaseCount();

			GSManager.Instance.ProcessPurchase(new PurchaseEventArgs(product));
			string sent = RunSeconds(1f);

			Assert.Contains("[server] GooglePlayBuyGoodsRequest {\"signedData\":\"{\\\"orderId\\\":\\\"order-1\\\"}\",\"signature\":\"signature-1\"", sent);
			Assert.Equal(unprocessed + 1, dataManager.userData.UnprocessedPurchaseCount());

			File.WriteAllText(answers, start + "{\"scriptData\":{\"receipt\":" + Json.Serialize(payload) + ",\"playerId\":\"" + playerId + "\",\"hardCoins\":60}}}");
			GSManager.Instance.RetryReceipts();
			sent = RunSeconds(1f);

			Assert.Contains("[server] GooglePlayBuyGoodsRequest", sent);
			Assert.Equal(unprocessed, dataManager.userData.UnprocessedPurchaseCount());
			Assert.Equal(60, dataManager.hardCoin);

			// Job 39: a purchase validated at once is a business event (the stand-in store knows no price).
			GSManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(product.definition, product.metadata, receipt, "transaction-2")));
			Assert.Contains("GameAnalytics Business: USD | 0 | IAP | com.duellogames.miraTo2.s_coin | Store | receipt | signed", RunSeconds(1f));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAMESPARKS_ANSWERS", previous);
		}
	}
}
