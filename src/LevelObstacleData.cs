/*
 * Obstacle entry for a level. Its local polygon points, rotated by an angle and offset by the
 * object's position, give the world drawPoints: a closed loop whose last entry repeats the first.
 * Points can come from XML, an explicit array, a default square, or a Stick preset sized by
 * shapePresetSize. Inserting or removing points, setting points, the angle or the position all
 * rerun UpdateDrawPoints, and SetDrawPoint maps an edited world point back into local space.
 * GetXMLString writes the type, base fields, angle, rotation type, flat point list, preset and
 * fire settings inside <ob>.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using Ixtefen;

[System.Serializable]
public class LevelObstacleData : LevelObjectData {
	public enum ShapePresetType {
		None = 0,
		Stick = 1,
	}
	public ObstacleType type;
	/// <summary>
	/// The angle is in degrees about Z, as Quaternion.AngleAxis expects. Setting it through angle
	/// refreshes drawPoints; writing _angle directly does not.
	/// </summary>
	[SerializeField]
	private float _angle;
	public MoveableRotateType rotateType;
	public List<Vector3> points;

	/// <summary>
	/// Cached world-space loop with one extra closing point. It is null when there are no points.
	/// </summary>
	private Vector3[] _drawPoints;

	public LevelObstacleData.ShapePresetType shapePresetType;
	public Vector2 shapePresetSize = new Vector2(1, .175f);
	/// <summary>
	/// Local x of the pivot along a Stick: the stick spans from -0.2 to width - 0.2.
	/// </summary>
	private float shapePresetWidthPivotPoint = .2f;
	public LevelObstacleSettings settings = new LevelObstacleSettings();

	/// <summary>
	/// Half-unit square centred on the origin, used when the preset is set back to None.
	/// </summary>
	public static readonly Vector3[] defaultShapePoints = new Vector3[] {
		new Vector3(-.25f, -.25f),
		new Vector3(-.25f,  .25f),
		new Vector3( .25f,  .25f),
		new Vector3( .25f, -.25f),
	};

	public LevelObstacleData() {

	}
	
	public LevelObstacleData(string aName, ObstacleType aType, Vector3 aPosition, Vector3[] aPoints, float anAngle)
	: base(aName, aPosition) {
		type = aType;
		_angle = anAngle;
		if (points == null) {
			points = new List<Vector3>();
		}
		else {
			points.Clear();
		}

		// aPoints must not be null, since foreach over a null array throws.
		foreach (Vector3 p in aPoints) {
			points.Add(p);
		}

		UpdateDrawPoints();
	}

	public LevelObstacleData(XmlNodeList nodeList) : base(nodeList) {
		foreach (XmlNode node in nodeList) {
			switch(node.Name) {
			case "t": type = (ObstacleType)(int.Parse(node.InnerText)); break;
			case "a": _angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture); break;
			case "rt": rotateType = (MoveableRotateType)(int.Parse(node.InnerText)); break;
			case "ps":
					string pointsString = node.InnerText;
					if (pointsString != string.Empty) {
						points = new List<Vector3>();
						string[] coordinates = pointsString.Split(',');
						// ps holds flat x,y pairs; for example, "0,0,1,0,1,1" gives three points
						// with z set to 0. An odd number of values makes coordinates[i+1] go out
						// of range, and an empty ps sets points to null.
						for (int i = 0; i < coordinates.Length; i += 2) {
							Vector3 p = new Vector3(float.Parse(coordinates[i], CultureInfo.InvariantCulture), float.Parse(coordinates[i+1], CultureInfo.InvariantCulture), 0);
							points.Add(p);
						}
					}
					else {
						points = null;
					}
				break;
			case "set":
				// Replaces the settings from the children of the set element. When set is absent,
				// the default instance stays.
				settings = new LevelObstacleSettings(node.ChildNodes);
				break;
			case "pst":
				foreach (XmlNode subNode in node.ChildNodes) {
					switch (subNode.Name) {
					case "t": shapePresetType = (ShapePresetType)(int.Parse(subNode.InnerText)); break;
					case "s":
						string sizes = subNode.InnerText;
						if (!string.IsNullOrEmpty(sizes)) {
							string[] ss = sizes.Split(',');
							// The Vector3 is converted to Vector2 on assignment, so its z is
							// dropped.
							shapePresetSize = new Vector3(float.Parse(ss[0], CultureInfo.InvariantCulture), float.Parse(ss[1], CultureInfo.InvariantCulture));
						}
						break;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// The setter goes through SetPosition with the pivot locked, so the whole shape moves with the
	/// position.
	/// </summary>
	public override Vector2 position {
		get {
			return _position;
		}
		set {
			SetPosition(value);
		}
	}

	public float angle {
		get {
			return _angle;
		}
		set {
			if (_angle != value) {
				_angle = value;
				UpdateDrawPoints();
			}
		}
	}

	public Vector3[] drawPoints {
		get {
			// Built on first access. This matters after XML parsing, which never calls
			// UpdateDrawPoints.
			if (_drawPoints == null) {
				UpdateDrawPoints();
			}
			return _drawPoints;
		}
	}

	public void SetShapePreset(ShapePresetType type) {
		// Returns early when the preset is unchanged, so choosing None again keeps custom points.
		if (shapePresetType == type)
			return;

		shapePresetType = type;
		switch (type) {
		case ShapePresetType.None:
			SetPoints(defaultShapePoints);
			break;
		default:
			UpdatePointsByShapePresetSize();
			break;
		}
	}

	public void ChaneShapePresetSettings(Vector2 size) {
		// Applies only to Stick presets, and only when the size actually changes.
		if (shapePresetType != ShapePresetType.Stick || shapePresetSize == size)
			return;

		shapePresetSize = size;
		UpdatePointsByShapePresetSize();
	}

	private void UpdatePointsByShapePresetSize() {
		float width = shapePresetSize.x;
		// Example: size (1, 0.175) gives corners (-0.2,-0.0875), (-0.2,0.0875), (0.8,0.0875) and
		// (0.8,-0.0875).
		float height = shapePresetSize.y * .5f;
		SetPoints(new Vector3[] {
			new Vector3(-shapePresetWidthPivotPoint, -height, 0f),
			new Vector3(-shapePresetWidthPivotPoint, height, 0f),
			new Vector3(width - shapePresetWidthPivotPoint, height, 0f),
			new Vector3(width - shapePresetWidthPivotPoint, -height, 0f),
		});
	}

	public void InsertPoint(int index, Vector3 point) {
		points.Insert(index, point);
		UpdateDrawPoints();
	}

	public void RemovePoint(int index) {
		points.RemoveAt(index);
		UpdateDrawPoints();
	}

	public void SetPoints(Vector3[] newPoints) {
		// Null or empty input is ignored and the current points stay.
		if (newPoints == null || newPoints.Length == 0) {
			return;
		}
		// Builds a fresh list, so later changes to the caller's array do not reach points.
		points = new List<Vector3>(newPoints.Length);
		foreach (Vector3 p in newPoints) {
			points.Add(p);
		}
		UpdateDrawPoints();
	}

	public void UpdateDrawPoints() {
		if (points == null || points.Count == 0) {
			_drawPoints = null;
			return;
		}

		int count = points.Count;
		// One extra slot repeats the first point to close the loop; for example, 4 points give 5
		// draw points.
		_drawPoints = new Vector3[ count + 1 ];
		Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);

		for(int i=0; i<points.Count; i++) {
			// World point = rotation * local + position, with the position widened to a Vector3
			// with z 0.
			_drawPoints[i] = rotation * points[i] + (Vector3)_position;
		}
		_drawPoints[count] = _drawPoints[0];
	}

	public void SetDrawPoint(int index, Vector2 newPoint) {
		// Writes into the cached array and then inverts the transform for points: local =
		// rotate(-angle) * (world - position). Index 0 also updates the closing copy, so
		// drawPoints must exist and index must be a valid point index.
		drawPoints[index] = newPoint;
		if (index == 0) {
			drawPoints[drawPoints.Length - 1] = newPoint;
		}
		Quaternion rotation = Quaternion.AngleAxis(-angle, Vector3.forward);
		this.points[index] = rotation * (Vector3)(newPoint - _position);
	}

	private void _SetDrawPoints(Vector3[] drawPoints) {
		_drawPoints = drawPoints;
	}

	public void SetPosition(Vector2 position, bool pivotLocked = true) {
		// Setting the same position does nothing.
		if (_position == position)
			return;

		if (!pivotLocked) {
			// Offset from the old position to the new one, widened to Vector3.
			Vector3 offset = position - _position;
			// With the pivot unlocked, each world point is first moved by -offset and stored back
			// as a local point. After the position changes, UpdateDrawPoints puts the world points
			// back where they were, so only the pivot moves. _drawPoints must be built before this
			// runs.
			for (int i = 0; i < _drawPoints.Length - 1; ++i) {
				SetDrawPoint(i, _drawPoints[i] - offset);
			}
		}
		
		_position = position;

		UpdateDrawPoints();
	}

	public string GetXMLString() {
		string xmlString = "<ob>";
		
		xmlString += "<t>" + ((int)type) + "</t>";
			xmlString += GetXMLString(false);
		xmlString += "<a>" + angle.ToString(CultureInfo.InvariantCulture) + "</a>";
		xmlString += "<rt>" + ((int)rotateType) + "</rt>";
		xmlString += "<ps>";
		// Points are written as one comma list of x,y pairs without z; for example, two points
		// give "0,0,1,0". points must not be null here.
		for (int i = 0; i < points.Count; ++i) {
			if (i > 0) {
				xmlString += ",";
			}
			Vector3 p = points[i];
			xmlString += p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture);
		}
		xmlString += "</ps>";
		
		// The preset element is written only when a preset is set, and its size only for Stick.
		if (shapePresetType != ShapePresetType.None) {
			xmlString += "<pst>";
				xmlString += "<t>" + (int)shapePresetType + "</t>";
				if (shapePresetType == ShapePresetType.Stick) {
					xmlString += "<s>" + shapePresetSize.x.ToString(CultureInfo.InvariantCulture) + "," + shapePresetSize.y.ToString(CultureInfo.InvariantCulture) + "</s>";
				}
			xmlString += "</pst>";
		}
		
		// Fire settings are nested inside the obstacle element, so settings must not be null when
		// writing.
		xmlString += settings.GetXMLString();
		
		xmlString += "</ob>";
		
		return xmlString;
	}

	public new LevelObstacleData Clone() {
		var o = new LevelObstacleData();
		o.name = _name;
		// Assigning position and angle to the copy runs their setters while it has no points yet,
		// which leaves its cache empty.
		o.position = _position;
		if (_pathData != null) {
			o.pathData = _pathData.Clone();
		}
		o.type = type;
		o.angle = _angle;
		o.rotateType = rotateType;
		
		if (points != null) {
			o.points = new List<Vector3>(points.Count);
			for (int i = 0, count = points.Count; i < count; ++i) {
				o.points.Add(points[i]);
			}
		}

		// The drawPoints getter builds this object's cache if needed, and the copy receives it
		// directly because its own cache was left empty above.
		if (drawPoints != null) {
			Vector3[] drawPoints = new Vector3[this.drawPoints.Length];
			for (int i = 0; i < this.drawPoints.Length; ++i) {
				drawPoints[i] = this.drawPoints[i];
			}
			o._SetDrawPoints(drawPoints);
		}

		o.shapePresetType = shapePresetType;
		o.shapePresetSize = shapePresetSize;
		if (settings != null) {
			o.settings = settings.Clone();
		}
		
		return o;
	}
}
