using System;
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

	[Fact]
	public void PlayingLevelOneFromTheStartShowsLevelCompleteWithScoreAndStars()
	{
		string screen = HostRun.LastScreen(HostRun.Run(Example));
		string levelComplete = screen.Substring(screen.IndexOf("Popup - Level Complete", StringComparison.Ordinal));
		Assert.Matches(new Regex(@"\n\s+scoreLabel: [1-9][0-9,]*\n"), levelComplete);
		Assert.Matches(new Regex(@"\n\s+stars 1\n"), levelComplete);
	}
}
