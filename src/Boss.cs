/*
 * Base behaviour for a boss enemy. Init copies level data, hit points and per-state timing tables,
 * and Update then counts down a random action timer and calls the overridable DoAction when it
 * runs out. Hit and Heal both go through SetHitPoint, which clamps the value, updates the life bar
 * and animator, and derives one of four damage states from the remaining fraction; a state change
 * can pull the next action forward. Game start, reset, game over and level complete arrive as
 * EventManager events that toggle isPlaying, and they are registered only while the component is
 * enabled.
 */
using I2.Loc;
using System;
using UnityEngine;

public class Boss : MonoBehaviour
{
    /// <summary>
    /// Highest damage-state index. States run from 0 to 3, so every per-state settings array needs
    /// at least four entries.
    /// </summary>
    protected const int _maxBossState = 3;
    protected GameController gameController;
    protected SliceBar lifeBar;
    protected AssetManager assetManager;
    protected GameSoundManager soundManager;
    protected BossAnimator bossAnimator;

	/// <summary>
	/// Seconds left until the next DoAction. Update counts it down only while both isPlaying and
	/// isActionEnabled are true.
	/// </summary>
	protected float actionTime;
    protected int actionCount;
	protected bool isPlaying;
	protected bool isActionEnabled;

    protected BossType _type;
    protected int _level;
    protected float _hitPoint;
    protected float _totalHitPoint;
    protected int _bossState;

    /// <summary>
    /// Per-state tables indexed by _bossState, copied from the boss settings in SetSettings.
    /// </summary>
    protected float[] actionTimeMax;
    protected float[] actionTimeMin;
    protected float[] actionOnceRatio;

    public int level
    {
        get
        {
            return _level;
        }
    }

    public float hitPoint
    {
        get
        {
            return _hitPoint;
        }
    }

    public float originalHitPoint
    {
        get
        {
            return _totalHitPoint;
        }
    }

    public int bossState
    {
        get
        {
            return _bossState;
        }
    }

    public int maxBossState
    {
        get
        {
            return _maxBossState;
        }
    }
	
	protected virtual void Awake()
	{
        // Fetched here because Init dereferences bossAnimator, so Init must run after Awake.
        bossAnimator = GetComponent<BossAnimator>();
	}

    public virtual void Init(LevelBossData levelBossData, GameController controller, SliceBar bossLifebar)
    {
        _type = levelBossData.type;
        _level = levelBossData.level;
        gameController = controller;
        assetManager = controller.assetManager;
        lifeBar = bossLifebar;
        // Gives the animator the controller's sound manager so it can play hit and defeat sounds.
        soundManager = bossAnimator.soundManager = gameController.soundManager;
        lifeBar.gameObject.SetActive(true);

        // Current and full hit points both start at the level's value for the current level mode;
        // Reset later restores _hitPoint from _totalHitPoint.
        _totalHitPoint = _hitPoint = levelBossData.GetBossHp(controller.levelMode);

        SetSettings(DataManager.Instance.GetBoss(_type).GetBossSettings(_level));
    }
	
	protected virtual void Start ()
    {
	}
	
	protected virtual void Update ()
    {
		if(!isPlaying || !isActionEnabled)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        if(actionTime > 0)
        {
            actionTime -= deltaTime;
        }
        else
        {
            // Once the timer reaches zero, DoAction runs on every frame until an override sets
            // actionTime above zero again.
            DoAction();
        }
	}

    protected virtual void DoAction()
    {

    }

    protected virtual void StartAttack()
    {
        gameController.levelStats.BossAttacked(_type);
    }

    protected virtual float GetActionTime()
    {
        // Draws the wait for the current damage state; for example, min 2 and max 5 at state 1
        // give a value between 2 and 5.
        return UnityEngine.Random.Range(actionTimeMin[_bossState], actionTimeMax[_bossState]);
    }

    protected virtual void SetSettings(BossData.BossSettings bossSettings)
    {
        float[] array = null;
        array = bossSettings.actionTimeMax;
        // Length must exceed maxBossState, meaning four or more entries for states 0 to 3.
        // Otherwise the field keeps its previous value and an error is logged.
        if (array != null && array.Length > maxBossState)
        {
            actionTimeMax = Ixtefen.Utils.CopyArray(ref array);
        }
        else
        {
            Debug.LogError("BOSS ERROR: ActionTimeMax ayarlarinda bir sorun var!");
        }
        array = bossSettings.actionTimeMin;
        if (array != null && array.Length > maxBossState)
        {
            actionTimeMin = Ixtefen.Utils.CopyArray(ref array);
        }
        else
        {
            Debug.LogError("BOSS ERROR: ActionTimeMin ayarlarinda bir sorun var!");
        }

        array = bossSettings.actionOnceRatio;
        if (array != null && array.Length > maxBossState)
        {
            actionOnceRatio = Ixtefen.Utils.CopyArray(ref array);
        }
        else
        {
            // Without ratios, a zeroed array is used, so the immediate-action roll in
            // OnChangeBossState never succeeds.
            actionOnceRatio = new float[_maxBossState + 1];
        }
    }

    public void Hit(float damage, float slicePower)
    {
        SetHitPoint(_hitPoint - damage);
        // Fraction of full health after the clamp; for example, 30 of 120 gives 0.25, which goes
        // to both the bar and the animator.
        float percentage = _hitPoint / _totalHitPoint;
        lifeBar.SetPercentage(percentage, slicePower);
        bossAnimator.Hit(percentage);
    }

    public void Heal(float amount)
    {
        SetHitPoint(_hitPoint + amount);
        float percentage = _hitPoint / _totalHitPoint;
        // Healing passes zero slice power to the life bar.
        lifeBar.SetPercentage(percentage, 0);
        bossAnimator.Heal(percentage);
    }

	protected void SetHitPoint(float hitPoint)
    {
        // Clamps to between 0 and full health. An unchanged result returns early, so no change or
        // state callback fires.
        hitPoint = Mathf.Clamp(hitPoint, 0, _totalHitPoint);
        if (hitPoint == _hitPoint) 
			return;

        float change = hitPoint - _hitPoint;
        _hitPoint = hitPoint;
        OnChangeBossHitPoint(change);

        // Thresholds on the remaining fraction: above 75% is state 0, above 50% is state 1, above
        // 25% is state 2, and any lower positive value is state 3. For example, 40 of 100 gives
        // state 2.
        int newState = 0;
        if (_hitPoint > _totalHitPoint * 0.75f)
        {
            newState = 0;
        }
        else if (_hitPoint > _totalHitPoint * 0.5f)
        {
            newState = 1;
        }
        else if (_hitPoint > _totalHitPoint * 0.25f)
        {
            newState = 2;
        }
        else if(_hitPoint > 0)
        {
            newState = 3;
        }

        if (newState != _bossState)
        {
            _bossState = newState;
            OnChangeBossState();
        }
    }

	protected virtual void OnChangeBossHitPoint (float change)
	{
	}

	protected virtual void OnChangeBossState ()
	{
		if (!isActionEnabled)
            return;

		// If no action has run yet and the roll beats the state's once-ratio, the next Update
		// fires DoAction immediately; a ratio of 0.3 succeeds about 30% of the time.
		if (actionCount == 0 & actionOnceRatio[_bossState] > UnityEngine.Random.Range(0f, 1f))
		{
			actionTime = 0f;
		}
        else
        {
            // Otherwise a fresh wait is drawn, and it can only shorten the pending timer: with 4 s
            // left and a draw of 2.5 s, 2.5 s remains.
            float actionTime = GetActionTime();
            if (this.actionTime > actionTime)
                this.actionTime = actionTime;
        }
	}

    /// <summary>
    /// Parses a boss type by its exact enum name. Any parse failure, including null or an unknown
    /// name, yields BossType.None.
    /// </summary>
    public static BossType GetType(string type)
    {
        BossType result = BossType.None;
        try
        {
            result = (BossType)Enum.Parse(typeof(BossType), type);
        }
        catch (Exception)
        {
        }
        return result;
    }

    protected virtual void OnGameStart ()
	{
        isPlaying = true;
	}

    /// <summary>
    /// Restores full health, state 0 and an immediate action timer, then stops play until the next
    /// OnGameStart.
    /// </summary>
    protected virtual void Reset()
    {
        isPlaying = false;
		_hitPoint = _totalHitPoint;
        _bossState = 0;
        actionCount = 0;
		actionTime = 0f;
        bossAnimator.Reset();
    }
	
    protected virtual void OnGameOver()
    {
        isPlaying = false;
    }

    protected virtual void OnLevelComplete()
    {
        isPlaying = false;
    }

    protected virtual void OnShapeSliced(float slicePercentage)
    {
    }

    /// <summary>
    /// Returns null for any type without a term here, such as None.
    /// </summary>
    public static string GetLocalizedName(BossType type)
    {
        if (type == BossType.Smoke)
            return LocalizationManager.GetTermTranslation("BOSS/SMOKE_BOMBER");

        if (type == BossType.Iron)
            return LocalizationManager.GetTermTranslation("BOSS/IRON_KING");

        if (type == BossType.Time)
            return LocalizationManager.GetTermTranslation("BOSS/TIME_BENDER");

        if (type == BossType.General)
            return LocalizationManager.GetTermTranslation("BOSS/GENERAL");

        return null;
    }

    public static string GetLocalizedInfo(BossType type)
    {
        if (type == BossType.Smoke)
            return LocalizationManager.GetTermTranslation("BOSS/SMOKE_BOMBER_TEXT");

        if (type == BossType.Iron)
            return LocalizationManager.GetTermTranslation("BOSS/IRON_KING_TEXT");

        if (type == BossType.Time)
            return LocalizationManager.GetTermTranslation("BOSS/TIME_BENDER_TEXT");

        if (type == BossType.General)
            return LocalizationManager.GetTermTranslation("BOSS/GENERAL_TEXT");

        return null;
    }

    #region Events

    /// <summary>
    /// Handlers are attached while enabled and detached on both disable and destroy. Removing an
    /// absent handler from a C# event has no effect, so detaching twice does nothing extra.
    /// </summary>
    protected virtual void OnEnable()
	{
        RegisterEvents();
	}

    protected virtual void OnDisable()
    {
        UnregisterEvents();
    }

    protected virtual void OnDestroy()
    {
        UnregisterEvents();
    }

    protected virtual void RegisterEvents()
    {
        EventManager.OnGameStart += OnGameStart;
        EventManager.OnGameReset += Reset;
        EventManager.OnGameOver += OnGameOver;
        EventManager.OnLevelComplete += OnLevelComplete;
        EventManager.OnShapeSliced += OnShapeSliced;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnGameStart -= OnGameStart;
        EventManager.OnGameReset -= Reset;
        EventManager.OnGameOver -= OnGameOver;
        EventManager.OnLevelComplete -= OnLevelComplete;
        EventManager.OnShapeSliced -= OnShapeSliced;
    }

    #endregion
}
