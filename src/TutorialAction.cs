/*
 * Defines the tutorial step hierarchy: a base TutorialAction that carries type, optional name and
 * asset, sorting layer and mask flag, plus one subclass per step kind that holds that kind's
 * parameters. The base class also runs a small lifecycle that raises EventManager events. OnReady
 * stores the TutorialManager and announces the action, OnStart marks it playing, and OnStop clears
 * the playing flag and the manager reference. OnStart and OnStop are guarded by that flag, so
 * repeated calls raise each event once per start and stop pair.
 */
using UnityEngine;
using miraTo;
using miraTo.Performer;

public class TutorialAction
{
    public enum TutorialActionType
    {
        None,
        Slash,
        Bonus,
        Wait,
        Point,
        Booster,
        Touch
    }

    /// <summary>
    /// Protected, so actions exist only as subclasses, each of which passes its own fixed type.
    /// </summary>
    protected TutorialAction(TutorialActionType type, string name, string assetName)
    {
        _type = type;
        _name = name;
        _assetName = assetName;
    }

    // GETTERS/SETTERS
    private string _name;
    private TutorialActionType _type;
    private string _assetName;

    # region Attributes

    public string name
    {
        get
        {
            return _name;
        }
    }

    public TutorialActionType type
    {
        get
        {
            return _type;
        }
    }

    public string assetName
    {
        get
        {
            return _assetName;
        }
    }

    #endregion

    private bool _isPlaying;
    public bool isPlaying
    {
        get
        {
            return _isPlaying;
        }
    }

    private TutorialManager _tutorialManager;
    public TutorialManager tutorialManager
    {
        get
        {
            return _tutorialManager;
        }
    }

    /// <summary>
    /// TutorialData.CreateAction sets both after construction. sortingLayerName stays null unless
    /// the XML names a known layer.
    /// </summary>
    public string sortingLayerName;
    public bool isMaskEnabled = true;

   
    /// <summary>
    /// Resets playing to false without raising an end event, so calling it during a run ends that
    /// run silently. OnStart has to follow for the action to play.
    /// </summary>
    public void OnReady(TutorialManager tutorialManager)
    {
        _tutorialManager = tutorialManager;

        // Then tutorial action ait to start
        _isPlaying = false;
        EventManager.TutorialActionReady (this);
    }

    // When tutorial action is start
    public void OnStart()
    {
        // A second OnStart while playing raises no duplicate start event.
        if (_isPlaying)
            return;

        _isPlaying = true;
        EventManager.TutorialActionStart (this);
    }

    // This function will be called from ChildClass
    // When ChildClass action did finish, 
    public void OnStop()
    {
        // Does nothing unless OnStart has run, so an action that never started raises no end
        // event. The manager reference is cleared before the event is raised, so listeners that
        // read tutorialManager get null.
        if (!_isPlaying)
            return;

        _isPlaying = false;
        _tutorialManager = null;
        EventManager.TutorialActionEnd (this);
    }
}


public class TutorialBonusAction: TutorialAction
{
    private BonusType _bonusType;

    public TutorialBonusAction(BonusType type, string name = null, string assetName = null)
        : base(TutorialAction.TutorialActionType.Bonus, name, assetName)
    {
        _bonusType = type;
    }


    public BonusType bonusType
    {
        get
        {
            return _bonusType;
        }
    }
}

/// <summary>
/// Point and circle size, 0.75 by default, come only from SetProperties. CreateAction supplies just
/// the booster type from the XML.
/// </summary>
public class TutorialBoosterAction: TutorialAction
{
    private Vector2 _point;
    public Vector2 point
    {
        get
        {
            return _point;
        }
    }

    private float _circleSize = 0.75f;
    public float circleSize
    {
        get
        {
            return _circleSize;
        }
    }

    private BoosterType _boosterType;
    public BoosterType boosterType
    {
        get
        {
            return _boosterType;
        }
    }

    public TutorialBoosterAction(BoosterType type, string name = null, string assetName = null)
        : base(TutorialAction.TutorialActionType.Booster, name, assetName)
    {
        _boosterType = type;
    }

    public void SetProperties(Vector2 point, float circleSize)
    {
        _point = point;
        _circleSize = circleSize;
    }
}

public class TutorialPointAction : TutorialAction
{
    private Vector2 _point;
    public Vector2 point
    {
        get
        {
            return _point;
        }
    }

    private float _circleSize = 1f;
    public float circleSize
    {
        get
        {
            return _circleSize;
        }
    }

    private float _angle;
    public float angle
    {
        get
        {
            return _angle;
        }
    }

    private bool _useArrowSprite;
    public bool useArrowSprite
    {
        get
        {
            return _useArrowSprite;
        }
    }

    /// <summary>
    /// This constructor leaves point at zero, circle size at 1, angle at 0 and the arrow off until
    /// SetProperties supplies position and size.
    /// </summary>
    public TutorialPointAction(string name = null, string assetName = null)
        : base(TutorialAction.TutorialActionType.Point, name, assetName) {}

    public TutorialPointAction(Vector2 point, float circleSize, float angle, bool useArrowSprite, string name = null, string assetName = null)
        : base(TutorialAction.TutorialActionType.Point, name, assetName)
    {
        _angle = angle;
        _useArrowSprite = useArrowSprite;

        SetProperties(point, circleSize);
    }

    /// <summary>
    /// Unlike the full constructor, this leaves the angle and the arrow choice unchanged.
    /// </summary>
    public void SetProperties(Vector2 point, float circleSize)
    {
        _point = point;
        _circleSize = circleSize;
    }
}

public class TutorialSlashAction: TutorialAction
{
    // GETTERS/SETTERS
    private Vector2 _point1;
    private Vector2 _point2;
    private float _tolerance;

    public Vector2 point1
    {
        get
        {
            return _point1;
        }
    }

    public Vector2 point2
    {
        get
        {
            return _point2;
        }
    }

    public float tolerance
    {
        get
        {
            return _tolerance;
        }
    }
    
    /// <summary>
    /// Tolerance is stored as given; CreateAction supplies 0.3 when the XML omits it.
    /// </summary>
    public TutorialSlashAction(Vector2 point1, Vector2 point2, float tolerance, string name = null, string assetName = null)
        : base(TutorialAction.TutorialActionType.Slash, name, assetName)
    {
        _point1 = point1;
        _point2 = point2;
        _tolerance = tolerance;
    }
}

public class TutorialTouchAction : TutorialAction
{
    private Vector2 _point;
    public Vector2 point {
        get {
            return _point;
        }
    }

    private float _angle;
    public float angle {
        get {
            return _angle;
        }
    }

    private float _circleSize = 1f;
    public float circleSize {
        get {
            return _circleSize;
        }
    }

    /// <summary>
    /// Unlike the other subclasses, name has no default here and must be passed.
    /// </summary>
    public TutorialTouchAction(string name, string assetName = null)
        : base(TutorialAction.TutorialActionType.Touch, name, assetName) {}

    public void SetProperties(Vector2 point, float angle, float circleSize)
    {
        _point = point;
        _angle = angle;
        _circleSize = circleSize;
    }
}


public class TutorialWaitAction: TutorialAction
{
    private float _duration;
    public float duration
    {
        get
        {
            return _duration;
        }
    }

    public TutorialWaitAction(float duration, string name = null, string assetName = null)
        : base(TutorialAction.TutorialActionType.Wait, name, assetName)
    {
        _duration = duration;
    }
}
