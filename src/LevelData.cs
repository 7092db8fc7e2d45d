using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

// One <level>: <sid>set id</sid> <settings/> <shape/> <stars><str/>...</stars> <stars_n> (Ninja mode, else the Casual stars)
// <ob/> obstacles, <ep/> electric pods, <ft/> flamethrowers, <wb/> wind blades, <bonus>BonusType,percentage</bonus>, <boss/>.
[System.Serializable]
public class LevelData {
	public int setId;
	public LevelSettings settings = new LevelSettings();
	public LevelShapeData shape;
	// Indexed by LevelMode
	public List<LevelStarData>[] stars = new List<LevelStarData>[2];
	public List<LevelObstacleData> obstacles = new List<LevelObstacleData>();
	public List<LevelElectricPodData> electricPods = new List<LevelElectricPodData>();
	public List<LevelFlamethrowerData> flamethrowers = new List<LevelFlamethrowerData>();
	public List<LevelWindBladeData> windBlades = new List<LevelWindBladeData>();
	public List<LevelBonusData> bonuses = new List<LevelBonusData>();
	// Null when the level has no boss
	public LevelBossData boss;

	public LevelData(XmlNodeList nodeList) {
		shape = new LevelShapeData(nodeList);
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "sid": setId = int.Parse(node.InnerText); break;
			case "settings": settings = new LevelSettings(node.ChildNodes); break;
			case "stars": stars[(int)LevelMode.Casual] = ReadStars(node.ChildNodes); break;
			case "stars_n": stars[(int)LevelMode.Ninja] = ReadStars(node.ChildNodes); break;
			case "ob": obstacles.Add(new LevelObstacleData(node.ChildNodes)); break;
			case "ep": electricPods.Add(new LevelElectricPodData(node.ChildNodes)); break;
			case "ft": flamethrowers.Add(new LevelFlamethrowerData(node.ChildNodes)); break;
			case "wb": windBlades.Add(new LevelWindBladeData(node.ChildNodes)); break;
			case "bonus":
				string[] values = node.InnerText.Split(',');
				bonuses.Add(new LevelBonusData((BonusType)(int.Parse(values[0])), float.Parse(values[1], CultureInfo.InvariantCulture)));
				break;
			case "boss": boss = new LevelBossData(node.ChildNodes); break;
			}
		}
	}

	private static List<LevelStarData> ReadStars(XmlNodeList nodeList) {
		List<LevelStarData> list = new List<LevelStarData>();
		foreach (XmlNode node in nodeList) {
			if (node.Name == "str") {
				list.Add(new LevelStarData(node.ChildNodes));
			}
		}
		return list;
	}

	public List<LevelStarData> GetStars(LevelMode levelMode) {
		List<LevelStarData> list = stars[(int)levelMode];
		return list != null ? list : stars[(int)LevelMode.Casual];
	}

	// An obstacle or an iron edge that burns
	public static bool HasFireObstacle(LevelData levelData) {
		foreach (LevelObstacleData obstacle in levelData.obstacles) {
			if (obstacle.settings.fireModeEnabled) {
				return true;
			}
		}
		foreach (LevelObstacleSettings edgeSettings in levelData.shape.ironEdgeSettings) {
			if (edgeSettings.fireModeEnabled) {
				return true;
			}
		}
		return false;
	}
}
