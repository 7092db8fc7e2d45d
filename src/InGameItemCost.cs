using System.Xml;

public class InGameItemCost
{
	public int cost;
	public CoinType coinType = CoinType.Hard;
	public int itemCount = 1;

	public InGameItemCost(XmlNode xmlNode)
	{
		if (xmlNode == null)
			return;

		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
			case "cost": cost = int.Parse(node.InnerText); break;
			case "coinType": coinType = node.InnerText == "1" ? CoinType.Hard : CoinType.Soft; break;
			case "itemCount": itemCount = int.Parse(node.InnerText); break;
			}
		}
	}
}
