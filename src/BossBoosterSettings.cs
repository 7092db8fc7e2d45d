/*
 * Reads the optional helperFailCount and helperPromptCount attributes of one XML element into two
 * read-only integers; nothing else of the element is read.
 */
using System.Xml;

public class BossBoosterSettings
{
    // Get Helpers
    // Shown after X fails
    private int _bossFightFailCountToShow;
    // How many times it will be shown
    // -1: always show
    // 0+: max X times
    private int _maxPromptCount;

    public BossBoosterSettings(XmlNode xmlNode)
    {
        XmlNode helperFailCountNode = xmlNode.Attributes.GetNamedItem("helperFailCount");

        // A missing attribute leaves the field at 0, while a present one must parse as an integer
        // or int.Parse throws.
        if (helperFailCountNode != null)
        {
            _bossFightFailCountToShow = int.Parse(helperFailCountNode.Value);
        }

        XmlNode helperPromptCountNode = xmlNode.Attributes.GetNamedItem("helperPromptCount");

        if (helperPromptCountNode != null)
        {
            _maxPromptCount = int.Parse(helperPromptCountNode.Value);
        }
    }
    
    public int bossFightFailCountToShow
    {
        get
        {
            return _bossFightFailCountToShow;
        }
    }

    public int maxPromptCount
    {
        get
        {
            return _maxPromptCount;
        }
    }
}
