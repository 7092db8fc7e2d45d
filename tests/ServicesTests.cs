using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The server side of the game (GSManager, the durable queue, server data, the inbox) with the GameSparks stand-in.
[Collection("Engine")]
public class ServicesTests
{
	static DataManager LoadedDataManager()
	{
		if (EngineHost.ActiveScene == "")
		{
			EngineHost.RegisterScene("ServicesTests", () => { });
			EngineHost.Start("ServicesTests");
		}
		if (MainTimer.Instance == null)
		{
			new GameObject("Main Timer").AddComponent<MainTimer>();
		}
		return DataManager.Instance;
	}

	static GSManager StartedServices()
	{
		DataManager dataManager = LoadedDataManager();
		if (GSManager.Instance == null)
		{
			GameObject services = new GameObject("GSManager");
			UnityEngine.Object.DontDestroyOnLoad(services);
			services.AddComponent<GSManager>();
		}
		GSManager.Instance.Init(dataManager.userData);
		EngineHost.Frame();
		return GSManager.Instance;
	}

	// Runs frames until the condition holds (at most 30 s of game time) and returns what the server printed.
	static string RunUntil(Func<bool> condition)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			for (int frame = 0; frame < 30 * 60 && !condition(); frame++)
			{
				EngineHost.Frame();
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	[Fact]
	public void DurableRequestWhileServerIsAwayIsQueuedInTheFileAndSentWhenItIsBack()
	{
		GSServer.Available = false;
		try
		{
			GSManager services = StartedServices();
			UserData userData = DataManager.Instance.userData;
			int queued = userData.durableRequestQueue.Count();

			services.ChangeLanguageCode("xx");

			Assert.Equal(queued + 1, userData.durableRequestQueue.Count());
			Assert.Equal(queued + 1, new UserDurableRequestQueue(userData.playerId).Count());

			GSServer.Available = true;
			string printed = RunUntil(() => userData.durableRequestQueue.Count() == 0 && GS.DurableQueueCount == 0);

			Assert.Contains("LogEventRequest SettingsChange {\"LanguageCode\":\"xx\"}", printed);
			Assert.Equal(0, new UserDurableRequestQueue(userData.playerId).Count());
		}
		finally
		{
			GSServer.Available = true;
		}
	}

	[Fact]
	public void RequestAddedToAQueueFileThatDoesNotParseIsQueuedAndSaved()
	{
		LoadedDataManager();
		string playerId = "queue-" + Guid.NewGuid().ToString("N");
		UserDataIO.SaveFile("<Queue><r>", "UserReqQueue_" + playerId);
		UserDurableRequestQueue queue = new UserDurableRequestQueue(playerId);

		queue.Add(new ISRequests.BKLogEventRequest((IDictionary<string, object>)GSJson.From("{\"eventKey\":\"SettingsChange\"}")));

		Assert.Equal(1, queue.Count());
		Assert.Equal(1, new UserDurableRequestQueue(playerId).Count());
	}

	static void IngestHandshake(UserData userData, string playerId, string serverData)
	{
		string json = "{\"@class\":\".LogEventResponse\",\"scriptData\":{\"playerId\":\"" + playerId + "\"," + serverData + "}}";
		ServerData data = new ServerData();
		data.InitWithResponse(new LogEventResponse(new GSData((IDictionary<string, object>)GSJson.From(json))));
		userData.IngestServerData(data);
	}

	[Fact]
	public void HandshakeServerDataIsMergedIntoTheSaveAndNeverLowersTheHighestCompletedLevel()
	{
		UserData userData = LoadedDataManager().userData;
		string playerId = userData.playerId == UserData.guestPlayerName ? "player1" : userData.playerId;
		int finishedBefore = userData.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual);

		IngestHandshake(userData, playerId, "\"hardCoins\":40,\"softCoins\":900,\"hcl\":{\"Casual\":8},\"level_progress\":{\"Casual\":{\"x3\":{\"ST\":2,\"SC\":4500}}}");

		Assert.Equal(playerId, userData.playerId);
		Assert.Equal(40, userData.hardCoin);
		Assert.Equal(900, userData.softCoin);
		Assert.Equal(Math.Max(finishedBefore, 8), userData.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
		Assert.Equal(2, userData.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 3).stars);
		Assert.Equal(4500, userData.LevelProgress(Level.mainLevelSetName, LevelMode.Casual, 3).score);

		IngestHandshake(userData, playerId, "\"hcl\":{\"Casual\":2}");

		Assert.Equal(Math.Max(finishedBefore, 8), userData.LastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual));
	}

	[Fact]
	public void LifeAcceptedFromAFriendAddsCollectedEnergyOnce()
	{
		StartedServices();
		DataManager dataManager = DataManager.Instance;
		int collectedBefore = dataManager.collectedEnergyCount;

		// A message of the GameSparks inbox, as SocialManager reads it.
		ISMessages.Message sent = new ISMessages.Message(ISMessages.MessageType.LifeSent);
		ISMessages.Message message = new ISMessages.Message(sent.GetData());
		message.messageId = "message-" + Guid.NewGuid();
		message.fromFacebookId = "friend-fb-id";
		FBMessenger.Instance.ProcessMessages(new List<ISMessages.Message> { message });
		string printed = RunUntil(() => message.messageCompletedProcessing);
		EngineHost.RunSeconds(1f);

		Assert.Contains("DismissMessageRequest {\"messageId\":\"" + message.messageId + "\"}", printed);
		Assert.True(message.messageCompletedProcessing);
		Assert.Equal(collectedBefore + 1, dataManager.collectedEnergyCount);
	}
}
