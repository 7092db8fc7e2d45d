using System.Xml;

// <roadblock id="..."><casualStarCount/><ninjaStarCount/></roadblock>: stars that open it in each mode.
public class RoadblockData
{
	public string id;
	public int casualStarCount;
	public int ninjaStarCount;

	public RoadblockData(XmlNode xmlNode)
	{
		XmlNode idNode = xmlNode.Attributes.GetNamedItem("id");
		if (idNode != null)
			id = idNode.Value;

		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
			case "casualStarCount": casualStarCount = int.Parse(node.InnerText); break;
			case "ninjaStarCount": ninjaStarCount = int.Parse(node.InnerText); break;
			}
		}
	}
}
