/*
 * Builds one boss booster entry from an XML element: the key attribute plus cost, coinType and
 * power child elements, exposed through read-only properties. Children with other names are
 * skipped, and a missing child leaves its field at the type's default.
 */
using System.Globalization;
using System.Xml;

public class BossBoosterData
{
    private string _key;
    private int _cost;
    private CoinType _coinType;
    private float _power;
    
    public BossBoosterData(XmlNode xmlNode)
    {
        // The key attribute is required: without it GetNamedItem returns null and reading Value
        // throws.
        _key = xmlNode.Attributes.GetNamedItem("key").Value;
        
        foreach (XmlNode childNode in xmlNode.ChildNodes)
        {
            string nodeName = childNode.Name;
            
            switch (nodeName)
            {
                case "cost":
                    _cost = int.Parse(childNode.InnerText);
                    break;
                    
                case "coinType":
                    int coinTypeId = int.Parse(childNode.InnerText);
                    // Only id 1 maps to Hard; every other number, including 0, maps to Soft.
                    _coinType = (coinTypeId == 1 ? CoinType.Hard : CoinType.Soft);
                    break;
                    
                case "power":
                    _power = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                    break;
            }
        }
    }

    public string key
    {
        get
        {
            return _key;
        }
    }

    public int cost
    {
        get
        {
            return _cost;
        }
    }
    
    public CoinType coinType
    {
        get
        {
            return _coinType;
        }
    }
    
    public float power
    {
        get
        {
            return _power;
        }
    }
}
