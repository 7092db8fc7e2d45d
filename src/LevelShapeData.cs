using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// Read from the <shape> nodes of a list: <shape><pId>preset</pId><mesh>...</mesh><p><v>x,y</v></p>...</shape>.
// A point <p> with <t>1</t> is iron: the edge to the next point is an iron edge, with its <set> (LevelObstacleSettings).
[System.Serializable]
public class LevelShapeData {
	public List<LevelShapePointData> points = new List<LevelShapePointData>();
	// One per iron point, in point order
	public List<LevelObstacleSettings> ironEdgeSettings = new List<LevelObstacleSettings>();

	// Raw values of the level data (-1 / null: the level set's), and the values in use
	public int presetIdRaw = -1;
	public MeshCreatorSettings meshSettingsRaw;
	public int presetId = -1;
	public MeshCreatorSettings meshSettings;

	public LevelShapeData(XmlNodeList nodeList) {
		foreach (XmlNode shapeNode in nodeList) {
			if (shapeNode.Name != "shape") {
				continue;
			}
			foreach (XmlNode node in shapeNode.ChildNodes) {
				switch (node.Name) {
				case "pId": presetIdRaw = int.Parse(node.InnerText); break;
				case "mesh": meshSettingsRaw = new MeshCreatorSettings(node.ChildNodes); break;
				case "p": AddPoint(node.ChildNodes); break;
				}
			}
		}
	}

	private void AddPoint(XmlNodeList nodeList) {
		Vector2 point = Vector2.zero;
		ShapePointType type = ShapePointType.Normal;
		LevelObstacleSettings settings = null;
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "v": point = Ixtefen.Utils.ParseVector2(node.InnerText); break;
			case "t": type = (ShapePointType)(int.Parse(node.InnerText)); break;
			case "set": settings = new LevelObstacleSettings(node.ChildNodes); break;
			}
		}
		points.Add(new LevelShapePointData(point, type));
		if (type == ShapePointType.Iron) {
			ironEdgeSettings.Add(settings ?? new LevelObstacleSettings());
		}
	}
}
