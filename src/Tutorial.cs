/*
 * Describes tutorials that are loaded from XML. Tutorial maps booster kinds to fixed tutorial
 * names and back. TutorialData reads one tutorial element's attributes and keeps its actions child
 * as raw XML. TutorialLevelData keeps a raw level string. Both data classes put off the heavier
 * parsing: actions become TutorialAction subclasses on the first read of actions, and shape and
 * star data are built on the first read of shape or levelStars. Malformed action or level XML
 * therefore throws at that first read, not in the constructor.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using miraTo;
using miraTo.Performer;

public class Tutorial
{
	public static readonly string TUTORIAL_SLASH = "Slash";
	public static readonly string TUTORIAL_BONUS_TOUCH = "BonusTouch";
	public static readonly string TUTORIAL_ICE_BONUS = "IceBonus";
    public static readonly string TUTORIAL_BAMBOO_STAR = "BambooStar";
    public static readonly string TUTORIAL_NINJA_MODE = "NinjaMode";
    public static readonly string TUTORIAL_CLOUD = "Cloud";
    public static readonly string TUTORIAL_SMOKE_BOMB = "SmokeBomb";
    public static readonly string TUTORIAL_FIRE_OBSTACLE_WIND = "FireObstacleWind";
    // Booster Tutorial
    public static readonly string TUTORIAL_POWER_SLASH_BOOSTER = "PowerSlashBooster";
    public static readonly string TUTORIAL_SHIELD_BOOSTER = "ShieldBooster";
    public static readonly string TUTORIAL_BOMB_BOOSTER = "BombBooster";
    public static readonly string TUTORIAL_THUNDERBOLT_BOOSTER = "ThunderboltBooster";

	/// <summary>
	/// Works as the inverse of GetBoosterType for the four boosters that have a tutorial. Any other
	/// BoosterType, None included, yields null, and GetBoosterType maps null back to None.
	/// </summary>
	public static string GetBoosterTutorialName(BoosterType boosterType)
	{
		if (boosterType == BoosterType.Shield) {
			return TUTORIAL_SHIELD_BOOSTER;
		}
		else if (boosterType == BoosterType.Bomb) {
			return TUTORIAL_BOMB_BOOSTER;
		}
		else if (boosterType == BoosterType.Thunderbolt) {
			return TUTORIAL_THUNDERBOLT_BOOSTER;
		}
		else if (boosterType == BoosterType.PowerSlash) {
			return TUTORIAL_POWER_SLASH_BOOSTER;
		}
		
		return null;
	}

	/// <summary>
	/// Compares by string content, since == on strings in C# is ordinal value equality, so names
	/// read from XML match the constants. Unknown names and null give BoosterType.None.
	/// </summary>
	public static BoosterType GetBoosterType(string tutorialName)
	{
		if (tutorialName == TUTORIAL_SHIELD_BOOSTER) {
			return BoosterType.Shield;
		}
		else if (tutorialName == TUTORIAL_BOMB_BOOSTER) {
			return BoosterType.Bomb;
		}
		else if (tutorialName == TUTORIAL_THUNDERBOLT_BOOSTER) {
			return BoosterType.Thunderbolt;
		}
		else if (tutorialName == TUTORIAL_POWER_SLASH_BOOSTER) {
			return BoosterType.PowerSlash;
		}

		return BoosterType.None;
	}

	/// <summary>
	/// True only for the four booster tutorial names, because None is the fallback of
	/// GetBoosterType. A new booster tutorial has to be added to both mapping methods before it is
	/// recognised here.
	/// </summary>
	public static bool IsBoosterTutorial(string tutorialName)
	{
		return GetBoosterType(tutorialName) != BoosterType.None;
	}
}

public class TutorialData
{
    // GETTERS/SETTERS
    private string _name;
    private int _level;
    private string _levelSetName;
    private bool _forCasualMode;
    private bool _forNinjaMode;
    private bool _alwaysShow;
    private string _assetName;

    /// <summary>
    /// Holds the inner XML of the actions child, kept unparsed until the actions getter first needs
    /// it.
    /// </summary>
    private string _actionRawData;
    private TutorialAction[] _actions;

    # region Attributes

    public string name
    {
        get
        {
            return _name;
        }
    }
    
    public int level
    {
        get
        {
            return _level;
        }
    }

    public string levelSetName
    {
        get
        {
            return _levelSetName;
        }
    }
    
    public bool forCasualMode
    {
        get
        {
            return _forCasualMode;
        }
    }

    public bool forNinjaMode
    {
        get
        {
            return _forNinjaMode;
        }
    }

    public bool alwaysShow
    {
        get
        {
            return _alwaysShow;
        }
    }

    public string assetName
    {
        get
        {
            return _assetName;
        }
    }

    public TutorialAction[] actions
    {
        get
        {
            // The result is cached only when it is non-null. When CreateAction returns null
            // because there is no action data or it is empty, every later read parses again and
            // gets null again.
            if (_actions == null)
                _actions = CreateAction();

            return _actions;
        }
    }

    # endregion

    /// <summary>
    /// name, level and levelMode are required: a missing one makes GetNamedItem return null and the
    /// .Value access throw, and a non-integer level makes int.Parse throw. alwaysShow, asset and
    /// levelSetName are optional and keep their defaults when absent.
    /// </summary>
    public TutorialData(XmlNode xmlNode)
    {
        XmlAttributeCollection attrsCollection = xmlNode.Attributes;

        _name = attrsCollection.GetNamedItem("name").Value;
        _level = int.Parse(attrsCollection.GetNamedItem("level").Value);
        
        XmlNode alwaysShowNode = attrsCollection.GetNamedItem("alwaysShow");
        if (alwaysShowNode != null) {
            // Case-sensitive: only the exact text "true" enables it, so "True" or "1" leave it
            // false.
            _alwaysShow = alwaysShowNode.Value == "true";
        }
        
        XmlNode assetNameNode = attrsCollection.GetNamedItem("asset");
        if (assetNameNode != null) {
            _assetName = assetNameNode.Value;
        }

        // For tutorial mode
        XmlNode levelSetNameNode = attrsCollection.GetNamedItem("levelSetName");
        if (levelSetNameNode != null) {
            _levelSetName = levelSetNameNode.Value;
        }

        string levelMode = attrsCollection.GetNamedItem("levelMode").Value;
        // An empty levelMode attribute makes the tutorial apply to both modes.
        if (string.IsNullOrEmpty(levelMode)) {
            _forNinjaMode = _forCasualMode = true;
        } else {
            // CASUAL MODE $ NINJA MODE
            _forCasualMode = levelMode.Contains("Casual");
            _forNinjaMode = levelMode.Contains("Ninja");
        }

        // ACTION DATA
        foreach (XmlNode childNode in xmlNode.ChildNodes)
        {
            // If there are several actions children, the content of the last one overwrites the
            // others.
            if (childNode.Name == "actions")
            {
                _actionRawData = childNode.InnerXml;
            }
        }
	}

    /// <summary>
    /// Wraps the stored fragment in a root element so that several sibling action elements form one
    /// well-formed document. It then builds one action per child node, in document order.
    /// </summary>
    public TutorialAction[] CreateAction()
    {
        if (string.IsNullOrEmpty(_actionRawData))
            return null;

        XmlDocument document = new XmlDocument();
        document.LoadXml("<root>" + _actionRawData + "</root>");

        XmlNodeList nodes = document.DocumentElement.ChildNodes;
        int nodesCount = nodes.Count;
        if (nodesCount == 0)
            return null;

        TutorialAction[] actions = new TutorialAction[nodesCount];

        // Create each action
        for (int i = 0; i < nodesCount; i++) {

            XmlNode childNode = nodes[i];
            
            XmlNode nameAttr = childNode.Attributes.GetNamedItem("name");
            string name = (nameAttr != null) ? nameAttr.Value : null;
            
            // type is required; the other attributes fall back to null, or to true for the mask.
            string type = childNode.Attributes.GetNamedItem("type").Value;
            
            XmlNode assetAttr = childNode.Attributes.GetNamedItem("asset");
            string assetName = (assetAttr != null) ? assetAttr.Value : null;

            XmlNode sortingLayerAttr = childNode.Attributes.GetNamedItem("sortingLayer");
            // Only the keys "GameGUI" and "GUI" map to a layer; any other key gives null.
            string sortingLayerName = (sortingLayerAttr != null) ? GetTutorialSortingLayerName(sortingLayerAttr.Value) : null;

            XmlNode maskAttr = childNode.Attributes.GetNamedItem("mask");
            // The mask stays on unless the attribute is exactly "off".
            bool useMask = (maskAttr != null) ? maskAttr.Value != "off" : true;
           
            // Actions
            string word = childNode.InnerXml;
            // A type that matches none of the branches below leaves actions[i] null, so the
            // returned array can hold null entries; the null check further down skips them.
            if (type == "Slash")
            {
                var splitedWords = word.Split(',');
                // The text has the form x1,y1,x2,y2 with an optional tolerance. For example,
                // "0,-2,0,2,0.5" gives points (0,-2) and (0,2) with tolerance 0.5; with only four
                // values the tolerance is 0.3. The invariant culture makes "0.5" parse the same on
                // every device locale.
                float tolerance = splitedWords.Length > 4 ? float.Parse(splitedWords[4], CultureInfo.InvariantCulture) : 0.3f;
                actions[i] = new TutorialSlashAction(
                    new Vector2(float.Parse(splitedWords[0], CultureInfo.InvariantCulture), float.Parse(splitedWords[1], CultureInfo.InvariantCulture)),
                    new Vector2(float.Parse(splitedWords[2], CultureInfo.InvariantCulture), float.Parse(splitedWords[3], CultureInfo.InvariantCulture)),
                    tolerance,
                    name, assetName);
            }
            else if (type == "Wait")
            {
                // The inner text is a single float.
                actions[i] = new TutorialWaitAction(float.Parse(word, CultureInfo.InvariantCulture), name, assetName);
            }
            else if (type == "Bonus")
            {
                actions[i] = new TutorialBonusAction(Bonus.GetType(word), name, assetName);
            }
            else if (type == "Point")
            {
                var splitedWords = word.Split(',');
                // The text has the form x,y,circleSize,angle with an optional fifth value. For
                // example, "1,2,1.5,90,arrow" gives point (1,2), circle size 1.5, angle 90 and the
                // arrow sprite; any fifth value other than "arrow" keeps the hand sprite.
                bool useArrow = splitedWords.Length > 4 && (splitedWords[4] == "arrow");
                actions[i] = new TutorialPointAction(
                    new Vector2(float.Parse(splitedWords[0], CultureInfo.InvariantCulture), float.Parse(splitedWords[1], CultureInfo.InvariantCulture)),
                    float.Parse(splitedWords[2], CultureInfo.InvariantCulture),
                    float.Parse(splitedWords[3], CultureInfo.InvariantCulture),
                    useArrow, name, assetName);
            }
            else if (type == "Booster")
            {
                actions[i] = new TutorialBoosterAction(Booster.GetType(word), name, assetName);
            }
            else if (type == "Touch")
            {
                // Touch reads no text, so its point, angle and size keep their defaults until
                // SetProperties is called.
                actions[i] = new TutorialTouchAction(name, assetName);
            }

            // Layer and mask settings go on after construction because no subclass constructor
            // takes them.
            if (actions[i] != null)
            {
                actions[i].sortingLayerName = sortingLayerName;
                actions[i].isMaskEnabled = useMask;
            }
        }

        return actions;
    }

    private string GetTutorialSortingLayerName(string sortingLayerKey)
    {
        if (sortingLayerKey == "GameGUI")
            return Config.sortinglayerNameGameGUI;
        else if (sortingLayerKey == "GUI")
            return Config.sortingLayerNameGUI;

        return null;
    }
}

/// <summary>
/// Parses its raw fragment at most once, on the first read of shape or levelStars.
/// </summary>
public class TutorialLevelData
{
    private bool _init;

    private string _rawData;

    private LevelShapeData _shape;

    private List<LevelStarData> _levelStars;

    public TutorialLevelData(string rawData)
    {
        _rawData = rawData;
    }
    
    # region Attributes

    public LevelShapeData shape
    {
        get
        {
            if (!_init) { CreateData(); }
            return _shape;
        }
    }
    
    public List<LevelStarData> levelStars
    {
        get
        {
            if (!_init) { CreateData(); }
            return _levelStars;
        }
    }
    
    # endregion
    
    public void CreateData()
    {
        // _init is set before parsing. A null raw string, or an exception during parsing, still
        // marks the data initialised, and later reads return whatever was assigned (possibly null)
        // without trying again.
        _init = true;

        if (_rawData == null) return;

        XmlDocument document = new XmlDocument();
        document.LoadXml("<root>" + _rawData + "</root>");
        
        XmlNodeList shapeNodeList = document.GetElementsByTagName("shape");
        // GetElementsByTagName returns an empty list rather than null when nothing matches. _shape
        // and _levelStars are therefore built even when the fragment has no such elements.
        if (shapeNodeList != null)
        {
            _shape = new LevelShapeData(shapeNodeList);
        }

        XmlNodeList starNodeList = document.GetElementsByTagName("str");
        if (starNodeList != null)
        {
            _levelStars = new List<LevelStarData>(starNodeList.Count);
            foreach (XmlNode node  in starNodeList)
            {
                // Each str element gives one LevelStarData from its child nodes, in document
                // order, while all shape elements together feed a single LevelShapeData.
                _levelStars.Add(new LevelStarData(node.ChildNodes));
            }
        }
    }
}
