/*
 * Stores per-player string values in an XML document saved under "misc_" plus the player id, and
 * holds pending analytics requests until enough time has passed to send them. The constructor
 * loads the player's file when an id is given, or else starts an empty "Data" document. SaveString
 * updates both an in-memory dictionary and the matching "stringDictionary" element so they stay in
 * step. Save writes the document. Analytics requests are kept by key until
 * CanSendAnalyticsRequests sends them all together, at most once per ten seconds of unscaled time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using Ixtefen;

public class GSAnalyticsData
{
    private string _playerId;

    // Cached and saved values.
    private XmlDocument xmlDoc;
    private XmlNode rootNode;

    private XmlNode stringDictionaryNode;
    private Dictionary<string, string> stringDictionary;

    /// <summary>
    /// Seconds of unscaled time that must pass between sends, so time scaling in the game does not
    /// speed up or slow down the sends.
    /// </summary>
    private float minTimeBetweenAnalyticsRequests = 10f;
    private float lastAnalyticsRequestsSendTime;
    private bool needsToSendAnalyticsRequests;
    /// <summary>
    /// Keyed so that a newer request with the same key replaces the pending one instead of sending
    /// both.
    /// </summary>
    private Dictionary<string, IDictionary<string, object>> analyticsRequests = new Dictionary<string, IDictionary<string, object>>(2);

    /// <summary>
    /// If loading fails partway, xmlDoc can be set while rootNode is still null. The check below
    /// then builds a fresh document.
    /// </summary>
    public GSAnalyticsData(string playerId)
    {
        _playerId = playerId;

        if (!string.IsNullOrEmpty(playerId))
        {
            Load(playerId);
        }

        // create a new doc if none was loaded from disk
        if (xmlDoc == null ||  rootNode == null)
        {
            CreateXMLDoc();
        }
    }

    public string playerId
    {
        get 
        {
            return _playerId;
        }
    }

    /// <summary>
    /// The id changes before the rename is tried, so if the rename throws, later saves still go to
    /// the new file name. The document in memory stays as it is.
    /// </summary>
    public void ChangePlayerId(string playerId)
    {
        if (_playerId == playerId)
        {
            return;
        }

        try
        {
            string oldPlayerId = _playerId;
            _playerId = playerId;

            string oldFilename = GetFilename(oldPlayerId);
            string newFilename = GetFilename(playerId);

            if (FileUtils.IsFileExists(oldFilename))
            {
                UserDataIO.RenameFile(oldFilename, newFilename, true);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("GSAnalyticsData, ChangePlayerId exception: " + e.Message);
        }
    }

    private void CreateXMLDoc()
    {
        if (xmlDoc != null && rootNode != null)
        {
            return;
        }

        xmlDoc = new XmlDocument();

        rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "Data", string.Empty);
        xmlDoc.AppendChild(rootNode);
    }

    /// <summary>
    /// Reads the file named from _playerId. Only the children of "stringDictionary" are read into
    /// the dictionary. Duplicate names keep the last value, and a parse error is logged and returns
    /// false.
    /// </summary>
    private bool Load(string playerId)
    {
        if (string.IsNullOrEmpty(playerId))
        {
            return false;
        }

        string result = UserDataIO.LoadFile(GetFilename());

        if (string.IsNullOrEmpty(result))
        {
            return false;
        }

        xmlDoc = new XmlDocument();
        // With no resolver, external entities and DTDs named in the file are not fetched while
        // parsing.
        xmlDoc.XmlResolver = null;
        
        try
        {
            xmlDoc.LoadXml(result);

            rootNode = xmlDoc.DocumentElement;

            foreach (XmlNode node in rootNode.ChildNodes)
            {
                if (node.Name == "stringDictionary")
                {
                    stringDictionaryNode = node;
                    stringDictionary = new Dictionary<string, string>(2);
                    foreach (XmlNode subnode in node.ChildNodes)
                    {
                        stringDictionary[subnode.Name] = subnode.InnerText;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Misc XML Parse Error: " + e);
            return false;
        }
        
        return true;
    }

    public string GetString(string key)
    {
        if (stringDictionary == null || !stringDictionary.ContainsKey(key))
        {
            return null;
        }

        return stringDictionary[key];
    }

    /// <summary>
    /// Null or empty keys are ignored. The key becomes an XML element name, so it must be a valid
    /// one or CreateNode throws. With save false, the change stays in memory until Save runs.
    /// </summary>
    public void SaveString(string key, string value, bool save)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        if (xmlDoc == null || rootNode == null)
        {
            CreateXMLDoc();
        }

        if (stringDictionaryNode == null || stringDictionary == null)
        {
            stringDictionaryNode = xmlDoc.CreateNode(XmlNodeType.Element, "stringDictionary", string.Empty);
            rootNode.AppendChild(stringDictionaryNode);
            stringDictionary = new Dictionary<string, string>();
        }

        stringDictionary[key] = value;
        // The element indexer returns the first child with that name. Looping removes every copy,
        // so exactly one element per key is left after the append.
        while (stringDictionaryNode[key] != null)
        {
            stringDictionaryNode.RemoveChild(stringDictionaryNode[key]);
        }
        AppendValueToParent(stringDictionaryNode, key, value);

        if (save)
        {
            Save();
        }
    }

    public void Save()
    {
        if (xmlDoc == null)
        {
            return;
        }

        // Save application data
        try
        {
            // The whole document is written, including elements other than stringDictionary that
            // were loaded from the file.
            UserDataIO.SaveFile(xmlDoc.InnerXml, GetFilename());
        }
        catch (Exception e)
        {
            Debug.LogError("Misc data save exception: " + e.Message);
        }
    }
    
    private void AppendValueToParent(XmlNode parentNode, string nodeName, string value)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        node.InnerText = value;
        parentNode.AppendChild(node);
    }

    private string GetFilename(string playerId = null)
    {
		// For example, player id "abc" gives "misc_abc". A null argument uses the current
		// _playerId.
		return "misc_" + (playerId == null ? _playerId : playerId);
    }

    #region Analytics requests (store in case of bad connection)

    public void AddAnalyticsRequest(string key, IDictionary<string, object> requestData)
    {
        if (key == null || requestData == null)
        {
            return;
        }

        needsToSendAnalyticsRequests = true;
        analyticsRequests[key] = requestData;
    }

    /// <summary>
    /// Sends only when something is pending and more than ten seconds have passed. With a last send
    /// at 5.0, a call at 15.0 waits, because the difference is exactly 10 and not more. Pending
    /// requests are cleared as soon as they are sent, without waiting for the responses.
    /// </summary>
    public void CanSendAnalyticsRequests()
    {
        // deliver analytics requests
        if (needsToSendAnalyticsRequests && Time.unscaledTime - lastAnalyticsRequestsSendTime > minTimeBetweenAnalyticsRequests)
        {
            foreach (IDictionary<string, object> request in analyticsRequests.Values)
            {
                ISRequests.BKLogEventRequest requestData = new ISRequests.BKLogEventRequest(request);
                requestData.Send((response) =>
                    {
                        GSManager.Instance.CheckResponseForServerAndSessionData(response);
                    });
            }

            lastAnalyticsRequestsSendTime = Time.unscaledTime;
            analyticsRequests.Clear();
            needsToSendAnalyticsRequests = false;
        }
    }

    #endregion
}
