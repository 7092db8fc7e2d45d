using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using UnityEngine;
using Ixtefen;

// An event level set whose levels, rewards and map come in an asset bundle.
public class SpecialEventData
{
	public enum MapPointType
	{
		LevelPoint,
		Chest,
	}

	public class MapPoint
	{
		public MapPointType type;
		public Vector3 position;
		public int level;
		public string id;
	}

	public string eventName;
	public string url;
	public int version;
	public string downloadingUrl;
	public int downloadingVersion;
	public long minLevel;
	public long startTime;
	public long endTime;
	public List<MapPoint> mapPoints = new List<MapPoint>();

	private bool _enabled = true;

	public SpecialEventData(string anEventName, string anUrl, int aVersion, long aMinLevel, long aStartTime, long anEndTime)
	{
		eventName = anEventName;
		url = anUrl;
		version = aVersion;
		minLevel = aMinLevel;
		startTime = aStartTime;
		endTime = anEndTime;
	}

	public void SetEnabled(bool enabled)
	{
		_enabled = enabled;
	}

	// Enabled and between its start and end time (0 = not set)
	public bool isActive
	{
		get
		{
			long now = Utils.GetGMTInSeconds();
			return _enabled && (startTime == 0 || startTime <= now) && (endTime == 0 || now < endTime);
		}
	}

	public void UpdateTime(long aStartTime, long anEndTime)
	{
		startTime = aStartTime;
		endTime = anEndTime;
	}

	public AssetBundle assetBundle
	{
		get
		{
			return string.IsNullOrEmpty(url) ? null : AssetBundleManager.GetAssetBundle(url, version);
		}
	}

	// Reads the bundle's "event_data" text: <level>s, <levelReward>s, <timedLevelReward>s and
	// <mapPoint type="LevelPoint|Chest" level="n" id="..." x="..." y="..."/>s.
	public bool InitAssets(out XmlNodeList levels, out XmlNodeList levelRewards, out XmlNodeList timedLevelRewards)
	{
		levels = levelRewards = timedLevelRewards = null;

		AssetBundle bundle = assetBundle;
		if (bundle == null)
			return false;

		TextAsset data = bundle.LoadAsset<TextAsset>("event_data");
		if (data == null)
			return false;

		XmlDocument document = new XmlDocument();
		try
		{
			document.LoadXml(data.text);
		}
		catch (XmlException)
		{
			return false;
		}

		levels = document.GetElementsByTagName("level");
		levelRewards = document.GetElementsByTagName("levelReward");
		timedLevelRewards = document.GetElementsByTagName("timedLevelReward");

		mapPoints.Clear();
		foreach (XmlNode node in document.GetElementsByTagName("mapPoint"))
		{
			XmlAttributeCollection attributes = node.Attributes;
			MapPoint point = new MapPoint();
			point.type = attributes["type"].Value == "Chest" ? MapPointType.Chest : MapPointType.LevelPoint;
			point.level = int.Parse(attributes["level"].Value);
			point.id = attributes["id"] != null ? attributes["id"].Value : null;
			point.position = new Vector3(float.Parse(attributes["x"].Value, CultureInfo.InvariantCulture), float.Parse(attributes["y"].Value, CultureInfo.InvariantCulture), 0f);
			mapPoints.Add(point);
		}

		return levels.Count > 0;
	}
}
