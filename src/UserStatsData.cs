/*
 * Keeps per-player stats as an XML document with a "Stats" root, stored through UserDataIO under
 * "UserStats_" plus the player id. Loading, saving and renaming follow the request queue's
 * pattern. Save does nothing until a document exists.
 */
using UnityEngine;
using System.Xml;

public class UserStatsData
{
	private string _playerId;
	private XmlDocument xmlDoc;
	private XmlNode rootNode;

	public UserStatsData(string playerId)
	{
		_playerId = playerId;
		// Leaves no document for an empty id, or for a file that is missing, fails its checks or
		// does not parse.
		Load(playerId);
	}

	public string playerId
	{
		get
		{
			return _playerId;
		}
	}

	public void ChangePlayerId(string playerId)
	{
		if (_playerId == playerId)
		{
			return;
		}
		string oldPlayerId = _playerId;
		_playerId = playerId;
		string filename = GetFilename(oldPlayerId);
		string newFilename = GetFilename(playerId);
		if (Ixtefen.FileUtils.IsFileExists(filename))
		{
			UserDataIO.RenameFile(filename, newFilename);
		}
	}

	/// <summary>
	/// Creates an empty root only when no document exists, so loaded data is kept.
	/// </summary>
	private void CreateXMLDoc()
	{
		if (xmlDoc != null)
		{
			return;
		}
		xmlDoc = new XmlDocument();
		rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "Stats", string.Empty);
		xmlDoc.AppendChild(rootNode);
	}

	private bool Load(string playerId)
	{
		if (string.IsNullOrEmpty(playerId))
		{
			return false;
		}
		string content = UserDataIO.LoadFile(GetFilename());
		if (string.IsNullOrEmpty(content))
		{
			return false;
		}
		xmlDoc = new XmlDocument();
		try
		{
			xmlDoc.LoadXml(content);
		}
		catch (System.Exception exception)
		{
			Debug.Log("User Durable Request Queue XML Parse Error: " + exception);
			xmlDoc = null;
			return false;
		}
		rootNode = xmlDoc.DocumentElement;
		return true;
	}

	public void Save()
	{
		if (xmlDoc == null)
		{
			return;
		}
		// Writes the whole document every time, under the current player id's file name.
		UserDataIO.SaveFile(xmlDoc.InnerXml, GetFilename());
	}

	private void AppendValueToParent(XmlNode parentNode, string nodeName, string value)
	{
		XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		xmlNode.InnerText = value;
		parentNode.AppendChild(xmlNode);
	}

	private string GetFilename(string playerId = null)
	{
		return "UserStats_" + ((playerId != null) ? playerId : _playerId);
	}
}
