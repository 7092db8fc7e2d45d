using System.Xml;
using System.Globalization;

public class SaveMeSettings
{
	// 0: no cap
	public int rewardedVideoDailyCap;
	public int rewardedVideofailBeforeLevelCap;
	public float rewardedVideoMinNeededPercentageToShow;
	public float rewardedVideoOfferAppearChance;

	public SaveMeSettings(XmlNodeList nodeList)
	{
		foreach (XmlNode node in nodeList)
		{
			switch (node.Name)
			{
			case "rewardedVideoDailyCap": rewardedVideoDailyCap = int.Parse(node.InnerText); break;
			case "rewardedVideofailBeforeLevelCap": rewardedVideofailBeforeLevelCap = int.Parse(node.InnerText); break;
			case "rewardedVideoMinNeededPercentageToShow": rewardedVideoMinNeededPercentageToShow = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "rewardedVideoOfferAppearChance": rewardedVideoOfferAppearChance = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			}
		}
	}
}
