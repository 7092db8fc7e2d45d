/*
 * Level decal entry that extends LevelObjectData with an id, a 2D scale and a rotation. It is
 * parsed from and written to a <dcl> XML element together with the fields written by the base.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;
using Ixtefen;

[System.Serializable]
public class LevelDecalData : LevelObjectData
{
	public int id;
	public Vector2 scale;
	public float rotation;

	public LevelDecalData() {

	}
	
	public LevelDecalData(string aName, int anId, Vector3 aPosition, Vector2 aScale, float aRotation) : base(aName, aPosition)
	{
		id = anId;
		scale = aScale;
		rotation = aRotation;
	}
	
	/// <summary>
	/// The same node list is also passed to the base constructor. This loop matches only id, s and
	/// r and skips every other name.
	/// </summary>
	public LevelDecalData(XmlNodeList xmlNodes) : base (xmlNodes) {
		foreach (XmlNode childNode in xmlNodes) {
			switch(childNode.Name) {
			case "id": id = int.Parse(childNode.InnerText); break;
			case "s" : scale = Utils.ParseVector2(childNode.InnerText); break;
			case "r" : rotation = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture); break;
			}
		}
	}
	
	public string GetXMLString() {
		string xmlString = "<dcl>";
		xmlString += "<id>" + id + "</id>";
		// The base overload writes its fields between the id and the scale.
		xmlString += GetXMLString(false);
		// The scale is written as "x,y" in the invariant culture, for example "1.5,2", and the
		// constructor reads it back with Utils.ParseVector2.
		xmlString += "<s>" + scale.x.ToString(CultureInfo.InvariantCulture) + "," + scale.y.ToString(CultureInfo.InvariantCulture) + "</s>";
		xmlString += "<r>" + rotation.ToString(CultureInfo.InvariantCulture) + "</r>";
		xmlString += "</dcl>";
		return xmlString;
	}

	/// <summary>
	/// Because new hides the base Clone, which Clone runs depends on the static type of the
	/// reference it is called through.
	/// </summary>
	public new LevelDecalData Clone() {		
		var o = new LevelDecalData();
		o.name = _name;
		o.position = _position;

		o.id = this.id;
		o.scale = this.scale;
		o.rotation = this.rotation;
		
		return o;
	}
}
