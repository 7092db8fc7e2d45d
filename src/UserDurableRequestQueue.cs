/*
 * Persists a per-player first-in, first-out queue of log event requests. Each request is held in
 * an in-memory list and mirrored as an "r" element holding its JSON under a "Queue" root. Every
 * Add and Pop rewrites the whole document through UserDataIO. On construction, a saved file for
 * the player is parsed back into requests in order, so list entries and XML children stay aligned.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using GameSparks.Core;

public class UserDurableRequestQueue
{
	private string _playerId;
	private XmlDocument xmlDoc;
	private XmlNode rootNode;
	private List<ISRequests.BKLogEventRequest> queue = new List<ISRequests.BKLogEventRequest>(3);

	public UserDurableRequestQueue(string playerId)
	{
		_playerId = playerId;
		// With no player id nothing is loaded, and the document is created on the first Add.
		if (!string.IsNullOrEmpty(playerId))
		{
			Load(playerId);
		}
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
		// Only the file is renamed. Queued requests stay in memory, and later saves use the new
		// name.
		string oldPlayerId = _playerId;
		_playerId = playerId;
		string filename = GetFilename(oldPlayerId);
		string newFilename = GetFilename(playerId);
		if (Ixtefen.FileUtils.IsFileExists(filename))
		{
			UserDataIO.RenameFile(filename, newFilename);
		}
	}

	public void Add(ISRequests.BKLogEventRequest request)
	{
		if (xmlDoc == null)
		{
			CreateXMLDoc();
		}
		queue.Add(request);
		AppendValueToParent(rootNode, "r", request.JSONString);
		Save();
	}

	public ISRequests.BKLogEventRequest Pop()
	{
		if (queue.Count == 0)
		{
			return null;
		}
		ISRequests.BKLogEventRequest result = queue[0];
		queue.RemoveAt(0);
		// Removes the first XML child to match the list entry taken from the front.
		if (rootNode != null)
		{
			XmlNode firstNode = rootNode.ChildNodes[0];
			rootNode.RemoveChild(firstNode);
			Save();
		}
		return result;
	}

	public int Count()
	{
		return queue.Count;
	}

	private void CreateXMLDoc()
	{
		if (xmlDoc != null)
		{
			return;
		}
		xmlDoc = new XmlDocument();
		rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "Queue", string.Empty);
		xmlDoc.AppendChild(rootNode);
	}

	private bool Load(string playerId)
	{
		if (string.IsNullOrEmpty(playerId))
		{
			return false;
		}
		// GetFilename without an argument uses _playerId, which the constructor has already set to
		// this value.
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
			// On a parse failure the document is dropped, so the next Add starts a fresh one,
			// which overwrites the file when saved.
			xmlDoc = null;
			return false;
		}
		rootNode = xmlDoc.DocumentElement;
		foreach (XmlNode childNode in rootNode.ChildNodes)
		{
			string json = childNode.InnerText;
			ISRequests.BKLogEventRequest item = new ISRequests.BKLogEventRequest((IDictionary<string, object>)GSJson.From(json));
			queue.Add(item);
		}
		return true;
	}

	public void Save()
	{
		if (xmlDoc == null)
		{
			return;
		}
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
		return "UserReqQueue_" + ((playerId != null) ? playerId : _playerId);
	}
}
