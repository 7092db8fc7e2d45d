using UnityEngine;
using System.Xml;
using System.Globalization;
using Ixtefen;

// Base of the objects placed in a level. Its own tags: <n> name, <pos> x,y, <path>, <ub> unbinded (1).
[System.Serializable]
public class LevelObjectData {
	protected string _name;
	[SerializeField]
	protected Vector2 _position;
	protected PathData _pathData;
	public bool unbinded;

	public LevelObjectData() {

	}

	public LevelObjectData(string aName, Vector3 aPosition) {
		_name = aName;
		_position = aPosition;
	}

	public LevelObjectData(XmlNodeList nodeList) {
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "n": _name = node.InnerText; break;
			case "pos": _position = Utils.ParseVector2(node.InnerText); break;
			case "path": _pathData = new PathData(node.ChildNodes); break;
			case "ub": unbinded = node.InnerText == "1"; break;
			}
		}
	}

	public string name {
		get {
			return _name;
		}
		set {
			_name = value;
		}
	}

	public virtual Vector2 position {
		get {
			return _position;
		}
		set {
			_position = value;
		}
	}

	// Null when the object does not move on a path
	public PathData pathData {
		get {
			return _pathData;
		}
		set {
			_pathData = value;
		}
	}

	public string GetXMLString(bool withName) {
		string xmlString = "";
		if (withName && !string.IsNullOrEmpty(_name)) {
			xmlString += "<n>" + _name + "</n>";
		}
		xmlString += "<pos>" + _position.x.ToString(CultureInfo.InvariantCulture) + "," + _position.y.ToString(CultureInfo.InvariantCulture) + "</pos>";
		if (_pathData != null && _pathData.points.Count > 0) {
			xmlString += _pathData.GetXMLString();
		}
		if (unbinded) {
			xmlString += "<ub>1</ub>";
		}
		return xmlString;
	}
}
