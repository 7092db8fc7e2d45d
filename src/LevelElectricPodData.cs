using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

// <ep><id/><c>color</c><cid>connected pod id</cid><eo>on (1)</eo><ed>delay</ed><edn>duration on</edn><edf>duration off</edf> + the base tags</ep>
[System.Serializable]
public class LevelElectricPodData : LevelObjectData {
	public int id;
	public int color;
	// -1: no electricity to another pod
	public int connectId = -1;
	public bool electricityOn = true;
	public float electricityDelay;
	public float electricityDurationOn;
	public float electricityDurationOff;

	public LevelElectricPodData(XmlNodeList nodeList) : base(nodeList) {
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "id": id = int.Parse(node.InnerText); break;
			case "c": color = int.Parse(node.InnerText); break;
			case "cid": connectId = int.Parse(node.InnerText); break;
			case "eo": electricityOn = node.InnerText == "1"; break;
			case "ed": electricityDelay = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "edn": electricityDurationOn = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "edf": electricityDurationOff = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			}
		}
	}

	public static LevelElectricPodData Find(List<LevelElectricPodData> pods, int id) {
		foreach (LevelElectricPodData pod in pods) {
			if (pod.id == id) {
				return pod;
			}
		}
		return null;
	}
}
