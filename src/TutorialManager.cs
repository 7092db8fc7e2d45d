/*
 * Runs the in-level tutorial as a series of actions. Init picks the tutorial that fits the level,
 * mode and boosters, and SetTutorial loads its action list and asset; StartTutorial then starts
 * the first action. Each Start*Action method sets up the hand, the mask and any event
 * subscriptions. A slice, a bonus use, a touch-down, a timer tween, UserTouched or
 * CurrentActionCompleted then ends the action through OnActionCompleted, which tears those down
 * and moves NextAction on until the list runs out. The hand, the mask, the assets and
 * _currentAction are shared between these paths, and Clear destroys all of them when the game
 * resets or the component goes away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Ixtefen;
using miraTo;

public class TutorialManager : MonoBehaviour
{
    GameController gameController;
    DataManager dataManager;

    // Assets
    [System.Serializable]
    public class TutorialAssetItem
    {
        /// <summary>
        /// Key looked up by FindAssetPrefab; the first item with a matching name wins.
        /// </summary>
        public string name;
        public GameObject prefab;
    }

    [Header("Assets")]
    public TutorialAssetItem[] assetItems;
    [Header("Prefabs")]
    public GameObject handPrefab;
    public GameObject maskPrefab;

    /// <summary>
    /// Reused by InitHand/InitMask within one action and dropped in OnActionCompleted, so each new
    /// action creates fresh instances.
    /// </summary>
    TutorialHand hand;
    TutorialMask mask;

    string _currentTutorialName;
    public bool hasActiveTutorial
    {
        get
        {
            // True from a successful SetTutorial until completion, or until a Clear that does not
            // keep the tutorial.
            return _currentTutorialName != null;
        }
    }
    public string currentTutorialName
    {
        get
        {
            return _currentTutorialName;
        }
    }

    /// <summary>
    /// Position in _actions; it is reset to 0 by StartTutorial and Clear, and reaching
    /// _actions.Length means the tutorial is complete.
    /// </summary>
    int _actionIndex;
    TutorialAction[] _actions;
    TutorialAction _currentAction;
    public TutorialAction currentAction
    {
        get
        {
            return _currentAction;
        }
    }

    /// <summary>
    /// The tutorial-wide asset lives for the whole tutorial, the action asset for one action, and
    /// the packshot after completion. Each is destroyed by its own animation-finished callback or
    /// by Clear.
    /// </summary>
    TutorialAsset _tutorialAsset;
    TutorialAsset _actionAsset;
    TutorialAsset _packshot;

    /// <summary>
    /// Set after a slice so that a finger still held down from it cannot complete a following Point
    /// action; a touch-up has to come first.
    /// </summary>
    bool _actionWaitingTouchIsUp;
    Bonus _watchingBonus;
    [System.NonSerialized]
    public float animTime;   // Used by hot tween animations
    /// <summary>
    /// Game speed saved before a thrown bonus freezes the game, and put back in OnBonusUsed.
    /// </summary>
    float lastGameSpeed;

    /// <summary>
    /// Starts false, so the first Disable really deactivates the GameObject; it also keeps
    /// SetActive from being called again in the same state.
    /// </summary>
    bool isDisabled;
    /// <summary>
    /// When true, Clear keeps the tutorial name and actions so that StartTutorial can run the
    /// tutorial again after a game reset.
    /// </summary>
    bool isTutorialStartAtBeginingOfLevel;

    public void Init(GameController controller)
    {
        gameController = controller;
        dataManager = DataManager.Instance;

        int level = gameController.level;
        string levelSetName = gameController.levelSetName;
        LevelMode levelMode = gameController.levelMode;
        // Null when no tutorial fits this level or it was already completed; the manager then
        // stays as it is and does nothing.
        string name = GetTutorialName(level, levelSetName, levelMode);

        if (name != null)
        {
            bool suitable = true;

            if (Tutorial.IsBoosterTutorial(name))
            {
                List<BoosterType> boosters;
                BoosterType bossBoosterType;
                gameController.boosterController.GetBoosters(levelSetName, level, out boosters, out bossBoosterType);

                if (boosters != null)
                {
                    BoosterType boosterType = Tutorial.GetBoosterType(name);
                    // A booster tutorial fits only when its booster is one of the level's boosters
                    // and is not the boss booster. For example, with boosters [A, B] and boss
                    // booster B, a tutorial for B is rejected.
                    suitable = boosterType != bossBoosterType && boosters.Contains(boosterType);
                }
                else suitable = false;
            }

            // If tutorial is suitable for this level start as soon as shapes appear
            if (suitable && SetTutorial(name))
            {
                isTutorialStartAtBeginingOfLevel = true;
            }
            else Disable();
        }
    }

    /// <summary>
    /// Returns true only when a new action list was loaded. Calling it again with the current name
    /// while the actions are loaded returns false and changes nothing.
    /// </summary>
    public bool SetTutorial(string tutorialName)
    {
        if (tutorialName == null) return false;

        if (tutorialName != _currentTutorialName || _actions == null)
        {
            GetActionAndAssets(tutorialName, out _actions, out _tutorialAsset);
            if (_actions == null) return false;

            _currentTutorialName = tutorialName;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs a prior successful SetTutorial and at least one action. Enable re-runs OnEnable, which
    /// restores the reset and touch subscriptions that OnDisable removed.
    /// </summary>
    public bool StartTutorial()
    {
        if (_currentTutorialName == null) return false;
        Enable();

        if (_tutorialAsset)
        {
            _tutorialAsset.Show();
        }

        EventManager.TutorialStart(_currentTutorialName);
        _actionIndex = 0;
        _actionWaitingTouchIsUp = false;

        // SetAction calls the action's OnReady before StartCurrentAction starts it;
        // StartCurrentAction relies on that order.
        SetAction(_actions[0]);
        StartCurrentAction();

        LogEvent("Start");
        return true;
    }

    void OnTutorialCompleted()
    {
        // Logged before the name is cleared below, so the event still contains the tutorial name.
        LogEvent("Complete");
        if (hand) hand.Destroy();
        EventManager.TutorialComplete(_currentTutorialName);

        _packshot = CreatePackShot(_currentTutorialName);

        // Marking the tutorial completed is what makes GetTutorialName skip it on later levels
        // unless alwaysShow is set.
        dataManager.TutorialCompleted(_currentTutorialName, true);
        _currentTutorialName = null;
        _actions = null;
        _currentAction = null;

        if (_tutorialAsset != null)
        {
            // Fades out over one second; OnTutorialAssetAnimDidFinish then destroys it.
            _tutorialAsset.Hide(1.0f);
        }
    }

    public bool IsTutorialCompleted(string tutorialName)
    {
        return dataManager.IsTutorialCompleted(tutorialName);
    }

    public bool TutorialSuitableForThisLevel(string tutorialName, string levelSetName, LevelMode levelMode, int level)
    {
        TutorialData data = GetTutorialData(tutorialName);
        if (data == null) return false;

        // A data level of 0 or less matches any level, and an empty set name matches any set. For
        // example, level 0, set "" and forCasualMode true fits every Normal level. Modes other
        // than Normal and Ninja never fit.
        return (data.level <= 0 || data.level == level) &&
                (string.IsNullOrEmpty(data.levelSetName) || data.levelSetName == levelSetName) &&
                    ((levelMode == LevelMode.Casual && data.forCasualMode) ||
                        (levelMode == LevelMode.Ninja && data.forNinjaMode));
    }

    string GetTutorialName(int level, string levelSetName, LevelMode levelMode)
    {
        TutorialData data = GetTutorialData(level, levelSetName, levelMode);

        if (data != null)
        {
            string name = data.name;

            if (name != null)
            {
                // True only when the data is meant for the current mode alone.
                bool correctLevelMode = (levelMode == LevelMode.Casual && data.forCasualMode && !data.forNinjaMode) ||
                                            (levelMode == LevelMode.Ninja && !data.forCasualMode && data.forNinjaMode);

                // Already seen this tutorial, return null
                if (data.alwaysShow == false || (correctLevelMode == false && levelMode != LevelMode.Casual))
                    if (IsTutorialCompleted(name)) name = null;
            }

            return name;
        }

        return null;
    }

    TutorialData GetTutorialData(string tutorialName)
    {
        TutorialData[] data = dataManager.tutorialsData;
        if (data == null) return null;

        foreach (TutorialData d in data)
        {
            if (d.name == tutorialName) return d;
        }

        return null;
    }

    /// <summary>
    /// Needs an exact level and set match, unlike TutorialSuitableForThisLevel, and returns the
    /// first entry enabled for the mode.
    /// </summary>
    TutorialData GetTutorialData(int level, string levelSetName, LevelMode levelMode)
    {
        TutorialData[] data = dataManager.tutorialsData;
        if (data == null) return null;

        foreach (TutorialData d in data)
        {
            if (d.level == level && d.levelSetName == levelSetName)
            {
                if ((levelMode == LevelMode.Casual && d.forCasualMode) ||
                    (levelMode == LevelMode.Ninja && d.forNinjaMode)) return d;
            }
        }

        return null;
    }


    void GetActionAndAssets(string tutorialName, out TutorialAction[] actions, out TutorialAsset asset)
    {
        actions = null;
        asset = null;
        TutorialData data = GetTutorialData(tutorialName);
        if (data == null) return;

        // Array.Clone is shallow: the array is new, but its action objects are the same instances
        // held in tutorialsData.
        actions = (TutorialAction[])data.actions.Clone();
        if (!string.IsNullOrEmpty(data.assetName))
        {
            asset = CreateAsset(data.assetName);

            if (asset != null)
            {
                // The callback is found by method name, so it must stay equal to
                // OnTutorialAssetAnimDidFinish below.
                asset.SetCallback(gameObject, "OnTutorialAssetAnimDidFinish");
            }
        }
    }

    void SetAction(TutorialAction action)
    {
        _currentAction = action;
        _currentAction.OnReady(this);
    }

    public void StartCurrentAction()
    {
        // The isPlaying check keeps an action from being started twice. The method is public so
        // that a caller can start an action that NextAction was told not to start on its own.
        if (_currentAction == null || _currentAction.isPlaying) return;

        // Each branch casts to the subclass that matches type, so an action's type and its class
        // have to agree.
        if (_currentAction.type == TutorialAction.TutorialActionType.Slash)
        {
            StartSlashAction((TutorialSlashAction)_currentAction);
        }
        else if (_currentAction.type == TutorialAction.TutorialActionType.Bonus)
        {
            StartBonusAction((TutorialBonusAction)_currentAction);
        }
        else if (_currentAction.type == TutorialAction.TutorialActionType.Booster)
        {
            StartBoosterAction((TutorialBoosterAction)_currentAction);
        }
        else if (_currentAction.type == TutorialAction.TutorialActionType.Wait)
        {
            StartWaitAction((TutorialWaitAction)_currentAction);
        }
        else if (_currentAction.type == TutorialAction.TutorialActionType.Point)
        {
            StartPointAction((TutorialPointAction)_currentAction);
        }
        else if (_currentAction.type == TutorialAction.TutorialActionType.Touch)
        {
            StartTouchAction((TutorialTouchAction)_currentAction);
        }

        if (!string.IsNullOrEmpty(_currentAction.assetName))
        {
            _actionAsset = CreateAsset(_currentAction.assetName);

            if (_actionAsset != null)
            {
                _actionAsset.SetCallback(gameObject, "OnActionAssetAnimDidFinish");
                _actionAsset.Show();
            }
        }

        // The index is logged from 1, so the first action logs "Action_1_Slash:Start", for
        // example.
        LogActionEvent(_actionIndex + 1, _currentAction.type.ToString(), "Start");
        _currentAction.OnStart();
    }

    void StartSlashAction(TutorialSlashAction action)
    {
        InitHand();
        hand.StartSlashAnimation(action.point1, action.point2);
        // Removed again in UnregisterActionEvents when the action ends.
        EventManager.OnShapeSliced += OnShapeSliced;
    }

    void StartBonusAction(TutorialBonusAction action)
    {
        EventManager.OnBonusThrowed += OnBonusThrowed;
        EventManager.OnBonusUsed += OnBonusUsed;
    }

    void StartBoosterAction(TutorialBoosterAction action)
    {
        if (action.isMaskEnabled)
        {
            InitMask(action.point, action.circleSize, Config.sortinglayerNameGameGUI, 0.5f);
            mask.Show(0.25f);
        }

        InitHand(Config.sortinglayerNameGameGUI);
        Vector2 pos = action.point;
        // Puts the hand half a circle above the target; for a point at (0,0) with circleSize 2 it
        // sits at (0,1).
        pos.y += action.circleSize * 0.5f;
        hand.StartPointAnimation(pos, 180.0f);
    }

    void ShowBonusTapAction(TweenEvent e)
    {
        // The bonus may already have been used during the 1.25 s delay, and then no tap hint is
        // shown.
        if (_watchingBonus == null) return;
        // Parameter 0 is the action passed to OnComplete in OnBonusThrowed.
        TutorialBonusAction action = (TutorialBonusAction)e.parms[0];

        // The bonus lives in the perspective camera's world, while the hand and mask are drawn
        // through the orthographic camera, so the point is converted via screen space.
        Vector3 screenP = GameController.cameraPerspective.WorldToScreenPoint(_watchingBonus.transform.position);
        Vector2 worldP = (Vector2) GameController.cameraOrthographic.ScreenToWorldPoint(screenP);

        InitHand(Config.sortinglayerNameGameGUI);
        hand.StartTapAnimation(worldP);

        if (action.isMaskEnabled)
        {
            InitMask(worldP, 1.75f, Config.sortinglayerNameGameGUI, 0.25f);
            mask.Show(0.25f);
        }
    }

    void StartWaitAction(TutorialWaitAction action)
    {
        animTime = 0;
        // Uses the game tween id, and Clear ends it with HOTween.Kill(this); on completion the
        // action finishes and the next one starts.
        HOTween.To(this, action.duration, new TweenParms().
        IntId(Config.tweenIdGame).Prop("animTime", 1.0f).
        OnComplete(OnActionCompleted));
    }

    void StartPointAction(TutorialPointAction action)
    {
        if (action.isMaskEnabled)
        {
            InitMask(action.point, action.circleSize, action.sortingLayerName, 0.65f);
            mask.Show(0.25f);
        }

        InitHand(action.sortingLayerName);

        Vector2 pos = action.point;
        // Moves the hand down by 0.4 of the circle; a point at y = 3 with circleSize 2 gives y =
        // 2.2.
        pos.y -= action.circleSize * 0.4f;

        if (action.useArrowSprite) hand.UseArrowSprite();
        hand.StartPointAnimation(pos, action.angle);
    }

    void StartTouchAction(TutorialTouchAction action)
    {
        Vector2 screenCenter = action.point;
        float circleSize = action.circleSize;
        float angle = action.angle;

        // The extra 180 degrees place the hand on the side opposite the angle it points toward.
        float rad = (angle + 180) * Mathf.Deg2Rad;

        if (action.isMaskEnabled)
        {
            InitMask(screenCenter, circleSize, action.sortingLayerName, 0.5f);
            mask.Show(0.25f);
        }

        InitHand(action.sortingLayerName);

        Vector2 pos = screenCenter;
        // With angle 0, rad is π, so the hand sits half a circle below the center; with angle 90
        // it moves half a circle to the left.
        pos.y += Mathf.Cos(rad) * circleSize * 0.5f;
        pos.x += Mathf.Sin(rad) * circleSize * 0.5f;
        if (angle != 0) hand.transform.localRotation = Quaternion.Euler(0, 0, angle);
        hand.StartPointAnimation(pos);
    }

    void NextAction(bool autoStartNextAction)
    {
        _actionIndex++;

        // Reaching the length, rather than going past it, ends the tutorial, because the index is
        // raised by one each time.
        if (_actionIndex == _actions.Length)
        {
            OnTutorialCompleted();
        }
        else
        {
            SetAction(_actions[_actionIndex]);
            if (autoStartNextAction) StartCurrentAction();
        }
    }

    /// <summary>
    /// Ignores actions that are not playing, so outside code cannot complete an action before it
    /// has started.
    /// </summary>
    public void CurrentActionCompleted(bool autoStartNextAction = true)
    {
        if (_currentAction != null && _currentAction.isPlaying)
            OnActionCompleted(autoStartNextAction);
    }

    /// <summary>
    /// Parameterless overload to fit HOTween's OnComplete callback; the touch handlers use it as
    /// well.
    /// </summary>
    void OnActionCompleted()
    {
        OnActionCompleted(true);
    }

    void OnActionCompleted(bool autoStartNextAction)
    {
        if (_currentAction == null) return;
        // The cleanup order matters: event handlers are removed first so that no further slice or
        // bonus event can complete the same action again.
        UnregisterActionEvents(_currentAction.type);

        if (hand != null)
        {
            // Stopped rather than destroyed, and the reference is dropped so the next action
            // creates its own hand.
            hand.Stop(true);
            hand = null;
        }

        if (mask != null)
        {
            mask.Hide(0.2f);
            mask = null;
        }

        if (_actionAsset != null)
        {
            _actionAsset.Hide(0.25f);
            _actionAsset = null;
        }

        LogActionEvent(_actionIndex + 1, _currentAction.type.ToString(), "Complete");
        _currentAction.OnStop();
        // Cleared before NextAction so that the next action, or completion, starts from an empty
        // current action.
        _currentAction = null;

        NextAction(autoStartNextAction);
    }

    void UnregisterActionEvents(TutorialAction.TutorialActionType type)
    {
        // Only Slash and Bonus actions subscribe to game events; the other types end through
        // timers or touch handlers.
        if (type == TutorialAction.TutorialActionType.Slash)
        {
            EventManager.OnShapeSliced -= OnShapeSliced;
        }
        else if (type == TutorialAction.TutorialActionType.Bonus)
        {
            EventManager.OnBonusThrowed -= OnBonusThrowed;
            EventManager.OnBonusUsed -= OnBonusUsed;
        }
    }

    public TutorialAction GetNextTutorialAction()
    {
        // Null when no tutorial is loaded or the current action is the last; for example, with 3
        // actions and index 2 there is none.
        if (_actions == null || _actions.Length == _actionIndex + 1) return null;
        return _actions[_actionIndex + 1];
    }

    /// <summary>
    /// Assumes a current action exists. The slice counts in either direction, and each end has to
    /// lie within tolerance of one target point.
    /// </summary>
    public bool IsCorrectSlice(IntersectionPoint slicePoint1, IntersectionPoint slicePoint2)
    {
        if (_currentAction.type != TutorialAction.TutorialActionType.Slash) return false;

        TutorialSlashAction slashAction = (TutorialSlashAction) _currentAction;

        Vector2 point1 = slashAction.point1;
        Vector2 point2 = slashAction.point2;
        float tolerance = slashAction.tolerance;

        return (IsTwoPointNearest(slicePoint1, point1, tolerance) &&
                    IsTwoPointNearest(slicePoint2, point2, tolerance)) ||
                (IsTwoPointNearest(slicePoint1, point2, tolerance) &&
                    IsTwoPointNearest(slicePoint2, point1, tolerance));
    }

    bool IsTwoPointNearest(IntersectionPoint point1, Vector2 point2, float tolerance)
    {
        // The check is per axis, a square box rather than a circle: with tolerance 0.5, (0.4,
        // -0.3) is near (0, 0).
        return (Mathf.Abs(point1.x - point2.x) <= tolerance) &&
                (Mathf.Abs(point1.y - point2.y) <= tolerance);
    }

    public void UserTouched(string actionName)
    {
        // Only a Touch action whose name matches the caller's is completed; other touches are
        // ignored.
        if (_currentAction.type != TutorialAction.TutorialActionType.Touch ||
            _currentAction.name != actionName)
            return;

        OnActionCompleted();
    }

    #region Tutorial Assets

    TutorialAsset CreateAsset(string assetName)
    {
        GameObject prefab = FindAssetPrefab(assetName);
        if (prefab == null) return null;

        GameObject obj = (GameObject)Instantiate(prefab);
        obj.transform.position = Vector3.zero;
        // Null when the prefab has no TutorialAsset component; the caller then skips the callback
        // and Show.
        return obj.GetComponent<TutorialAsset>();
    }

    GameObject FindAssetPrefab(string name)
    {
        foreach (TutorialAssetItem item in assetItems)
        {
            if (item.name == name) return item.prefab;
        }

        return null;
    }

    TutorialAsset CreatePackShot(string tutorialName)
    {
        GameObject asset = null;

        if (asset)
        {
            TutorialAsset assetComponent = (Instantiate(asset)).GetComponent<TutorialAsset>();
            assetComponent.SetCallback(gameObject, "OnPackShotAnimDidFinish");
            assetComponent.Show();
            return assetComponent;
        }

        return null;
    }

    void OnTutorialAssetAnimDidFinish(TutorialAsset asset)
    {
        // Destroying the object here, after the hide animation, lets it finish fading out before
        // it goes.
        Destroy(asset.gameObject);
        _tutorialAsset = null;
    }

    void OnActionAssetAnimDidFinish(TutorialAsset asset)
    {
        Destroy(asset.gameObject);
    }

    void OnPackShotAnimDidFinish(TutorialAsset asset)
    {
        Destroy(asset.gameObject);
        _packshot = null;
    }

    #endregion

    void InitMask(Vector2 point, float circleSize, string sortingLayerName = null, float alpha = 0.65f)
    {
        if (mask == null)
        {
            mask = ((GameObject)Instantiate(maskPrefab)).GetComponent<TutorialMask>();
        }

        // Called again when the instance already exists, so the mask moves to the new point and
        // size instead of being duplicated.
        mask.Init(GameController.cameraOrthographic, alpha, point, circleSize, sortingLayerName);
    }

    void InitHand(string sortingLayerName = null)
    {
        if (hand == null)
        {
            hand = ((GameObject)Instantiate(handPrefab)).GetComponent<TutorialHand>();
        }

        hand.Init(sortingLayerName);
    }

    void OnBonusThrowed(Bonus bonus)
    {
        if (_currentAction.type == TutorialAction.TutorialActionType.Bonus)
        {
            BonusType type = ((TutorialBonusAction)_currentAction).bonusType;

            // NonSelected means any thrown bonus counts.
            if (type == BonusType.None || type == bonus.type)
            {
                lastGameSpeed = gameController.gameSpeed;
                // The game is frozen while the tap hint waits 1.25 s and is then shown on the
                // bonus.
                gameController.SetGameSpeed(0, 1.0f);
                animTime = 0;

                HOTween.To(this, 1.25f, new TweenParms().
                    IntId(Config.tweenIdGame).Prop("animTime", 1.0f).
                    OnComplete(ShowBonusTapAction, _currentAction));

                _watchingBonus = bonus;
            }
        }
    }

    void OnBonusUsed(Bonus bonus)
    {
        // A Buddha bonus keeps its own slow-time factor instead of returning to the speed saved
        // when the bonus was thrown.
        gameController.SetGameSpeed(bonus.type == BonusType.Buddha ?
                                            PowerUpController.buddhaTimeFactor : lastGameSpeed, 0.5f);
        _watchingBonus = null;
        OnActionCompleted();
    }

    void OnShapeSliced(float slicePercent)
    {
        OnActionCompleted();
        // Set after OnActionCompleted, so it already covers a Point action that was just
        // auto-started.
        _actionWaitingTouchIsUp = true;
    }

    void OnTouchUp(Gesture gesture)
    {
        _actionWaitingTouchIsUp = false;
    }

    void OnTouchDown(Gesture gesture)
    {
        if (_actionWaitingTouchIsUp || _currentAction == null) return;

        // Point actions end on a touch anywhere on the screen.
        if (_currentAction.type == TutorialAction.TutorialActionType.Point)
        {
            OnActionCompleted();
        }
    }

    void Reset()
    {
        if (_currentTutorialName != null) LogEvent("Reset");
        Clear();
    }

    void Clear()
    {
        // Does nothing when no tutorial is loaded; Reset and OnDestroy rely on that.
        if (_currentTutorialName == null) return;
        if (_currentAction != null) UnregisterActionEvents(_currentAction.type);

        // Everything is destroyed at once here, unlike the timed Hide calls used when an action
        // completes normally.
        if (hand)
        {
            Destroy(hand.gameObject);
            hand = null;
        }

        if (mask)
        {
            Destroy(mask.gameObject);
            mask = null;
        }

        if (_tutorialAsset != null)
        {
            Destroy(_tutorialAsset.gameObject);
            _tutorialAsset = null;
        }

        if (_actionAsset != null)
        {
            Destroy(_actionAsset.gameObject);
            _actionAsset = null;
        }

        if (_packshot != null)
        {
            Destroy(_packshot.gameObject);
            _packshot = null;
        }

        _actionIndex = 0;
        _currentAction = null;
        _watchingBonus = null;
        _actionWaitingTouchIsUp = false;

        // Tutorials started at the start of the level keep their name and actions, so they can run
        // again after a reset; others are forgotten. _currentAction is already null by then, so
        // the OnDisable that Disable triggers does not enter Clear again.
        if (!isTutorialStartAtBeginingOfLevel)
        {
            _currentTutorialName = null;
            _actions = null;
            Disable();
        }

        // Ends the wait and bonus-delay tweens that target this component, so they cannot complete
        // an action after the reset.
        HOTween.Kill(this);
    }

    void Enable()
    {
        if (!isDisabled) return;
        isDisabled = false;
        gameObject.SetActive(true);
    }

    void Disable()
    {
        if (isDisabled) return;
        isDisabled = true;
        gameObject.SetActive(false);
    }

    void LogEvent(string eventName)
    {
        // Produces names such as "Tutorial:<name>:Start".
        AnalyticsManager.LogEvent("Tutorial:" + _currentTutorialName + ":" + eventName);
    }

    void LogActionEvent(int index, string type, string eventName)
    {
        AnalyticsManager.LogEvent("Tutorial:" + _currentTutorialName + ":Action_" + index + "_" + type + ":" + eventName);
    }

    #region Unity Events

    void OnEnable()
    {
        EventManager.OnGameReset += Reset;
        EasyTouch.On_TouchUp += OnTouchUp;
        EasyTouch.On_TouchDown += OnTouchDown;
    }

    void OnDisable()
    {
        UnregisterEvents();
        // Clear runs only while an action is in progress.
        if (_currentAction != null) Clear();
    }

    void OnDestroy()
    {
        UnregisterEvents();

        if (_currentAction != null)
        {
            // Logged only when the object is destroyed while an action is in progress.
            LogEvent("Quit");
            Clear();
        }
    }

    void UnregisterEvents()
    {
        EventManager.OnGameReset -= Reset;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_TouchDown -= OnTouchDown;
    }

    #endregion
}
