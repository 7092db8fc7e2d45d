/*
 * Per-level boss entry holding a BossType, a level, and optional hit point overrides for casual
 * and ninja modes, stored in a <boss> XML element. GetBossHp prefers an override and otherwise
 * reads the hit points from the DataManager boss settings for that level.
 */
using System;
using UnityEngine;
using System.Xml;
using Ixtefen;

[System.Serializable]
public class LevelBossData
{
	public BossType type;
	public int level = 1;
	/// <summary>
	/// Index 0 is the casual override and index 1 the ninja override. Values of zero or less mean
	/// no override.
	/// </summary>
	public int[] hps = new int[] {-1, -1};

	public LevelBossData() {
	}

	public LevelBossData(BossType aType, int aLevel, int hpInCasual, int hpInNinjaMode) {
		type = aType;
		level = aLevel;
		hps[0] = hpInCasual;
		hps[1] = hpInNinjaMode;
	}

	public LevelBossData(XmlNodeList xmlNodes) {
		foreach (XmlNode childNode in xmlNodes) {
			switch (childNode.Name) {
			// The type is stored as its integer value, so reordering BossType changes how saved
			// levels load.
			case "t" : type = (BossType)(int.Parse(childNode.InnerText)); break;
			case "l" : level = int.Parse(childNode.InnerText); break;
			case "hp": hps[0] = int.Parse(childNode.InnerText); break;
			case "hp_n": hps[1] = int.Parse(childNode.InnerText); break;
			}
		}
	}

	public string GetXMLString() {
		string xmlString = "<boss>";
		xmlString += "<t>" + ((int)type) + "</t>";
		xmlString += "<l>" + level + "</l>";
		// Only positive overrides are written, so a -1 default comes back as -1 because the
		// element is absent.
		if (hps[0] > 0) {
			xmlString += "<hp>" + hps[0] + "</hp>";
		}
		if (hps[1] > 0) {
			xmlString += "<hp_n>" + hps[1] + "</hp_n>";
		}
		xmlString += "</boss>";
		return xmlString;
	}

	public LevelBossData Clone() {
		return new LevelBossData(type, level, hps[0], hps[1]);
	}

	public float GetBossHp(LevelMode levelMode) {
		float hp = GetBossDataHp(levelMode);
		if (hp > 0) {
			return hp;
		}
		// Reached when the chosen override is not positive, for example hps {-1, -1} in either
		// mode.
		return DataManager.Instance.GetBoss(type).GetBossSettings(level).hitPoint;
	}

	private float GetBossDataHp(LevelMode levelMode) {
		if (levelMode == LevelMode.Casual) {
			return hps[0];
		}
		else {
			// Ninja mode falls back to the casual override when its own is not positive; for
			// example, hps {300, -1} gives 300 in ninja mode.
			return hps[1] > 0 ? hps[1] : hps[0];
		}
	}
}
