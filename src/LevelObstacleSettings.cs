/*
 * Fire-mode settings for an obstacle, kept as flags and timings and read from and written to a
 * <set> XML element that uses 1/0 for booleans.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

[System.Serializable]
public class LevelObstacleSettings {
	public bool fireModeEnabled = false;
	public float fireModeInterval = 0f;
	public float fireModeDelay = 0f;
	/// <summary>
	/// Defaults to on, and keeps this value when the XML has no fo element.
	/// </summary>
	public bool fireModeOn = true;

	public LevelObstacleSettings() {
	}

	public LevelObstacleSettings(bool aFireModeEnabled, float aFireModeInterval, float aFireModeDelay, bool aFireModeOn) {
		fireModeEnabled = aFireModeEnabled;
		fireModeInterval = aFireModeInterval;
		fireModeDelay = aFireModeDelay;
		fireModeOn = aFireModeOn;
	}

	public LevelObstacleSettings(XmlNodeList xmlNodes) {
		foreach (XmlNode childNode in xmlNodes) {
			switch (childNode.Name) {
			// Only the exact text "1" reads as true; anything else, including "true", reads as
			// false.
			case "fe": fireModeEnabled = childNode.InnerText == "1"; break;
			case "fi": fireModeInterval = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture); break;
			case "fd": fireModeDelay = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture); break;
			case "fo": fireModeOn = childNode.InnerText == "1"; break;
			}
		}
	}

	public string GetXMLString() {
		string xmlString = "<set>";
		xmlString += "<fe>" + (fireModeEnabled ? "1" : "0") + "</fe>";
		// Interval, delay and on state are written only when fire mode is enabled. When reading,
		// missing elements keep their defaults of 0, 0 and true.
		if (fireModeEnabled) {
			xmlString += "<fi>" + fireModeInterval.ToString(CultureInfo.InvariantCulture) + "</fi>";
			xmlString += "<fd>" + fireModeDelay.ToString(CultureInfo.InvariantCulture) + "</fd>";
			xmlString += "<fo>" + (fireModeOn ? "1" : "0") + "</fo>";
		}
		xmlString += "</set>";
		return xmlString;
	}

	public LevelObstacleSettings Clone() {
		return new LevelObstacleSettings(fireModeEnabled, fireModeInterval, fireModeDelay, fireModeOn);
	}
}
