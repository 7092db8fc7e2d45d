/*
 * A star that moves through a level on top of MoveableObject. Init links it to the controller's
 * iron edges and obstacles, and SetScale resizes the model, shadow and collision radius together.
 * Each logic update splits the frame into COLLIDE_ITERATION substeps that either follow a path or
 * move freely, bouncing off the boundary shape and, if allowed, off obstacles. _coreStatus gates
 * effects: Freeze and the change-out animation need Normal, and Kick runs once. Explode and Kick
 * detach the star, which also tells every registered StarAddOn, while ChangeTo replaces it with a
 * new star.
 */
using miraTo;
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using Image = UnityEngine.UI.Image;

public class Star : MoveableObject
{
	/// <summary>
	/// Substeps per logic update: a delta of 0.1 moves in steps of 0.02 between collision checks.
	/// </summary>
	protected const int COLLIDE_ITERATION = 5;

	protected StarType _type = StarType.Standard;
	protected StarStatus _coreStatus;
	protected float _scale = 1f;
	/// <summary>
	/// Collision radius: half of the larger side of the size, recomputed in UpdateSizes.
	/// </summary>
	protected float _radius;
	private List<StarAddOn> addOns;
	protected Animation animation;
	/// <summary>
	/// Authored local scale of the first part, captured in Awake; SetScale multiplies this rather
	/// than the current scale, so repeated calls don't compound.
	/// </summary>
	protected Vector3 _originalModelScale;
	/// <summary>
	/// Set once by Detach; later Detach calls return early.
	/// </summary>
	protected bool _isDetached;
	private bool _isDebugMode;
	private VectorLine _debugCircle;
	
	/// <summary>
	/// Lists taken from the controller in Init and read by obstacle collision, so Init must run
	/// before the first free-movement update.
	/// </summary>
	private List<IronEdge> ironEdges;
	private List<Obstacle> obstacles;

	[Header("Star Settings")]
	[SerializeField]
	protected MoveableRotateType rotateType;
	[SerializeField]
	[Space(10)]
	protected bool _sliceable;
	[SerializeField]
	protected bool _explodable = true;
	[SerializeField]
	protected bool _freezable = true;
	[SerializeField]
	protected bool _changableToBamboo = true;
	[SerializeField]
	protected bool _collidableWithObstacle = true;

	[Space(10)]
	[SerializeField]
	protected Vector3 _iceBlockSize = Vector3.one;
	[SerializeField]
	protected Vector3 _iceBlockOffset = Vector3.zero;

	[Header("Star Animations")]
	[SerializeField]
	protected AnimationClip changeInAnim;
	[SerializeField]
	protected AnimationClip changeOutAnim;
	
	public StarType type { get { return _type; } }
	public StarStatus coreStatus { get { return _coreStatus; } }
    public float radius { get { return _radius; } }
    public virtual float radiusForSlice { get { return _radius; } }
    public bool sliceable { get { return _sliceable; } }
    public bool explodable { get { return _explodable; } }
    public bool freezable { get { return _freezable; } }
    public bool changableToBamboo { get { return _changableToBamboo; } }
    public bool collidableWithObstacle { get { return _collidableWithObstacle; } }
    public bool isDetached { get { return _isDetached; } }
    
    public bool isDebugMode
    {
    	get { return _isDebugMode; }
    	set { DebugMode(value); }
    }
    
    
    protected override void Awake()
    {
    	base.Awake();
    	animation = GetComponent<Animation>();
    	
    	// The first part is treated as the model: its scale is stored here and later multiplied in
    	// SetScale.
    	_originalModelScale = _parts[0].transform.localScale;
    }
    
    public virtual void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, PathData pathData, bool changing, float scale)
    {
    	Init(controller, shape, parent, position, velocityAngle, 0f, rotateType, pathData, false);
    	
    	SetScale(scale);
    	
    	ironEdges = controller.ironEdges;
    	obstacles = controller.obstacles;
    	
    	// A star made by a change starts at half size and plays the change-out animation, staying
    	// Changing until OnChangeOutAnimDidFinish.
    	if (changing)
    	{
    		PlayChangeOutAnim();
    	}
    }
    
    public virtual void SetScale(float scale)
    {
    	// An unchanged scale returns early; since _scale starts at 1, a scale of 1 changes nothing
    	// here.
    	if (_scale == scale)
    	{
    		return;
    	}
    	
    	_scale = scale;
    	
    	_parts[0].transform.localScale = _originalModelScale * scale;
    	if (shadow != null)
    	{
    		shadow.transform.localScale = new Vector3(shadowScale * scale, shadowScale * scale, 1f);
    	}
    	UpdateSizes();
    }
    
    protected override void UpdateLogic(float delta)
    {
    	if (!_isMoving)
    	{
    		return;
    	}
    	
    	// Both branches advance in equal substeps; free movement updates rotation once with the
    	// full delta before stepping.
    	float deltaStep = delta / COLLIDE_ITERATION;
    	
    	if (path != null)
    	{
    		for (int i = 1; i <= COLLIDE_ITERATION; i++)
    		{
    			UpdatePositionByPath(deltaStep, false);
    		}
    	}
    	else
    	{
    		UpdateFreeMovementRotation(delta);
    		
    		bool isCollideEdge;
    		for (int i = 1; i <= COLLIDE_ITERATION; i++)
    		{
    			// Each substep writes straight into _position and _velocity, so the next substep
    			// starts from them; the edge flag is not used. Only the last substep checks the
    			// shape again after an obstacle push.
    			GetFreeMovementPositionAndVelocity(deltaStep, i == COLLIDE_ITERATION, out _position, out _velocity, out isCollideEdge);
    		}
    	}
    }
    
    /// <summary>
    /// Moves by velocity times delta, then resolves the boundary shape before obstacles. When
    /// called from UpdateLogic the out parameters are the fields themselves, so the obstacle step
    /// reflects the velocity the shape step just produced. With overrideShapeCollision set and an
    /// obstacle hit, the shape check runs again on the pushed position.
    /// </summary>
    public void GetFreeMovementPositionAndVelocity(float delta, bool overrideShapeCollision, out Vector3 newPosition, out Vector3 newVelocity, out bool isCollideEdge)
    {
    	Vector3 nextPosition = new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z);
    	bool shapeCollide = false;
    	bool overrideCollide = false;
    	shapeCollide = CollideWithShape(nextPosition, out newPosition, out newVelocity);
    	
    	if (_collidableWithObstacle)
    	{
    		bool obstacleCollide = CollideWithObstacle(newPosition, out newPosition, out newVelocity);
    		if (obstacleCollide && overrideShapeCollision)
    		{
    			overrideCollide = CollideWithShape(newPosition, out newPosition, out newVelocity);
    		}
    	}

    	isCollideEdge = shapeCollide || overrideCollide;
    }
    
    /// <summary>
    /// Pushes the position back by the intersection vector and reflects the velocity using its
    /// perpendicular; with a zero vector, position and velocity pass through unchanged.
    /// </summary>
    private bool CollideWithObstacle(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity)
    {
    	newPosition = position;
    	
    	Vector2 intersectionVector = GetObstacleIntersectionVector(position);
    	if (intersectionVector.x != 0 || intersectionVector.y != 0)
    	{
    		newPosition.x -= intersectionVector.x;
    		newPosition.y -= intersectionVector.y;
    		newVelocity = (Vector3)Math.ReflectVector(_velocity, Math.GetVectorPerpendicular(intersectionVector));
    		
    		return true;
    	}
    	else
    	{
    		newPosition.x = position.x;
    		newPosition.y = position.y;
    		newVelocity = _velocity;
    		return false;
    	}
    }

    
    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
    	Vector2 intersectionVector = Vector2.zero;
    	float distance = 0f;
    	
    	// A circle of _radius against the boundary shape's points; the flag is true here and false
    	// for obstacle shapes.
    	Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, _radius, ref distance, ref intersectionVector);
    	
    	return intersectionVector;
    }
    
    /// <summary>
    /// The same distance and vector go by ref through every call for iron edges and obstacles
    /// flagged obstacleForObject, so each call receives what earlier ones wrote; zero means no
    /// overlap was found.
    /// </summary>
    protected Vector2 GetObstacleIntersectionVector(Vector2 position)
    {
    	Vector2 intersectionVector = Vector2.zero;
    	float distance = 0f;
    	
    	foreach (IronEdge edge in ironEdges)
    	{
    		if (edge.obstacleForObject)
    		{
    			Math.CircleSegmentIntersectionVector(edge.shape.shapePoints, false, position, _radius, ref distance, ref intersectionVector);
    		}
    	}
    	
    	foreach (Obstacle obstacle in obstacles)
    	{
    		if (obstacle.obstacleForObject)
    		{
    			Math.CircleSegmentIntersectionVector(obstacle.shape.shapePoints, false, position, _radius, ref distance, ref intersectionVector);
    		}
    	}
    	
    	return intersectionVector;
    }
    
    public virtual void Explode()
    {
    	// Spawns the explosion prefab in the fx container at this star's position with a random
    	// spin and hands it this star through StarExplosionHelper; the star is then detached but
    	// not destroyed here.
    	GameObject go = _gameController.assetManager.GetGameObject("Star Explosion");
    	GameObject goClone = GameObject.Instantiate(go) as GameObject;
    	Transform goCloneT = goClone.transform;
    	goCloneT.parent = _boundaryShape.fxContainer;
    	
    	goCloneT.localPosition = position;
    	goCloneT.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));

    	StarExplosionHelper helper = goClone.GetComponent<StarExplosionHelper>();
    	helper.star = this;

    	_gameController.Shake(0.125f, 0.75f);
    	_soundManager.Play("Star Explode", 1f);
    	
    	Detach();
	}
    
    public virtual void Freeze()
    {
    	// Random duration between 10 and 20.
    	Freeze(UnityEngine.Random.Range(10f, 20f));
	}
    
    public virtual void Freeze(float duration)
    {
    	// Only a Normal star freezes; a changing, kicked or already frozen star is ignored.
    	if (_coreStatus != StarStatus.Normal)
    	{
    		return;
    	}
    	
    	_coreStatus = StarStatus.Freezed;
    	
    	GameObject go = _gameController.assetManager.GetGameObject("Ice Block");
    	GameObject game;
    	PowerUpIceBlock block;
    	game = GameObject.Instantiate(go) as GameObject;
    	block = game.GetComponent<PowerUpIceBlock>();
    	// Ice block offset and size scale with the star so the block matches its current size.
    	block.Init(this, duration, _iceBlockOffset * _scale, _iceBlockSize * _scale);
    	
    	if (shadow != null)
    	{
    		shadow.SetActive(false);
    	}
    }
    
    public virtual void OnFreezeDidFinish()
    {
    	// Ignored unless the star is still frozen, so a kicked star is not set back to Normal.
    	if (_coreStatus != StarStatus.Freezed)
    	{
    		return;
    	}
    	
    	_coreStatus = StarStatus.Normal;

    	if (shadow != null)
		{
			shadow.SetActive(true);
		}
	}

    
    public virtual void ChangeTo(StarType type)
    {
    	// The same type or a star mid-change is ignored.
    	if (this._type == type || _coreStatus == StarStatus.Changing)
    	{
    		return;
    	}
    	
    	Transform tf;
    	tf = (GameObject.Instantiate(_gameController.assetManager.GetGameObject("Bamboo Bonus Anim")) as GameObject).transform;
    	tf.parent = _boundaryShape.fxContainer;
		tf.localPosition = new Vector3(_position.x, _position.y, _position.z - 0.1f);
		tf.localRotation = Quaternion.identity;
		
		// Carries the heading into the new star: velocity (0, 1) gives 90 degrees.
		float angle = Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg;
		
    	Star newStar = _gameController.AddStar(type, (Vector2)_position, angle, null, true, 1f);
    	// Matches the old radius, limited to 72.5%–100% of the new star's own size: old radius 0.5
    	// and new radius 0.8 give 0.625, raised to 0.725.
    	newStar.SetScale(Mathf.Clamp(_radius / newStar.radius, 0.725f, 1f));

    	_gameController.RemoveStar(this);
    	_soundManager.Play("Star Bamboo Convert", 1f);
    }
    
    private void PlayChangeOutAnim()
    {
    	if (_coreStatus != StarStatus.Normal)
    	{
    		return;
    	}
    	
    	_coreStatus = StarStatus.Changing;
    	
    	// Inner speed factor drops to zero and is raised toward 1 by _SetInnerSpeedFactor.
    	_innerSpeedFactor = 0f;
    	_SetInnerSpeedFactor(1f, 2f);
    	
    	transform.localScale = Vector3.one * 0.5f;
    	animation.Play(changeOutAnim.name);
    }
    
    public void OnChangeOutAnimDidFinish()
    {
    	// Ends the Changing state set by PlayChangeOutAnim.
    	_coreStatus = StarStatus.Normal;
    }

    public virtual void SetColor(Color color, float time)
    {
    	foreach (GameObject go in _parts)
    	{
			// Each part's material colour is tweened under the game tween id with Update timing.
			HOTween.To(go.GetComponent<Renderer>().material, time, new TweenParms().IntId(Config.tweenIdGame)
				.Prop("color", color)
				.UpdateType(UpdateType.Update));
		}
	}
	
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		// A star is kicked at most once.
		if (_coreStatus == StarStatus.Kicked)
		{
			return;
		}
		_coreStatus = StarStatus.Kicked;

		Detach ();
		
		if (shadow != null)
		{
			shadow.SetActive(false);
		}
		
		GameObject part = null;
		GameObject target = null;

		// Part 0 is the model inside this object, so the whole star object is thrown with the
		// exact force. Every other part is unparented and thrown alone with force and torque
		// scaled by a random 1 to 1.25. Each thrown object gets a Rigidbody if it lacks one, plus
		// a Remover that points at its part.
		for (int i = 0; i < _parts.Length; i++)
		{
			part = _parts[i];
			
			Vector3 kickForce;
			Vector3 kickTorque;
			if (i > 0)
			{
				target = part;
				kickForce = force * UnityEngine.Random.Range(1f, 1.25f);
				kickTorque = torque * UnityEngine.Random.Range(1f, 1.25f);
			}
			else
			{
				target = this.gameObject;
				kickForce = force;
				kickTorque = torque;
			}
			
			target.transform.parent = null;
			Rigidbody rigid = target.GetComponent<Rigidbody>();
			if (rigid == null)
			{
				rigid = target.AddComponent<Rigidbody>();
			}
			
			rigid.AddForce(kickForce, ForceMode.Impulse);
			rigid.AddTorque(kickTorque, ForceMode.Impulse);
			
			Remover remover = target.AddComponent<Remover>();
			remover.model = part;
		}
		
		this.enabled = false;
	}
	
	public virtual void Detach()
	{
		if (_isDetached)
		{
			return;
		}
		_isDetached = true;
		// Stops movement, tells the controller, then lets each add-on react.
		_isMoving = false;
		_gameController.DetachObject(this);
		
		if (addOns != null)
		{
			addOns.ForEach(a => a.OnStarDetached());
		}
	}
	
	public void AddAddOn(StarAddOn addOn)
	{
		if (addOns == null)
		{
			addOns = new List<StarAddOn>();
		}
		addOns.Add(addOn);
	}


	public void RemoveAddOn(StarAddOn addOn)
	{
		addOns.Remove(addOn);
	}


	
	public override void UpdateSizes()
	{
		base.UpdateSizes();
		
		Vector2 halfSize = _size / 2f;
		// A 1.2 by 0.8 size gives radius 0.6.
		_radius = Mathf.Max(halfSize.x, halfSize.y);
		
		// Redraws the debug circle so it follows the new radius.
		if (_isDebugMode)
		{
			RemoveDebugCircle();
			DrawDebugCircle(_radius);
		}
	}
	
	public void DebugMode(bool enable)
	{
		if (_isDebugMode == enable)
		{
			return;
		}
		else 
		{
			if (enable)
			{
				DrawDebugCircle(_radius);
			}
			else
			{
				RemoveDebugCircle();
			}
			
			_isDebugMode = enable;
		}
	}
	
	private void DrawDebugCircle(float radius)
	{
		// Nothing is drawn while the star has no parent; the next UpdateSizes tries again.
		if (transform.parent == null)
		{
			return;
		}
		
		// Both lines are built once and parented under the star, the red centre marker under the
		// green circle, so destroying the circle's object also removes the marker.
		if (_debugCircle == null)
		{
			Vector3[] points = new Vector3[24];
			_debugCircle = new VectorLine("_debug", points, Color.green, null, 1f, LineType.Continuous);
			
			Transform ownerTf = _debugCircle.vectorObject.transform;
			ownerTf.parent = transform;
			_debugCircle.layer = gameObject.layer;
			
			Vector3[] centerPoints = new Vector3[9];
			VectorLine centerLine = new VectorLine("_debug_center", centerPoints, Color.red, null, 3f, LineType.Continuous);
			centerLine.vectorObject.transform.parent = ownerTf;
			centerLine.layer = _debugCircle.layer;
			centerLine.MakeCircle(position, 0.03f);
			centerLine.Draw3DAuto();
		}
		Vector3 scale = transform.localScale;
		// The radius is multiplied by the mean of the x and y local scale.
		_debugCircle.MakeCircle(position, radius * ((scale.x + scale.y) * 0.5f));
		_debugCircle.Draw3DAuto();
	}
	
	private void RemoveDebugCircle()
	{
		if (_debugCircle != null)
		{
			Destroy(_debugCircle.vectorObject);
		}
		_debugCircle = null;
	}
}
