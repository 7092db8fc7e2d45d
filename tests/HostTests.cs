using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class HostTests
{
	// The README's example: the main menu, the map, level 1's Level Start, two cuts along the tutorial's lines.
	const string Example = @"wait 3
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

	// The host runs in a process of its own, as `dotnet run --project host` does, with a fresh save folder:
	// the engine stand-in is one static world that the other tests also use.
	[Fact]
	public void PlayingLevelOneFromTheStartShowsLevelCompleteWithScoreAndStars()
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		start.Environment["GAME_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
		using Process host = Process.Start(start);
		host.StandardInput.Write(Example);
		host.StandardInput.Close();
		string output = host.StandardOutput.ReadToEnd();
		host.WaitForExit();

		string screen = output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
		string levelComplete = screen.Substring(screen.IndexOf("Popup - Level Complete", StringComparison.Ordinal));
		Assert.Matches(new Regex(@"\n\s+scoreLabel: [1-9][0-9,]*\n"), levelComplete);
		Assert.Matches(new Regex(@"\n\s+stars 1\n"), levelComplete);
	}
}
