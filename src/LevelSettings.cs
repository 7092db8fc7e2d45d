using System.Xml;
using System.Globalization;

// <settings>: <gm>GameMode</gm> <tp>target percent</tp> <tp_n>in Ninja mode</tp_n> <sc>target slash count</sc>
// <mss>min star</mss> <tss>three star score</tss> <sdm>score difficulty modifier</sdm> <cl>clouds (1)</cl>
// obstacle speeds, -1 = the default of the basic settings: <ios/><iors/> iron, <fios/><fiors/> flat iron, <wos/><wors/> wood.
[System.Serializable]
public class LevelSettings {
	public GameMode gameMode = GameMode.Standard;
	// Slashes of a level in Ninja mode; 0: no limit
	public int targetSlashCount;
	public int? minScoreStar;
	public int? threeStarScore;
	public float? scoreDifficultyModifier;
	public bool cloudEnabled;

	public float ironObstacleSpeed = -1f;
	public float ironObstacleRotationSpeed = -1f;
	public float flatIronObstacleSpeed = -1f;
	public float flatIronObstacleRotationSpeed = -1f;
	public float woodObstacleSpeed = -1f;
	public float woodObstacleRotationSpeed = -1f;

	// The fraction of the shape left when the level is won
	private float[] targetPercents = new float[] {0.5f, -1f};

	public LevelSettings() {
	}

	public LevelSettings(XmlNodeList nodeList) {
		foreach (XmlNode node in nodeList) {
			string text = node.InnerText;
			switch (node.Name) {
			case "gm": gameMode = (GameMode)(int.Parse(text)); break;
			case "tp": targetPercents[0] = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "tp_n": targetPercents[1] = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "sc": targetSlashCount = int.Parse(text); break;
			case "mss": minScoreStar = int.Parse(text); break;
			case "tss": threeStarScore = int.Parse(text); break;
			case "sdm": scoreDifficultyModifier = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "cl": cloudEnabled = text == "1"; break;
			case "ios": ironObstacleSpeed = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "iors": ironObstacleRotationSpeed = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "fios": flatIronObstacleSpeed = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "fiors": flatIronObstacleRotationSpeed = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "wos": woodObstacleSpeed = float.Parse(text, CultureInfo.InvariantCulture); break;
			case "wors": woodObstacleRotationSpeed = float.Parse(text, CultureInfo.InvariantCulture); break;
			}
		}
	}

	// Ninja mode uses the Casual target when it has none of its own.
	public float GetTargetPercent(LevelMode levelMode) {
		if (levelMode == LevelMode.Ninja && targetPercents[1] >= 0f) {
			return targetPercents[1];
		}
		return targetPercents[0];
	}
}
