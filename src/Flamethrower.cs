using UnityEngine;
using miraTo;
using Math = miraTo.Math;

/// <summary>
/// A burner on the shape that throws a flame of flameSize along its angle (turning with its rotate
/// type), switched on and off on a timer. The flame kills the player; the burner stops the blade.
/// </summary>
public class Flamethrower : MoveableObject
{
	public static float radius = 0.2f;

	[Header("Flamethrower Settings")]
	public GameObject flame;			// the flame, drawn along the object's x axis
	public float flameWidth = 0.2f;
	public bool isDebugMode;

	private float flameSize;
	private bool flameEnabled;
	private bool flameOn;
	private float durationOn;
	private float durationOff;
	private float flameTime;
	private bool _isDetached;

	public bool isFlameOn { get { return flameOn && !_isDetached; } }

	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float flameSize, float flameAngle,
		MoveableRotateType rotateType, PathData pathData, bool unbinded)
	{
		base.Init(controller, shape, parent, position, 0f, 0f, rotateType, pathData, unbinded);
		this.flameSize = flameSize;
		_isMoving = true;
		SetAngle(flameAngle);
		if (flame != null)
		{
			Vector3 scale = flame.transform.localScale;
			scale.x = flameSize;
			flame.transform.localScale = scale;
		}
		ShowFlame(false);
	}

	/// <summary>
	/// The flame starts on or off after delay, then burns for durationOn and rests for durationOff
	/// in turn (a zero duration never switches).
	/// </summary>
	public void SetFlame(bool on, float delay, float durationOn, float durationOff)
	{
		this.durationOn = durationOn;
		this.durationOff = durationOff;
		flameEnabled = true;
		flameOn = on;
		flameTime = delay > 0f ? delay : (on ? durationOn : durationOff);
		ShowFlame(on);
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
		if (!flameEnabled)
		{
			return;
		}
		if (UpdateOnOffTimer(ref flameOn, ref flameTime, delta, durationOn, durationOff))
		{
			ShowFlame(flameOn);
		}
	}

	private void ShowFlame(bool on)
	{
		if (flame != null)
		{
			flame.SetActive(on);
		}
	}

	/// <summary>
	/// Whether segment a-b touches the burning flame: a band flameWidth wide from the burner out
	/// to flameSize along its angle.
	/// </summary>
	public bool FlameCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
	{
		collidePoint = Vector3.zero;
		if (!isFlameOn)
		{
			return false;
		}
		float rad = _angle * Mathf.Deg2Rad;
		Vector2 start = _position;
		Vector2 end = start + new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * flameSize;
		if (SegmentCrosses(point1, point2, start, end, out collidePoint))
		{
			return true;
		}
		Vector2 point;
		float halfWidth = flameWidth * 0.5f;
		Vector2 onFlame1 = Math.ClosestPointToPointOnLine(point1, start, end);
		Vector2 onFlame2 = Math.ClosestPointToPointOnLine(point2, start, end);
		if (Math.CircleCollidesSegment(onFlame1, halfWidth, point1, point2, out point) || Math.CircleCollidesSegment(onFlame2, halfWidth, point1, point2, out point))
		{
			collidePoint = ConvertLocalPointToWorldPoint(point);
			return true;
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
		ShowFlame(false);
		if (_gameController != null)
		{
			_gameController.DetachObject(this);
		}
	}
}
