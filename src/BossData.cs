/*
 * Parses a boss definition from XML: a type attribute, a name, and a settings element whose
 * children each become one BossSettings value, so the per-level tuning is held as an array.
 * BossSettings reads hit points and three comma-separated float lists for action timing and
 * once-ratios, and keeps an other element as a raw node. GetBossSettings then picks one entry by a
 * level number that starts at 1.
 */
using System;
using System.Xml;
using System.Globalization;

public class BossData
{
    /// <summary>
    /// Per-level values; each field starts null or zero and stays so when its child element is
    /// absent.
    /// </summary>
    public struct BossSettings
    {
        public float hitPoint;
        public float[] actionTimeMin;
        public float[] actionTimeMax;
        public float[] actionOnceRatio;
        public XmlNode otherXML;
        
        public BossSettings(XmlNode xmlNode)
        {
            hitPoint = 0f;
            
            actionTimeMin = null;
            actionTimeMax = null;

            actionOnceRatio = null;

            otherXML = null;
            
            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                string nodeName = childNode.Name;
                
                switch (nodeName)
                {
                    case "hp":
                        hitPoint = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                        break;
                        
                    case "actionMin":
                        // Text like "1.5,2,3" becomes {1.5f, 2f, 3f}, read with the invariant
                        // culture so a dot is the decimal separator. Split returns at least one
                        // element, so empty text yields one empty string and float.Parse throws.
                        string[] strActionTimeMin = childNode.InnerText.Split(new char[] {','});
                        
                        if (strActionTimeMin.Length > 0)
                        {
                            actionTimeMin = new float[strActionTimeMin.Length];
                            
                            for (int i = 0; i < strActionTimeMin.Length; i++)
                            {
                                actionTimeMin[i] = float.Parse(strActionTimeMin[i], CultureInfo.InvariantCulture);
                            }
                        }
                        
                        break;
                        
                    case "actionMax":
                        string[] strActionTimeMax = childNode.InnerText.Split(new char[] {','});

                        if (strActionTimeMax.Length > 0)
                        {
                            actionTimeMax = new float[strActionTimeMax.Length];
                            
                            for (int i = 0; i < strActionTimeMax.Length; i++)
                            {
                                actionTimeMax[i] = float.Parse(strActionTimeMax[i], CultureInfo.InvariantCulture);
                            }
                        }
                        
                        break;
                        
                    case "once":
                        string[] strActionOnceRatio = childNode.InnerText.Split(new char[] {','});
                        
                        if (strActionOnceRatio.Length > 0)
                        {
                            actionOnceRatio = new float[strActionOnceRatio.Length];
                            
                            for (int i = 0; i < strActionOnceRatio.Length; i++)
                            {
                                actionOnceRatio[i] = float.Parse(strActionOnceRatio[i], CultureInfo.InvariantCulture);
                            }
                        }
                        
                        break;
                        
                    case "other":
                        // Keeps the node itself rather than its text, so callers can read any
                        // structure under it.
                        otherXML = childNode;
                        break;
                }
            }
        }
    }
    
    private BossType _type;
    private string _name;
    
    private BossSettings[] _settings;
    
    public BossData(XmlNode xmlNode)
    {
        // The type attribute must exist; Boss.GetType receives its raw string.
        _type = Boss.GetType(xmlNode.Attributes.GetNamedItem("type").Value);
        
        foreach (XmlNode childNode in xmlNode.ChildNodes)
        {
            string nodeName = childNode.Name;

            switch (nodeName)
            {
                case "name":
                    _name = childNode.InnerText;
                    break;
                    
                case "settings":
                    // Each child of settings, in document order, becomes one entry; if settings
                    // has no children, _settings stays null.
                    XmlNodeList settingsNodes = childNode.ChildNodes;
                    int settingsCount = settingsNodes.Count;

                    if (settingsCount > 0)
                    {
                        _settings = new BossSettings[settingsCount];

                        for (int i = 0; i < settingsCount; i++)
                        {
                            _settings[i] = new BossSettings(settingsNodes[i]);
                        }
                    }
                    
                    break;
            }
        }
    }
    
    public BossType type
    {
        get
        {
            return _type;
        }
    }
    
    public string name
    {
        get
        {
            return _name;
        }
    }

    /// <summary>
    /// bossLevel is 1-based: level 1 returns _settings[0]. Level 0, a level above the entry count,
    /// or a boss with no settings entries throws.
    /// </summary>
    public BossSettings GetBossSettings(int bossLevel)
    {
        return _settings[bossLevel - 1];
    }
}
