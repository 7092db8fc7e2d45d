using UnityEngine;
using System.Xml;
using System.Globalization;

// <ft><s>flame size</s><a>angle</a><rt>MoveableRotateType</rt><fo>on (1)</fo><fd>delay</fd><fdn>duration on</fdn><fdf>duration off</fdf> + the base tags</ft>
[System.Serializable]
public class LevelFlamethrowerData : LevelObjectData {
	public float size = 1f;
	public float angle;
	public MoveableRotateType rotateType;
	public bool flameOn = true;
	public float flameDelay;
	public float flameDurationOn;
	public float flameDurationOff;

	public LevelFlamethrowerData(XmlNodeList nodeList) : base(nodeList) {
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "s": size = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "a": angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "rt": rotateType = (MoveableRotateType)(int.Parse(node.InnerText)); break;
			case "fo": flameOn = node.InnerText == "1"; break;
			case "fd": flameDelay = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "fdn": flameDurationOn = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "fdf": flameDurationOff = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			}
		}
	}
}
