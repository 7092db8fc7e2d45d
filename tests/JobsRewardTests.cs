using System.IO;
using Xunit;

// Job 11, timed level rewards on the map, run from the start with the host.
public class JobsRewardTests
{
	// Server answers whose handshake brings the progress: Casual levels 1..lastFinishedLevel finished.
	static string Answers(int lastFinishedLevel)
	{
		string path = HostRun.NewDataPath() + ".json";
		File.WriteAllText(path, "{\"RegistrationRequest\":{\"userId\":\"player1\"},\"AuthenticationRequest\":{\"userId\":\"player1\"},"
			+ "\"HandShake\":{\"scriptData\":{\"playerId\":\"player1\",\"hcl\":{\"Casual\":" + lastFinishedLevel + "}}}}");
		return path;
	}

	[Fact]
	public void TimedRewardChestStartsAfterItsTriggerLevelAndIsCollectedWhenItsLevelIsReached()
	{
		string data = HostRun.NewDataPath();
		string tapChest = "wait 3\ntap Play\nwait 3\ntap Close\nwait 0.5\ntap Chest - TimedReward8\nwait 1\n";

		string triggered = HostRun.Run(tapChest + "screen\n", data, "GAMESPARKS_ANSWERS", Answers(6));
		Assert.Contains("\"GiftCodeParameter\":8,\"Status\":\"Running\"", triggered);
		Assert.DoesNotContain("Popup - Collect Reward", HostRun.LastScreen(triggered));

		string reached = HostRun.Run(tapChest + "tap Collect\nwait 1\nscreen\n", data, "GAMESPARKS_ANSWERS", Answers(7));
		Assert.Contains("[server] LogEventRequest ProcessTimedGift {\"GiftCodePrefix\":\"TimedReward\",\"GiftCodeParameter\":8,\"Status\":\"Collected\"", reached);
		Assert.Contains("contenLabel: 300", HostRun.LastScreen(reached));
	}
}
