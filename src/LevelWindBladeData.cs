using UnityEngine;
using System.Xml;
using System.Globalization;

// <wb><s>size</s><a>angle</a><bc>blade count</bc><rt>MoveableRotateType</rt> + the base tags</wb>
[System.Serializable]
public class LevelWindBladeData : LevelObjectData {
	public float size = 1f;
	public float angle;
	public int bladeCount = 2;
	public MoveableRotateType rotateType;

	public LevelWindBladeData(XmlNodeList nodeList) : base(nodeList) {
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "s": size = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "a": angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "bc": bladeCount = int.Parse(node.InnerText); break;
			case "rt": rotateType = (MoveableRotateType)(int.Parse(node.InnerText)); break;
			}
		}
	}
}
