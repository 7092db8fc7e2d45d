using UnityEngine;
using miraTo;
using Math = miraTo.Math;

/// <summary>
/// A level obstacle: a polygon (its points around its position, turned by its angle) that may
/// follow a path and turn. Iron ones stop the blade; wooden ones are cut by it (unless burning).
/// An unbinded one hangs off the shape on a stand that always stops the blade.
/// </summary>
public class Obstacle : BaseObstacle
{
	[SerializeField]
	protected ObstacleType _type = ObstacleType.Iron;
	public float standRadius = 0.1f;

	private float _collideRadius;

	public ObstacleType type { get { return _type; } }
	public bool obstacleForBlade { get { return _type != ObstacleType.Wood || isBurning; } }
	public bool isRotating { get { return _rotateType == MoveableRotateType.CW || _rotateType == MoveableRotateType.CCW; } }
	public float collideRadius { get { return _collideRadius; } }

	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector3[] points, Vector2 position, float angle,
		MoveableRotateType rotateType, PathData pathData, float speed, float rotationSpeed, bool unbinded)
	{
		base.Init(controller, shape, parent, position, 0f, speed, rotateType, pathData, unbinded);
		if (rotationSpeed > 0f)
		{
			this.rotationSpeed = rotationSpeed;
		}
		_isMoving = path != null;
		SetAngle(angle);
		InitShape(points);
		_collideRadius = 0f;
		foreach (ShapePoint point in _shape.localPoints)
		{
			_collideRadius = Mathf.Max(_collideRadius, Mathf.Sqrt(point.x * point.x + point.y * point.y));
		}
	}

	protected override void UpdateLogic(float delta)
	{
		if (_isDetached)
		{
			return;
		}
		if (path != null)
		{
			UpdatePositionByPath(delta, false);
		}
		else if (isRotating)
		{
			UpdateFreeMovementRotation(delta);
			_shape.UpdatePoints(_position, _angle);
		}
	}

	/// <summary>
	/// Whether segment a-b hits the stand of an unbinded obstacle.
	/// </summary>
	public bool StandCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
	{
		Vector2 point;
		if (_unbinded && Math.CircleCollidesSegment(_position, standRadius, point1, point2, out point))
		{
			collidePoint = ConvertLocalPointToWorldPoint(point);
			return true;
		}
		collidePoint = Vector3.zero;
		return false;
	}
}
