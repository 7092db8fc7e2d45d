using UnityEngine;
using System.Xml;
using System.Globalization;

// <str><t>StarType</t><at>StarAngleType</at><a>angle</a><as>angle start</as> + the base tags</str>
[System.Serializable]
public class LevelStarData : LevelObjectData {
	public StarType type = StarType.Standard;
	public StarAngleType angleType = StarAngleType.Random;
	// Particular: the angle; Range: the width of the range that starts at angleStart
	public float angle;
	public float angleStart;

	public LevelStarData(XmlNodeList nodeList) : base(nodeList) {
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "t": type = (StarType)(int.Parse(node.InnerText)); break;
			case "at": angleType = (StarAngleType)(int.Parse(node.InnerText)); break;
			case "a": angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "as": angleStart = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			}
		}
	}
}
