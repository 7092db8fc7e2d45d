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

// Jobs 25 and 16, looked at: the host runs in this process, in a load context of its own (the game's statics apart from
// the other in-process tests), so that the objects can be looked at after the run.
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

	// Runs the host on this input with a fresh save folder; then finds an object of a game class by its name.
	static Func<string, dynamic> Run(string input)
	{
		OwnContext context = new OwnContext();
		Assembly host = context.LoadFromAssemblyName(new AssemblyName("Host"));
		string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", HostRun.NewDataPath());
		try
		{
			host.GetType("Host").GetMethod("Run").Invoke(null, new object[] { new StringReader(input), new StringWriter() });
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		}
		Assembly game = context.LoadFromAssemblyName(new AssemblyName("Game"));
		MethodInfo find = context.LoadFromAssemblyName(new AssemblyName("Stubs")).GetType("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(Type) });
		return type => find.Invoke(null, new object[] { game.GetType(type) });
	}

	[Fact]
	public void TiltingThePhoneTurnsTheShapeAndPansTheBackground()
	{
		Func<string, dynamic> find = Run("wait 3\ntap Play\nwait 3\ntap Level 1\nwait 2\ntap Play\nwait 2\ntilt -0.8\nwait 1\n");

		Assert.Equal(345f, (float)find("BoundaryShape").transform.localEulerAngles.y, 1);
		Assert.True((float)find("GameBackground").transform.position.x > 0f);
	}

	// The README's level 1 won, then Restart: the bamboo bar is full again.
	[Fact]
	public void RestartFillsTheBambooBarAgain()
	{
		dynamic bar = Run(HostTests.Example.Replace("screen\n", "tap Restart\nwait 2\n"))("BambooBar");

		Assert.Equal((float)bar.size.x, (float)bar.fill.localScale.x, 3);
	}
}
