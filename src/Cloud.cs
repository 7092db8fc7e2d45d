using UnityEngine;
using miraTo;
using GameOptions;

public class Cloud : MonoBehaviour {
	#region delegate methods
	/// <summary>
	/// custon assest of clouds
	/// </summary>
	public struct CloudSettings {
		public bool removeAtEndOfLevel;

		public float speed;
		public float slowDownSpeed;

		public float minAppearTime;
		public float maxAppearTime;

		public float minReappearTime;
		public float maxReappearTime;

		public float minAfterWindAppearTime;
		public float maxAfterWindAppearTime;

		public float cloudsBaseScale;
		public float maxCloudScale;
		public float minCloudScale;

		public float motherCloudAlpha;
		public float minChildCloudAlpha;
		public float maxChildCloudAlpha;
	}
	#endregion	// delegate methods



	#region public properites
	[System.NonSerialized]
	public int parallax;	// negative for farther objects, positive for closer objects
	[System.NonSerialized]
	public float speed;
	[System.NonSerialized]
	public float speedFactor = 1;
	[System.NonSerialized]
	public Clouds clounds;
	#endregion	// public properites



	#region private properties
	private float vx;
	private Direction direction;
	private Camera cam;
	private Renderer renderer;

	private bool isDissipating;

	private bool _isEnterScreen;
	private bool _isExitScreen;

	private Vector3 size2 = Vector3.zero;
	#endregion private properites



	#region get/set methods
	public bool isEnterScreen {
		get {
			return _isEnterScreen;
		}
	}
	public bool isExitScreen {
		get {
			return _isExitScreen;
		}
	}
	#endregion	// get/set methods



	#region overriden loop methods
	private void Awake () {
		renderer = GetComponent<Renderer>();
	}
	private void Start () {
		cam = GameController.cameraPerspective;
		size2 = renderer.bounds.size * 0.5f;
	}
	#endregion	// overriden loop methods



	#region public methods
	public void Move (Direction aDirection) {
		direction = aDirection;
		vx = (direction == Direction.Reverse ? -speed : speed);
		this.enabled = true;
	}


	/// <param name="changeDirection">True if you need a wind going to the left side</param>
	public bool Dissipate (bool changeDirection) {
		if(isDissipating)
			return false;

		isDissipating = true;

		if(changeDirection)
			direction = (direction == Direction.Normal ? Direction.Reverse : Direction.Normal);

		return true;
	}

	
	private void Update () {
		float dt = Time.deltaTime;

		// direction to the right
		if(direction == Direction.Normal) {
			// check if it enters the screen from left side
			if(!_isEnterScreen && cam.WorldToScreenPoint(transform.position + size2).x > 0)
				OnEnterScreen();
			// check if it exits the screen on the right side
			else if(!_isExitScreen) {
				if(cam.WorldToScreenPoint(transform.position - size2).x > Screen.width + 50)
					OnExitScreen();
			}
		}
		else {
			// check if it enters the screen from right side
			if(!_isEnterScreen && cam.WorldToScreenPoint(transform.position - size2).x < Screen.width)
				OnEnterScreen();
			// check if it exits the screen on the left side
			else if(!_isExitScreen) {
				if(cam.WorldToScreenPoint(transform.position + size2).x < -50)
					OnExitScreen();
			}
		}

		if(!_isExitScreen) {
			// increase the clouds speed if wind is dissipating
			if(isDissipating) {
				if(direction == Direction.Normal) {
					if(vx < speed * 10)
						vx += speed * 0.075f;
				}
				else {
					if(vx > -speed * 10)
						vx -= speed * 0.075f;
				}
			}

			transform.Translate(new Vector3(vx * speedFactor * dt, 0, 0));
		}
	}

	private void OnEnterScreen () {
		_isEnterScreen = true;
		clounds.OnCloudEnterScreen(this);
	}

	private void OnExitScreen () {
		_isExitScreen = true;
		clounds.OnCloudExitScreen(this);
	}
	#endregion	// public methods
}
