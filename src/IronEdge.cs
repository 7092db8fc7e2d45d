using UnityEngine;
using miraTo;

/// <summary>
/// An iron plate lying on one edge of the boundary shape (from shape point i to i + 1): a blade
/// crossing it is stopped unless it is a power slash, which cuts the plate with the shape.
/// </summary>
public class IronEdge : BaseObstacle
{
	public float thickness = 0.12f;

	public void Init(GameController controller, BoundaryShape shape, Transform parent, int shapePointIndex)
	{
		base.Init(controller, shape, parent, Vector2.zero, 0f, 0f, MoveableRotateType.DoNotRotate, null, false);
		_isMoving = false;
		ShapePoint[] points = shape.shapePoints;
		ShapePoint p1 = points[shapePointIndex];
		ShapePoint p2 = points[(shapePointIndex + 1) % points.Length];
		Vector2 start = p1.ToVector2();
		Vector2 end = p2.ToVector2();
		Vector2 along = end - start;
		Vector2 normal = new Vector2(-along.y, along.x).normalized * (thickness * 0.5f);
		// Clockwise like the shape: the plate straddles the edge line
		InitShape(new Vector3[] {
			start - normal,
			start + normal,
			end + normal,
			end - normal,
		});
	}
}
