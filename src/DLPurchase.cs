/*
 * Holds one in-app purchase record of five strings: an id, the receipt, a transaction id, a
 * display price and a currency code. It can be built from values or read back from XML. CreateNode
 * writes a "p" element whose child element names match the ones the XmlNode constructor reads, so
 * a purchase saved with CreateNode can be loaded again with that constructor.
 */
using System.Xml;

public class DLPurchase
{
    private string _uniformId;
    private string _receipt;
    private string _transactionId;
    private string _localizedPriceString;
    private string _currencyCode;
    public DLPurchase(string aUnibillId, string aReceipt, string aTransactionId, string aLocalizedPriceString, string aCurrencyCode)
    {
        _uniformId = aUnibillId;
        _receipt = aReceipt;
        _transactionId = aTransactionId;
        _localizedPriceString = aLocalizedPriceString;
        _currencyCode = aCurrencyCode;
    }

    /// <summary>
    /// Reads each direct child element by name. Unknown names are skipped. A field whose element is
    /// absent stays null, and if a name appears twice the later value wins.
    /// </summary>
    public DLPurchase(XmlNode node)
    {
        foreach (XmlNode childNode in node.ChildNodes)
        {
            switch (childNode.Name)
            {
                case "uniformId":
                    _uniformId = childNode.InnerText;
                    break;
                case "receipt":
                    _receipt = childNode.InnerText;
                    break;
                case "transactionId":
                    _transactionId = childNode.InnerText;
                    break;
                case "localizedPriceString":
                    _localizedPriceString = childNode.InnerText;
                    break;
                case "currencyCode":
                    _currencyCode = childNode.InnerText;
                    break;
                default:
                    break;
            }
        }
    }

    public string uniformId
    {
        get 
        {
            return _uniformId;
        }
    }

    public string receipt
    {
        get 
        {
            return _receipt;
        }
    }

    public string transactionId
    {
        get 
        {
            return _transactionId;
        }
    }

    public string localizedPriceString
    {
        get 
        {
            return _localizedPriceString;
        }
    }

    public string currencyCode
    {
        get 
        {
            return _currencyCode;
        }
    }

    /// <summary>
    /// The element names written here must stay the same as the case labels in the XmlNode
    /// constructor, or saved purchases will no longer load back into the same fields.
    /// </summary>
    public XmlNode CreateNode(XmlDocument doc)
    {
        // An empty namespace URI keeps the elements unqualified, matching the plain names compared
        // in the constructor.
        XmlNode node = doc.CreateNode(XmlNodeType.Element, "p", string.Empty);

        AppendValueToParent(doc, node, "uniformId", _uniformId);
        AppendValueToParent(doc, node, "receipt", _receipt);
        AppendValueToParent(doc, node, "transactionId", _transactionId);
        AppendValueToParent(doc, node, "localizedPriceString", _localizedPriceString);
        AppendValueToParent(doc, node, "currencyCode", _currencyCode);

        return node;
    }

    /// <summary>
    /// Setting InnerText stores the value as a text node, so XML special characters in a receipt
    /// are escaped when written rather than parsed as markup.
    /// </summary>
    private void AppendValueToParent(XmlDocument doc, XmlNode parentNode, string nodeName, string value)
    {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
	    node.InnerText = value;
		parentNode.AppendChild(node);
    }
}
