using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Xunit;

public class HostTests
{
	// The README's example: the main menu, the map, level 1's Level Start, two cuts along the tutorial's lines.
	public const string Example = @"wait 3
tap Play
wait 3
tap Level 1
wait 2
tap Play
wait 2.5
swipe 60 740 660 740
swipe 60 620 660 620
wait 10
screen
";

	[Fact]
	public void PlayingLevelOneFromTheStartShowsLevelCompleteWithScoreAndStars()
	{
		string output = HostRun.Run(Example);
		string screen = HostRun.LastScreen(output);
		string levelComplete = screen.Substring(screen.IndexOf("Popup - Level Complete", StringComparison.Ordinal));
		Assert.Matches(new Regex(@"\n\s+scoreLabel: [1-9][0-9,]*\n"), levelComplete);
		Assert.Matches(new Regex(@"\n\s+stars 1\n"), levelComplete);
		// A fresh player has no pre-boosters in stock: none is used at the start.
		Assert.DoesNotContain("\"BName\":\"ExtraBamboo\"", output);
	}
}

// Jobs 16, 18, 24 and 25 seen from inside: the host runs in this process, in a load context of its own (the game's statics apart
// from the other in-process tests), so that the game's objects can be looked at.
[Collection("Engine")]
public class HostInProcessTests
{
	class OwnContext : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return name.Name is "Host" or "Game" or "Stubs" ? LoadFromAssemblyPath(path) : null;
		}
	}

	readonly OwnContext context = new OwnContext();

	Type Type(string assembly, string name) { return context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name); }

	// The commands from the start, with this save folder (a fresh one if none), server answers file (the default if
	// none) and the tests' random seed.
	void Run(string input, string dataPath = null, string answers = null)
	{
		string[] names = { "GAME_DATA_PATH", "GAME_RANDOM_SEED", "GAMESPARKS_ANSWERS" };
		string[] found = Array.ConvertAll(names, Environment.GetEnvironmentVariable);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath ?? HostRun.NewDataPath());
		Environment.SetEnvironmentVariable("GAME_RANDOM_SEED", "1");
		Environment.SetEnvironmentVariable("GAMESPARKS_ANSWERS", answers);
		try
		{
			Type("Host", "Host").GetMethod("Run").Invoke(null, new object[] { new StringReader(input), new StringWriter() });
		}
		finally
		{
			for (int i = 0; i < names.Length; i++)
				Environment.SetEnvironmentVariable(names[i], found[i]);
		}
	}

	dynamic Find(string type)
	{
		return Type("Stubs", "UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(Type) }).Invoke(null, new object[] { Type("Game", type) });
	}

	[Fact]
	public void TiltingThePhoneTurnsTheShapeAndPansTheBackground()
	{
		Run("wait 3\ntap Play\nwait 3\ntap Level 1\nwait 2\ntap Play\nwait 2\ntilt -0.8\nwait 1\n");
		dynamic shape = Find("BoundaryShape");
		dynamic background = Find("GameBackground");

		Assert.Equal(345f, (float)shape.transform.localEulerAngles.y, 1);
		Assert.True((float)background.transform.position.x > 0f);
	}

	// The README's level 1 won, then Restart: the bamboo bar is full again.
	[Fact]
	public void RestartFillsTheBambooBarAgain()
	{
		Run(HostTests.Example.Replace("screen\n", "tap Restart\nwait 2\n"));
		dynamic bar = Find("BambooBar");

		Assert.Equal((float)bar.size.x, (float)bar.fill.localScale.x, 3);
	}

	// Level 2 failed with no energy empties the energy button's bar and opens Energy Buy; after the refill, the next
	// failed level takes an energy and fills the bar again.
	[Fact]
	public void AFailedLevelAfterAnEnergyRefillFillsTheEnergyBarAgain()
	{
		string answers = JobsEconomyTests.Answers("\"hardCoins\":15,\"hcl\":{\"Casual\":1},\"level_progress\":{\"Casual\":{\"x1\":{\"ST\":3,\"SC\":40000}}},"
			+ "\"BoostersUnlocked\":{\"Shield\":true},\"VGoods\":{\"Energy\":0}", ",\"BuyEnergyRefillH\":{\"scriptData\":{\"playerId\":\"player1\",\"hardCoins\":5}}");
		string fail = "wait 1.7\nswipe 60 540 660 540\nwait 4\n";
		Run("wait 3\ntap Play\nwait 3\ntap Level 2\nwait 2\ntap Play\n" + fail + "tap EnergyPurchase\nwait 4\n" + fail, null, answers);
		dynamic button = Find("EnergyButton");

		Assert.Equal("4", (string)button.badgeLabel.text);
		Assert.True((bool)button.barContainer.GetChild(0).gameObject.activeSelf);
	}

	// Level 12's Smoke boss has thrown its smoke 11 s after the first cut (JobsPlayTests): the attack's clip ends it, so
	// the next cut shows the boss's hit face, and the hit's clip brings back its idle head.
	[Fact]
	public void TheBossShowsItsHitAfterItsAttackAndGoesBackToIdle()
	{
		Run(JobsPlayTests.PlayBoss(12, "wait 11\nswipe 480 380 620 520 0.1\nwait 0.2\n"), JobsPlayTests.Save(11, "Slash,BonusTouch,Cloud,SmokeBomb"));
		dynamic boss = Find("BossAnimator");
		Assert.Equal("Hit 0", (string)boss.headRenderer.sprite.name);

		Type("Stubs", "UnityEngine.EngineHost").GetMethod("RunSeconds").Invoke(null, new object[] { 1.5f });
		Assert.Equal("Head 0", (string)boss.headRenderer.sprite.name);
	}
}
