using UnityEngine;

[System.Serializable]
public class LevelShapePointData {
	public Vector3 point;
	public ShapePointType type;

	public LevelShapePointData(Vector3 aPoint, ShapePointType aType) {
		point = aPoint;
		type = aType;
	}
}
