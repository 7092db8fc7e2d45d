/*
 * Level border settings (id, alpha, size) read from and written to short XML child elements. An id
 * of -1 means no border.
 */
using System.Xml;
using System.Globalization;

[System.Serializable]
public class LevelBorderData {
	public string name;
	/// <summary>
	/// While the id is -1, GetXMLString returns an empty string.
	/// </summary>
	public int id = -1;
	public float alpha = 1f;
	public float size = 50f;

	public LevelBorderData() {
	}

	public LevelBorderData(string aName, int anId, float aSize, float anAlpha) {
		name = aName;
		id = anId;
		size = aSize;
		alpha = anAlpha;
	}

	/// <summary>
	/// Unknown element names are ignored, and missing ones keep the field defaults (id -1, alpha 1,
	/// size 50). The name is never read from XML.
	/// </summary>
	public LevelBorderData(XmlNodeList xmlNodes) {
		foreach (XmlNode childNode in xmlNodes) {
			switch (childNode.Name) {
			case "id": id = int.Parse(childNode.InnerText); break;
			case "a" : alpha = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture); break;
			case "s" : size = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture); break;
			}
		}
	}

	public string GetXMLString() {
		if (id == -1) {
			return string.Empty;
		}
		// Floats use the invariant culture, so a value such as 0.5 is written with a dot in every
		// locale.
		string xmlString = "<brd>";
		xmlString += "<id>" + id + "</id>";
		xmlString += "<a>" + alpha.ToString(CultureInfo.InvariantCulture) + "</a>";
		xmlString += "<s>" + size.ToString(CultureInfo.InvariantCulture) + "</s>";
		xmlString += "</brd>";
		return xmlString;
	}

	public LevelBorderData Clone() {
		return new LevelBorderData(name, id, size, alpha);
	}
}
