/*
 * Serializable level bonus entry made of a BonusType, a percentage and an enabled flag. Clone
 * copies it, and GetXMLString writes it as a comma pair.
 */
using UnityEngine;
using System.Globalization;

[System.Serializable]
public class LevelBonusData {
	public BonusType type;
	public float percentage;
	public bool enabled = true;

	public LevelBonusData(BonusType aType, float aPercantage, bool anEnabled = true) {
		type = aType;
		percentage = aPercantage;
		enabled = anEnabled;
	}

	public string GetXMLString() {
		string xmlString = "";
		// Example: Shield at 12.5 gives "3,12.5". The enabled flag is not written.
		xmlString += (int)type + "," + percentage.ToString(CultureInfo.InvariantCulture);
		return xmlString;
	}

	public LevelBonusData Clone() {
		return new LevelBonusData(type, percentage, enabled);
	}
}
