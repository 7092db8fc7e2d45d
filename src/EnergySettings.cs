using System.Xml;
using Ixtefen;

public class EnergySettings
{
	private int _levelStartCost;
	private int _freeLevelCount;
	private int[] _levelCompleteRewards;

	// Fails in a level that use one energy
	public int inLevelEnergyUnit = 1;
	public int refillVideoMaxWatchCount;
	public long refillVideoSecondsBetweenWatch;
	public int minEnergyCountForCallBackNotification;

	public EnergySettings(XmlNodeList nodeList)
	{
		foreach (XmlNode node in nodeList)
		{
			switch (node.Name)
			{
			case "levelStartCost": _levelStartCost = int.Parse(node.InnerText); break;
			case "freeLevelCount": _freeLevelCount = int.Parse(node.InnerText); break;
			case "levelCompleteReward": _levelCompleteRewards = Utils.ConvertToIntArray(node.InnerText); break;
			case "inLevelEnergyUnit": inLevelEnergyUnit = int.Parse(node.InnerText); break;
			case "refillVideoMaxWatchCount": refillVideoMaxWatchCount = int.Parse(node.InnerText); break;
			case "refillVideoSecondsBetweenWatch": refillVideoSecondsBetweenWatch = long.Parse(node.InnerText); break;
			case "minEnergyCountForCallBackNotification": minEnergyCountForCallBackNotification = int.Parse(node.InnerText); break;
			}
		}
	}

	// 0: the level is free. The first freeLevelCount levels of the main set are free.
	public int LevelStartEnergyCost(string levelSetName, int level)
	{
		if (levelSetName == Level.mainLevelSetName && level <= _freeLevelCount)
			return 0;

		return _levelStartCost;
	}

	// Energy given back for a completed level, by its star count.
	public int LevelCompleteEnergyReward(string levelSetName, int level, int stars)
	{
		if (_levelCompleteRewards == null || stars < 0 || LevelStartEnergyCost(levelSetName, level) == 0)
			return 0;

		return _levelCompleteRewards[stars < _levelCompleteRewards.Length ? stars : _levelCompleteRewards.Length - 1];
	}
}
