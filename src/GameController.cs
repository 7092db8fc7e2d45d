/*
 * Runs one level of a shape-slicing game. It builds the background, boundary shape, stars and
 * hazards from level data, turns finger drags into segments on the shape plane, and cuts pieces
 * off the shape while tracking remaining area, slash count, boss damage and score. SetLevel builds
 * everything frozen at speed zero. StartGame then passes through booster-unlock, tutorial or
 * pre-booster steps to SetGameAsPlayable, which enables touches. Touch handlers feed HandleTouch,
 * CheckSlices, UpdateIntersections, SliceShape and CreateSlices, while Update keeps re-testing the
 * latest segment against moving hazards. Hits reach PlayerCollided, which spends a shield, offers
 * save-me or fails the level; failure leads through a refresh animation to Reset and ReStartGame.
 */
using Ixtefen;
using Ixtefen.Tweens;
using miraTo;
using Holoville.HOTween;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Math = miraTo.Math;

public class GameController : MonoBehaviour 
{
	// Constants
	private const float ORIGINAL_FIXED_DELTA = 0.016f;
	/// <summary>
	/// This is the normal time scale. Assigning it to gameSpeed is how Awake, Reset, ReStartGame
	/// and OnDestroy bring time back to normal.
	/// </summary>
	private const float ORIGINAL_TIME_SCALE = 1f;
	/// <summary>
	/// This is the number of seconds a slash may last, counted from its first crossing of the shape
	/// outline. Update and SliceShape cancel the slash once sliceTime reaches this value, unless a
	/// tutorial is running.
	/// </summary>
	private const float sliceTimeOutDuration = 1f;
	/// <summary>
	/// PlayerCollided skips the damage path for this many seconds after a shield is used. As a
	/// result, one drag through several hazards costs only one shield, although the slice is still
	/// interrupted.
	/// </summary>
	private const float safeTimeAfterShieldUsage = 0.5f;
	
	// Public Variables
	public SlashTrail slashTrail;
	public ParticleSystem slashParticles;
	public Transform controllerContainer;
	public EnergyButton energyButton;
	public Transform fxContainer;
	public Transform hudContainer;
	public GameObject bambooBarPrefab;
	public GameObject bambooSlashCounterPrefab;
	public GameObject bossBarPrefab;
	public GameObject bossStagePrefab;
	public GameObject bossSlashCounterPrefab;
	public bool isDebugMode;
	/// <summary>
	/// These are filled in Awake. The perspective camera projects touches onto the shape plane and
	/// places slash effects, so touch handling depends on a camera tagged PerspectiveCamera being
	/// present.
	/// </summary>
	[NonSerialized] public static Camera cameraOrthographic;
	[NonSerialized] public static Camera cameraPerspective;
	
	// Status
	private GameStatus _status;
	private GameMode _gameMode;
	private bool _isPaused;
	/// <summary>
	/// Every Pause call adds one, even while already paused. Resume only unpauses when the count
	/// returns to zero, so every caller that pauses must resume once.
	/// </summary>
	private int _pauseRetainCount;
	
	// Manager, Controller and Helper Objects
	private DataManager dataManager;
	private GSManager gsManager;
	private GameBackground _bg;
	private BoundaryShape _boundaryShape;
	private SlashLineController slashLineCtrl;
	private PowerUpController _powerUpCtrl;
	private BoosterController _boosterCtrl;
	private BonusController bonusCtrl;
	private CloudController cloudCtrl;
	private EasyTouch easyTouch;
	private Boss boss;
	private Combo combo;
	private GameBoard _gameBoard;
	private GameSoundManager _soundManager;
	private MusicManager _musicManager;
	private SlashSoundHelper slashSoundHelper;
	private TutorialManager _tutorialManager;
	private AssetManager _assetManager;
	// UI
	private BambooBar bambooBar;
	private Transform bossStage;
	private SliceBar bossBar;
	private SlashCounter slashCounter;
	private StarBar _starBar;
	// Popup
	private PopupController popupCtrl;
	// Stats
	private LevelStats _levelStats;
	// Basic Arrays
	private List<Star> _stars;
	/// <summary>
	/// This scratch list is refilled for each cut in CreateSlices with the sliceable stars lying on
	/// the cut line. SliceObjectsOnShape then cuts them, and each entry is cast to BambooStar when
	/// added.
	/// </summary>
	private List<BambooStar> tmpStarsToSlice;
	/// <summary>
	/// Also refilled per cut in CreateSlices. It holds frozen, freezable stars so
	/// SliceObjectsOnShape can knock out the ones that land in the removed piece; it is exposed
	/// through freezedStars.
	/// </summary>
	private List<Star> _freezedStars;
	private List<Obstacle> _obstacles;
	private List<IronEdge> _ironEdges;
	private List<ElectricPod> _electricPods;
	private List<Flamethrower> _flamethrowers;
	private List<WindBlade> _windBlades;
	// CheckSlices
	private List<IntersectionPoint> intersections = new List<IntersectionPoint>(25);
	private List<IntersectionPoint> intersections1 = new List<IntersectionPoint>(10);
	private List<IntersectionPoint> intersections2 = new List<IntersectionPoint>(10);
	// Level
	private string _levelSetName = Level.mainLevelSetName;
	private InGameItem energyItem;
	/// <summary>
	/// Counts failures left before one energy item is consumed. GameOver decrements it, and Start
	/// and HardReset refill it from energySettings.inLevelEnergyUnit.
	/// </summary>
	private int _remainingFailCountForEnergy;
	private LevelData _levelData;
	private SlashType _slashType;
	private SlashType defaultSlashType;
	private LevelMode _levelMode;
	private int _level;
	// Touch & Slice
	private Vector2 touchPosition = Vector2.zero;
	private Vector2 lastTouchPosition = Vector2.zero;
	private Vector2 shapeTouchPosition = Vector2.zero;
	private Vector2 lastShapeTouchPosition = Vector2.zero;
	/// <summary>
	/// Stores the last point where the drag crossed the shape outline, carried from frame to frame
	/// so a cut can span several touch samples. IntersectionPoint.zero means no open crossing;
	/// callers test x and y against 0 to detect that.
	/// </summary>
	private IntersectionPoint lastIntersection = IntersectionPoint.zero;
	/// <summary>
	/// Seconds since firstIntersectionTime, recomputed in Update and SliceShape.
	/// </summary>
	private float sliceTime;
	/// <summary>
	/// A value from minSlicePower to 1, set in SliceShape from drag speed. It scales the force and
	/// torque of removed pieces and the hit effects.
	/// </summary>
	private float slicePower;
	/// <summary>
	/// Set by Time.time at the first outline crossing of a slash, and it starts the
	/// sliceTimeOutDuration window. ClearCurrentSliceVariables sets it back to zero.
	/// </summary>
	private float firstIntersectionTime;
	/// <summary>
	/// Stays true while a slash is open. Update uses it to keep testing the latest segment every
	/// frame, because hazards keep moving even when the finger does not.
	/// </summary>
	private bool firstIntOccured;
	/// <summary>
	/// Updated in HandleTouch. When it is false, CheckSlices drops the open crossing, so leaving
	/// the shape ends the current slash.
	/// </summary>
	private bool isTouchInsideShape;
	/// <summary>
	/// Copy of EasyTouch's camera list taken in Start. OnPopupLayerInvisible restores it after a
	/// popup layer has replaced the list with the main camera.
	/// </summary>
	private List<ECamera> defaultTouchCameras = new List<ECamera>(3);
	/// <summary>
	/// SliceShape maps drag speed into slicePower with these two fields. The power is minSlicePower
	/// plus clamp(speed / slicePowerUnitSpeed, 0, 1) times (1 - minSlicePower). With the defaults,
	/// a speed of 50 gives 0.2 + 0.5 * 0.8 = 0.6.
	/// </summary>
	public float minSlicePower = 0.2f;
	public float slicePowerUnitSpeed = 100f;
	/// <summary>
	/// A one-element array reused for each cut. It carries the slice plane into
	/// BoundaryShape.CreateSlice and into BambooStar.Slice.
	/// </summary>
	private Plane[] tmpSlicePlanes = new Plane[1];
	/// <summary>
	/// When set, each removed piece's collider is turned off for disableColliderForDuration seconds
	/// right after the cut.
	/// </summary>
	public bool disableColliderWhenSlice = true;
	public float disableColliderForDuration = 0.25f;
	/// <summary>
	/// Bounds used by RemovedShapeForce. The x force is clamped to this range before power is
	/// applied, and the min/max vectors are interpolated by the cut angle and power.
	/// </summary>
	public float sliceForceRangeXmin = -150f;
	public float sliceForceRangeXmax =  150f;
	public Vector3 sliceForceMin = new Vector3(0f, 100f, -25f);
	public Vector3 sliceForceMax = new Vector3(250f, 350f, -100f);
	public Vector3 sliceTorqueMin = new Vector3(0f, 0f, 0f);
	public Vector3 sliceTorqueMax = new Vector3(50f, 75f, 75f);
	/// <summary>
	/// Time.time of the last shield use. PlayerCollided compares against it using
	/// safeTimeAfterShieldUsage.
	/// </summary>
	private float lastShieldUseTime;
	// Power Ups
	private float _targetPercent;
	/// <summary>
	/// Fraction of the original shape area still left, from 1 down toward 0. CreateSlices copies it
	/// from the shape's areaPercentage after every cut.
	/// </summary>
	private float _shapePercent;
	private int targetSlashCount;
	/// <summary>
	/// Decremented once per OnShapeSliced call when a slash limit exists. Reaching 0 without
	/// completing the level opens the extra-slash popup.
	/// </summary>
	private int _remainingSlashCount;
	/// <summary>
	/// Ranges from 0 to 2 and is set by SetBossBooster from the scene argument "boss_booster". It
	/// picks the slash type and the damage multiplier _bossBoosterPower.
	/// </summary>
	private int _bossBoosterLevel;
	private float _bossBoosterPower;
	/// <summary>
	/// Counts boss-mode failures since the helper popup last showed. LevelFailed compares it with
	/// bossFightFailCountToShow and resets it when the popup is shown.
	/// </summary>
	private int bossFightFailCountForHelper;
	/// <summary>
	/// Counts how many times the boss-booster helper popup has appeared this session. When
	/// maxPromptCount is not zero, the popup stops appearing at that cap.
	/// </summary>
	private int bossBoosterHelperPromptCount;
	// Tutorial
	private bool _touchesEnabled;
	private NewScoreKeeper _scoreKeeper;
	private bool _isTutorialEnabled;
	/// <summary>
	/// Set when a booster tutorial is queued in StartGameWithUnlockBoosterCheck. The next
	/// OnPopupLayerInvisible then resumes the game without re-enabling interaction and clears the
	/// flag.
	/// </summary>
	private bool _keepInteractionDisabledAfterPopupInvisible;
	// Speed
	private float _gameSpeed;
	/// <summary>
	/// Pause stores the speed here before forcing it to 0, and Resume puts it back. A speed tween
	/// in progress during the pause is therefore restored at its paused value.
	/// </summary>
	private float oldGameSpeed;
	// Accelerometer
	private float ax;
	public float accelerationLimit = 0.5f;
	public float accelerometerFilteringFactor = 0.3f;
	// Shape Manipulation Helper
	private bool _isLevelHasPlayed;
	/// <summary>
	/// Set when pre-boosters were used at start. OnPowerUpShowEnd then makes the game playable once
	/// their show finishes, instead of the fixed half-second delay.
	/// </summary>
	private bool isGameWaitPreBoostersForStart;	
	/// <summary>
	/// The booster unlocked on this level, or None. SetLevel fills it, StartGame shows its unlock
	/// popup, and StartGameWithUnlockBoosterCheck clears it.
	/// </summary>
	private BoosterType newUnlockedBooster = BoosterType.None;
	/// <summary>
	/// Stops a second helper popup (extra slash, save-me, extra energy) from being queued while one
	/// is pending. OnPopupLayerInvisible clears it.
	/// </summary>
	private bool isHelperPopupOpen;
	// Events
	private int _explodableStarCount;
	/// <summary>
	/// Iron edges plus Iron and FlatIron obstacles, recomputed by UpdateIronObjectCount.
	/// </summary>
	private int _ironObjectCount;
	private Color32 slashParticleColor1;
	private Color32 slashParticleColor2;
	/// <summary>
	/// True while a level-fail interstitial is showing. OnApplicationPause then neither opens the
	/// pause popup nor sends statistics.
	/// </summary>
	private bool isAdOpen;
	/// <summary>
	/// Dirty flags set by the add, remove and detach methods, so that many changes within one frame
	/// cause a single recount in LateUpdate.
	/// </summary>
	private bool willUpdateStarCount;
	private bool willUpdateIronEdgeCount;
	private bool willUpdateObstacleCount;
	// Cache
	private float shapeFrontZ;
	private float slashLineZ;
	/// <summary>
	/// The distance from the perspective camera at which slash trail points are unprojected, taken
	/// from the shape's distanceFromCamera.
	/// </summary>
	private float slashFxDistanceFromCamera;
	private CameraFade cameraFade;

	public GameStatus status { get { return _status; } }
	public GameMode gameMode { get { return _gameMode; } }
	public string levelSetName { get { return _levelSetName; } }
	public LevelMode levelMode { get { return _levelMode; } }
	public bool isPaused { get { return _isPaused; } }
	public bool isLevelHasPlayed { get { return _isLevelHasPlayed; } }
	public int remainingFailCountForEnergy { get { return _remainingFailCountForEnergy; } }
	public int level { get { return _level; } }
	public List<Star> stars { get { return _stars; } }
	public List<Obstacle> obstacles { get { return _obstacles; } }
	public List<IronEdge> ironEdges { get { return _ironEdges; } }
	public List<ElectricPod> electricPods { get { return _electricPods; } }
	public List<Flamethrower> flamethrowers { get { return _flamethrowers; } }
	public List<WindBlade> windBlades { get { return _windBlades; } }
	public GameBackground gameBackground { get { return _bg; } }
	public BoundaryShape boundaryShape { get { return _boundaryShape; } }
	public AssetManager assetManager { get { return _assetManager; } }
	public List<Star> freezedStars { get { return _freezedStars; } }
	public int explodableStarCount { get { return _explodableStarCount; } }
	public int ironObjectCount { get { return _ironObjectCount; } }
	public float bossBoosterPower { get { return _bossBoosterPower; } }
	public SlashType slashType { get { return _slashType; } }
	public GameBoard gameBoard { get { return _gameBoard; } }
	public LevelStats levelStats { get { return _levelStats; } }
	public LevelData levelData { get { return _levelData; } }
	// Percentage Properties
	public float shapePercent { get { return _shapePercent; } }
	public float targetPercent { get { return _targetPercent; } }
	/// <summary>
	/// In Standard mode this is the area still to remove: with shape 0.7 and target 0.4 it gives
	/// 0.3. In Boss mode it is the fraction of the boss's hit points left. SaveMe.ShouldOffer reads
	/// it.
	/// </summary>
	public float leftPercent { 
		get { return gameMode == GameMode.Standard ? _shapePercent - _targetPercent : boss.hitPoint / boss.originalHitPoint; }
	}
	// Controllers
	public PowerUpController powerUpContoller { get { return _powerUpCtrl; } }
	public BoosterController boosterController { get { return _boosterCtrl; } }
	public GameSoundManager soundManager { get { return _soundManager; } }
	public MusicManager musicManager { get { return _musicManager; } }
	public TutorialManager tutorialManager { get { return _tutorialManager; } }
	/// <summary>
	/// Always returns false. The game logic in this class reads the private _isTutorialEnabled
	/// directly rather than this property.
	/// </summary>
	public bool isTutorialEnabled { get { return false; } }
	public NewScoreKeeper scoreKeeper { get { return _scoreKeeper; } }
	// Game Speed
	public float gameSpeed { 
		get { return _gameSpeed; } 
		set { SetGameSpeed(value); }
	}
	// Accessors
	public ShapeColliderType boundaryShapeCollider { 
		get { return BoundaryShape.shapeColliderType; }
		set { BoundaryShape.shapeColliderType = value; }
	}
	public ShapeColliderType boundaryRemovedShapeCollider { 
		get { return BoundaryShape.removedShapeColliderType; }
		set { BoundaryShape.removedShapeColliderType = value; }
	}
	
	/// <summary>
	/// Sets the status and restores normal time before other scripts run. _gameSpeed starts at 0,
	/// so the assignment to 1 is not skipped by SetGameSpeed's equality check. Stores the first
	/// camera tagged PerspectiveCamera and the main camera in the static fields.
	/// </summary>
	void Awake()
	{
		_status = GameStatus.Initializing;
		// Resetting the time scale
		gameSpeed = ORIGINAL_TIME_SCALE;
		// Getting cameras
		foreach(Camera cam in Camera.allCameras) {
			if(cam.tag == "PerspectiveCamera") {
				cameraPerspective = cam;
				break;
			}
		}
		cameraOrthographic = Camera.main;
	}
	
	/// <summary>
	/// The order of steps matters here. Controllers are found first because SetLevel uses them;
	/// touch cameras are copied before any popup swaps them; the level is built and interaction
	/// disabled before StartGame begins the start sequence.
	/// </summary>
	void Start () 
	{
		// Initialize lists
		tmpStarsToSlice = new List<BambooStar>(10);
		// Must exist before SetLevel, because later cuts clear and fill it.
		_freezedStars = new List<Star>(10);
		// Get data manager instace
		dataManager = DataManager.Instance;
		// Get controllers
		gsManager = GSManager.Instance;
		_powerUpCtrl = (PowerUpController)FindObjectOfType(typeof(PowerUpController));
		_boosterCtrl = (BoosterController)FindObjectOfType(typeof(BoosterController));
		bonusCtrl = (BonusController)FindObjectOfType(typeof(BonusController));
		slashLineCtrl = (SlashLineController)FindObjectOfType(typeof(SlashLineController));
		cameraFade = Camera.main.GetComponent<CameraFade>();
		easyTouch = (EasyTouch)FindObjectOfType(typeof(EasyTouch));
		_assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
		combo = (Combo)FindObjectOfType(typeof(Combo));
		_gameBoard = (GameBoard)FindObjectOfType(typeof(GameBoard));
		_soundManager = (GameSoundManager)FindObjectOfType(typeof(GameSoundManager));
		_musicManager = (MusicManager)FindObjectOfType(typeof(MusicManager));
		slashSoundHelper = new SlashSoundHelper(_soundManager);
		_tutorialManager = (TutorialManager)FindObjectOfType(typeof(TutorialManager));
		_starBar = (StarBar)FindObjectOfType(typeof(StarBar));
		popupCtrl = (PopupController)FindObjectOfType(typeof(PopupController));
		// Create array
		_stars = new List<Star>();
		_obstacles = new List<Obstacle>();
		_ironEdges = new List<IronEdge>();
		_electricPods = new List<ElectricPod>();
		_flamethrowers = new List<Flamethrower>();
		_windBlades = new List<WindBlade>();
		// Create energy
		energyItem = dataManager.energyItem;
		// The in-level fail counter starts at the configured unit, and the energy button shows it
		// from the start.
		_remainingFailCountForEnergy = dataManager.energySettings.inLevelEnergyUnit;
		energyButton.Init(_remainingFailCountForEnergy);
		// Caching touch cameras and clearing it
		foreach(ECamera cam in easyTouch.touchCameras) {
			// Keeps the original touch cameras so OnPopupLayerInvisible can restore them after
			// popups route touches to the main camera only.
			defaultTouchCameras.Add(cam);
		}

		// Scene arguments come from SceneController. When none are present, level 299 is used.
		Hashtable sceneParams = SceneController.GetSceneArguments();
		if(sceneParams != null) {
			// Unboxing throws if the "level" key is missing or does not hold an int.
			_level = (int)sceneParams["level"];
		}
		else {
			_level = 299;
		}
		_levelSetName = dataManager.currentLevelSetName;
		_levelMode = dataManager.currentLevelMode;
		// LevelStats is created before combo and SetLevel, because both use it for statistics
		// during setup.
		_levelStats = new LevelStats(_levelSetName, _levelMode, _level);
		combo.Init(_soundManager, _levelStats);
		_gameBoard.Init(this);
		_tutorialManager.Init(this);
		// Builds the whole level. Every moving object ends at speed factor 0 until
		// StartGameWithPreboosterCheck or a tutorial unfreezes them.
		SetLevel();
		// Touches stay off until SetGameAsPlayable, so drags during popups and intro delays are
		// ignored.
		SetInteractionEnabled(false);
		// Start Game
		StartGame();
		// Analytics
		gsManager.DidStartLevel(_levelSetName, _levelMode, _level);
		// Events
		EventManager.GameReady();
	}
	
	/// <summary>
	/// Runs per frame only while not paused. It updates tilt, level stats and, while a slash is
	/// open, re-tests the last segment against hazards that may have moved into it.
	/// </summary>
	void Update()
	{
		if(_isPaused) {
			return;
		}
		
		// The frame time is scaled by Time.timeScale, so level stats advance more slowly during
		// speed changes.
		float dT = Time.deltaTime;
		// Accelerometer
		float oldAx = ax;
		// Exponential smoothing of tilt. With factor 0.3, limit 0.5, a previous ax of 0 and a raw
		// input of 1.0, the input clamps to 0.5 and ax becomes 0.15. The rate passed to Rotate and
		// Pan is then 0.15 / 0.5 = 0.3.
		ax = Mathf.Clamp(Input.acceleration.x, -accelerationLimit, accelerationLimit) * accelerometerFilteringFactor 
			+ (1f - accelerometerFilteringFactor) * ax;
		// Exact float comparison. Shape rotation and background pan are skipped only when the
		// filtered value did not change at all.
		if(oldAx != ax) {
			float accelerationRate = ax / accelerationLimit;
			boundaryShape.Rotate(accelerationRate);
			_bg.Pan(accelerationRate);
		}
		// Stat
		_levelStats.Update(dT);
		// Slice
		if(firstIntOccured) {
			// Measured from the first outline crossing, not from touch start, so time spent
			// outside the shape does not count.
			sliceTime = Time.time - firstIntersectionTime;
			if(sliceTime < sliceTimeOutDuration) {
				// The checks below run in a fixed order: stars, electricity, flame, then wind
				// blades. Only the first hit is handled, and any of them sets obstacleCollided to
				// false.
				Star star;
				Vector3 collidePoint;
				// Despite its name, this stays true when none of the hazard checks hit. It gates
				// the obstacle check so a frame never reports two collisions.
				bool obstacleCollided = true;
				// Importatnt: First check Star collide
				if(!_isTutorialEnabled) {
					// Stars
					if(CheckStarsCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out star, out collidePoint)) {
						// Player Collided
						PlayerCollidedWithStar(star, collidePoint);
						// The obstacle check is skipped after a star hit, since PlayerCollided has
						// already interrupted the slice.
						obstacleCollided = false;
					}
					// Electricity
					else if(_electricPods != null 
						&& CheckElectricityCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out collidePoint)) {
						PlayerCollidedWithElectricity(collidePoint);
						obstacleCollided = false;
					}
					// Flamethrower flame
					else if(_flamethrowers != null 
						&& CheckFlamethrowerFlameCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out collidePoint)) {
						PlayerCollidedWithFlamethrowerFlame(collidePoint);
						obstacleCollided = false;
					}
					// Wind blades
					else if(_windBlades != null 
						&& CheckWindBladeCollidesSegment(lastShapeTouchPosition, shapeTouchPosition, out collidePoint)) {
						PlayerCollidedWithWindBlade(collidePoint);
						obstacleCollided = false;
					}
				}
				// Obstale
				if(obstacleCollided)
					CheckObstacleCollide(lastShapeTouchPosition, shapeTouchPosition);
			}
			else {
				// The slash ran past sliceTimeOutDuration, so its crossing, timing and trail are
				// dropped. The next crossing starts a new slash.
				SliceCanceled();
			}
		}
	}
	
	/// <summary>
	/// Applies the dirty flags once per frame after every Update. A flag is cleared before its
	/// recount, so a recount that sets it again is seen on the next frame.
	/// </summary>
	void LateUpdate() {
		if(willUpdateStarCount) {
			willUpdateStarCount = false;
			UpdateStarCount();
		}
		if(willUpdateIronEdgeCount) {
			willUpdateIronEdgeCount = false;
			UpdateIronEdgeCount();
		}
		if(willUpdateObstacleCount) {
			willUpdateObstacleCount = false;
			UpdateObstacleCount();
		}
	}
	
	// Level
	private void SetLevel()
	{
		// Builds the level in dependency order: bonuses and boosters, background, boundary shape,
		// score keeper and HUD for the game mode, slash line, then stars and hazards. The objects
		// come last because they are parented to the shape's containers. Assets are then
		// pre-cached and every object frozen at speed 0.
		_levelData = dataManager.GetLevelData(_levelSetName, _level);
		LevelSettings levelSettings = _levelData.settings;
		ShapeSettingsData shapeSettings = dataManager.GetShapeSettings(_levelData.shape.presetId);
		// Read again here only for the "boss_booster" value in Boss mode.
		Hashtable levelInfo = SceneController.GetSceneArguments();
		// Bonuses
		SetBonuses(_levelData.bonuses);
		// Boosters
		List<BoosterType> boosters;
		// Fills both the booster list for the board buttons and newUnlockedBooster, which
		// StartGame later checks.
		_boosterCtrl.GetBoosters(_levelSetName, _level, out boosters, out newUnlockedBooster);
		_gameBoard.SetBoosterButtons(boosters, newUnlockedBooster);
		// Staging
		SetStage(_levelData);
		// Boundary Shape
		GameObject boundaryShapeObj = new GameObject("Shape");
		// The shape object goes on the 3D layer named in Config, like the background.
		boundaryShapeObj.layer = LayerMask.NameToLayer( Config.layerName3D );
		_boundaryShape = boundaryShapeObj.AddComponent<BoundaryShape>();
		_boundaryShape.Init(this, _assetManager, _levelData, false);
		if(isDebugMode) _boundaryShape.isDebugMode = isDebugMode;
		// These depth values are cached because the slash line, hit effects and particles all
		// position themselves against the shape's front and camera distance.
		shapeFrontZ = _boundaryShape.frontZ;
		slashLineZ = shapeFrontZ - 0.01f;
		slashFxDistanceFromCamera = _boundaryShape.distanceFromCamera;
		// Slash Type
		_slashType = SlashType.Normal;
		// Variables
		float barWidth = 0f;
		// Casual mode never has a slash limit, so 0 here disables the counter, the slash popup and
		// decrements.
		targetSlashCount = levelMode == LevelMode.Casual ? 0 : levelSettings.targetSlashCount;
		_gameMode = levelSettings.gameMode;
		// Target Percentage
		float basicTargetPercentage = gameMode == GameMode.Standard ? levelSettings.GetTargetPercent(_levelMode) 
			: 1f - _levelData.boss.GetBossHp(_levelMode) / 100f; // For Boss mode
		// Minumum Star
		int minStarScore = 1;
		// A nullable setting. When it is missing, the minimum star score stays 1.
		if(levelSettings.minScoreStar != null) {
			minStarScore = levelSettings.minScoreStar.Value;
		}
		// Create score keeper and setting star bar
		_scoreKeeper = new NewScoreKeeper(_levelMode == LevelMode.Ninja, levelSettings.targetSlashCount, basicTargetPercentage, 
				level, levelSettings.threeStarScore, levelSettings.scoreDifficultyModifier, OnScoreUpdated, minStarScore);
		// Three star thresholds from the score keeper, passed to the star bar in order.
		int[] starScore = _scoreKeeper.starScores;
		_starBar.InitWithStarScores(starScore[0], starScore[1], starScore[2]);
		
		// Setting up UI
		if(gameMode == GameMode.Standard) {
			// Bambo Bar
			bambooBar = (Instantiate(bambooBarPrefab) as GameObject).GetComponent<BambooBar>();
			// Standard-mode HUD. The bamboo bar is sized to the board and its half width anchors
			// the power-up icons, slash counter, star bar and combo.
			bambooBar.transform.parent = hudContainer;
			bambooBar.transform.position = new Vector3(0f, 5.2604f, 0f);
			bambooBar.Init(_gameBoard.size.x);
			// Half of the bar width is used as the horizontal anchor for the HUD items placed
			// around the bar.
			barWidth = bambooBar.size.x * 0.5f;
			_targetPercent = levelSettings.GetTargetPercent(_levelMode);
			bambooBar.SetTargetPercentage(_targetPercent);
			_powerUpCtrl.SetIconStartPosition(barWidth, 4.34f);
			// Slash Counter
			if(targetSlashCount > 0) {
				// Created only when a slash limit exists. Code that touches slashCounter
				// (SetRemainingSlashCount, GetSlashCounterCenter) relies on this condition.
				slashCounter = (Instantiate(bambooSlashCounterPrefab) as GameObject).GetComponent<SlashCounter>();
				slashCounter.transform.parent = hudContainer;
				slashCounter.transform.position = new Vector3(-barWidth + .52f, 4.828f, 0.1f);
			}
			// Star
			_starBar.transform.localPosition = new Vector3(barWidth - 0.77f, 4.88f, 0f);
		}
		else if(gameMode == GameMode.Boss) {
			// Boss
			LevelBossData boss = _levelData.boss;
			// Boss Bar
			bossBar = (Instantiate(bossBarPrefab) as GameObject).GetComponent<SliceBar>();
			// Boss-mode HUD: a slice bar for boss health and a stage holding the boss figure.
			bossBar.transform.parent = hudContainer;
			bossBar.transform.position = new Vector3(0f, 5.16f, 0f);
			bossBar.Init(_gameBoard.size.x);
			barWidth = bossBar.size.x * 0.5f;
			// Boss
			bossStage = (Instantiate(bossStagePrefab) as GameObject).transform;
			bossStage.parent = hudContainer;
			bossStage.position = new Vector3(-barWidth + .59f, 4.931f, 0f);
			GameObject bossPrefab = _assetManager.GetBossPrefab(boss.type);
			// The boss is only created when the asset manager has a prefab for the type.
			// leftPercent and OnShapeSliced read this.boss in Boss mode.
			if(bossPrefab != null) {
				GameObject obj = Instantiate(bossPrefab) as GameObject;
				obj.transform.parent = bossStage;
				obj.transform.localPosition = new Vector3(0.014f, -0.325f, -0.1f);
				this.boss = obj.GetComponent<Boss>();
				this.boss.Init(boss, this, bossBar);
			}
			// Target
			_targetPercent = 0f;
			// Boss Booster
			SetBossBooster(levelInfo != null ? (int)levelInfo["boss_booster"] : 0);
			// PowerUp
			_powerUpCtrl.SetIconStartPosition(barWidth, 4.23f);
			// Slash Counter
			if(targetSlashCount > 0) {
				slashCounter = (Instantiate(bossSlashCounterPrefab) as GameObject).GetComponent<SlashCounter>();
				slashCounter.transform.parent = hudContainer;
				slashCounter.transform.position = new Vector3(-barWidth + 1.074f, 4.739f, 0.1f);
			}
			// Star
			_starBar.transform.localPosition = new Vector3(barWidth - 0.77f, 4.76f, 0f);
		}
		// Default Slash Type
		defaultSlashType = _slashType;
		// Shape Percent
		_shapePercent = 1f;
		// _remainingSlashCount starts at 0 and the setter skips equal values, so a positive limit
		// is applied and shown without animation here.
		if(targetSlashCount > 0) {
			SetRemainingSlashCount(targetSlashCount, false);
		}
		// Combo
		Vector3 comboParentPos = combo.transform.position;
		// The combo display is aligned to the bar's left edge, and its height depends on mode and
		// on whether a slash counter takes space.
		comboParentPos.x = -barWidth + .05f;
		if(gameMode == GameMode.Boss) {
			comboParentPos.y = 3.96f;
		}
		else if(targetSlashCount > 0){
			comboParentPos.y = 3.93f;
		}
		else {
			comboParentPos.y = 4.56f;
		}
		combo.transform.position = comboParentPos;
		// Slash Line
		slashLineCtrl.Init(_slashType, slashLineZ, _boundaryShape.fxContainer);
		// Slash Particles
		slashParticleColor1 = shapeSettings.slashParticleColor1;
		// Both particle colours come from the shape preset. ShowSlashParticles picks a random
		// blend of the two for each particle.
		slashParticleColor2 = shapeSettings.slashParticleColor2;
		// Star
		SetStars(_levelData.GetStars(levelMode));
		// Obstacle
		SetObstacles(_levelData.obstacles);
		// Electric
		SetElectricPod(_levelData.electricPods);
		// Flamethrowers
		SetFlamethrowers(_levelData.flamethrowers);
		// Wind Blade
		SetWindBlades(_levelData.windBlades);
		// Iron Edges
		SetIronEdges(_levelData.shape);
		// Cache game objects
		CacheLevelObjects(_levelData, boosters);
		// Stop Game Temporarily
		ChangeAllObjectsSpeedFactor(0f, 0f);
	}
	
	/// <summary>
	/// Pre-caches assets the level can instantiate mid-play. It looks at bonuses, offered boosters,
	/// doom stars, the boss type and cloud or fire settings, so these objects do not have to be
	/// loaded during a slash.
	/// </summary>
	private void CacheLevelObjects(LevelData levelData, List<BoosterType> boosters) {
		LevelSettings levelSettings = levelData.settings;
		// Counters
		bool cacheDoomExplosion = false;
		// Several sources can require the star explosion, so it is collected in this flag and
		// cached once at the end.
		bool cacheStarExplosion = false;
		
		// Each bonus type maps to the assets its effect spawns. Bomb bonuses only set the shared
		// explosion flag.
		foreach(LevelBonusData bonusData in levelData.bonuses) {
			if(bonusData.type == BonusType.Bamboo) {
				_assetManager.CacheStar(StarType.Bamboo);
				_assetManager.CacheGameObject("Bamboo Bonus Anim");
			}
			else if(bonusData.type == BonusType.Shield) {
				_assetManager.CacheGameObject("Shield Use Animation");
			}
			else if(bonusData.type == BonusType.Ice) {
				_assetManager.CacheGameObject("Ice Block");
			}
			else if(bonusData.type == BonusType.Bomb) {
				cacheStarExplosion = true;
			}
		}
		// Booster
		foreach(BoosterType booster in boosters) {
			// Offered boosters are checked as well, since a Thunderbolt or Bomb booster can be
			// used mid-level.
			if(booster == BoosterType.Thunderbolt) {
				_assetManager.CacheGameObject("Thunderbolt Anim");
			}
			else if(booster == BoosterType.Bomb) {
				cacheStarExplosion = true;
			}
		}
		// Stars
		List<LevelStarData> starDataList = levelData.GetStars(levelMode);
		// The doom explosion is cached once. The loop may break early only after it is cached and
		// the star explosion is already known to be needed.
		if(starDataList != null) {
			foreach(LevelStarData starData in starDataList) {
				if(!cacheDoomExplosion && starData.type == StarType.Doom) {
					_assetManager.CacheGameObject("Doom Star Explosion");
					cacheDoomExplosion = true;
					if(cacheStarExplosion) break;
				}
			}
		}
		// Bossfight
		if(levelSettings.gameMode == GameMode.Boss) {
			// Each boss type needs its own effect asset cached.
			LevelBossData boss = levelData.boss;
			if(boss.type == BossType.Iron) {
				_assetManager.CacheGameObject("Obstalce Electricity");
			}
			else if(boss.type == BossType.Time) {
				_assetManager.CacheGameObject("Shape Regeneration Fx");
			}
		}
		// Cloud & Fire
		if(levelSettings.cloudEnabled || (levelSettings.gameMode == GameMode.Boss && levelData.boss.type == BossType.Iron) || 
			LevelData.HasFireObstacle(levelData)
		) {
			// Clouds and dragon-breath wind are both cached when clouds can appear: clouds
			// enabled, an Iron boss, or any fire obstacle.
			_assetManager.CacheGameObject("Clouds");
			_assetManager.CacheGameObject("Dragon Breath Wind");
		}
		// Star explosion
		if(cacheStarExplosion) {
			// Cached once here however many sources asked for it.
			_assetManager.CacheGameObject("Star Explosion");
		}
	}
	
	/// <summary>
	/// Builds the background under a new "Bg" object on the 3D layer, adds the set's ambient
	/// particles, and creates the cloud controller when the level allows clouds.
	/// </summary>
	private void SetStage(LevelData levelData)
	{
		SetSettingsData setDatas = dataManager.GetSetSettings(levelData.setId);
		LevelSettings levelSettings = levelData.settings;
		GameObject bgItem = null;
		GameObject bgObj = null;
		// Check if event level
		if(_levelSetName != Level.mainLevelSetName) {
			// Special-event levels use a generic event background with a texture from the event's
			// asset bundle. If the bundle or texture is missing, the set background below is used.
			SpecialEventData eventData = dataManager.GetSpecialEvent(_levelSetName);
			if(eventData != null && eventData.assetBundle != null) {
				bgObj = Resources.Load<GameObject>("Bg/Game_Bg_Event");
				Texture2D levelBgTexture = eventData.assetBundle.LoadAsset("level_bg") as Texture2D;
				if(levelBgTexture != null) {
					bgItem = Instantiate(bgObj) as GameObject;
					(bgItem.GetComponent<MeshRenderer>()).material.mainTexture = levelBgTexture;
				}
			}
		}
		// Background
		if(bgItem == null) {
			// The set's background prefab, loaded by name from Resources/Bg.
			bgObj = Resources.Load<GameObject>("Bg/" + setDatas.backgroundName);
			if(bgObj != null) {
				bgItem = Instantiate(bgObj) as GameObject;
			}
		}
		// Logs the missing background name.
		if(bgObj == null || bgItem == null) {
			Debug.LogError("Bg not found! Filename: " + setDatas.backgroundName);
		}
		int bgLayer = LayerMask.NameToLayer( Config.layerName3D );
		GameObject bgObject = new GameObject("Bg");
		bgObject.layer = bgLayer;
		bgItem.name = "Content";
		bgItem.layer = bgLayer;
		Transform bg = bgItem.transform;
		bg.parent = bgObject.transform;
		bg.localPosition = Vector3.zero;
		// The GameBackground component pans with tilt and shakes with the shape.
		_bg = bgObject.AddComponent<GameBackground>();
		_bg.Init(new Vector3(0f, 0f, 0.5f));
		
		// Particle
		if(!string.IsNullOrEmpty(setDatas.ambianceParticleName)) {
			// The ambient particle prefab is loaded from Resources/Particles and placed under the
			// effects container.
			GameObject particleObj = Resources.Load<GameObject>("Particles/" + setDatas.ambianceParticleName);
			if(!particleObj)
				Debug.LogError("Ambiance particle not found!: Filename: " + setDatas.ambianceParticleName);
			GameObject particleItem = Instantiate(particleObj) as GameObject;
			particleItem.transform.parent = fxContainer;
		}
		// Init cloud
		if(	levelSettings.cloudEnabled && levelSettings.gameMode != GameMode.Boss && !_tutorialManager.hasActiveTutorial ) {
			CreateCloudController();
		}
	}
	
	/// <summary>
	/// Creates a "Cloud Manager" object under controllerContainer and initializes its
	/// CloudController with this controller and the current _boundaryShape. An existing controller
	/// only produces a logged error.
	/// </summary>
	private void CreateCloudController() {
		if(cloudCtrl != null) {
			Debug.LogError("Already there is a Cloud Controller!");
		}
		GameObject cloudMgrObj = new GameObject("Cloud Manager");
		cloudMgrObj.transform.parent = controllerContainer;
		cloudMgrObj.transform.position = Vector3.zero;
		cloudCtrl = cloudMgrObj.AddComponent<CloudController>();
		cloudCtrl.Init(this, _boundaryShape);
	}
	
	/// <summary>
	/// Plays the mode's music and waits half a second before the start sequence.
	/// </summary>
	private void StartGame()
	{
		_status = GameStatus.Starting;
		PlayGameMusic();
		StartCoroutine(StartGame(0.5f));
	}
	
	/// <summary>
	/// If a booster was unlocked, shows its popup, and the rest of the start runs from that popup's
	/// close callback. Otherwise it goes straight to the pre-booster check.
	/// </summary>
	private IEnumerator StartGame(float delay) {
		yield return new WaitForSeconds(delay);
		if(newUnlockedBooster != BoosterType.None) {
			Popup popup = PopupManager.CreateBoosterUnlockPopup(newUnlockedBooster);
			// The callback is given by method name on this object, so renaming
			// StartGameWithUnlockBoosterCheck requires changing this string.
			popup.SetCloseCallBack(gameObject, "StartGameWithUnlockBoosterCheck");
			popup.Show(true, true);
		}
		else {
			StartGameWithPreboosterCheck();
		}
	}
	
	/// <summary>
	/// Adds the new booster's button. If that booster's tutorial suits this level and no tutorial
	/// is active, the tutorial takes over the start and OnTutorialComplete later calls
	/// StartGameWithPreboosterCheck; otherwise the pre-booster check runs now.
	/// </summary>
	private void StartGameWithUnlockBoosterCheck() {
		string newTutorialName = null;
		if(newUnlockedBooster != BoosterType.None) {
			_gameBoard.AddBoosterButton(newUnlockedBooster, true);
			if(!_tutorialManager.hasActiveTutorial) {
				string tutorialName = Tutorial.GetBoosterTutorialName(newUnlockedBooster);
				if(_tutorialManager.TutorialSuitableForThisLevel(tutorialName, _levelSetName, _levelMode, _level)) {
					newTutorialName = tutorialName;
				}
			}
			// Cleared so the unlock flow does not repeat on a later call.
			newUnlockedBooster = BoosterType.None;
		}
		// If tutorial assigned means lock interactions will be enabled
		if(!string.IsNullOrEmpty(newTutorialName)) {
			// Objects start moving so the tutorial plays over a live level, while touches stay off
			// until the tutorial enables them.
			ChangeAllObjectsSpeedFactor(1f, 1f);
			_tutorialManager.SetTutorial(newTutorialName);
			// Keeps interaction off when the unlock popup closes, so the tutorial decides when
			// touches come back.
			_keepInteractionDisabledAfterPopupInvisible = true;
		}
		else {
			StartGameWithPreboosterCheck();
		}
	}
	
	/// <summary>
	/// Handles the end of the unlock animation on a booster button. It starts the current tutorial
	/// after half a second, but only when that tutorial is a booster tutorial.
	/// </summary>
	private void OnBoosterUnlockAnimDidFinish(BoosterButton button) {
		if(!string.IsNullOrEmpty(_tutorialManager.currentTutorialName) && Tutorial.IsBoosterTutorial(_tutorialManager.currentTutorialName)) {
			StartCoroutine(StartBoosterTutorial(0.5f));
		}
	}
	
	private IEnumerator StartBoosterTutorial(float delay) {
		yield return new WaitForSeconds(delay);
		_tutorialManager.StartTutorial();
	}
	
	/// <summary>
	/// Unfreezes all objects and spends owned pre-boosters: extra bamboo in Standard mode and extra
	/// slash when a counter exists. If any is used, becoming playable waits for OnPowerUpShowEnd;
	/// otherwise it happens after half a second.
	/// </summary>
	private void StartGameWithPreboosterCheck() {
		ChangeAllObjectsSpeedFactor(1f, 1f);
		int extraBambooInventory = 0;
		int extraSlashInventory = 0;
		if(gameMode == GameMode.Standard) {
			// Extra bamboo is only looked up in Standard mode, where bambooBar exists to receive
			// it.
			extraBambooInventory = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraBamboo)).count;
		}
		if(targetSlashCount > 0) {
			extraSlashInventory = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash)).count;
		}
		if(extraBambooInventory > 0 || extraSlashInventory > 0) {
			if(extraBambooInventory > 0) {
				_boosterCtrl.UseExtraBambooPreBooster(bambooBar.ribbonPosition);
			}
			if(extraSlashInventory > 0) {
				_boosterCtrl.UseExtraSlashPreBooster(GetSlashCounterCenter());
			}
			// SetGameAsPlayable now runs from OnPowerUpShowEnd instead of a timer.
			isGameWaitPreBoostersForStart = true;
		}
		else {
			StartCoroutine(SetGameAsPlayable(0.5f));
		}
	}
	
	/// <summary>
	/// Runs after the refresh animation. It sets normal time and object speed, restarts music and
	/// becomes playable after half a second, without the unlock or pre-booster steps.
	/// </summary>
	private void ReStartGame()
	{
		_status = GameStatus.Starting;
		gameSpeed = ORIGINAL_TIME_SCALE;
		ChangeAllObjectsSpeedFactor(1f, 1f);
		StartCoroutine(SetGameAsPlayable(0.5f));
		PlayGameMusic();
	}
	
	/// <summary>
	/// Marks the level as playing, enables input, raises the start events and starts any pending
	/// tutorial. The delay is in scaled time.
	/// </summary>
	private IEnumerator SetGameAsPlayable(float delay) {
		yield return new WaitForSeconds(delay);
		_status = GameStatus.Playing;
		SetInteractionEnabled(true);
		EventManager.GameStart();
		AnalyticsManager.StartLevel(_levelSetName, _levelMode, _level);
		// Check tutorial
		if(_tutorialManager.hasActiveTutorial) {
			_tutorialManager.StartTutorial();
		}
	}
	
    /// <summary>
    /// Freezes game tweens, input and time. Nested calls only increase the retain count, so the
    /// first Pause saves the game speed and later ones change nothing else.
    /// </summary>
    public void Pause()
    {
		_pauseRetainCount++;
        if(_isPaused) {
            return;
        }
		_isPaused = true;
		HOTween.Pause(Config.tweenIdGame);
		SetInteractionEnabled(false);
		// Save last game speed
		oldGameSpeed = _gameSpeed;
		// Setting speed 0 makes both Time.timeScale and Time.fixedDeltaTime zero through
		// SetGameSpeed.
		gameSpeed = 0f;
		EventManager.GamePaused();
	}
	
	/// <summary>
	/// Undoes one Pause. For example, after two Pause calls the count is 2; the first Resume lowers
	/// it to 1 and returns, and the second unpauses and restores the saved speed.
	/// </summary>
	public void Resume(bool enableInteractions = true)
	{
		// If not paused return
		if(_pauseRetainCount == 0) {
			// A Resume without a matching Pause is ignored, so the count never goes negative.
			return;
		}
		_pauseRetainCount--;
		// Check reatin value, if greater than zero, that means a retain added after that last resume
		if(_pauseRetainCount > 0) {
			return;
		}
		_isPaused = false;
		HOTween.Play(Config.tweenIdGame);
		// Passing false restores time and tweens but leaves input off, which OnPopupLayerInvisible
		// uses while a tutorial owns input.
		if(enableInteractions) {
			SetInteractionEnabled(true);
		}
		// Resume the last game speed
		gameSpeed = oldGameSpeed;
		EventManager.GameResumed();
	}
		
	// It resets the status after new game request has been accepted
	public void Reset()
	{
		// Returns the level to its pre-start state for another attempt. It kills game-id tweens,
		// broadcasts the reset, clears slice, pause and tutorial state, rebuilds all level objects
		// from level data and freezes them. The status stays Initializing until ReStartGame.
		_status = GameStatus.Initializing;
		// Kills every tween tagged with the game id, including speed tweens started by the
		// two-argument SetGameSpeed.
		HOTween.Kill(Config.tweenIdGame);
		// Broadcast reset event, objects may has a listener for this event to reset itself
		EventManager.GameReset();
		// Reset variables
		lastIntersection = IntersectionPoint.zero;
		// The slash state is cleared so a drag held through the refresh does not join old
		// crossings.
		lastShapeTouchPosition = Vector2.zero;
		shapeTouchPosition = Vector2.zero;
		_shapePercent = 1f;
		_isPaused = false;
		_isLevelHasPlayed = false;
		_isTutorialEnabled = false;
		isTouchInsideShape = false;
		// Forced to zero so leftover Pause calls from the failed attempt cannot keep the new
		// attempt paused.
		_pauseRetainCount = 0;
		ClearCurrentSliceVariables();
		_explodableStarCount = 0;
		_ironObjectCount = 0;
		gameSpeed = ORIGINAL_TIME_SCALE;
		// The slash counter is refilled to targetSlashCount, which includes any extra slashes
		// added as a pre-booster.
		if(targetSlashCount > 0) {
			SetRemainingSlashCount(targetSlashCount, false);
		}
		willUpdateStarCount = false;
		willUpdateIronEdgeCount = false;
		willUpdateObstacleCount = false;
		// Reset score keeper
		_scoreKeeper.Reset();
		// Reset objects
		SetStars(_levelData.GetStars(_levelMode));
		// The objects are rebuilt in a different order from SetLevel. Each setter destroys its old
		// objects first, and a null data list leaves that category as it is.
		SetIronEdges(_levelData.shape);
		SetObstacles(_levelData.obstacles);
		SetElectricPod(_levelData.electricPods);
		SetFlamethrowers(_levelData.flamethrowers);
		SetWindBlades(_levelData.windBlades);
		// All rebuilt objects stay frozen until ReStartGame sets the speed factor back to 1.
		ChangeAllObjectsSpeedFactor(0f, 0f);
		// Sent after the objects exist again, for listeners that need the rebuilt level.
		EventManager.GameLateReset();
	}
	
	/// <summary>
	/// A fuller reset than Reset. It also returns clouds, clears power-ups and refills the in-level
	/// energy counter before the normal Reset.
	/// </summary>
	public void HardReset() {
		// If any cloud on scene means it is outside on top so send them home
		if(cloudCtrl != null) {
			cloudCtrl.Restart();
		}
		// Clear old powerups
		_powerUpCtrl.Clear();
		// Reset energy and button
		_remainingFailCountForEnergy = dataManager.energySettings.inLevelEnergyUnit;
		// The button shows the refilled counter without animation.
		energyButton.SetRemainingFailCount(_remainingFailCountForEnergy);
		// Reset game
		Reset();
	}
	
	/// <summary>
	/// Slows every moving object to a stop over slowDownTime and disables interaction.
	/// Time.timeScale itself is left unchanged.
	/// </summary>
	private void Stop(float slowDownTime = 1.5f) {
		ChangeAllObjectsSpeedFactor(0f, slowDownTime);
		SetInteractionEnabled(false);
	}
	
	/// <summary>
	/// Restarts object motion after Stop and re-enables input once speedUpTime has passed in
	/// unscaled time, so a reduced time scale does not stretch the wait.
	/// </summary>
	private void ResumeStoppedGame(float speedUpTime = 0.5f) {
		StartCoroutine(_ResumeStoppedGame(speedUpTime));
	}
	
	private IEnumerator _ResumeStoppedGame(float speedUpTime) {
		ChangeAllObjectsSpeedFactor(1f, speedUpTime);
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(speedUpTime));
		SetInteractionEnabled(true);
	}
	
	/// <summary>
	/// Ends the level as won. It stops objects, eases time to 0.3, plays the completion animation,
	/// computes stars and coins, saves progress and statistics, then broadcasts. The status guard
	/// makes repeated calls in the same attempt do nothing.
	/// </summary>
	private void LevelCompleted()
	{
		// Is game really completed?
		if(_status == GameStatus.LevelCompleted) {
			return;
		}
		_status = GameStatus.LevelCompleted;
		// Objects slow to a stop over 1.5 seconds while time eases to 0.3 over 0.1 seconds.
		// OnLevelCompleteAnimationDidFinish later tweens time back to 1.
		Stop(1.5f);
		SetGameSpeed(0.3f, 0.1f);
		// Play animation
		GameObject animationObj = Instantiate(_assetManager.GetGameObject("Level Complete Anim"), 
			Vector3.zero, Quaternion.identity) as GameObject;
		animationObj.GetComponent<LevelCompleteAnimation>().Play(1f, this);
		_musicManager.Stop(1f);
		// Add remaining score with ninja
		if(_levelMode == LevelMode.Ninja) {
			// In Ninja mode, slashes left over add to the score before it is read below.
			_scoreKeeper.AddNinjaScoreFromExtraMoves(targetSlashCount, _remainingSlashCount);
		}
		// Analytics
		gsManager.LevelCompleteScoreV3Test(_levelSetName, _level, _levelMode, _scoreKeeper.score, -1);
		// Get level data
		NewScoreKeeper.NewScore levelScore = _scoreKeeper.score;
		int levelScoreValue = levelScore.totalScore;
		int newStarCount = _scoreKeeper.numStars;
		LevelProgressData userProgress = dataManager.GetUserLevelProgress(levelSetName, levelMode, level);
		// Coins are only paid for stars above the stored best. For example, 3 stars now against 1
		// before pays 2 times the reward, and replaying for fewer or equal stars pays nothing.
		int bonusStrarCount = newStarCount - userProgress.stars;
		int earnedCoins = bonusStrarCount > 0 ? dataManager.basicSettings.levelCompleteReward * bonusStrarCount : 0;
		// Level Stat
		_levelStats.remaingSlashCount = _remainingSlashCount;
		// Power-up state at completion is recorded into the stats before they are saved.
		_levelStats.activeBonusWhenLevelComplete = powerUpContoller.activeBonus;
		_levelStats.activeBoosterWhenLevelComplete = powerUpContoller.activeBooster;
		_levelStats.totalLevelCoinRewards = earnedCoins;
		// Save results
		dataManager.LevelComplete(_levelSetName, _levelMode, _level, levelScoreValue, newStarCount, earnedCoins);
        // Track analytics level complete
		AnalyticsManager.LogEvent("Gameplay:LevelCompleted:" + _level, _levelStats.levelCompleteTime);
		// Save statistics
		dataManager.SetStatisticsData(false);
		// Send level complete event
		EventManager.LevelComplete();
	}
	
	/// <summary>
	/// Ends the attempt as lost. If any energy source remains, it schedules the refresh, or the
	/// boss-booster helper popup every bossFightFailCountToShow boss failures. Otherwise it
	/// schedules the out-of-energy popup. actionDelay is waited in unscaled time.
	/// </summary>
	private void LevelFailed(bool changeEnergy, float actionDelay = 1.5f)
	{
		bool hasInfiniteEnergy = dataManager.userData.hasInfiniteEnergy;
		// Energy is only charged when the caller asks for it and the player lacks infinite energy;
		// the extra-slash popup path passes false.
		GameOver(changeEnergy && !hasInfiniteEnergy);
		AchievementManager.LevelFailed(level, this);
		// If has energy
		int myEnergyCount = energyItem.count;
		// Energy collected during the session counts as a source of energy, so the level can be
		// retried with none in inventory.
		int collectedEnergyCount = dataManager.collectedEnergyCount;
		// The level may be retried while any source of energy is left: infinite energy, inventory,
		// fails left in the current unit, or collected energy.
		if(hasInfiniteEnergy || myEnergyCount > 0 || _remainingFailCountForEnergy > 0 || collectedEnergyCount > 0) {
			// Use collected energy
			if(myEnergyCount == 0 && !hasInfiniteEnergy && collectedEnergyCount > 0) {
				// Only plays the collected-energy animation toward the energy button, and only
				// when the inventory is empty and energy is finite.
				UseCollectedEnergy();
			}
			
			BossBoosterSettings bossBoosterSettings = dataManager.bossBoosterSettings;
			// The helper only applies to boss fights without a booster. A maxPromptCount of 0
			// means no cap on prompts.
			if(gameMode == GameMode.Boss && _bossBoosterLevel == 0 
				&& (bossBoosterSettings.maxPromptCount == 0 || bossBoosterHelperPromptCount < bossBoosterSettings.maxPromptCount)) {
				// Pre-increment. With bossFightFailCountToShow at 3, the third failure shows the
				// popup and resets the count, and the first two refresh the level.
				if(++bossFightFailCountForHelper >= bossBoosterSettings.bossFightFailCountToShow) {
					bossFightFailCountForHelper = 0;
					bossBoosterHelperPromptCount++;
					StartCoroutine(ShowBossBoosterHelperPopup(actionDelay));
				}
				else {
					RefreshLevel(actionDelay);
				}
			}
			else {
				RefreshLevel(actionDelay);
			}
		}
		else {
			StartCoroutine(ShowExtraEnergyBuyPopup(actionDelay));
		}
	}

	/// <summary>
	/// Stops the attempt. When dropEnergy is set, it lowers the fail counter; at zero it refills
	/// the counter if an energy item is held, then writes the inventory one lower. The status guard
	/// keeps a second call in the same attempt from charging again.
	/// </summary>
	private void GameOver(bool dropEnergy)
	{
		if(_status == GameStatus.GameOver) {
			return;
		}
		_status = GameStatus.GameOver;
		Stop(1.5f);
		if(dropEnergy) {
			// For example, with inLevelEnergyUnit 3, three charged failures in a row use up one
			// energy item.
			_remainingFailCountForEnergy--;
			if(_remainingFailCountForEnergy <= 0) {
				// The refill check uses the count from before the inventory is lowered on the next
				// line.
				if(energyItem.count > 0) {
					_remainingFailCountForEnergy = dataManager.energySettings.inLevelEnergyUnit;
				}
				dataManager.ChangeInGameItemCount(energyItem, energyItem.count - 1);
			}
			// The button is told about the new counter with animation.
			energyButton.SetRemainingFailCount(_remainingFailCountForEnergy, true);
		}
		// Stop impermanent effects
		_powerUpCtrl.StopImpermanentTimers();
		// Update statistics
		levelStats.gameOverCount++;
		dataManager.LevelFail(_levelSetName, _levelMode, _level);
		// Broadcast game over
		EventManager.GameOver();
		// Analytics
		AnalyticsManager.LevelFailed(_levelSetName, _levelMode, _level);
	}
	
	/// <summary>
	/// Before the refresh animation, it may show an interstitial. Ads are only considered once an
	/// interstitial has been seen before or session failures reach the configured minimum. If the
	/// ad manager declines the location, or the rule is not met, the animation plays at once.
	/// </summary>
	private void RefreshLevel()
	{
		AdManager adManager = AdManager.Instance;
		if(adManager.interstitialImpressions > 0 || 
			dataManager.levelFailCountInThisSession >= dataManager.basicSettings.minLevelFailCountBeforeShowInterstitialAd) {
			if(adManager.ShouldShowAdInLocation(AdManager.AdLocation.LevelFail)) {
				// Set before showing the ad; OnFailAdClosed clears it and continues to the
				// animation.
				isAdOpen = true;
				adManager.ShowAdInLocation(AdManager.AdLocation.LevelFail, OnFailAdClosed);
			}
			else {
				PlayRefreshLevelAnimation();
			}
		}
		else {
			PlayRefreshLevelAnimation();
		}
	}
	
	/// <summary>
	/// Waits in unscaled time, so the delay still passes when Time.timeScale has been lowered.
	/// </summary>
	private void RefreshLevel(float delay) {
		StartCoroutine(_RefreshLevel(delay));
	}
	
	private IEnumerator _RefreshLevel(float delay) {
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		RefreshLevel();
	}
	
	/// <summary>
	/// Callback from the ad manager. It clears the ad flag and continues the refresh flow that was
	/// held back for the ad.
	/// </summary>
	private void OnFailAdClosed() {
		isAdOpen = false;
		PlayRefreshLevelAnimation();
	}
	
	// Touch event handlers
	private void OnTouchStart(Gesture gesture)
	{
		// Begins a drag. The current and previous positions are seeded with the same point so the
		// first HandleTouch segment starts exactly at the touch.
		if(!_touchesEnabled) {
			return;
		}
		touchPosition = lastTouchPosition = gesture.startPosition;
		// The shape-plane position is a Vector3 from the camera, stored in a Vector2, so its z is
		// dropped.
		shapeTouchPosition = lastShapeTouchPosition = GetShapeTouchPosition(lastTouchPosition);
		// The trail's first point is placed at the slash effect depth in front of the camera.
		Vector3 fxPos = cameraPerspective.ScreenToWorldPoint(
			new Vector3(touchPosition.x, touchPosition.y, slashFxDistanceFromCamera));
		slashTrail.Draw(fxPos);
		
		slashSoundHelper.OnTouchStart(touchPosition);
	}
	
	/// <summary>
	/// Called while the finger stays down; each call extends the drag by one segment.
	/// </summary>
	private void OnTouchDown(Gesture gesture)
	{
		if(!_touchesEnabled) {
			return;
		}
		HandleTouch(gesture.position);
	}
	
	/// <summary>
	/// Processes the final segment, then clears the crossing, positions and slice timing, so the
	/// next touch cannot continue this cut.
	/// </summary>
	private void OnTouchUp(Gesture gesture)
	{
		if(!_touchesEnabled) {
			return;
		}
		// The last segment is handled before clearing, so a cut that ends on the lift still
		// counts.
		HandleTouch(gesture.position);
		lastIntersection = IntersectionPoint.zero;
		shapeTouchPosition = Vector2.zero;
		lastShapeTouchPosition = Vector2.zero;
		ClearCurrentSliceVariables();
		slashTrail.Stop();
		
		slashSoundHelper.OnTouchEnd(touchPosition);
	}
	
	/// <summary>
	/// Moves the drag forward one sample. It shifts current to previous in both screen and shape
	/// space, tests whether the new point is inside the shape, runs slice detection on the segment,
	/// and extends the trail.
	/// </summary>
	private void HandleTouch(Vector3 position)
	{
		// Set Positions
		lastTouchPosition = touchPosition;
		touchPosition = position;
		// Convert to Shape Positions
		lastShapeTouchPosition = shapeTouchPosition;
		shapeTouchPosition = GetShapeTouchPosition(touchPosition);
		isTouchInsideShape = _boundaryShape.PointIsInside(shapeTouchPosition);
		// Exact float check: when the finger has not moved, the segment has zero length and no
		// slice test is made.
		if(shapeTouchPosition.x - lastShapeTouchPosition.x != 0 || shapeTouchPosition.y - lastShapeTouchPosition.y != 0) {
			CheckSlices(lastShapeTouchPosition, shapeTouchPosition);
		}
		// Drawing slash trail
		if(lastIntersection.x != 0 || lastIntersection.y != 0 || !_boundaryShape.PointIsInside(shapeTouchPosition)) {
			// The trail is only drawn once the drag has crossed the outline or is outside the
			// shape. A touch that starts and stays inside the shape leaves no trail.
			Vector3 fxPos = cameraPerspective.ScreenToWorldPoint(
				new Vector3(touchPosition.x, touchPosition.y, slashFxDistanceFromCamera));
			slashTrail.Draw(fxPos);
		}
		
		slashSoundHelper.OnTouchMove(touchPosition);
	}
	
	/// <summary>
	/// Unprojects a screen point with the perspective camera at the shape's distance, which gives
	/// the point on the shape plane that all collision and slice tests use.
	/// </summary>
	private Vector3 GetShapeTouchPosition(Vector2 touchPosition) {
		return cameraPerspective.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, _boundaryShape.distanceFromCamera));
	}
	
	/// <summary>
	/// Switches all gameplay input. Touches are left alone while a tutorial runs, unless its
	/// current action exists and is not a Bonus action; bonus and board input always follow the
	/// argument. Disabling also stops the trail.
	/// </summary>
	private void SetInteractionEnabled(bool enabled) {
		if(!_isTutorialEnabled || (_isTutorialEnabled && 
			_tutorialManager.currentAction != null && _tutorialManager.currentAction.type != TutorialAction.TutorialActionType.Bonus
		)) {
			SetTouchesEnabled(enabled);
		}
		bonusCtrl.SetInteractionEnabled(enabled);
		_gameBoard.SetInteractionEnabled(enabled);
		if(!enabled) {
			slashTrail.Stop();
		}
	}
	
	private void SetTouchesEnabled(bool enabled) {
		// When enabling, the slice state is also cleared, so a finger held through a disabled
		// period cannot join an old crossing to a new one.
		_touchesEnabled = enabled;
		if(enabled) {
			lastIntersection = IntersectionPoint.zero;
			lastShapeTouchPosition = Vector2.zero;
			shapeTouchPosition = Vector2.zero;
			isTouchInsideShape = false;
			ClearCurrentSliceVariables();
		}
	}
	
	// --------------------------------------------------------
	// Stars
	// --------------------------------------------------------
	private void SetStars(List<LevelStarData> data)
	{
		// If no data return
		if(data == null) {
			// A null list keeps the current stars; an empty list removes them all.
			return; 
		}
		// If there are already stars, remove it
		if(_stars.Count > 0) {
			// Existing stars are destroyed before the new ones are built, so Reset does not
			// duplicate them.
			RemoveAllStars();
		}
		// Create new stars
		foreach(LevelStarData starData in data) {
			AddStar(starData);
		}
	}
	
	// Creates a new star from a level data
	public Star AddStar(LevelStarData data)
	{
		// Works out the start angle from the angle type: Random picks 0–360, Range picks between
		// angleStart and angleStart + angle (start 30, angle 60 gives 30–90), and any other type
		// uses the fixed angle.
		float angle = 0f;
		
		if(data.angleType == StarAngleType.Random) {
			angle = UnityEngine.Random.Range(0f, 360f);
		}
		else if(data.angleType == StarAngleType.Range) {
			angle = UnityEngine.Random.Range(data.angleStart, data.angleStart + data.angle);
		}
		else {
			angle = data.angle;
		}
		
		return AddStar(data.type, data.position, angle, data.pathData);
	}
	
	public Star AddStar(StarType type, Vector2 position)
	{
		// Uses a random angle from 0 to 360 and no path.
		return AddStar(type, position, UnityEngine.Random.Range(0f, 360f));
	}
	
	/// <summary>
	/// Creates a star from the asset manager's prefab under the shape's star container and adds it
	/// to _stars. It returns null without a prefab. The name uses the count after adding, so names
	/// follow creation order.
	/// </summary>
	public Star AddStar(StarType type, Vector2 position, float angle, PathData pathData = null, bool changing = false, float scale = 1f)
	{
		// Get prefab from asset manager
		GameObject prefab = assetManager.GetStarPrefab(type);
		if(prefab == null) {
			return null;
		}
		// Create game object
		GameObject gameObj = Instantiate(prefab) as GameObject;
		// Get component
		Star star = gameObj.GetComponent<Star>();
		// Initialize star
		star.Init(this, _boundaryShape, _boundaryShape.starContainer, position, angle, pathData, changing, scale);
		// Debug
		if(isDebugMode)
			star.isDebugMode = true;
		// Add to array
		_stars.Add(star);
		// Set name
		gameObj.name = "Star " + _stars.Count + " - " + type;
		// The explodable count is recomputed in LateUpdate rather than on every add.
		willUpdateStarCount = true;
		return star;
	}
	
	public void RemoveStar(Star star)
	{
		// Destroy game object
		if(star.gameObject) {
			// Destroyed only when the game object still exists; the list entry is removed either
			// way.
			GameObject.Destroy(star.gameObject);
		}
		// Remove from array
		_stars.Remove(star);
		willUpdateStarCount = true;
	}
	
	private void RemoveAllStars()
	{
		if(_stars.Count == 0) {
			return;
		}
		// Unlike RemoveStar, this does not set the star-count flag; a later add sets it when stars
		// are rebuilt.
		foreach(Star star in _stars) {
			Destroy(star.gameObject);
		}
		_stars.Clear();
	}
	
	public void DetachObject(Star star)
	{
		// Takes the star out of the list without destroying it. The object stays in the scene and
		// is no longer tracked, checked or frozen by this controller.
		_stars.Remove(star);
		willUpdateStarCount = true;
	}
	
	private bool CheckStarsCollidesSegment(Vector2 point1, Vector2 point2, out Star collidedStar, out Vector3 collidePoint)
	{
		Vector2 point;
		foreach(Star star in _stars) {
			// Only stars that cannot be sliced hurt the player; sliceable ones are cut in
			// CreateSlices instead. The first star found wins, and its hit point is converted to
			// world space by the star.
			if(!star.sliceable && Math.CircleCollidesSegment(star.position, star.radius, point1, point2, out point)) {
				collidedStar = star;
				collidePoint = star.ConvertLocalPointToWorldPoint(point);
				return true;
			}
		}
		collidedStar = null;
		collidePoint = Vector3.zero;
		return false;
	}
	
	// --------------------------------------------------------
	// Obstacles
	// --------------------------------------------------------
	private void SetObstacles(List<LevelObstacleData> data)
	{
		// Like SetStars: null keeps the current obstacles, and otherwise they are all replaced.
		if(data == null) {
			return;
		}
		if(_obstacles.Count > 0) {
			RemoveAllObstacles();
		}
		foreach(LevelObstacleData obstacleData in data) {
			AddObstacle(obstacleData);
		}
	}
	
	public Obstacle AddObstacle(LevelObstacleData data)
	{
		// Speeds come from level settings per obstacle type. A value left at -1 (for example, a
		// type not listed) falls back to the basic settings' default for that type.
		LevelSettings levelSettings = _levelData.settings;
		// Speeds
		float speed = -1f;
		float rotationSpeed = -1f;
		ObstacleType type = data.type;
		
		if(type == ObstacleType.Iron) {
			speed = levelSettings.ironObstacleSpeed;
		    rotationSpeed = levelSettings.ironObstacleRotationSpeed;
		}
		else if(type == ObstacleType.FlatIron) {
			speed = levelSettings.flatIronObstacleSpeed;
			rotationSpeed = levelSettings.flatIronObstacleRotationSpeed;
		}
		if(type == ObstacleType.Wood) {
			speed = levelSettings.woodObstacleSpeed;
			rotationSpeed = levelSettings.woodObstacleRotationSpeed;
		}
		// default speeds
		if(speed < 0f) {
			// A negative speed means that no per-level value was set.
			speed = dataManager.basicSettings.DefaultObstacleSpeed(type);
		}
		if(rotationSpeed < 0f) {
			rotationSpeed = dataManager.basicSettings.DefaultObstacleRotationSpeed(type);
		}
		// Create obstacle
		Obstacle obstacle = AddObstacle(type, data.position, data.points.ToArray(), data.angle, data.rotateType, data.pathData, 
			speed, rotationSpeed, data.unbinded);
		// Fire settings are skipped when the prefab is missing and nothing was created.
		if(obstacle == null)
			return null;
		// Fire mode
		LevelObstacleSettings settings = data.settings;
		// Burning obstacles hurt the player in HandleObstacleCollide instead of only blocking the
		// blade.
		if(settings.fireModeEnabled) {
			obstacle.SetFireModeEnabled(settings.fireModeInterval, settings.fireModeDelay, settings.fireModeOn);
		}
		
		return obstacle;
	}
	
	/// <summary>
	/// Creates an obstacle from its type's prefab under the shape's obstacle container and flags
	/// the iron-object recount. It returns null when there is no prefab.
	/// </summary>
	public Obstacle AddObstacle(ObstacleType type, Vector2 position, 
				Vector3[] points, float angle, MoveableRotateType rotateType, 
				PathData pathData = null, float speed = -1f, float rotationSpeed = -1f, bool unbinded = false)
	{
		// Get prefab from asset manager
		GameObject prefab = assetManager.GetObstaclePrefab(type);
		if(prefab == null) {
			return null;
		}
		// Create game object
		GameObject gameObj = Instantiate(prefab) as GameObject;
		// Get component
		Obstacle obstacle = gameObj.GetComponent<Obstacle>();
		// Initialize pod
		obstacle.Init(this, _boundaryShape, _boundaryShape.obstacleContainer, points, position, angle, rotateType, pathData, speed, rotationSpeed, unbinded);
		// Add to array
		_obstacles.Add(obstacle);
		// Set name
		gameObj.name = "Obstacle " + _obstacles.Count + " - " + type;
		willUpdateObstacleCount = true;
		return obstacle;
	}
	
	public void RemoveObstacle(Obstacle obstacle)
	{
		// Destroy game object
		if(obstacle.gameObject) {
			GameObject.Destroy(obstacle.gameObject);
		}
		// Remove from array
		_obstacles.Remove(obstacle);
		// The iron-object count may drop, so LateUpdate recounts.
		willUpdateObstacleCount = true;
	}
	
	private void RemoveAllObstacles()
	{
		if(_obstacles.Count == 0) {
			return;
		}
		foreach(Obstacle obstacle in _obstacles) {
			Destroy(obstacle.gameObject);
		}
		_obstacles.Clear();
	}
	
	/// <summary>
	/// Tests the segment against blade obstacles first, then the bodies of bound electric pods and
	/// flamethrowers, then wind-blade pods; only the first hit is handled. The angle passed on is
	/// the segment direction minus 90 degrees: a rightward segment gives -90, which
	/// SliceCollidedWithIron turns into 270.
	/// </summary>
	private bool CheckObstacleCollide(Vector2 point1, Vector2 point2)
	{
		Obstacle obstacle;
		IntersectionPoint intersection;
		Vector2 point;
		bool hasCollided = false;
		
		if(CheckObstaclesCollidesSegment(point1, point2, out obstacle, out intersection)) {
			// Can be false when a power slash passes through a cold obstacle, in which case the
			// segment counts as free.
			hasCollided = HandleObstacleCollide(obstacle, point1, point2, intersection);
		}
		else if(_electricPods != null && CheckElectricPodCollidesSegment(point1, point2, out point)) {
			SliceCollidedWithIron(point, Mathf.Atan2(point.y - point1.y, point.x - point1.x) * 180f / Mathf.PI - 90f);
			_levelStats.CollidedWithObject("ElectricPod", 1);
			hasCollided = true;
		}
		else if(_flamethrowers != null && CheckFlamethrowerCollidesSegment(point1, point2, out point)) {
			SliceCollidedWithIron(point, Mathf.Atan2(point.y - point1.y, point.x - point1.x) * 180f / Mathf.PI - 90f);
			_levelStats.CollidedWithObject("Flamethrower", 1);
			hasCollided = true;
		}
		else if(_windBlades != null && CheckWindBladePodCollidesSegment(point1, point2, out point)) {
			SliceCollidedWithIron(point, Mathf.Atan2(point.y - point1.y, point.x - point1.x) * 180f / Mathf.PI - 90f);
			_levelStats.CollidedWithObject("WindBlade_Pod", 1);
			hasCollided = true;
		}
		return hasCollided;
	}
	
	private bool CheckObstaclesCollidesSegment(Vector2 point1, Vector2 point2, out Obstacle obstacle, out IntersectionPoint intersection, bool onlyUnbinded = false)
	{
		// If obstacle for blade should be checkeck
		foreach(Obstacle obs in _obstacles) {
			// With onlyUnbinded set, only unbound obstacles are checked;
			// CheckCollideWithOutOfTheShape uses this. Only obstacles flagged obstacleForBlade can
			// block, and the first intersection found is returned.
			if(!onlyUnbinded || obs.unbinded) {
				if(obs.obstacleForBlade && obs.shape.GetSegmentIntersectionPoint(point1, point2, out intersection)) {
					obstacle = obs;
					return true;
				}
			}
		}
		obstacle = null;
		intersection = IntersectionPoint.zero;
		return false;
	}
	
	private bool HandleObstacleCollide(Obstacle obstacle, Vector2 slicePoint1, Vector2 slicePoint2, IntersectionPoint intersection)
	{
		// Fire obstacle?
		if(obstacle.isBurning) {
			// The hit effect is placed in front of the obstacle by its depth, not at the shape
			// front.
			PlayerCollided(new Vector3(intersection.x, intersection.y, obstacle.transform.localPosition.z - obstacle.size.z));
			_levelStats.CollidedWithObject("FireObstacle", 1);
			return true;
		}
		// Regular iron obstacle
		else if(_slashType != SlashType.PowerSlash) {
			// Cold iron stops any slash except a power slash; this path blocks the cut without
			// damaging the player.
			SliceCollidedWithIron(intersection.ToVector2(), Mathf.Atan2(intersection.y - slicePoint1.y, intersection.x - slicePoint1.x) * 180f / Mathf.PI - 90f);
			_levelStats.CollidedWithObject("IronObstacle", 1);
			return true;
		}
		// Power slash through a cold obstacle: no collision, so the caller goes on to cut.
		return false;
	}
	
	public void DetachObject(Obstacle obstacle)
	{
		_obstacles.Remove(obstacle);
		willUpdateObstacleCount = true;
	}
	
	// --------------------------------------------------------
	// ElectricPods
	// --------------------------------------------------------
	private void SetElectricPod(List<LevelElectricPodData> data)
	{
		// Null keeps the current pods; otherwise they are all replaced.
		if(data == null) {
			return;
		}
		if(_electricPods.Count > 0) {
			RemoveAllElectricPods();
		}
		foreach(LevelElectricPodData electricPodData in data) {
			AddElectricPod(electricPodData);
		}
	}
	
	public ElectricPod AddElectricPod(LevelElectricPodData data) {
		ElectricPod pod = AddElectricPod(data.id, data.color, data.position, data.pathData, data.unbinded);
		// A connectId of -1 or less means the pod has no electricity link.
		if(data.connectId > -1) {
			pod.SetElectricity(data.connectId, data.electricityOn, 
				data.electricityDelay, data.electricityDurationOn, data.electricityDurationOff);
		}
		return pod;
	}
	
	/// <summary>
	/// Creates a pod from the shared "Electric Pod" prefab under the shape's other-objects
	/// container. It does not set an iron-count flag, since pods are not counted there.
	/// </summary>
	public ElectricPod AddElectricPod(int id, int color, Vector2 position, PathData pathData = null, bool unbinded = false)
	{
		// Get prefab from asset manager
		GameObject prefab = _assetManager.GetGameObject("Electric Pod");
		if(prefab == null) {
			return null;
		}
		// Create game object
		GameObject gameObj = Instantiate(prefab) as GameObject;
		// Get component
		ElectricPod pod = gameObj.GetComponent<ElectricPod>();
		// Initialize pod
		pod.Init(id, color, this, _boundaryShape, _boundaryShape.othersContainer, position, pathData, unbinded);
		// Add to array
		_electricPods.Add(pod);
		// Set name
		gameObj.name = "Pod " + _electricPods.Count;
		return pod;
	}
	
	/// <summary>
	/// Destroys the pod's object if present and removes it from the list; no count flag is
	/// involved.
	/// </summary>
	public void RemoveElectricPod(ElectricPod pod)
	{
		// Destroy game object
		if(pod.gameObject) {
			GameObject.Destroy(pod.gameObject);
		}
		// Remove from array
		_electricPods.Remove(pod);
	}
	
	private void RemoveAllElectricPods()
	{
		if(_electricPods.Count == 0) {
			return;
		}
		foreach(ElectricPod pod in _electricPods) {
			Destroy(pod.gameObject);
		}
		_electricPods.Clear();
	}
	
	private bool CheckElectricPodCollidesSegment(Vector2 point1, Vector2 point2, out Vector2 intersectionPoint) 
	{
		foreach(ElectricPod pod in _electricPods) {
			// Only bound pods are solid here; unbound pods are handled by
			// CheckCollideWithOutOfTheShape through their electricity.
			if(!pod.unbinded && Math.CircleCollidesSegment(pod.position, ElectricPod.radius, point1, point2, out intersectionPoint)) {
				return true;
			}
		}
		intersectionPoint = Vector2.zero;
		return false;
	}
	
	private bool CheckElectricityCollidesSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint, bool onlyUnbinded = false) 
	{
		foreach(ElectricPod pod in _electricPods) {
			if(!onlyUnbinded || pod.unbinded) {
				// Only live electricity counts. The beam is the segment between the pod's two
				// electricity points, and the crossing is converted to world space through the
				// electricity object.
				if(pod.isElectricityOn) {
					Vector3[] points = pod.electriciyPoints;
					Vector2 intersectionPoint;
					if(points != null && Math.SegmentsIntersection(point1, point2, points[0], points[1], out intersectionPoint)) {
						collidePoint = pod.electricity.ConvertLocalPointToWorldPoint(intersectionPoint);
						return true;
					}
				}
			}
		}
		collidePoint = Vector2.zero;
		return false;
	}
	
	/// <summary>
	/// Electricity always damages the player, whatever the slash type.
	/// </summary>
	private void PlayerCollidedWithElectricity(Vector3 collidePosition)
	{
		PlayerCollided(collidePosition);
		_levelStats.CollidedWithObject("Electricity", 1);
	}
	
	/// <summary>
	/// Stops tracking the pod without destroying it.
	/// </summary>
	public void DetachObject(ElectricPod pod)
	{
		_electricPods.Remove(pod);
	}
	
	// --------------------------------------------------------
	// Flamethrowers
	// --------------------------------------------------------
	private void SetFlamethrowers(List<LevelFlamethrowerData> data)
	{
		// Null keeps the current flamethrowers; otherwise they are all replaced.
		if(data == null) {
			return;
		}
		if(_flamethrowers.Count > 0) {
			RemoveAllFlamethrowers();
		}
		foreach(LevelFlamethrowerData flamethrowerData in data) {
			AddFlamethrower(flamethrowerData);
		}
	}
	
	public Flamethrower AddFlamethrower(LevelFlamethrowerData data) {
		// The flame timing (on state, delay, on and off durations) is applied right after
		// creation.
		Flamethrower flamethrower = AddFlamethrower(data.position, data.size, data.angle, 
			data.rotateType, data.pathData, data.unbinded);
		flamethrower.SetFlame(data.flameOn, data.flameDelay, data.flameDurationOn, data.flameDurationOff);
		return flamethrower;
	}
	
	/// <summary>
	/// Creates a flamethrower from the "Flamethrower" prefab under the shape's other-objects
	/// container.
	/// </summary>
	public Flamethrower AddFlamethrower(Vector2 position, float flameSize, float flameAngle, 
		MoveableRotateType rotateType, PathData pathData = null, bool unbinded = false)
	{
		// Get prefab from asset manager
		GameObject prefab = _assetManager.GetGameObject("Flamethrower");
		if(prefab == null) {
			return null;
		}
		// Create game object
		GameObject gameObj = Instantiate(prefab) as GameObject;
		// Get component
		Flamethrower flamethrower = gameObj.GetComponent<Flamethrower>();
		// Initialize flamethrower
		flamethrower.Init(this, _boundaryShape, _boundaryShape.othersContainer, position, flameSize, flameAngle, 
			rotateType, pathData, unbinded);
		// Debug
		if(isDebugMode)
			flamethrower.isDebugMode = true;
		// Add to array
		_flamethrowers.Add(flamethrower);
		// Set name
		gameObj.name = "Flamethrower " + _flamethrowers.Count;
		return flamethrower;
	}
	
	public void RemoveFlamethrower(Flamethrower flamethrower)
	{
		// Destroy game object
		if(flamethrower.gameObject) {
			GameObject.Destroy(flamethrower.gameObject);
		}
		// Remove from array
		_flamethrowers.Remove(flamethrower);
	}
	
	private void RemoveAllFlamethrowers()
	{
		if(_flamethrowers.Count == 0) {
			return;
		}
		foreach(Flamethrower flamethrower in _flamethrowers) {
			Destroy(flamethrower.gameObject);
		}
		_flamethrowers.Clear();
	}
	
	private bool CheckFlamethrowerCollidesSegment(Vector2 point1, Vector2 point2, out Vector2 intersectionPoint) 
	{
		foreach(Flamethrower flamethrower in _flamethrowers) {
			// Only the bodies of bound flamethrowers block the blade; the flame is tested
			// separately and hurts the player.
			if(!flamethrower.unbinded && Math.CircleCollidesSegment(flamethrower.position, Flamethrower.radius, 
				point1, point2, out intersectionPoint)) 
			{
				return true;
			}
		}
		intersectionPoint = Vector2.zero;
		return false;
	}
	
	private bool CheckFlamethrowerFlameCollidesSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint, bool onlyUnbinded = false) 
	{
		foreach(Flamethrower flamethrower in _flamethrowers) {
			if(!onlyUnbinded || flamethrower.unbinded) {
				// The flamethrower itself decides whether its current flame touches the segment.
				if(flamethrower.FlameCollideWithSegment(point1, point2, out collidePoint)) {
					return true;
				}
			}
		}
		collidePoint = Vector3.zero;
		return false;
	}
	
	private void PlayerCollidedWithFlamethrowerFlame(Vector3 collidePosition)
	{
		PlayerCollided(collidePosition);
		_levelStats.CollidedWithObject("FlamehrowersFlame", 1);
	}
	
	public void DetachObject(Flamethrower flamethrower)
	{
		_flamethrowers.Remove(flamethrower);
	}
	
	// --------------------------------------------------------
	// WindBlades
	// --------------------------------------------------------
	private void SetWindBlades(List<LevelWindBladeData> data)
	{
		// Null keeps the current wind blades; otherwise they are all replaced.
		if(data == null) {
			return;
		}
		if(_windBlades.Count > 0) {
			RemoveAllWindBlades();
		}
		foreach(LevelWindBladeData windBladeData in data) {
			AddWindBlade(windBladeData);
		}
	}
	
	public WindBlade AddWindBlade(LevelWindBladeData data) {
		WindBlade windBlade = AddWindBlade(data.position, data.size, data.angle, 
			data.bladeCount, data.rotateType, data.pathData);
		return windBlade;
	}
	
	/// <summary>
	/// Creates a wind blade from the "Wind Blade" prefab. Unlike pods and flamethrowers, no unbound
	/// flag is passed.
	/// </summary>
	public WindBlade AddWindBlade(Vector2 position, float size, float angle, int bladeCount,
		MoveableRotateType rotateType, PathData pathData = null)
	{
		// Get prefab from asset manager
		GameObject prefab = _assetManager.GetGameObject("Wind Blade");
		if(prefab == null) {
			return null;
		}
		// Create game object
		GameObject gameObj = Instantiate(prefab) as GameObject;
		// Get component
		WindBlade windBlade = gameObj.GetComponent<WindBlade>();
		// Initialize wind blade
		windBlade.Init(this, _boundaryShape, _boundaryShape.othersContainer, position, 
			size, angle, bladeCount, rotateType, pathData);
		// Debug
		if(isDebugMode)
			windBlade.isDebugMode = true;
		// Add to array
		_windBlades.Add(windBlade);
		// Set name
		gameObj.name = "WindBlade " + _windBlades.Count;
		return windBlade;
	}
	
	public void RemoveWindBlade(WindBlade windBlade)
	{
		// Destroy game object
		if(windBlade.gameObject) {
			GameObject.Destroy(windBlade.gameObject);
		}
		// Remove from array
		_windBlades.Remove(windBlade);
	}
	
	private void RemoveAllWindBlades()
	{
		if(_windBlades.Count == 0) {
			return;
		}
		foreach(WindBlade windBlade in _windBlades) {
			Destroy(windBlade.gameObject);
		}
		_windBlades.Clear();
	}
	
	private bool CheckWindBladePodCollidesSegment(Vector2 point1, Vector2 point2, out Vector2 intersectionPoint) 
	{
		foreach(WindBlade windBlade in _windBlades) {
			// Every wind-blade pod is tested, with no bound or unbound filter.
			if(Math.CircleCollidesSegment(windBlade.position, WindBlade.podRadius, 
				point1, point2, out intersectionPoint)) 
			{
				return true;
			}
		}
		intersectionPoint = Vector2.zero;
		return false;
	}
	
	private bool CheckWindBladeCollidesSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint) 
	{
		foreach(WindBlade windBlade in _windBlades) {
			// The blades hurt the player, while the pod only blocks the blade.
			if(windBlade.BladeCollideWithSegment(point1, point2, out collidePoint)) {
				return true;
			}
		}
		collidePoint = Vector2.zero;
		return false;
	}
	
	private void PlayerCollidedWithWindBlade(Vector3 collidePosition)
	{
		PlayerCollided(collidePosition);
		_levelStats.CollidedWithObject("WindBlade", 1);
	}
	
	public void DetachObject(WindBlade windBlade)
	{
		_windBlades.Remove(windBlade);
	}
	
	// ---------------------------------------------------------
	// Iron Edges
	// ---------------------------------------------------------
	private void SetIronEdges(LevelShapeData shapeData)
	{
		// Creates one iron edge per shape point of type Iron. The settings list is read by a
		// separate index that advances only on iron points, so ironEdgeSettings must have one
		// entry per iron point, in shape-point order.
		if(shapeData == null) {
			return;
		}
		if(_ironEdges.Count > 0) {
			RemoveAllIronEdges();
		}
		// Read from the live boundary shape, so on Reset the edges match the shape's points at
		// that moment.
		ShapePoint[] shapePoints = boundaryShape.shapePoints;
		List<LevelObstacleSettings> settingsList = shapeData.ironEdgeSettings;
		int pointCount = shapePoints.Length;
		int ironIndex = 0;
		for(int i = 0; i < pointCount; i++) {
			if(shapePoints[i].type == ShapePointType.Iron) {
				IronEdge edge = AddIronEdge(i);
				// Apply settings
				LevelObstacleSettings settings = settingsList[ironIndex];
				if(settings.fireModeEnabled) {
					edge.SetFireModeEnabled(settings.fireModeInterval, settings.fireModeDelay, settings.fireModeOn);
				}
				ironIndex++;
			}
		}
	}
	
	/// <summary>
	/// Creates an iron edge from the "Iron Edge" prefab for one shape point, under the shape's
	/// iron-edge container, and flags the iron-object recount.
	/// </summary>
	public IronEdge AddIronEdge(int shapePointIndex) {
		// Get prefab from asset manager
		GameObject prefab = _assetManager.GetGameObject("Iron Edge");
		// Create game object
		GameObject gameObj = Instantiate(prefab) as GameObject;
		// Get component
		IronEdge edge = gameObj.GetComponent<IronEdge>();
		// Initialize iron
		edge.Init(this, _boundaryShape, _boundaryShape.ironEdgeContainer, shapePointIndex);
		// Debug
		if(isDebugMode) {
			edge.isDebugMode = true;
		}
		// Add to array
		_ironEdges.Add(edge);
		// Set name
		gameObj.name = "Iron Edge " + _ironEdges.Count;
		willUpdateIronEdgeCount = true;
		return edge;
	}
	
	private void RemoveAllIronEdges()
	{
		if(_ironEdges.Count == 0) {
			return;
		}
		foreach(IronEdge edge in _ironEdges) {
			Destroy(edge.gameObject);
		}
		_ironEdges.Clear();
	}
	
	/// <summary>
	/// Stops tracking the edge without destroying it and flags the recount.
	/// </summary>
	public void DetachObject(IronEdge iron)
	{
		_ironEdges.Remove(iron);
		willUpdateIronEdgeCount = true;
	}
	
	/// <summary>
	/// Handles the first iron edge the segment crosses. A burning edge damages the player; a cold
	/// edge blocks any non-power slash with an iron hit. A true result tells UpdateIntersections to
	/// keep the previous lastIntersection.
	/// </summary>
	private bool CheckIronEdgesCollide(Vector2 point1, Vector2 point2)
	{
		IronEdge ironEdge;
		IntersectionPoint intersection;
		bool hasCollided = false;
		if(CheckIronEdgesCollidesSegment(point1, point2, out ironEdge, out intersection)) {
			// Fire iron?
			if(ironEdge.isBurning) {
				// As with obstacles, the hit effect depth comes from the edge's own position and
				// size.
				PlayerCollided(new Vector3(intersection.x, intersection.y, ironEdge.transform.localPosition.z - ironEdge.size.z));
				_levelStats.CollidedWithObject("FireEdge", 1);
				hasCollided = true;
			}
			// Regular iron obstacle
			else if(_slashType != SlashType.PowerSlash) {
				SliceCollidedWithIron(intersection.ToVector2(), Mathf.Atan2(intersection.y - point1.y, intersection.x - point1.x) * 180f / Mathf.PI - 90f);
				_levelStats.CollidedWithObject("IronEdge", 1);
				hasCollided = true;
			}
		}
		return hasCollided;
	}
	
	private bool CheckIronEdgesCollidesSegment(Vector2 point1, Vector2 point2, out IronEdge ironEdge, out IntersectionPoint intersection) {
		// The first edge in list order wins, not the one closest to point1.
		foreach(IronEdge edge in _ironEdges) {
			if(edge.shape.GetSegmentIntersectionPoint(point1, point2, out intersection)) {
				ironEdge = edge;
				return true;
			}
		}
		ironEdge = null;
		intersection = IntersectionPoint.zero;
		return false;
	}
	
	public void DetachObject(BaseObstacle obstacle) {
		// Uses the exact runtime type: only an exact IronEdge goes to the edge overload, and
		// anything else is cast to Obstacle.
		if(obstacle.GetType() == typeof(IronEdge)) {
			DetachObject((IronEdge)obstacle);
		}
		else {
			DetachObject((Obstacle)obstacle);
		}
	}
	
	// ---------------------------------------------------------------------
	
	private void ChangeAllObjectsSpeedFactor(float speed, float time) {
		// Iron edges are not included here; only stars, obstacles, pods, flamethrowers and wind
		// blades get the speed factor.
		foreach(Star star in _stars)  {
			star.SetSpeedFactor(speed, time);
		}
		foreach(Obstacle obstacle in _obstacles) {
			obstacle.SetSpeedFactor(speed, time);
		}
		foreach(ElectricPod pod in _electricPods) {
			pod.SetSpeedFactor(speed, time);
		}
		foreach(Flamethrower flamethrower in _flamethrowers) {
			flamethrower.SetSpeedFactor(speed, time);
		}
		foreach(WindBlade windBlade in _windBlades) {
			windBlade.SetSpeedFactor(speed, time);
		}
	}
	
	/// <summary>
	/// Sets the slash look and damage multiplier for a boss booster level, then lowers the score
	/// keeper's target to match. Levels outside 0 to 2 only produce a log message.
	/// </summary>
	public void SetBossBooster(int boosterLevel) {
		if(boosterLevel < 0 || boosterLevel > 2) {
			Debug.Log("Boss booster level must be between 0 to 2");
		}
		// Slash effects
		if(boosterLevel == 0)
			_slashType = SlashType.Normal;
		else if(boosterLevel == 1)
			_slashType = SlashType.BossMid;
		else if(boosterLevel == 2)
			_slashType = SlashType.BossHi;
		
		_bossBoosterLevel = boosterLevel;
		// Boss damage in SliceShape is the removed-area fraction times this power.
		_bossBoosterPower = dataManager.bossBoosters[boosterLevel].power;
		// For example, boss HP 60 with power 100 gives a target of 0.4, and with power 150 gives
		// 0.6.
		_scoreKeeper._targetPercentage = 1f - _levelData.boss.GetBossHp(_levelMode) / _bossBoosterPower;
	}
	
	#region Bonus Power Ups
	
	private void SetBonuses(List<LevelBonusData> data)
	{
		// Bonuses are handed to the bonus controller with the level number; this class only reacts
		// to their use events.
		bonusCtrl.SetBonuses(_level, data);
	}
	
	private void OnBonusUsed(Bonus bonus)
	{
		// Called through the OnBonusUsed event; each bonus used adds its catch score.
		_scoreKeeper.AddBonusCaughtScore();
	}
	
	public void ExplodeStarByPowerUp(Star star, bool isBonus) {
		// Achievements count the destruction only for bonuses and outside tutorials.
		star.Explode();
		if(!_isTutorialEnabled && isBonus)
			AchievementManager.StartDestroyedByBonus(star.type, _levelStats);
	}
	
	public void OnBuddhaPowerUpStart() {
		// Multiplies the current speed instead of setting it, so it stacks on any speed in effect,
		// and music pitch drops to 0.7 over 0.2 seconds.
		gameSpeed *= PowerUpController.buddhaTimeFactor;
		_musicManager.SetPitch(0.7f, 0.2f);
	}
	
	public void OnBuddhaPowerUpDidFinish() {
		// A normal finish tweens time and pitch back to 1 over 0.2 seconds; an interruption below
		// snaps them back at once.
		SetGameSpeed(ORIGINAL_TIME_SCALE, 0.2f);
		_musicManager.SetPitch(1f, 0.2f);
	}
	
	public void OnBuddhaPowerUpInterrupted() {
		gameSpeed = ORIGINAL_TIME_SCALE;
		_musicManager.SetPitch(1f, 0f);
	}
	
	public void FreezeStarByPowerUp(Star star) {
		star.Freeze();
	}
	
	public void ChageStarToBambooByPowerUp(Star star) {
		star.ChangeTo(StarType.Bamboo);
	}
	
	// Iron Slash
	public void OnPowerSlashPowerUpStart() {
		// The booster controller is told first, then the blade switches to PowerSlash, which lets
		// cuts pass cold iron.
		_boosterCtrl.OnPowerSlashPowerUpStart();
		SetSlashType(SlashType.PowerSlash);
	}
	
	public void OnPowerSlashPowerUpDidFinished() {
		FinishPowerSlashPowerUp();
	}
	
	public void OnPowerSlashPowerUpInterrupted() {
		FinishPowerSlashPowerUp();
	}
	
	private void FinishPowerSlashPowerUp() {
		_boosterCtrl.OnPowerSlashPowerUpDidFinished();
		// While a power combo is still running, the blade stays PowerSlash; OnPowerComboEnd makes
		// the same check the other way.
		if(!combo.isPowerComboMode) {
			SetSlashType(defaultSlashType);
		}
	}
	
	public void RemoveObstacleByThunderbolt(BaseObstacle obstacle) {
		obstacle.RemoveByThunderbolt();
	}
	
	public void OnDragonBreathPowerUpUsed() {
		Direction direction;
		float initDelay;
		// If there is a cloud use its dissipating direction
		if(cloudCtrl != null && cloudCtrl.clouds != null) {
			// With clouds present, the wind follows their dissipation direction and starts at
			// once.
			direction = cloudCtrl.clouds.GetDissipateDirection();
			initDelay = 0f;
		}
		// Choose a random direction and create init delay to beactivated the same time with cloud.
		// So when booster use finishes and there is still cloud on scene, cloud dissipates oppsite direction of the shape rotation.
		else {
			// Without clouds, a random left or right direction is used, with a 3-second start
			// delay.
			direction = UnityEngine.Random.Range(0, 2) == 1 ? Direction.Left : Direction.Right;
			initDelay = 3f;
		}
		// Effect
		GameObject objWind = assetManager.GetGameObject("Dragon Breath Wind");
		DragonBreathWind wind = (Instantiate(objWind) as GameObject).GetComponent<DragonBreathWind>();
		// The wind object is created from the cached prefab; CacheLevelObjects caches it when
		// clouds or fire are possible.
		wind.Init(direction, initDelay);
		// Shake
		this.Shake(0.03f, 5f, true, 0.4f, false);
		// Event
		EventManager.DragonBreathPowerUpUsed(direction);
	}
	
	#endregion

	#region Booster Stuff
	
	/// <summary>
	/// As a pre-booster, it raises the slash limit itself, so later Resets refill to the larger
	/// count. In game, it only adds to the remaining slashes and restarts the game stopped by the
	/// extra-slash popup.
	/// </summary>
	public void OnExtraSlashPowerUpUsed(bool isPreBooster) {
		if(isPreBooster) {
			targetSlashCount += BoosterController.extraSlashCount;
			_remainingSlashCount = targetSlashCount;
			slashCounter.ChangeSlashWithBooster(_remainingSlashCount);
		}
		else {
			SetRemainingSlashCount(_remainingSlashCount + BoosterController.extraSlashCount, false);
			ResumeStoppedGame(0.5f);
			gsManager.ExtraSlashUsed();
		}
	}
	
	public void OnExtraBambooPowerUpUsed() {
		// The target is raised, which lowers the area that must be removed, because completion
		// checks _shapePercent <= _targetPercent.
		_targetPercent += BoosterController.extraBambooPercent;
		bambooBar.ChangeTargetPercentageWithBooster(_targetPercent);
	}
	
	/// <summary>
	/// Named as the close callback in OnSaveMeUsedOnHelperPopup. It spends one save-me (never below
	/// 0), restarts the stopped game and grants a shield.
	/// </summary>
	private void UseSaveMe() {
		InGameItem saveMeItem = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey());
		int saveMeInv = saveMeItem.count;
		dataManager.ChangeInGameItemCount(saveMeItem, Mathf.Max(saveMeInv - 1, 0));
		ResumeStoppedGame(0.5f);
		_powerUpCtrl.AddShieldPowerUp(false, true);
		gsManager.SaveMeUsed();
	}
	
	#endregion
	
	#region Slice Shape
	
	private void CheckSlices(Vector2 lastPoint, Vector2 curPoint)
	{
		// This fills the shared intersections list, which the checks below read.
		UpdateIntersections(lastPoint, curPoint);
		
		// At least two crossings are needed to bound a cut between two outline points.
		bool hasSliceOccured = intersections.Count > 1;
		// Collide checks
		bool hasCollided = !_isTutorialEnabled && CheckCollideWithOutOfTheShape(lastPoint, curPoint);
		
		// A hit on an unbound hazard outside the shape blocks cutting for this segment. In a
		// tutorial, only the cut the tutorial expects is accepted.
		if(!hasCollided && hasSliceOccured) {
			if(!_isTutorialEnabled || (_isTutorialEnabled && _tutorialManager.IsCorrectSlice(intersections[0], intersections[1]))) {
				// Slice shape
				SliceShape(intersections);
			}
		}
		// Clear current slice variables
		if(hasSliceOccured) {
			// Any cut attempt, even a blocked one, ends the slash timing, so the next crossing
			// starts a new timeout.
			ClearCurrentSliceVariables();
		}
		// Leaving the shape drops the open crossing and tells the sound helper that the slash has
		// left the shape.
		if(!isTouchInsideShape) {
			lastIntersection = IntersectionPoint.zero;
			firstIntOccured = false;
			firstIntersectionTime = 0f;
			slashSoundHelper.OnShapeIntersectionEnd();
		}
	}
	
	/// <summary>
	/// Builds the ordered crossing list for one segment. The previous open crossing comes first,
	/// then crossings from it to the current touch that are on neither that edge nor the edge of
	/// this segment's last crossing, then this segment's crossings. It finishes by updating
	/// lastIntersection unless an iron edge blocked.
	/// </summary>
	private void UpdateIntersections(Vector2 lastPoint, Vector2 curPoint)
	{
		intersections.Clear();
		// New collidings
		_boundaryShape.GetSegmentIntersectionPoints(lastPoint, curPoint, ref intersections1);
		IntersectionPoint item;
		int nInt = intersections1.Count;
		// Add last intersection if exists
		if(lastIntersection.x != 0 || lastIntersection.y != 0) {
			// The open crossing from earlier frames is the start of a cut that spans several
			// samples.
			intersections.Add(lastIntersection);
			// Check if on this area there is another collide, so before this point DO NOT COUNT this point
			_boundaryShape.GetSegmentIntersectionPoints(new Vector2(lastIntersection.x, lastIntersection.y), 
				shapeTouchPosition, ref intersections2);
			// The extra query runs from the open crossing to the current touch, to catch outline
			// crossings that the short segment alone would miss.
			int collidedAfter = intersections2.Count;
			if(collidedAfter > 0) {
				IntersectionPoint lastOfCurrentCutted = nInt > 0 ? intersections1[nInt - 1] : IntersectionPoint.zero;
				for(int i = 0; i < collidedAfter; i++) {
					item = intersections2[i];
					if(item.index != lastIntersection.index 
						&& lastOfCurrentCutted.index != item.index
						&& item.x != 0 && item.y != 0
					) {
						intersections.Add(item);
					}
				}
				// The scratch list is cleared after use; GetSegmentIntersectionPoints fills it by
				// reference.
				intersections2.Clear();
			}
		}
		// Add current intersections
		if(nInt > 0) {
			for(int i = 0; i < nInt; i++) {
				intersections.Add(intersections1[i]);
			}
			intersections1.Clear();
		}
		// If there is any intersection execpt the one at the moment, set lastIntersection
		int count = intersections.Count;
		// Any crossing starts the slash timer on the first occasion and opens the crossing state.
		if(count > 0) {
			if(!firstIntOccured) {
				firstIntOccured = true;
				firstIntersectionTime = Time.time;
				slashSoundHelper.OnShapeIntersectionStart();
			}
			// Check iron edges, this method decides lastIntersection
			if(!CheckIronEdgesCollide(lastPoint, curPoint)) {
				// The newest crossing becomes the open one for the next frame; an iron hit keeps
				// the older one.
				lastIntersection = intersections[count - 1];
			}
		}
	}
		
	/// <summary>
	/// Cuts the shape along consecutive crossing pairs within the timeout. A valid pair has
	/// distinct points on different edges with its midpoint inside the shape. Hazards on a pair
	/// stop the whole loop, while iron only skips that pair. After at least one cut, it updates the
	/// bar or boss, score, events and stats.
	/// </summary>
	private void SliceShape(List<IntersectionPoint> intersectionPoints)
	{
		sliceTime = Time.time - firstIntersectionTime;
		if(_isTutorialEnabled || sliceTime < sliceTimeOutDuration) {
			int slices = 0;
			IntersectionPoint point1;
			IntersectionPoint point2;
			float originalArea = _boundaryShape.currentArea;
			float sliceSpeed;
			// Calculate slice power
			sliceSpeed = sliceTime == 0 ? 1f : Vector2.Distance(shapeTouchPosition, lastShapeTouchPosition) / sliceTime;
			// Speed is the last segment's length over the whole slice time. With the defaults, 10
			// units over 0.25 seconds gives a speed of 40 and a power of 0.2 + 0.4 * 0.8 = 0.52; a
			// time of zero uses speed 1.
			slicePower = minSlicePower + Mathf.Clamp(sliceSpeed / slicePowerUnitSpeed, 0f, 1f) * (1f - minSlicePower);
			// Slice on each line
			for(int pi = 0; pi < intersectionPoints.Count - 1; pi++) {
				// Pairs are (0,1), (1,2) and so on, so n crossings give up to n-1 cuts.
				point1 = intersectionPoints[pi];
				point2 = intersectionPoints[pi + 1];
				// If they are not same point and not same line
				if(!IntersectionPoint.EqualToPoint(point1, point2) 
					&& point1.index != point2.index 
					&& _boundaryShape.PointIsInside(new Vector2((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f))
				) {
					// The hazard checks run on the straight chord between the two crossings, not
					// on the finger path.
					Vector2 p1 = new Vector2(point1.x, point1.y);
					Vector2 p2 = new Vector2(point2.x, point2.y);
					// Star Collide case, it should be checket first
					// Because of the control of available intersections
					if(!_isTutorialEnabled) {
						// Star
						Star collidedStar;
						Vector3 collidePoint;
						// A star on the chord ends the loop, since PlayerCollided has already
						// interrupted the slice.
						if(CheckStarsCollidesSegment(p1, p2, out collidedStar, out collidePoint)) {
							PlayerCollidedWithStar(collidedStar, collidePoint);
							break;
						}
						// Electric
						else if(_electricPods != null 
							&& CheckElectricityCollidesSegment(p1, p2, out collidePoint)
						) {
							PlayerCollidedWithElectricity(collidePoint);
							break;
						}
						// Flamethrower flame
						else if(_flamethrowers != null 
							&& CheckFlamethrowerFlameCollidesSegment(p1, p2, out collidePoint)
						) {
							PlayerCollidedWithFlamethrowerFlame(collidePoint);
							break;
						}
						// Wind blades
						else if(_windBlades != null 
							&& CheckWindBladeCollidesSegment(p1, p2, out collidePoint)
						) {
							PlayerCollidedWithWindBlade(collidePoint);
							break;
						}
					}
					// Iron Edge and iron obstacle
					if(!CheckIronEdgesCollide(p1, p2) && !CheckObstacleCollide(p1, p2)) {
						// Slice
						bool sliced = CreateSlices(point1, point2);
						// Only cuts that CreateSlices actually made are counted.
						if(sliced) {
							slices++;
						}
					}
				}
			}
			// If at least one slice occurs, calculate percentage
			if(slices > 0) {
				// For example, with an original area of 100 going from 80 to 60, the removed
				// fraction is 0.2.
				float removedArea = originalArea - _boundaryShape.currentArea;
				float slicePercentage = removedArea / _boundaryShape.originalArea;
				if(gameMode == GameMode.Standard) {
					// The bar reads _shapePercent, which CreateSlices has already updated.
					bambooBar.SetPercentage(_shapePercent, slicePower);					
				}
				else if(gameMode == GameMode.Boss) {
					// A 0.2 slice with booster power 150 hits the boss for 30.
					float bossPower = slicePercentage * _bossBoosterPower;
					boss.Hit(bossPower, slicePower);
				}
				// Update score keeper
				_scoreKeeper.AddSliceScore(_shapePercent, slicePercentage, combo.sliceCountInChain);
				// Shape sliced event 
				OnShapeSliced(slices, slicePercentage);
				// Update level stats
				_levelStats.ShapeSliced(slices, slicePercentage, shapePercent);
			}
		}
		else {
			// Past the timeout the slash is dropped without cutting.
			SliceCanceled();
		}
	}
	
	/// <summary>
	/// Makes one cut between two crossings. The shape proposes two pieces; stars decide which piece
	/// stays. Stars on both sides reject the cut with a warning, and with no stars the larger piece
	/// stays. The mesh must allow the cut. Then the smaller-side piece is removed, objects on it
	/// are moved, and effects and bonuses follow.
	/// </summary>
	private bool CreateSlices(IntersectionPoint point1, IntersectionPoint point2)
	{
		bool created = false;
		bool hasCollidingWithDefaultShape = false;
		bool hasCollidingWithRemovedShape = false;
		Vector2 p1 = new Vector2(point1.x, point1.y);
		Vector2 p2 = new Vector2(point2.x, point2.y);
		
		ShapePoint[] defaultShapePoints;
		ShapePoint[] removedShapePoints;
		bool isSingleSlice;
		// GetSlices returns the two candidate outlines and whether this is a single slice.
		bool sliced = _boundaryShape.GetSlices(point1, point2, out defaultShapePoints, out removedShapePoints, out isSingleSlice);
		if(!sliced) {
			return false;
		}
		// Both scratch lists are refilled here for SliceObjectsOnShape.
		tmpStarsToSlice.Clear();
		_freezedStars.Clear();
		Vector3 pos;
		foreach(Star star in _stars) {
			pos = star.position;
			// Sliceable stars on the chord are cut rather than counted on either side. Unfrozen
			// stars anchor the side that contains them. Frozen freezable stars anchor nothing and
			// are only collected to be knocked out.
			if(star.sliceable && Math.CircleCollidesSegment(pos, star.radiusForSlice, p1, p2)) {
				tmpStarsToSlice.Add((BambooStar)star);
			}
			else if(star.coreStatus != StarStatus.Freezed) {
				// The point-in-polygon test is only made against the default piece, and anything
				// outside it is counted on the removed side.
				if(Math.PointInPolygon(pos, defaultShapePoints)) {
					hasCollidingWithDefaultShape = true;
				}
				else {
					hasCollidingWithRemovedShape = true;
				}
			}
			else if(star.freezable) {
				_freezedStars.Add(star);
			}
		}
		// If there is no star on part, choose smaller piece
		if(!hasCollidingWithDefaultShape && !hasCollidingWithRemovedShape) {
			// With no anchoring stars, the piece with the larger area is kept.
			if(Math.ShapeArea(defaultShapePoints) > Math.ShapeArea(removedShapePoints)) {
				hasCollidingWithDefaultShape = true;
			}
			else {
				hasCollidingWithRemovedShape = true;
			}
		}
		// If star collided with each side, give some feedback
		if(hasCollidingWithDefaultShape && hasCollidingWithRemovedShape) {
			// A cut that would separate stars is refused, with a warning line, a wrong-slash sound
			// and an interrupt sound.
			slashLineCtrl.ShowWarningLine(p1, p2);
			_soundManager.PlaySlashWrong();
			slashSoundHelper.OnSlashInteruppted();
			return false;
		}
		// Mesh checks
		if(_boundaryShape.MeshDoesAllowCut(p1, p2, hasCollidingWithDefaultShape, isSingleSlice)) {
			// After the swap, defaultShapePoints always holds the piece that stays and
			// removedShapePoints the one that flies off.
			if(!hasCollidingWithDefaultShape) {
				Utils.Swap(ref defaultShapePoints, ref removedShapePoints);
			}
			Rect removedShapeBound = Math.GetBound(removedShapePoints);
			// A removed piece with zero width or height is skipped.
			if(removedShapeBound.width > 0 && removedShapeBound.height > 0) {
				float originalArea = _boundaryShape.currentArea;
				Vector3 force;
				Vector3 torque;
				Vector3 removedShapeOffset;
				// Force, torque and depth offset are computed from the chord and this slash's
				// power.
				RemovedShapeForce(point1, point2, slicePower, removedShapePoints, out force, out torque, out removedShapeOffset);
				// The slice plane passes through the chord, using the camera's absolute z
				// distance, and is also used to cut bamboo stars.
				tmpSlicePlanes[0] = Math.MakeSlicePlane(p1, p2, Mathf.Abs(cameraPerspective.transform.position.z));
				RemovedShape removedShape = _boundaryShape.CreateSlice(p1, p2, ref defaultShapePoints, ref removedShapePoints, 
					hasCollidingWithDefaultShape, force, torque, removedShapeOffset, tmpSlicePlanes, hasCollidingWithDefaultShape, 
					isSingleSlice);
				// Objects are only moved onto a removed piece when the shape produced one.
				if(removedShape != null) {
					if(disableColliderWhenSlice)
						removedShape.EnableCollider(false, disableColliderForDuration);
					SliceObjectsOnShape(p1, p2, removedShapePoints, removedShape, force, torque, 
						removedShapeOffset, tmpSlicePlanes);
				}
				// Target Percentage Calculation
				float currentArea = _boundaryShape.currentArea;
				float removedArea = originalArea - currentArea;
				// The shape's own percentage replaces the value, so it stays exact across many
				// cuts.
				_shapePercent = _boundaryShape.areaPercentage;
				// Bonus throws
				bonusCtrl.ThrowBonus(removedArea / currentArea, point1, point2, force);
				// SlashLines
				slashLineCtrl.ShowSlashRay(slashType, p1, p2);
				// Slashed particles
				ShowSlashParticles(p1, p2, force, removedShapeOffset);
				
				// Slash sound
				slashSoundHelper.OnShapeSliced(Vector2.Distance(p1, p2));
				

				// The cut counts even when the shape returned no removed piece object.
				created = true;
			}
		}
		return created;
	}
	
	/// <summary>
	/// Moves objects off the removed piece after a cut. Edges and obstacles that the line crosses
	/// are cut; objects inside the removed outline are kicked off on a strong slash or parented to
	/// the piece on a weak one. Each loop steps its index back when an object leaves its list
	/// through Kick or Detach.
	/// </summary>
	private void SliceObjectsOnShape(Vector2 slicePoint1, Vector2 slicePoint2,
				ShapePoint[] removedShapePoints, RemovedShape removedShape, 
				Vector3 baseForce, Vector3 baseTorque, Vector3 removedShapeOffset, 
				Plane[] slicePlanes)
	{
		Vector3 bonusKickforce = Vector3.zero;
		// basePower > 5 is the threshold between kicking objects off and letting them ride with
		// the removed piece.
		float basePower = baseForce.magnitude; // How power was on slice
		// The line is extended 0.1 past each end, so objects at the crossings are still cut. For
		// example, (0,0)–(3,4) becomes (-0.06,-0.08)–(3.06,4.08).
		Vector2 expandLine = (slicePoint2 - slicePoint1).normalized * 0.1f;
		Vector2 expandedPoint1 = slicePoint1 - expandLine;
		Vector2 expandedPoint2 = slicePoint2 + expandLine;
		// Iron Edges
		if(_ironEdges.Count > 0) {
			for(int ei = 0; ei < _ironEdges.Count; ei++) {
				IronEdge iron = _ironEdges[ei];
				bool detach = false;
				RemovedObstacle removedObstacle;
				// The iron edge cuts itself against the removed outline and returns its cut-off
				// part.
				bool sliced = iron.Slice(expandedPoint1, expandedPoint2, removedShapePoints, true, out removedObstacle);
				// If slice risks isolation shape, order remaining part to removed part lightly
				if(sliced) {
					// An edge left with under 10% of its shape is kicked off whole.
					if(iron.shapeAreaPercentage < 0.1f) {
						detach = true;
					}
					// The cut-off part moves with the removed piece and is kicked slightly harder
					// than the piece.
					removedObstacle.transform.Translate(removedShapeOffset);
					removedObstacle.Kick(baseForce * UnityEngine.Random.Range(1f, 1.5f), baseTorque * UnityEngine.Random.Range(0.75f, 1.25f));
					_levelStats.ObjectSliced("IronEdge", 1);
				}
				else if(Math.PointInPolygon(iron.position + iron.center, removedShapePoints)) {
					// An uncut edge whose center lies in the removed piece goes with it.
					iron.transform.Translate(removedShapeOffset);
					if(basePower > 5) {
						detach = true;
					}
					else {
						iron.transform.parent = removedShape.transform;
						iron.Detach();
						// The index steps back one, which keeps iteration correct when Detach
						// removes the edge from _ironEdges through DetachObject.
						ei--;
					}
				}
				if(detach) {
					// The index step below assumes the kicked edge leaves _ironEdges.
					iron.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.15f, 0.2f));
					ei--;
				}
			}
		}
		// Obstacles
		if(_obstacles.Count > 0) {
			for(int oi = 0; oi < _obstacles.Count; oi++) {
				Obstacle obstacle = _obstacles[oi];
				bool detach = false;
				// Check slice first
				RemovedObstacle removedObstacle;
				bool sliced = obstacle.Slice(expandedPoint1, expandedPoint2, removedShapePoints, true, out removedObstacle);
				// If slice risks isolation shape, order remaining part to removed part lightly
				if(sliced) {
					// A moving bound obstacle is detached when it now lies outside the shape, or
					// when its collide circle touches the new outline. An unbound one, like a
					// still one, is only detached when under 10% of it is left.
					bool obstacleIsMoving = obstacle.isMoving;
					if(obstacleIsMoving) {
						Vector3 point = obstacle.position;
						if(!obstacle.unbinded) {
							if(_boundaryShape.PointIsInside(point)) {
								detach = Math.CircleCollidesSegments(_boundaryShape.shapePoints, point, obstacle.collideRadius);
							}
							else {
								detach = true;
							}
						}
						else if(obstacle.shapeAreaPercentage < 0.1f) {
							detach = true;
						}
					}
					else if(obstacle.shapeAreaPercentage < 0.1f) {
						detach = true;
					}
					// Exit case
					if(detach)
						obstacle.transform.Translate(removedShapeOffset);
					// We don't have any kind of removed part, so just check null
					if(removedObstacle != null) {
						// The cut-off part is kicked when the obstacle moves or the slash is
						// strong; otherwise it rides on the removed piece.
						removedObstacle.transform.Translate(removedShapeOffset);
						if(obstacleIsMoving || basePower > 5) {
							removedObstacle.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.15f, 0.2f));
						}
						else {
							removedObstacle.transform.parent = removedShape.transform;
						}
					}
					_levelStats.ObjectSliced(obstacle.type + "Obstacle", 1);
				}
				// For unbinded Obastacle (iron only) no need to destroy while sliced
				else if(!obstacle.unbinded) {
					// A rotating obstacle is tested at its position and others at position plus
					// center. Unbound obstacles are never carried off whole.
					if(Math.PointInPolygon(obstacle.isRotating ? obstacle.position : obstacle.position + obstacle.center, removedShapePoints)) 
					{
						obstacle.transform.Translate(removedShapeOffset);
						if(basePower > 5) {
							detach = true;
						}
						else {
							obstacle.transform.parent = removedShape.transform;
							obstacle.Detach();
							oi--;
						}
					}
				}
				// In case removedObject is not available
				if(detach) {
					obstacle.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					oi--;
				}
			}
		}
		// Pods
		if(_electricPods.Count > 0) {
			for(int epi = 0; epi < _electricPods.Count; epi++) {
				ElectricPod pod = _electricPods[epi];
				// Bound pods inside the removed outline are kicked off or carried; the index steps
				// back in both cases.
				if(!pod.unbinded && Math.PointInPolygon(pod.position, removedShapePoints)) {
					pod.transform.Translate(removedShapeOffset);
					if(basePower > 5) {
						pod.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					}
					else {
						pod.transform.parent = removedShape.transform;
						pod.Detach();
					}
					epi--;
				}
			}
		}
		// Flamethrowers
		if(_flamethrowers.Count > 0) {
			for(int fi = 0; fi < _flamethrowers.Count; fi++) {
				Flamethrower flamethrower = _flamethrowers[fi];
				// Same rule as pods: only bound flamethrowers are moved, by kick or carry,
				// depending on basePower.
				if(!flamethrower.unbinded && Math.PointInPolygon(flamethrower.position, removedShapePoints)) {
					flamethrower.transform.Translate(removedShapeOffset);
					if(basePower > 5) {
						flamethrower.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					}
					else {
						flamethrower.transform.parent = removedShape.transform;
						flamethrower.Detach();
					}
					fi--;
				}
			}
		}
		// Wind Blades
		if(_windBlades.Count > 0) {
			for(int wi = 0; wi < _windBlades.Count; wi++) {
				WindBlade windBlade = _windBlades[wi];
				// Wind blades in the removed outline are always kicked, whatever the power or
				// binding.
				if(Math.PointInPolygon(windBlade.position, removedShapePoints)) {
					windBlade.transform.Translate(removedShapeOffset);
					windBlade.Kick(baseForce * UnityEngine.Random.Range(1f, 1.25f), baseTorque * UnityEngine.Random.Range(0.2f, 0.3f));
					wi--;
				}
			}
		}
		// Stars
		if(tmpStarsToSlice.Count > 0) {
			// Each bamboo star on the chord is cut by the slice plane with the piece's force and
			// torque.
			foreach(BambooStar star in tmpStarsToSlice) {
				star.transform.Translate(removedShapeOffset);
				star.Slice(slicePlanes, baseForce, baseTorque);
			}
			_levelStats.ObjectSliced("BambooStar", tmpStarsToSlice.Count);
		}
		if(_freezedStars.Count > 0) {
			for(int si = 0; si < _freezedStars.Count; si++) {
				Star star = _freezedStars[si];
				// Frozen stars in the removed piece get a stronger kick than the piece: 1.25–1.5×
				// on x and y, and 1.5–2× in depth.
				if(Math.PointInPolygon(star.position, removedShapePoints)) {
					star.transform.Translate(removedShapeOffset);
					bonusKickforce.x = baseForce.x * UnityEngine.Random.Range(1.25f, 1.5f);
					bonusKickforce.y = baseForce.y * UnityEngine.Random.Range(1.25f, 1.5f);
					bonusKickforce.z = baseForce.z * UnityEngine.Random.Range(1.5f, 2.0f);
					star.Kick(bonusKickforce, baseTorque * UnityEngine.Random.Range(0.15f, 0.3f));
				}
			}
		}
	}
	
	/// <summary>
	/// Tests the segment against unbound hazards that can lie outside the shape. Live electricity
	/// and flame hurt the player. An unbound blade obstacle is handled by HandleObstacleCollide; if
	/// a power slash passes, its stand can still block, otherwise the obstacle is cut and its part
	/// thrown randomly.
	/// </summary>
	private bool CheckCollideWithOutOfTheShape(Vector2 point1, Vector2 point2)
	{
		bool hasCollided = false;
		
		Vector3 collidePoint;
		// Electricity on middle of nowhere
		if(_electricPods != null && CheckElectricityCollidesSegment(point1, point2, out collidePoint, true)) {
			PlayerCollidedWithElectricity(collidePoint);
			hasCollided = true;
		}
		// Flamethrower flame
		if(_flamethrowers != null && CheckFlamethrowerFlameCollidesSegment(point1, point2, out collidePoint, true)) {
			PlayerCollidedWithFlamethrowerFlame(collidePoint);
			hasCollided = true;
		}
		// Obstacles
		Obstacle obstacle;
		IntersectionPoint intersection;
		if(_obstacles != null && CheckObstaclesCollidesSegment(point1, point2, out obstacle, out intersection, true)) {
			// Normal obstacle collide
			hasCollided = HandleObstacleCollide(obstacle, point1, point2, intersection);
			// Stand case
			if(!hasCollided) {
				if(obstacle.StandCollideWithSegment(point1, point2, out collidePoint)) {
					// The obstacle's stand blocks like iron, even for a power slash.
					SliceCollidedWithIron(collidePoint, Mathf.Atan2(collidePoint.y - point1.y, collidePoint.x - point1.x) * 180f / Mathf.PI - 90f);
					_levelStats.CollidedWithObject("IronObstacleStand", 1);
					hasCollided = true;
				}
				else {
					// Slice
					Vector2 expandLine = (point2 - point1).normalized * 0.2f;
					// The cut line is extended 0.2 each way, twice the margin used in
					// SliceObjectsOnShape.
					Vector2 expandedPoint1 = point1 - expandLine;
					Vector2 expandedPoint2 = point2 + expandLine;
					RemovedObstacle removedObstacle = null;
					obstacle.Slice(expandedPoint1, expandedPoint2, null, false, out removedObstacle);
					if(removedObstacle != null) {
						// The free piece gets a random sideways sign, an upward force of 3–6, a
						// depth of -1 to -3, and a mostly z spin.
						removedObstacle.Kick(new Vector3(UnityEngine.Random.Range(1f, 2f) * (UnityEngine.Random.Range(0, 2) == 0 ? 1f : -1f), UnityEngine.Random.Range(3f, 6f), UnityEngine.Random.Range(-1f, -3f)), 
							new Vector3(UnityEngine.Random.Range(0f, 5f), UnityEngine.Random.Range(0f, 5f), UnityEngine.Random.Range(5f, 15f)));
					}
				}
			}
		}
		return hasCollided;
	}
	
	/// <summary>
	/// Computes the throw for a removed piece from the chord's angle, which side of the chord the
	/// piece lies on, and the slash power. Four branches cover a piece above (or a vertical chord),
	/// steep chords, middle angles and near-horizontal chords below. The torque is then signed by
	/// direction.
	/// </summary>
	private void RemovedShapeForce(IntersectionPoint point1, IntersectionPoint point2, float power, ShapePoint[] shapePoints, out Vector3 force, out Vector3 torque, out Vector3 positionOffset)
	{
		positionOffset = Vector3.zero;
		// Move Vector
		Vector3 moveVector = new Vector3(point2.x - point1.x, point2.y - point1.y, 0f);
		moveVector.Normalize();
		// Angle
		float lineLength = IntersectionPoint.Distance(point1, point2);
		// The angle math uses the chord's horizontal extent against its length.
		float xLength = Mathf.Abs(point1.x - point2.x);
		// realAngle is the chord direction turned by 90 degrees, folded into 0–180. For
		// (0,0)–(1,1), acos(1/√2) is 45°, firstAngle is 45°, and equal signs give 135°; for
		// (0,0)–(1,-1) it stays 45°.
		float firstAngle = (Mathf.PI * 0.5f) - Mathf.Acos(xLength / lineLength);
		float realAngle = Mathf.Sign(point2.x - point1.x) == Mathf.Sign(point2.y - point1.y) ? Mathf.PI - firstAngle : firstAngle;
		// Left and Right
		float leftRightMultiplier = 1f;
		if(point1.x != point2.x) {
			// The chord is treated as the line y = m·x + c. For (0,0)–(2,2), m is 1 and c is 0; a
			// piece centered at (1,3) lies above, so the multiplier is +1.
			float rightIfPositive = (point2.y - point1.y) / (point2.x - point1.x);
			float funcConstant = point2.y - rightIfPositive * point2.x;
			Vector2 center = Math.GetShapeCenter(shapePoints);
			float funcY = rightIfPositive * center.x + funcConstant;
			// A piece centered below the line gives -1. A vertical chord skips this and keeps +1.
			leftRightMultiplier = center.y < funcY ? -1f : 1f;
		}
		// Calculate
		Vector3 vectorMultiplier = Vector3.one;
		// Force
		float angleInDegree = realAngle * Mathf.Rad2Deg;
		force = new Vector3();
		// right or left
		if(leftRightMultiplier > 0) {
			// For a 135° chord, cos is -0.707, so x is -0.707 * 250 ≈ -177, clamped to -150, then
			// scaled by power. Power scales only the varying part of y.
			force.x = Mathf.Clamp(
				leftRightMultiplier * (sliceForceMin.x + Mathf.Cos(realAngle) * (sliceForceMax.x - sliceForceMin.x)), 
				sliceForceRangeXmin, sliceForceRangeXmax) * power;
			force.y = sliceForceMin.y + Mathf.Sin(realAngle) * (sliceForceMax.y - sliceForceMin.y) * power;
			// Depth is a random value between -25 and -100 that does not depend on power; the
			// other branches scale it by 0.75.
			force.z = UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z);
			// In this branch torque.y is zeroed later through the multiplier.
			vectorMultiplier.y = 0f;
		}
		else if(angleInDegree < 30 || angleInDegree > 150) {
			// A piece below a steep chord (angle under 30 or over 150) gets the same formula, plus
			// a -0.5 depth offset.
			force.x = Mathf.Clamp(
				leftRightMultiplier * (sliceForceMin.x + Mathf.Cos(realAngle) * (sliceForceMax.x - sliceForceMin.x)), 
				sliceForceRangeXmin, sliceForceRangeXmax) * power;
			force.y = sliceForceMin.y + Mathf.Sin(realAngle) * (sliceForceMax.y - sliceForceMin.y) * power;
			force.z = UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z) * 0.75f;
			vectorMultiplier.y = 0f;
			// The offset pulls the removed piece toward the camera so it is drawn in front of the
			// shape. Effects and objects are translated by it too.
			positionOffset.z = -0.5f;
		}
		else if(angleInDegree < 80 || angleInDegree > 100) {
			// The angle is mirrored by 90°: 60° becomes 150° and 120° becomes 30°. x is then
			// scaled by 1.5.
			float mirrorX = angleInDegree < 90 ? (angleInDegree + 90f) * Mathf.Deg2Rad : (angleInDegree - 90f) * Mathf.Deg2Rad;
			force.x = Mathf.Clamp(
				sliceForceMin.x + Mathf.Cos(mirrorX) * (sliceForceMax.x - sliceForceMin.x), 
				sliceForceRangeXmin, sliceForceRangeXmax) * power * 1.5f;
			// In this branch the full max y is scaled by power, not the max-min range.
			force.y = sliceForceMin.y + Mathf.Sin(mirrorX) * sliceForceMax.y * power;
			force.z = UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z) * 0.75f;
			vectorMultiplier.y = 0f;
			vectorMultiplier.z = 0f;
			positionOffset.z = -0.5f;
		}
		else {
			// A near-horizontal chord (80–100°) with the piece below: only y and z are set, so x
			// stays 0, and y is halved.
			force.y = (sliceForceMin.y + Mathf.Sin(realAngle) * sliceForceMax.y * power) * 0.5f;
			force.z = UnityEngine.Random.Range(sliceForceMin.z, sliceForceMax.z) * 0.75f;
			if(point1.x > point2.x) {
				force.x = -force.x;
			}
			// A random ±0.5 sets the direction of the x spin, and y torque is doubled.
			vectorMultiplier.x = UnityEngine.Random.Range(0f, 2f) < 1f ? -0.5f : 0.5f;
			vectorMultiplier.y = 2;
			vectorMultiplier.z = 0;
			positionOffset.z = -0.5f;
		}
		// Torque
		torque = new Vector3 ();
		// With power 1 and the default torque ranges, the first branch gives torque x = -50, y = 0
		// and z = sin(realAngle) * 75.
		torque.x = -(sliceTorqueMin.x + sliceTorqueMax.x * power) * vectorMultiplier.x;
		torque.y = (sliceTorqueMin.y + Mathf.Cos(realAngle) * (sliceTorqueMax.y - sliceTorqueMin.y) * power) * vectorMultiplier.y;
		torque.z = (sliceTorqueMin.z + Mathf.Sin(realAngle) * (sliceTorqueMax.z - sliceTorqueMin.z) * power) * vectorMultiplier.z;
		// The x spin flips when the chord runs upward, and the y spin flips when it runs
		// rightward.
		if(point1.y < point2.y) {
			torque.x = -torque.x;
		}
		if(moveVector.x > 0) {
			torque.y = -torque.y;
		}
	}
	
	/// <summary>
	/// After a successful cut, it marks the level as played, spends one slash (per call, not per
	/// cut), then checks for a win before checking for running out. A cut that both reaches the
	/// target and uses the last slash therefore wins.
	/// </summary>
	private void OnShapeSliced(int slices, float slicePercentage)
	{
		if(slices == 0) {
			return;
		}
		_isLevelHasPlayed = true;
		EventManager.ShapeSliced(slicePercentage);
		
		if(targetSlashCount > 0) {
			SetRemainingSlashCount(_remainingSlashCount - 1, false);
		}
		
		// Standard mode wins at or below the target area; Boss mode wins when the boss's hit
		// points are at or below 0.
		if((gameMode == GameMode.Standard && _shapePercent <= _targetPercent) ||
			(gameMode == GameMode.Boss && boss.hitPoint <= 0f)
		) {
			LevelCompleted();
			bonusCtrl.StopNewGeneratedBonuses();
		}
		else if(targetSlashCount > 0 && _remainingSlashCount == 0) {
			// With no slashes left and no win, the game stops and the extra-slash purchase popup
			// follows.
			ShowExtraSlashPopup();
			bonusCtrl.StopNewGeneratedBonuses();
		}
	}
	
	/// <summary>
	/// Drops the open crossing, slice timing and trail without the interruption sound.
	/// </summary>
	private void SliceCanceled()
	{
		lastIntersection = IntersectionPoint.zero;
		ClearCurrentSliceVariables();
		slashTrail.Stop();
	}
	
	/// <summary>
	/// Same as SliceCanceled, plus the interrupt sound. Collisions use this.
	/// </summary>
	private void SliceInterrupted() {
		lastIntersection = IntersectionPoint.zero;
		ClearCurrentSliceVariables();
		slashTrail.Stop();
		slashSoundHelper.OnSlashInteruppted();
	}
	
	/// <summary>
	/// The stat key is the star type name followed by "Star".
	/// </summary>
	private void PlayerCollidedWithStar(Star star, Vector3 collidePosition) {
		PlayerCollided(collidePosition);
		_levelStats.CollidedWithObject(star.type + "Star", 1);
	}

	/// <summary>
	/// Spawns the iron-hit effect at the contact on the shape front, with a small shake and a
	/// sound. The rotation is bent toward vertical: 150° becomes 90 + 60 * 0.4 = 114°, and 200°
	/// becomes 270 - 70 * 0.4 = 242°.
	/// </summary>
	private void SliceCollidedWithIron(Vector2 position, float angle) {
		Transform animTransform = (Instantiate(_assetManager.GetGameObject("Iron Hit Anim")) as GameObject).transform;
		animTransform.parent = _boundaryShape.fxContainer;
		// If slash line angle exceeds 90 or 270
		if(angle < 0) {
			// Callers pass the segment direction minus 90°, which can be as low as -270°; this
			// wraps it into 0–360.
			angle += 360;
		}
		if(angle > 90 && angle < 180) {
			angle = 90f + (angle - 90f) * 0.4f;
		}
		else if(angle > 180 && angle < 270) {
			angle = 270f - (270f - angle) * 0.4f;
		}
		animTransform.localPosition = new Vector3(position.x, position.y, shapeFrontZ);
		animTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
		Shake(0.075f, 0.2f, true, 0f, false);
		_soundManager.PlayIronCollide();
	}
	
	/// <summary>
	/// Handles a hazard hit. Within the window after a shield use it only interrupts the slice.
	/// Otherwise it plays damage and uses a shield, the save-me offer or a level failure, counts
	/// the collision unless a shield absorbed it, and always interrupts the slice.
	/// </summary>
	private void PlayerCollided(Vector3 damagePosition) {
		float timeNow = Time.time;
		if(timeNow - lastShieldUseTime > safeTimeAfterShieldUsage) {
			// Animation
			PlayDamageAnimation(damagePosition);
			// Save Me
			bool useLevelFailCount = true;
			// A shield absorbs the hit, starts the grace window, and the hit is left out of the
			// collision-fail count.
			if(powerUpContoller.shieldCount > 0) {
				powerUpContoller.UseShieldPowerUp();
				lastShieldUseTime = timeNow;
				useLevelFailCount = false;
			}
			else {
				SaveMe.SaveMeOfferReason offerReason;
				// Save-me is only offered outside tutorials, after a successful cut this attempt,
				// and when SaveMe agrees based on progress left and stats.
				if(!_isTutorialEnabled && isLevelHasPlayed && SaveMe.ShouldOffer(leftPercent, _levelStats, out offerReason)) {
					ShowSaveMePopup(offerReason);
				}
				// Level Fail
				else {
					// The failure is charged against energy, and the retry or popup follows after
					// 1.5 unscaled seconds.
					LevelFailed(true);
				}
			}
			// StatisticsManager
			if(useLevelFailCount)
				_levelStats.levelFailByCollideCount++;
			
			EventManager.PlayerCollided();
		}
		// Runs even inside the grace window, so any hazard contact ends the current slash.
		SliceInterrupted();
	}
	
	/// <summary>
	/// Emits slash sparks along the cut. Speed comes from the piece's force, scaled by the chord
	/// angle band; direction is the chord angle turned 25°, and the count scales with length.
	/// Positions follow an ease-out curve, so particles bunch toward slicePoint2.
	/// </summary>
	private void ShowSlashParticles(Vector2 slicePoint1, Vector2 slicePoint2, Vector3 shapeForce, Vector3 removedShapeOffset)
	{
		float angle = Math.Angle2D(1f, 0f, slicePoint2.x - slicePoint1.x, slicePoint2.y - slicePoint1.y);
		float power = shapeForce.magnitude;
		float emitSpeed = 0f;
		// 0 > x > -90
		if(angle < 0 && angle > -90) {
			// For -45°, mirrorX is 0.5 and the factor is min(1, 1), giving full power; steeper
			// downward angles reduce speed down to half.
			float mirrorX = 1 - -angle / 90;
			emitSpeed = power * Mathf.Min(mirrorX + 0.5f, 1f);
		}
		// -90 > x > -180
		else if(angle > -180 && angle < -90) {
			float mirrorX = 1 - (angle + 180f) / 90f;
			emitSpeed = power * Mathf.Min(mirrorX + 0.5f, 1f);
		}
		// 90 < x < 180
		else if(angle < 180 && angle > 90) {
			float mirrorX = 1 - (angle - 90f) / 90f;
			// For angles above 0, mirrorX near 0 or 90 adds up to half the power; 45° gives 1.25×.
			emitSpeed = power * (1f + mirrorX * 0.5f);
		}
		// 0 < x < 90
		else if(angle < 90 && angle > 0) {
			float mirrorX = angle / 90f;
			emitSpeed = power * (1f + mirrorX * 0.5f);
		}
		else {
			// Exact 0, ±90 and 180 fall through to plain power.
			emitSpeed = power;
		}
		// Never slower than 5, even for weak slashes.
		emitSpeed = Mathf.Max(emitSpeed, 5f);
		
		if(slicePoint1.x < slicePoint2.x) {
			angle += 25f;
		}
		else {
			angle -= 25f;
		}
		float anglrRad = angle * Mathf.Deg2Rad;
		Vector2 degreeVector = new Vector2(Mathf.Cos(anglrRad) * emitSpeed, Mathf.Sin(anglrRad) * emitSpeed);
		float shapeLength = Vector2.Distance(slicePoint1, slicePoint2);
		// For example, a length of 2 gives 10–20 particles, raised to at least 15.
		int particleCount = Mathf.Max((int)(shapeLength * UnityEngine.Random.Range(5f, 10f)), 15);
		// The lifetime ceiling is length/10 clamped to 0.2–0.45, so a length of 3 allows 0.1–0.3.
		float anim1Rate = Mathf.Max(Mathf.Min(shapeLength / 10, 0.45f), 0.2f);
		for(int i = 0; i < particleCount; i++) {
			float easeOutValue = Tweens.CircEaseOut((i + 1f) / particleCount);
			Vector3 particlePos = Vector3.Lerp(slicePoint1, slicePoint2, easeOutValue);
			// Particle depth is spread between the shape front and the removed piece's offset.
			particlePos.z = UnityEngine.Random.Range(shapeFrontZ, shapeFrontZ + removedShapeOffset.z);
			slashParticles.Emit(particlePos, 
				new Vector3(degreeVector.x * UnityEngine.Random.Range(0.75f, 1.5f), degreeVector.y * UnityEngine.Random.Range(0.75f, 1.5f), UnityEngine.Random.Range(-0.5f, -1.25f)), 
				UnityEngine.Random.Range(0.1f, anim1Rate), UnityEngine.Random.Range(1.5f, 2.25f), Color32.Lerp(slashParticleColor1, slashParticleColor2, UnityEngine.Random.Range(0f, 1f)));
		}
	}
	
	private void OnScoreUpdated(NewScoreKeeper.NewScore score)
	{
		// The callback given to the score keeper in SetLevel; it moves the star bar with
		// animation.
		_starBar.SetBarScore(score.totalScore, true);
	}
	
	/// <summary>
	/// A quick screen flash, a randomly rotated hit effect just in front of the contact point, and
	/// a collide sound.
	/// </summary>
	private void PlayDamageAnimation(Vector3 position)
	{
		cameraFade.FadeFrom(0.6f, 0.1f);
		position.z -= 0.01f;
		Transform animTransform = (Instantiate(_assetManager.GetGameObject("Star Hit Anim")) as GameObject).transform;
		animTransform.parent = _boundaryShape.fxContainer;
		animTransform.localPosition = position;
		animTransform.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));
		_soundManager.Play("Star Collide", 1f);
	}
	
	private void PlayRefreshLevelAnimation(float delay = 0f)
	{
		// The refresh object slides from the top-right corner to the screen center, then to
		// bottom-left, each leg taking 0.35 seconds.
		GameObject animObj = Instantiate(assetManager.GetGameObject("Level Refresh Anim")) as GameObject;
		Vector3 animSize = animObj.GetComponent<Renderer>().bounds.size * 0.2f;
		Vector3 animPoint1 = new Vector3(Device.orthoScreenWidth * 0.5f + animSize.x, Device.orthoScreenHeight * 0.5f + animSize.y, -5f);
		Vector3 animPoint2 = new Vector3(0f, 0f, -5f);
		Vector3 animPoint3 = new Vector3(-Device.orthoScreenWidth * 0.5f - animSize.x, -Device.orthoScreenHeight * 0.5f - animSize.y, -5f);
		// The corners are pushed out by a fifth of the object's size so it starts and ends off
		// screen.
		animObj.transform.position = animPoint1;
		// Set tween animations
		Tweener animTween1 = HOTween.To(animObj.transform, 0.35f, 
			new TweenParms().OnStart(OnLevelRefreshAnimationDidStart).Prop("position", animPoint2).Ease(EaseType.Linear).OnComplete(Reset)
		);
		// Reset runs when the first leg completes, while the object covers the center, so the
		// rebuild happens behind it.
		Tweener animTween2 = HOTween.To(animObj.transform, 0.35f, 
			new TweenParms().Prop("position", animPoint3).Ease(EaseType.Linear)
		);
		// The sequence is not given Config.tweenIdGame here. On completion it destroys the object
		// and calls ReStartGame.
		Sequence seq = new Sequence(new SequenceParms().OnComplete(OnLevelRefreshAnimationDidFinish, animObj));
		seq.AppendInterval(delay);
		seq.Append(animTween1);
		seq.Append(animTween2);
		seq.Play();
	}
	
	private void OnLevelRefreshAnimationDidStart()
	{
		_soundManager.Play("Level Refresh", 1f);
	}
	
	private void OnLevelRefreshAnimationDidFinish(TweenEvent data)
	{
		// The animated object is passed as the first completion parameter.
		GameObject animObj = (GameObject)(data.parms[0]);
		Destroy(animObj);
		// Restart level
		ReStartGame();
	}
	
	private void OnLevelCompleteAnimationDidFinish()
	{
		// The popup appears 1.5 unscaled seconds later, while time tweens back to normal over 0.25
		// seconds.
		StartCoroutine(ShowLevelCompletePopup(_scoreKeeper, 1.5f));
		SetGameSpeed(ORIGINAL_TIME_SCALE, 0.25f);
	}
	
	/// <summary>
	/// Shakes the shape, and the background at half magnitude when asked. The timing options go to
	/// both unchanged.
	/// </summary>
	public void Shake(float magnitude, float time, bool shakeBackground = false, float maxMagnitudeTime = 0, bool useUnsacledTime = false) {
		_boundaryShape.Shake(magnitude, time, maxMagnitudeTime, useUnsacledTime);
		if(shakeBackground) {
			_bg.Shake(magnitude * 0.5f, time, maxMagnitudeTime, useUnsacledTime);
		}
	}
	
	private void UseCollectedEnergy()
	{
		CollectedEnergyUse energyUseObj = (Instantiate(assetManager.GetGameObject("Collected Energy Use")) as GameObject).GetComponent<CollectedEnergyUse>();
		Vector3 energyButtonPos = _gameBoard.energyButton.transform.position;
		Vector3 startPos = energyButtonPos;
		startPos.y += 1.25f;
		// The animation starts 1.25 above the energy button and ends on it, over 1.2 seconds.
		energyUseObj.Init(startPos, energyButtonPos, 1.2f, 0, null, null, null);
	}
	
	/// <summary>
	/// Applies a game speed to Unity's global time. Equal values are skipped, and a speed of 0
	/// stops scaled time and physics. For example, 0.5 gives a timeScale of 0.5 and a
	/// fixedDeltaTime of 0.008.
	/// </summary>
	public void SetGameSpeed(float newSpeed)
	{
		// If same value don't recalculate
		if(newSpeed == _gameSpeed) {
			return;
		}
		_gameSpeed = newSpeed;
		Time.fixedDeltaTime = ORIGINAL_FIXED_DELTA * _gameSpeed;
		Time.timeScale = ORIGINAL_TIME_SCALE * _gameSpeed;
	}
	
	public void SetGameSpeed(float newSpeed, float time)
	{
		// Tweened through the gameSpeed property with the game tween id, so Pause, Resume and
		// Reset also pause, resume and kill these speed changes.
		HOTween.To(this, time, new TweenParms().IntId(Config.tweenIdGame).Prop("gameSpeed", newSpeed));
	}
	
	private void SetRemainingSlashCount(int slashCount, bool withAnimation = true)
	{
		// Equal counts are skipped, so the display only changes on a real change.
		if(_remainingSlashCount == slashCount) {
			return;
		}
		_remainingSlashCount = slashCount;
		// A slash counter must exist here, which holds only when targetSlashCount > 0.
		slashCounter.SetSlash(slashCount, withAnimation);
	}
	
	private void SetSlashType(SlashType type)
	{
		if(_slashType == type) {
			return;
		}
		_slashType = type;
		// The trail takes on the new slash look.
		slashTrail.SetSlashType(type);
	}
	
	private void OnPowerComboStart()
	{
		SetSlashType(SlashType.PowerSlash);
	}
	
	private void OnPowerComboEnd()
	{
		// An active power-slash booster keeps the blade powered after the combo ends.
		if(_powerUpCtrl.activeBooster == BoosterType.PowerSlash) {
			return;
		}
		SetSlashType(defaultSlashType);
	}

	private void UpdateStarCount()
	{
		// Check if number changed
		int newStarCount = 0;
		foreach(Star star in stars) {
			if(star.explodable) {
				// A comet counts as its number of children instead of 1.
				newStarCount += ((star.type == StarType.Comet) ? ((Comet)star).childCount : 1);
			}
		}
		// The event fires only on a real change.
		if(newStarCount != _explodableStarCount) {
			_explodableStarCount = newStarCount;
			EventManager.ExplodableStarCountChanged();
		}
	}
	
	private void UpdateIronEdgeCount()
	{
		UpdateIronObjectCount();
	}
	
	private void UpdateObstacleCount()
	{
		UpdateIronObjectCount();
	}
	
	private void UpdateIronObjectCount()
	{
		// Iron edges plus Iron and FlatIron obstacles; wood obstacles are not counted.
		int newObjectCount = ironEdges.Count;
		ObstacleType obstacleType;
		foreach(Obstacle obstacle in obstacles) {
			obstacleType = obstacle.type;
			if(obstacleType == ObstacleType.Iron || obstacleType == ObstacleType.FlatIron) {
				newObjectCount++;
			}
		}
		if(newObjectCount != _ironObjectCount) {
			_ironObjectCount = newObjectCount;
			EventManager.IronObjectCountChanged();
		}
	}
	
	private void OnPauseButtonPressed()
	{
		ShowPausePopup();
	}
	
	private void ShowExtraSlashPopup()
	{
		// Guard so that a second helper popup cannot be queued for the same stop.
		if(isHelperPopupOpen) {
			return;
		}
		isHelperPopupOpen = true;
		float delay = 1.5f;
		// The stop time is scaled by speed, so during Buddha time (speed below 1) objects stop
		// sooner in real time; the popup wait itself is unscaled.
		Stop(delay * gameSpeed);
		StartCoroutine(ShowExtraSlashBuyPopup(delay));
	}
	
	private void ShowSaveMePopup(SaveMe.SaveMeOfferReason offerReason)
	{
		if(isHelperPopupOpen) {
			return;
		}
		isHelperPopupOpen = true;
		float delay = 1.5f;
		Stop(delay * gameSpeed);
		StartCoroutine(ShowSaveMePopup(offerReason, delay));
	}
	
	private void ShowExtraEnergyPopup()
	{
		if(isHelperPopupOpen) {
			return;
		}
		isHelperPopupOpen = true;
		// Unlike the other two helpers, this one does not stop the objects first.
		StartCoroutine(ShowExtraEnergyBuyPopup(1.5f));
	}
	
	private IEnumerator ShowExtraSlashBuyPopup(float delay) {
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		Popup popup = PopupManager.CreateExtraSlashBuyPopup(this);
		popup.Show(true, true);
	}
	
	private IEnumerator ShowExtraEnergyBuyPopup(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		// Asks for one energy, from the "InGame" source.
		Popup popup = PopupManager.CreateOutOfEnergyPopup(1, this, "InGame");
		popup.Show(true, true);
	}
	
	private IEnumerator ShowLevelCompletePopup(NewScoreKeeper scoreKeeper, float delay) {
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		Popup popup = PopupManager.CreateLevelCompletePopup(this, scoreKeeper);
		popup.Show(true, true);
	}
	
	private IEnumerator ShowSaveMePopup(SaveMe.SaveMeOfferReason offerReason, float delay) {
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		Popup popup = PopupManager.CreateSaveMePopup(this, offerReason);
		popup.Show(true, true);
	}
	
	private void ShowPausePopup(bool withAnimation = true)
	{
		Popup pausePopup = PopupManager.CreatePausePopup(_level, this);
		// One flag controls both the show animation and its second option.
		pausePopup.Show(withAnimation, withAnimation);
	}
	
	private IEnumerator ShowBossBoosterHelperPopup(float delay) {
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		Popup popup = PopupManager.CreateBossBoosterHelperPopup(this);
		popup.Show(true, true);
	}
	
	/// <summary>
	/// Any popup layer pauses the game and limits touch input to the main camera, so drags go to
	/// the popup and not the shape.
	/// </summary>
	private void OnPopupLayerVisible()
	{
		Pause();
		easyTouch.touchCameras.Clear();
		EasyTouch.AddCamera(Camera.main);
	}
	
	private void OnPopupLayerInvisible()
	{
		// After a game over the game stays paused under the refresh or out-of-energy flow;
		// otherwise it resumes, keeping input off when a tutorial asked for that.
		if(status != GameStatus.GameOver) {
			Resume(!_keepInteractionDisabledAfterPopupInvisible);
		}
		_keepInteractionDisabledAfterPopupInvisible = false;
		isHelperPopupOpen = false;
		// Restore cameras
		List<ECamera> easyTouchCams = easyTouch.touchCameras;
		easyTouchCams.Clear();
		foreach(ECamera cam in defaultTouchCameras) {
			easyTouchCams.Add(cam);
		}
	}
	
	/// <summary>
	/// Spending the save-me is deferred until the popup has closed.
	/// </summary>
	public void OnSaveMeUsedOnHelperPopup(Popup popup) {
		popup.SetCloseCallBack(gameObject, "UseSaveMe");
	}
	
	public void OnSaveMeDismissedOnHelperPopup(Popup popup) {
		// With any energy left, the level fails on close; with none, the failure is charged at
		// once and the out-of-energy popup is chained.
		if(energyItem.count > 0 || _remainingFailCountForEnergy > 0 || dataManager.userData.hasInfiniteEnergy) {
			popup.SetCloseCallBack(gameObject, "LevelFailedBySaveMeHelperPopup");
		}
		else {
			GameOver(true);
			popup.SetNextPopup(PopupManager.CreateOutOfEnergyPopup(1, this, "InGame"), true);
		}
	}
	
	public void OnExtraSlashPurchasedOnHelperPopup(Popup popup) {
		// The purchase is applied by the booster controller on close, which later calls
		// OnExtraSlashPowerUpUsed.
		popup.SetCloseCallBack(boosterController.gameObject, "UseExtraSlashBooster");
	}
	
	public void OnExtraSlashDismissedOnHelperPopup(Popup popup) {
		popup.SetCloseCallBack(gameObject, "LevelFailedByExtraSlashHelperPopup");
	}
	
	private void LevelFailedBySaveMeHelperPopup() {
		// No delay, since the popup has already held the player. Energy is charged.
		LevelFailed(true, 0f);
	}
	
	private void LevelFailedByExtraSlashHelperPopup() {
		// Declining extra slashes fails without charging energy.
		LevelFailed(false, 0f);
	}
	
	#endregion
	
	#region Route Back
	
	public void GoBackToMap() {
		GoBackToMap(level, false, false);
	}
	
	public void GoBackToMap(int levelToShow, bool openNewLevel, bool levelCompleted) {
		// The map is told whether the player completed or quit, along with whether to open a new
		// level.
		SceneController.LoadMap(levelToShow, openNewLevel, levelCompleted ? MapMenu.ShowReason.PlayerCompleteLevel : MapMenu.ShowReason.PlayerQuitLevel);
	}
	
	#endregion
	
	#region Tutorial
	
	private void OnTutorialStart(string tutorialName)
	{
		// Disables star and hazard collisions and relaxes the slice timeout. The cloud and
		// smoke-bomb tutorials also pause the game.
		_isTutorialEnabled = true;
		// Pause game
		if(tutorialName == Tutorial.TUTORIAL_CLOUD ||
			tutorialName == Tutorial.TUTORIAL_SMOKE_BOMB
		) {
			Pause();
		}
	}
	
	private void OnTutorialComplete(string tutorialName)
	{
		// A booster tutorial was holding the start, so the pre-booster step runs now; the cloud
		// and smoke-bomb tutorials resume.
		_isTutorialEnabled = false;
		// Prebooster
		if(Tutorial.IsBoosterTutorial(tutorialName)) {
			StartGameWithPreboosterCheck();
		}
		else if(tutorialName == Tutorial.TUTORIAL_CLOUD || 
			tutorialName == Tutorial.TUTORIAL_SMOKE_BOMB
		) {
			Resume();
		}
	}
	
	private void OnTutorialActionReady(TutorialAction action)
	{
		TutorialAction.TutorialActionType type = action.type;
		string actionName = action.name;
		// Touches are off for any non-slash action; OnTutorialActionEnd turns them back on.
		if(type != TutorialAction.TutorialActionType.Slash) {
			SetTouchesEnabled(false);
		}
		// Tutorial Actions Updated
		if(actionName == "SlashPointRibbon") {
			((TutorialPointAction)action).SetProperties(bambooBar.ribbonPosition, 1.5f);
		}
		else if(actionName == "NinjaPointSlashCounter") {
			((TutorialPointAction)action).SetProperties(GetSlashCounterCenter(), 1.5f);
		}
	}
	
	private void OnTutorialActionEnd(TutorialAction action)
	{
		if(action.type != TutorialAction.TutorialActionType.Slash) {
			SetTouchesEnabled(true);
		}
	}

	#endregion
	
	#region Private & Misc Methods
	
	private void ClearCurrentSliceVariables()
	{
		// Clears only the timing and power of the current slash; the crossing itself is reset by
		// callers.
		firstIntOccured = false;
		firstIntersectionTime = 0;
		sliceTime = 0;
		slicePower = 0;
	}
	
	private void PlayGameMusic() {
		// Loops the Standard or Boss track.
		_musicManager.Play(_levelData.settings.gameMode == GameMode.Standard ? "Gameplay" : "Gameplay Boss", -1f, 0f);
	}
	
	private Vector3 GetSlashCounterCenter() {
		// Standard mode points 0.321 below the counter's position, and Boss mode 0.55 to its
		// right.
		Vector3 counterOffset = Vector3.zero;
		if(gameMode == GameMode.Standard) {
			counterOffset.x = 0f;
			counterOffset.y = -0.321f;
		}
		else {
			counterOffset.x = 0.55f;
		}
		return slashCounter.transform.position + counterOffset;
	}
	
	private void DoStatisticsJobs() {
		// Sends the level stats and saves the statistics data.
		_levelStats.SendStatistics();
		dataManager.SetStatisticsData(true);
	}
	
	public void OnPowerUpShowStart() {}
	
	/// <summary>
	/// Called when a power-up show ends. If pre-boosters were waiting, the game becomes playable
	/// immediately, once only.
	/// </summary>
	public void OnPowerUpShowEnd() {
		if(isGameWaitPreBoostersForStart) {
			isGameWaitPreBoostersForStart = false;
			StartCoroutine(SetGameAsPlayable(0f));
		}
	}
	
	#endregion
	
	#region Android Events
	
	void OnApplicationPause(bool pauseStatus)
	{
		// When the app goes to the background, it shows the pause popup without animation unless
		// something already holds the game (pause, ad or popup). Stats are sent unless an ad is
		// open.
		if(pauseStatus) {
			if(!_isPaused && !isAdOpen && popupCtrl.visiblePopupCount == 0) {
				ShowPausePopup(false);
			}
			if(!isAdOpen) {
				DoStatisticsJobs();
			}
		}
	}
	
	private void OnRewardedVideoStart() {
		// Music is muted for the video and unmuted when it finishes, whatever the watch result.
		_musicManager.Mute();
	}
	
	private void OnRewardedVideoDidFinish(AdManager.RewardedVideoStatus status, AdManager.RewardedVideoWatchStatus watchStatus) {
		_musicManager.UnMute();
	}
	
	private void OnPhysicalBackButtonPressed()
	{
		// The hardware back button opens pause only when the board's pause button is active and
		// the game is not paused.
		if(!_isPaused && _gameBoard.isPauseButtonActive) {
			ShowPausePopup();
		}
	}
	
	#endregion
	
	#region Register and Unregiser Events
	
	/// <summary>
	/// Subscriptions are tied to enable and disable. Removing a handler that is not attached has no
	/// effect, so the extra unregister in OnDestroy does no harm.
	/// </summary>
	void OnEnable() {
		// Listen events
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnPowerComboStart += OnPowerComboStart;
		EventManager.OnPowerComboEnd += OnPowerComboEnd;
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
		EventManager.OnTutorialActionReady += OnTutorialActionReady;
		EventManager.OnTutorialActionEnd += OnTutorialActionEnd;
		EventManager.OnBonusUsed += OnBonusUsed;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
		// Ads events
		AdManager.OnRewardedVideoStart += OnRewardedVideoStart;
		AdManager.OnRewardedVideoDidFinish += OnRewardedVideoDidFinish;
		// Listen touch events
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchDown += OnTouchDown;
		EasyTouch.On_TouchUp += OnTouchUp;
	}
	
    void OnDisable() {
		UnregisterEvents();
    }
	
	void OnDestroy() {
		// Time.timeScale is global and persists across scenes, so normal speed and pitch are
		// restored before leaving, and the stats are flushed.
		gameSpeed = ORIGINAL_TIME_SCALE;
		_musicManager.SetPitch(1f, 0f);
		DoStatisticsJobs();
		UnregisterEvents();
	}
	
	void UnregisterEvents() {
		// Unregister events
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnPowerComboStart -= OnPowerComboStart;
		EventManager.OnPowerComboEnd -= OnPowerComboEnd;
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
		EventManager.OnTutorialActionReady -= OnTutorialActionReady;
		EventManager.OnTutorialActionEnd -= OnTutorialActionEnd;
		EventManager.OnBonusUsed -= OnBonusUsed;
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
		// Ads events
		AdManager.OnRewardedVideoStart -= OnRewardedVideoStart;
		AdManager.OnRewardedVideoDidFinish -= OnRewardedVideoDidFinish;
		// Unregister touch events
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchDown -= OnTouchDown;
		EasyTouch.On_TouchUp -= OnTouchUp;
	}
	
	#endregion
}
