using System.Xml;

// An event as the save keeps it: <eventName><eventName/><url/><version/><minLevel/><startTime/><endTime/></eventName>
public class SpecialEventUserData
{
	public string eventName;
	public string url;
	public int version;
	public long minLevel;
	public long startTime;
	public long endTime;

	public SpecialEventUserData(XmlNodeList nodeList)
	{
		foreach (XmlNode node in nodeList)
		{
			switch (node.Name)
			{
			case "eventName": eventName = node.InnerText; break;
			case "url": url = node.InnerText; break;
			case "version": version = int.Parse(node.InnerText); break;
			case "minLevel": minLevel = long.Parse(node.InnerText); break;
			case "startTime": startTime = long.Parse(node.InnerText); break;
			case "endTime": endTime = long.Parse(node.InnerText); break;
			}
		}
	}

	public SpecialEventUserData(string anEventName, int aVersion, long aMinLevel, long aStartTime, long anEndTime)
	{
		eventName = anEventName;
		version = aVersion;
		minLevel = aMinLevel;
		startTime = aStartTime;
		endTime = anEndTime;
	}

	public XmlNode GetXMLNode(XmlDocument xmlDoc)
	{
		XmlNode node = xmlDoc.CreateElement(eventName);
		AppendChild(xmlDoc, node, "eventName", eventName);
		AppendChild(xmlDoc, node, "url", url);
		AppendChild(xmlDoc, node, "version", version.ToString());
		AppendChild(xmlDoc, node, "minLevel", minLevel.ToString());
		AppendChild(xmlDoc, node, "startTime", startTime.ToString());
		AppendChild(xmlDoc, node, "endTime", endTime.ToString());
		return node;
	}

	private static void AppendChild(XmlDocument xmlDoc, XmlNode parent, string name, string value)
	{
		XmlNode child = xmlDoc.CreateElement(name);
		child.InnerText = value ?? string.Empty;
		parent.AppendChild(child);
	}
}
