using UnityEngine;
using miraTo;

/// <summary>
/// A turning fan on the shape: bladeCount blades of length size around a pod. A blade kills the
/// player; the pod stops the blade like iron.
/// </summary>
public class WindBlade : MoveableObject
{
	public static float podRadius = 0.2f;

	[Header("Wind Blade Settings")]
	public GameObject bladePrefab;		// one blade, drawn along its x axis
	public bool isDebugMode;

	private float bladeSize;
	private int bladeCount;
	private bool _isDetached;

	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float size, float angle, int bladeCount,
		MoveableRotateType rotateType, PathData pathData)
	{
		base.Init(controller, shape, parent, position, 0f, 0f, rotateType, pathData, false);
		bladeSize = size;
		this.bladeCount = Mathf.Max(bladeCount, 1);
		_isMoving = true;
		if (bladePrefab != null)
		{
			for (int i = 0; i < this.bladeCount; i++)
			{
				Transform blade = (Instantiate(bladePrefab) as GameObject).transform;
				blade.parent = transform;
				blade.localPosition = Vector3.zero;
				blade.localRotation = Quaternion.Euler(0f, 0f, i * 360f / this.bladeCount);
				blade.localScale = new Vector3(size, 1f, 1f);
			}
		}
		SetAngle(angle);
	}

	protected override void SetAngle(float angle)
	{
		_angle = angle;
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}

	protected override void UpdateLogic(float delta)
	{
		if (_isDetached)
		{
			return;
		}
		UpdatePathOrRotation(delta);
	}

	/// <summary>
	/// Whether segment a-b crosses one of the blades.
	/// </summary>
	public bool BladeCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
	{
		collidePoint = Vector3.zero;
		if (_isDetached)
		{
			return false;
		}
		Vector2 center = _position;
		for (int i = 0; i < bladeCount; i++)
		{
			float rad = (_angle + i * 360f / bladeCount) * Mathf.Deg2Rad;
			Vector2 direction = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
			if (SegmentCrosses(point1, point2, center + direction * podRadius, center + direction * bladeSize, out collidePoint))
			{
				return true;
			}
		}
		return false;
	}

	public void Kick(Vector3 force, Vector3 torque)
	{
		Detach();
		KickOff(force, torque, mainPart);
	}

	public void Detach()
	{
		if (_isDetached)
		{
			return;
		}
		_isDetached = true;
		_isMoving = false;
		if (_gameController != null)
		{
			_gameController.DetachObject(this);
		}
	}
}
