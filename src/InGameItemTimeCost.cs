using System.Xml;

public class InGameItemTimeCost
{
	// Seconds needed to fill itemCount items
	public int amount;
	public bool autoFillEnabled;
	public int itemCount = 1;
	public int maxAutoFillCount;

	public InGameItemTimeCost(XmlNode xmlNode)
	{
		if (xmlNode == null)
			return;

		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
			case "amount": amount = int.Parse(node.InnerText); break;
			case "autoFillEnabled": autoFillEnabled = node.InnerText == "1"; break;
			case "itemCount": itemCount = int.Parse(node.InnerText); break;
			case "maxAutoFillCount": maxAutoFillCount = int.Parse(node.InnerText); break;
			}
		}
	}
}
