/*
 * Replaces each "Segment" element of an XML document with the content of one branch chosen per
 * player segment. VerifySegmentation rejects any Segment that has no type attribute or no Default
 * child, or that has a child not holding exactly one node. SegmentDocument keeps the segment map
 * in static state while HandleNode records each Segment and its replacement, then swaps them all
 * and clears that state, so calls must not overlap.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;

using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using ArabicSupport;

public static class Segmentation {
	private static readonly string defaultSegment = "Default";
	private static Dictionary<string, string> segments = null;
	private static List<XmlNode> olds = new List<XmlNode>(5);
	private static List<XmlNode> news = new List<XmlNode>(5);

	public static bool VerifySegmentation(XmlDocument doc) {
		return VerifyNodeSegmentation(doc);
	}

	public static bool VerifyNodeSegmentation(XmlNode node) {
		bool ok = true;
		if(node.Name == "Segment") {
			var att = node.Attributes;
			var type = att["type"];
			if(type != null) {
				var defaultNode = node[defaultSegment];
				if(defaultNode == null) {
					return false;
				}
				
				var childs = node.ChildNodes;
				foreach(XmlNode child in childs) {
					if(child.ChildNodes.Count != 1) {
						return false;
					}
				}
			} else {
				return false;
			}
		}

		var nodes = node.ChildNodes;
		foreach(XmlNode child in nodes) {
			if(!VerifyNodeSegmentation(child)) {
				ok = false;
			}
		}

		return ok;
	}


	public static void SegmentDocument(XmlDocument doc, Dictionary<string, string> segmentData) {
		segments = segmentData;
		HandleNode(doc);

		int length = olds.Count;
		// Swaps happen only after the walk, because replacing nodes during it would alter the
		// child lists being enumerated.
		for(int i = 0; i < length; ++i) {
			olds[i].ParentNode.ReplaceChild(news[i], olds[i]);
		}
		olds.Clear();
		news.Clear();
		segments = null;
	}

	private static void HandleNode(XmlNode node) {
		if(node.Name == "Segment") {
			var att = node.Attributes;
			var type = att["type"];
			if(type != null) {
				var typeName = type.InnerText;
				// The type text keys the map to a child element name. With no entry, or no child
				// of that name, Default is used; with neither, the Segment stays and only its
				// children are walked.
				var segmentName = segments.ContainsKey(typeName) ? segments[typeName] : defaultSegment;
				XmlNode newNode = node[segmentName];
				if(newNode == null) {
					newNode = node[defaultSegment];
				}

				if(newNode != null) {
					newNode = newNode.FirstChild;
					olds.Add(node);
					news.Add(newNode);
					node = newNode;
				}
			}
		}

		var nodes = node.ChildNodes;
		foreach(XmlNode child in nodes) {
			HandleNode(child);
		}
	}
}
