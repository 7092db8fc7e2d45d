/*
 * Schedules cloud groups across the level. A timer in Update counts up to a random appearance
 * time, then AddClouds spawns a Clouds prefab just off one screen edge and sends it across. When
 * the group reports leaving the screen, it is destroyed and the next appearance is scheduled from
 * one of two ranges, depending on whether dragon breath dissipated it. Dragon breath, game reset
 * and tutorial completion arrive as EventManager events. In tutorial mode the first group appears
 * after a fixed 3 s.
 */
using UnityEngine;
using miraTo;
using GameOptions;

public class CloudController : MonoBehaviour {
	#region public properites
	public GameController gameController {
		get {
			return _gameController;
		}
	}
	public Clouds clouds {
		get {
			return _clouds;
		}
	}
	#endregion	// public properites



	const float cloudZ = -1.5f;



	#region private properties
	private GameController _gameController;
	private BoundaryShape _boundaryShape;
	private Clouds _clouds;
	private Camera cam;
	private float time;
	private float appearTime;
	private bool isPlaying;
	private bool isDissipated;
	private Cloud.CloudSettings cloudSettings;

	// tutorial
	private bool isTutorialModeEnabled;
	#endregion	// private properties



	#region public methods
	public void Init (GameController gameController, BoundaryShape boundryShape) {
		_gameController = gameController;
		_boundaryShape = boundryShape;

		DataManager dataManager = DataManager.Instance;
		// Tutorial mode applies only while the cloud tutorial is incomplete and the dragon breath
		// booster is already unlocked.
		isTutorialModeEnabled = !dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_CLOUD) && dataManager.IsBoosterUnlocked(BoosterType.DragonBreath);
	}
	#endregion	// public methods



	#region overriden loop methods
	private void Start () {
		cloudSettings = DataManager.Instance.cloudSettings;
		_boundaryShape = _gameController.boundaryShape;	// the level's shape is made after Init was called

		cam = GameController.cameraPerspective;

		// first appearence-time
		ShowClouds(GetFirstAppearTime());
	}


	private void Update () {
		if(!isPlaying)
			return;

		time += Time.deltaTime;

		if(appearTime <= time) {
			AddClouds();
			// Setting isPlaying to false stops the timer until ShowClouds runs again from
			// OnCloudsExit or Restart.
			isDissipated = false;
			isPlaying = false;
		}
	}
	#endregion	// overriden loop methods



	#region private methods
	private void AddClouds () {
		GameObject prefab = _gameController.assetManager.GetGameObject("Clouds");
		GameObject cloudsObject = (GameObject)GameController.Instantiate(prefab);
		_clouds = cloudsObject.GetComponent<Clouds>();
		_clouds.Init(_gameController, this, cloudSettings);

		if(isTutorialModeEnabled)
			_clouds.isTutorialModeEnabled = true;

		// The wind direction is a coin flip: Random.Range with int arguments returns 0 or 1.
		Direction windDirection = ((Random.Range(0, 2) == 0) ? Direction.Normal : Direction.Reverse);
		Bounds bounds = _boundaryShape.bounds;
		float boundsH = bounds.size.y;
		Vector3 boundsCenter = bounds.center;
		float cloudsH = Mathf.Abs(_clouds.sizeMax.y - _clouds.sizeMin.y);
		
		Vector3 pos;
		pos.x = boundsCenter.x;
		pos.z = _boundaryShape.frontZ;

		// pos.y depends clouds height
		if(boundsH > cloudsH) {
			// The group is placed so it fits vertically inside the shape bounds. Bounds 6 high and
			// clouds 2 high give a range of 4, so y falls between center + 2 and center - 2.
			float yRange = boundsH - cloudsH;
			pos.y = (boundsCenter.y + yRange / 2f) - Random.Range(0, yRange);
		}
		else {
			pos.y = boundsCenter.y;
		}

		Vector3 screenPos = cam.WorldToScreenPoint(pos);
		// Starts 50 pixels beyond the left edge for rightward wind, or beyond the right edge
		// otherwise, which matches the 50-pixel exit margin checked in Cloud.Update.
		screenPos.x = ((windDirection == Direction.Normal) ? -50 : Screen.width + 50);
		screenPos.z = (cloudZ - cam.transform.position.z);	// clouds fixed z value
		Vector3 worldCloudsPos = cam.ScreenToWorldPoint(screenPos);
		worldCloudsPos.x -= (windDirection == Direction.Normal ? _clouds.sizeMax.x : _clouds.sizeMin.x);

		_clouds.Move(worldCloudsPos, windDirection);
	}


	private void RemoveClouds () {
		if(_clouds == null)
			return;
		
		Destroy(_clouds.gameObject);
		_clouds = null;
	}


	private void ShowClouds (float inSecond) {
		isPlaying = true;
		appearTime = inSecond;
		time = 0;
	}
	#endregion	// private methods



	#region event handler methods
	public void OnCloudsEnter () {
		EventManager.CloudEnterScreen();
	}
	public void OnCloudsExit () {
		EventManager.CloudExitScreen();

		// isDissipated is cleared only when the next group spawns, so it still describes the group
		// that just left.
		RemoveClouds();

		// if the clouds hasn't dissipated
		if(!isDissipated)
			ShowClouds(Random.Range(cloudSettings.minReappearTime, cloudSettings.maxReappearTime));
		else
			ShowClouds(Random.Range(cloudSettings.minAfterWindAppearTime, cloudSettings.maxAfterWindAppearTime));
	}
	
	private void Dissipate (Direction windDirection) {
		if(_clouds == null || isDissipated)
			return;

		// if processing can be completed
		isDissipated = _clouds.Dissipate(windDirection);
	}

	private void Reset () {
		// Without removeAtEndOfLevel, the current group keeps drifting through a reset and the
		// schedule is left untouched.
		if(cloudSettings.removeAtEndOfLevel)
			Restart();
	}
	#endregion	// event handler methods



	#region event listener methods
	private float GetFirstAppearTime () {
		return isTutorialModeEnabled ? 3 : Random.Range(cloudSettings.minAppearTime, cloudSettings.maxAppearTime);
	}
	#endregion	// event listener methods



	#region event manager methods
	public void Restart () {
		RemoveClouds();
		ShowClouds(GetFirstAppearTime());
	}
	#endregion	// event manager methods



	#region event receiver methods
	private void OnDragonBreathPowerUpUsed (Direction windDirection) {
		Dissipate(windDirection);

		if(isTutorialModeEnabled == false)
			AchievementManager.DragonBreathUsed(true);
	}

	private void OnTutorialComplete (string tutorialName) {
		if(tutorialName == Tutorial.TUTORIAL_CLOUD) {
			isTutorialModeEnabled = false;

			if(_clouds != null)
				_clouds.isTutorialModeEnabled = false;
		}
	}
	#endregion	// event receiver methods



	#region Event Listeners
	/// <summary>
	/// Handlers are registered only here, while both OnDisable and OnDestroy unregister them;
	/// removing a handler that is not attached leaves a C# event unchanged.
	/// </summary>
	private void OnEnable () {
		// dragon breath event
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;

		// reset event
		EventManager.OnGameReset += Reset;
		
		// tutorial event
		EventManager.OnTutorialComplete += OnTutorialComplete;
	}
	private void OnDisable () {
		UnregisterEvents();
	}
	private void OnDestroy () {
		UnregisterEvents();
	}
	private void UnregisterEvents () {
		// dragon breath event
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;

		// reset event
		EventManager.OnGameReset -= Reset;

		// tutorial event
		EventManager.OnTutorialComplete -= OnTutorialComplete;
	}
	#endregion	// Event Listeners
}
