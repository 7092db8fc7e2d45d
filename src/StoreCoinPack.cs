using System.Xml;

// A child of <hardCoinPacks> (id = IAP product id) or <softCoinPacks> (cost in hard coins).
public class StoreCoinPack
{
	public string id;
	public CoinType coinType;
	public int amount;
	public int cost;
	public string spriteName;

	public StoreCoinPack(CoinType aCoinType, XmlNode xmlNode)
	{
		coinType = aCoinType;
		id = xmlNode.Attributes.GetNamedItem("id").Value;

		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
			case "amount": amount = int.Parse(node.InnerText); break;
			case "cost": cost = int.Parse(node.InnerText); break;
			case "sprite": spriteName = node.InnerText; break;
			}
		}
	}
}
