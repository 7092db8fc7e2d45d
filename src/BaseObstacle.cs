using UnityEngine;
using miraTo;
using Math = miraTo.Math;

/// <summary>
/// An iron (or wooden) polygon on the shape: it blocks the blade and the stars, can burn (fire
/// mode: on and off every interval; a burning one kills the player who touches it), is cut by a
/// power slash, and is knocked off by the Thunderbolt booster.
/// </summary>
public class BaseObstacle : MoveableObject
{
	[Header("Obstacle Settings")]
	public Material material;
	public GameObject fire;				// shown while burning
	public bool isDebugMode;
	[SerializeField]
	protected bool _obstacleForObject = true;

	protected ObstacleShape _shape;
	protected Vector3 _center;
	protected bool _isDetached;
	private bool _isBurning;
	private bool fireModeEnabled;
	private float fireInterval;
	private float fireTime;
	private float fireBreakTime;

	public ObstacleShape shape { get { return _shape; } }
	public Vector3 size { get { return _size; } }
	public Vector3 center { get { return _center; } }
	public float shapeAreaPercentage { get { return _shape.areaPercentage; } }
	public bool obstacleForObject { get { return _obstacleForObject && !_isDetached; } }
	public bool isBurning { get { return _isBurning; } }
	public bool isDetached { get { return _isDetached; } }

	protected void InitShape(Vector3[] points)
	{
		_shape = new ObstacleShape(transform, points, material);
		UpdateShapeSize();
		_shape.UpdatePoints(_position, _angle);
		SetFire(false);
	}

	protected void UpdateShapeSize()
	{
		Rect bound = Math.GetBound(_shape.localPoints);
		_center = new Vector3(bound.x + bound.width * 0.5f, bound.y + bound.height * 0.5f, 0f);
		_center = Math.RotateVector(_center, _angle);
		_size = new Vector3(bound.width, bound.height, _size.z > 0f ? _size.z : 0.1f);
	}

	public override void UpdateSizes()
	{
	}

	protected override void SetAngle(float angle)
	{
		_angle = angle;
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}

	protected override void Update()
	{
		base.Update();
		if (_shape != null && _isMoving)
		{
			_shape.UpdatePoints(_position, _angle);
		}
		UpdateFire(Time.deltaTime);
	}

	#region Fire

	public void SetFireModeEnabled(float interval, float delay, bool on)
	{
		fireModeEnabled = true;
		fireInterval = interval;
		fireTime = delay > 0f ? delay : interval;
		SetFire(on);
	}

	private void UpdateFire(float delta)
	{
		if (!fireModeEnabled || _isDetached)
		{
			return;
		}
		if (fireBreakTime > 0f)
		{
			fireBreakTime -= delta;
			return;
		}
		fireTime -= delta;
		if (fireTime <= 0f && fireInterval > 0f)
		{
			fireTime += fireInterval;
			SetFire(!_isBurning);
		}
	}

	private void SetFire(bool on)
	{
		if (fire != null)
		{
			fire.SetActive(on);
		}
		if (_isBurning == on)
		{
			return;
		}
		_isBurning = on;
		EventManager.ObstacleFireStatusChanged(this, on);
	}

	// Dragon's breath puts the fire out for a while
	private void OnDragonBreathPowerUpUsed(Direction windDirection)
	{
		if (!fireModeEnabled)
		{
			return;
		}
		SetFire(false);
		fireBreakTime = BoosterController.dragonBreathObstacleFireBreakTime;
		fireTime = fireInterval;
	}

	#endregion

	/// <summary>
	/// Cuts the obstacle along a-b. The part inside removedShapePoints (the piece cut off the shape),
	/// or else the smaller part, becomes a RemovedObstacle; the rest stays. False unless a-b crosses it.
	/// </summary>
	public bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] removedShapePoints, bool onShape, out RemovedObstacle removedObstacle)
	{
		removedObstacle = null;
		ShapePoint[] first, second;
		if (_isDetached || !_shape.Split(point1, point2, out first, out second))
		{
			return false;
		}
		bool secondRemoved;
		if (onShape && removedShapePoints != null)
		{
			// The part on the side of the cut where the removed piece lies goes with it
			secondRemoved = Side(point1, point2, Math.GetShapeCenter(second)) == Side(point1, point2, Math.GetShapeCenter(removedShapePoints));
		}
		else
		{
			secondRemoved = Mathf.Abs(Math.ShapeArea(second)) <= Mathf.Abs(Math.ShapeArea(first));
		}
		ShapePoint[] kept = secondRemoved ? first : second;
		ShapePoint[] removed = secondRemoved ? second : first;
		_shape.SetPoints(kept, _position, _angle);
		UpdateShapeSize();
		removedObstacle = CreateRemovedObstacle(removed);
		return true;
	}

	private static bool Side(Vector2 point1, Vector2 point2, Vector2 point)
	{
		return (point2.x - point1.x) * (point.y - point1.y) - (point2.y - point1.y) * (point.x - point1.x) > 0f;
	}

	private RemovedObstacle CreateRemovedObstacle(ShapePoint[] points)
	{
		GameObject obj = new GameObject("Removed Obstacle");
		obj.layer = gameObject.layer;
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = new Vector3(0f, 0f, _position.z);
		obj.transform.localRotation = Quaternion.identity;
		obj.AddComponent<MeshFilter>().mesh = ObstacleShape.CreateMesh(points);
		obj.AddComponent<MeshRenderer>().sharedMaterial = material;
		return obj.AddComponent<RemovedObstacle>();
	}

	public void RemoveByThunderbolt()
	{
		if (_isDetached)
		{
			return;
		}
		GameObject anim = _gameController.assetManager.GetGameObject("Thunderbolt Anim");
		if (anim != null)
		{
			Transform animTransform = (Instantiate(anim) as GameObject).transform;
			animTransform.parent = _boundaryShape.fxContainer;
			animTransform.localPosition = new Vector3(_position.x + _center.x, _position.y + _center.y, _boundaryShape.frontZ);
		}
		Kick(new Vector3(Random.Range(-1f, 1f), Random.Range(3f, 5f), Random.Range(-1f, -3f)),
			new Vector3(Random.Range(0f, 5f), Random.Range(0f, 5f), Random.Range(5f, 15f)));
	}

	public void Kick(Vector3 force, Vector3 torque)
	{
		Detach();
		KickOff(force, torque, _shape.shape);
	}

	public void Detach()
	{
		if (_isDetached)
		{
			return;
		}
		_isDetached = true;
		_isMoving = false;
		SetFire(false);
		if (_gameController != null)
		{
			_gameController.DetachObject(this);
		}
	}

	#region Events

	protected virtual void OnEnable()
	{
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
	}

	protected virtual void OnDisable()
	{
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
	}

	protected virtual void OnDestroy()
	{
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
	}

	#endregion
}
