using UnityEngine;

// Wrapper class for score animation item
internal class ScoreAnimItem
{
	public string title;
	public int score;

	public ScoreAnimItem(string aTitle, int aScore)
	{
		title = aTitle;
		score = aScore;
	}
}
