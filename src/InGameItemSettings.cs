using System.Xml;

// One child of <inGameItems>: <item key="..."><maxAmount/><firstStartAmount/><cost/><specialCost/><timeCost/><extraData/></item>
public class InGameItemSettings
{
	public string key;
	// 0: no upper limit
	public int maxAmount;
	public int firstStartAmount;
	public InGameItemCost cost;
	public InGameItemCost specialCost;
	public InGameItemTimeCost timeCost;
	public XmlNode extraDataXML;

	public InGameItemSettings(XmlNode xmlNode)
	{
		key = xmlNode.Attributes.GetNamedItem("key").Value;

		XmlNode costNode = null, specialCostNode = null, timeCostNode = null;
		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
			case "maxAmount": maxAmount = int.Parse(node.InnerText); break;
			case "firstStartAmount": firstStartAmount = int.Parse(node.InnerText); break;
			case "cost": costNode = node; break;
			case "specialCost": specialCostNode = node; break;
			case "timeCost": timeCostNode = node; break;
			case "extraData": extraDataXML = node; break;
			}
		}

		cost = new InGameItemCost(costNode);
		specialCost = new InGameItemCost(specialCostNode ?? costNode);
		timeCost = new InGameItemTimeCost(timeCostNode);
	}

	// -1 keeps a cost's item count.
	public void _Change(int maxAmount, int maxAutoFillCount, int costItemCount = -1, int specialCostItemCount = -1, bool silence = false)
	{
		this.maxAmount = maxAmount;
		timeCost.maxAutoFillCount = maxAutoFillCount;

		if (costItemCount != -1)
			cost.itemCount = costItemCount;

		if (specialCostItemCount != -1)
			specialCost.itemCount = specialCostItemCount;
	}
}
