using UnityEngine;
using Holoville.HOTween;
using miraTo;
using Math = miraTo.Math;

/// <summary>
/// Base of everything that moves on the boundary shape (stars, obstacles, pods, flamethrowers, wind
/// blades). Positions are in the shape's local x/y (the shape's polygon is clockwise); the object
/// either moves freely with a velocity, bouncing inside the shape's polygon, or follows a path
/// (PathData). Every frame UpdateLogic gets the frame time scaled by the speed factors.
/// </summary>
public class MoveableObject : MonoBehaviour
{
	private const int PATH_SAMPLES_PER_POINT = 16;

	[Header("Moveable Settings")]
	[SerializeField]
	protected GameObject[] _parts;	// [0] is the model
	public GameObject shadow;
	public float shadowScale = 1f;
	[SerializeField]
	protected float speed = 1.5f;				// shape units per second
	[SerializeField]
	protected float rotationSpeed = 90f;		// degrees per second

	protected Vector3 _position;
	protected Vector3 _velocity;
	protected Vector3 _size;
	protected bool _isMoving;
	protected bool _unbinded;
	protected PathData path;
	protected GameController _gameController;
	protected BoundaryShape _boundaryShape;
	protected GameSoundManager _soundManager;
	protected MoveableRotateType _rotateType;
	protected float _angle;
	protected float _innerSpeedFactor = 1f;
	private float _speedFactor = 1f;
	private Tweener speedTween;
	private Tweener innerSpeedTween;

	// Path: the path drawn as a polyline, walked at constant speed
	private Vector3[] pathLine;
	private float[] pathLengths;
	private float pathLength;
	private float pathPercent;
	private int pathDirection = 1;

	public Vector3 position { get { return _position; } }
	public bool isMoving { get { return _isMoving; } }
	public bool unbinded { get { return _unbinded; } }
	public float speedFactor
	{
		get { return _speedFactor; }
		set { _speedFactor = value; }
	}
	// The model, or null
	protected GameObject mainPart { get { return _parts != null && _parts.Length > 0 ? _parts[0] : null; } }
	protected float innerSpeedFactor
	{
		get { return _innerSpeedFactor; }
		set { _innerSpeedFactor = value; }
	}

	protected virtual void Awake()
	{
	}

	protected void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, float speed,
		MoveableRotateType rotateType, PathData pathData, bool unbinded)
	{
		_gameController = controller;
		_boundaryShape = shape;
		_soundManager = controller != null ? controller.soundManager : null;
		_rotateType = rotateType;
		_unbinded = unbinded;
		if (speed > 0f)
		{
			this.speed = speed;
		}
		transform.parent = parent;
		transform.localRotation = Quaternion.identity;
		_position = new Vector3(position.x, position.y, shape != null ? shape.frontZ : 0f);
		float rad = velocityAngle * Mathf.Deg2Rad;
		_velocity = new Vector3(Mathf.Cos(rad) * this.speed, Mathf.Sin(rad) * this.speed, 0f);
		SetPath(pathData);
		transform.localPosition = _position;
		UpdateSizes();
		_isMoving = true;
	}

	private void SetPath(PathData pathData)
	{
		path = null;
		if (pathData == null || pathData.points == null || pathData.points.Count < 2)
		{
			return;
		}
		path = pathData;
		int count = pathData.points.Count;
		Vector3[] points = new Vector3[pathData.closed ? count + 1 : count];
		for (int i = 0; i < count; i++)
		{
			points[i] = pathData.points[i];
		}
		if (pathData.closed)
		{
			points[count] = points[0];
		}
		if (pathData.spline && points.Length > 2)
		{
			int samples = (points.Length - 1) * PATH_SAMPLES_PER_POINT;
			pathLine = new Vector3[samples + 1];
			for (int i = 0; i <= samples; i++)
			{
				pathLine[i] = iTween.PointOnPath(points, (float)i / samples);
			}
		}
		else
		{
			pathLine = points;
		}
		pathLengths = new float[pathLine.Length - 1];
		pathLength = 0f;
		for (int i = 0; i < pathLengths.Length; i++)
		{
			pathLengths[i] = Vector3.Distance(pathLine[i], pathLine[i + 1]);
			pathLength += pathLengths[i];
		}
		pathPercent = Mathf.Clamp01(pathData.positionOnPath);
		pathDirection = pathData.reverseDir ? -1 : 1;
		UpdatePositionByPath(0f, true);
	}

	protected virtual void Update()
	{
		float delta = Time.deltaTime * _speedFactor * _innerSpeedFactor;
		UpdateLogic(delta);
		if (_isMoving)
		{
			transform.localPosition = _position;
		}
	}

	protected virtual void UpdateLogic(float delta)
	{
		if (!_isMoving)
		{
			return;
		}
		if (path != null)
		{
			UpdatePositionByPath(delta, false);
		}
		else
		{
			UpdateFreeMovementRotation(delta);
			Vector3 newPosition;
			Vector3 newVelocity;
			CollideWithShape(new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z), out newPosition, out newVelocity);
			_position = newPosition;
			_velocity = newVelocity;
		}
	}

	// Objects fixed on the shape follow their path, or else only turn
	protected void UpdatePathOrRotation(float delta)
	{
		if (path != null)
		{
			UpdatePositionByPath(delta, false);
		}
		else
		{
			UpdateFreeMovementRotation(delta);
		}
	}

	/// <summary>
	/// An on/off timer (flames, electricity): when time runs out, on switches and time runs again
	/// for the new state's duration (a zero duration never switches). True when on switched.
	/// </summary>
	protected static bool UpdateOnOffTimer(ref bool on, ref float time, float delta, float durationOn, float durationOff)
	{
		time -= delta;
		if (time > 0f)
		{
			return false;
		}
		float next = on ? durationOff : durationOn;
		if (next <= 0f)
		{
			return false;
		}
		on = !on;
		time += next;
		return true;
	}

	/// <summary>
	/// Walks the path by delta seconds at the object's speed: a closed path goes round, an open one
	/// turns back at its ends. updateTransform places the object at once.
	/// </summary>
	public void UpdatePositionByPath(float delta, bool updateTransform)
	{
		if (path == null || pathLength <= 0f)
		{
			return;
		}
		pathPercent += pathDirection * speed * delta / pathLength;
		if (path.closed)
		{
			pathPercent -= Mathf.Floor(pathPercent);
		}
		else if (pathPercent > 1f || pathPercent < 0f)
		{
			pathPercent = pathPercent > 1f ? 2f - pathPercent : -pathPercent;
			pathPercent = Mathf.Clamp01(pathPercent);
			pathDirection = -pathDirection;
		}
		Vector3 point = Math.PointOnLine(pathLine, pathLengths, pathLength, pathPercent);
		Vector2 direction = new Vector2(point.x - _position.x, point.y - _position.y);
		_position.x = point.x;
		_position.y = point.y;
		UpdatePathRotation(direction, delta);
		if (updateTransform)
		{
			transform.localPosition = _position;
		}
	}

	private void UpdatePathRotation(Vector2 direction, float delta)
	{
		if (_rotateType == MoveableRotateType.ByPath || _rotateType == MoveableRotateType.PinponOnPath || _rotateType == MoveableRotateType.ReversePinponOnPath)
		{
			if (direction.x == 0f && direction.y == 0f)
			{
				return;
			}
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			// Ping-pong types keep facing one way and turn round when the path turns back
			if (_rotateType == MoveableRotateType.PinponOnPath && pathDirection < 0)
			{
				angle += 180f;
			}
			else if (_rotateType == MoveableRotateType.ReversePinponOnPath && pathDirection > 0)
			{
				angle += 180f;
			}
			SetAngle(angle);
		}
		else
		{
			UpdateFreeMovementRotation(delta);
		}
	}

	/// <summary>
	/// Turns the object clockwise or counter-clockwise at its rotation speed, or towards its velocity.
	/// </summary>
	public void UpdateFreeMovementRotation(float delta)
	{
		switch (_rotateType)
		{
		case MoveableRotateType.CW:
			SetAngle(_angle - rotationSpeed * delta);
			break;
		case MoveableRotateType.CCW:
			SetAngle(_angle + rotationSpeed * delta);
			break;
		case MoveableRotateType.ByPath:
			if (path == null && (_velocity.x != 0f || _velocity.y != 0f))
			{
				SetAngle(Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg);
			}
			break;
		}
	}

	protected virtual void SetAngle(float angle)
	{
		_angle = angle;
		if (mainPart != null)
		{
			mainPart.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	/// <summary>
	/// Keeps the object inside the shape: when at next it overlaps an edge it is pushed back inside
	/// and its velocity is mirrored on that edge.
	/// </summary>
	public bool CollideWithShape(Vector3 next, out Vector3 newPosition, out Vector3 newVelocity)
	{
		newPosition = next;
		newVelocity = _velocity;
		if (_unbinded || _boundaryShape == null)
		{
			return false;
		}
		Vector2 intersectionVector = GetBoundaryShapeIntersectionVector(next, _angle);
		if (intersectionVector.x == 0f && intersectionVector.y == 0f)
		{
			return false;
		}
		newPosition.x -= intersectionVector.x;
		newPosition.y -= intersectionVector.y;
		newVelocity = (Vector3)Math.ReflectVector(_velocity, Math.GetVectorPerpendicular(intersectionVector));
		return true;
	}

	// How far a circle around the object at position sinks into the shape's edges
	protected virtual Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		Vector2 intersectionVector = Vector2.zero;
		float distance = 0f;
		Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, Mathf.Max(_size.x, _size.y) * 0.5f, ref distance, ref intersectionVector);
		return intersectionVector;
	}

	/// <summary>
	/// The size of the model as it is drawn.
	/// </summary>
	public virtual void UpdateSizes()
	{
		if (mainPart == null)
		{
			return;
		}
		Renderer renderer = mainPart.GetComponent<Renderer>();
		if (renderer != null)
		{
			_size = renderer.bounds.size;
		}
	}

	/// <summary>
	/// A point of the shape's x/y at the object's depth.
	/// </summary>
	public Vector3 ConvertLocalPointToWorldPoint(Vector2 point)
	{
		return new Vector3(point.x, point.y, _position.z - _size.z * 0.5f);
	}

	/// <summary>
	/// Whether segment point1-point2 crosses segment start-end; collidePoint is the crossing at the
	/// object's depth.
	/// </summary>
	protected bool SegmentCrosses(Vector2 point1, Vector2 point2, Vector2 start, Vector2 end, out Vector3 collidePoint)
	{
		Vector2 point;
		if (Math.SegmentsIntersection(point1, point2, start, end, out point))
		{
			collidePoint = ConvertLocalPointToWorldPoint(point);
			return true;
		}
		collidePoint = Vector3.zero;
		return false;
	}

	// Kicked off the shape: the object stops and flies off (model: the part its Remover watches)
	protected void KickOff(Vector3 force, Vector3 torque, GameObject model)
	{
		Throw(gameObject, force, torque, model);
		enabled = false;
	}

	/// <summary>
	/// Throws obj off its parent with force and torque; a Remover drops it once out of sight.
	/// </summary>
	public static void Throw(GameObject obj, Vector3 force, Vector3 torque, GameObject model)
	{
		obj.transform.parent = null;
		Rigidbody rigid = obj.GetComponent<Rigidbody>();
		if (rigid == null)
		{
			rigid = obj.AddComponent<Rigidbody>();
		}
		rigid.AddForce(force, ForceMode.Impulse);
		rigid.AddTorque(torque, ForceMode.Impulse);
		obj.AddComponent<Remover>().model = model;
	}

	public void SetSpeedFactor(float value, float time)
	{
		SetFactor(ref speedTween, ref _speedFactor, "speedFactor", value, time);
	}

	public void SetInnerSpeedFactor(float value, float time)
	{
		_SetInnerSpeedFactor(value, time);
	}

	protected void _SetInnerSpeedFactor(float value, float time)
	{
		SetFactor(ref innerSpeedTween, ref _innerSpeedFactor, "innerSpeedFactor", value, time);
	}

	// Sets a speed factor at once, or tweens its property there in time (stopping its running tween)
	private void SetFactor(ref Tweener tween, ref float factor, string property, float value, float time)
	{
		if (tween != null)
		{
			HOTween.Kill(tween);
			tween = null;
		}
		if (time <= 0f)
		{
			factor = value;
			return;
		}
		tween = HOTween.To(this, time, new TweenParms().IntId(Config.tweenIdGame).Prop(property, value));
	}
}
