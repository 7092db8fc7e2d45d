using System.Collections.Generic;
using System.Xml;
using Ixtefen.Tweens;
using miraTo;
using UnityEngine;
using Xunit;

// The rules the jobs rest on in the game's own helpers: polygon and segment geometry, the settings'
// segments, and the easing curves.
public class RulesTests
{
	// An L made of a 4x2 bar and a 2x2 block on its left end: area 12, with a notch at the top right.
	static readonly ShapePoint[] L =
	{
		new ShapePoint(0, 0, ShapePointType.Normal, 0), new ShapePoint(4, 0, ShapePointType.Normal, 1),
		new ShapePoint(4, 2, ShapePointType.Normal, 2), new ShapePoint(2, 2, ShapePointType.Normal, 3),
		new ShapePoint(2, 4, ShapePointType.Normal, 4), new ShapePoint(0, 4, ShapePointType.Normal, 5),
	};

	[Fact]
	public void ConcavePolygonHasItsAreaAndLeavesItsNotchOutside()
	{
		Assert.Equal(12f, Math.ShapeArea(L), 4);
		Assert.True(Math.PointInPolygon(new Vector2(1, 3), L));
		Assert.True(Math.PointInPolygon(new Vector2(3, 1), L));
		Assert.False(Math.PointInPolygon(new Vector2(3, 3), L));
	}

	[Fact]
	public void SegmentsMeetWhereTheyCrossAndNotWhenOneEndsShort()
	{
		Vector2 point;
		Assert.True(Math.SegmentsIntersection(new Vector2(0, 0), new Vector2(4, 4), new Vector2(0, 4), new Vector2(4, 0), out point));
		Assert.Equal(2f, point.x, 4);
		Assert.Equal(2f, point.y, 4);
		Assert.False(Math.SegmentsIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 4), new Vector2(4, 0), out point));
	}

	[Fact]
	public void SettingsTakeTheUsersSegmentBranchElseDefault()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<s><a><Segment type=\"Difficulty\"><Default><cost>1</cost></Default><Easy><cost>0</cost></Easy></Segment></a>"
			+ "<b><Segment type=\"Offer\"><Default><pack>1</pack></Default><Rich><pack>9</pack></Rich></Segment></b></s>");
		Assert.True(Segmentation.VerifySegmentation(doc));
		Segmentation.SegmentDocument(doc, new Dictionary<string, string> { { "Difficulty", "Easy" }, { "Offer", "Poor" } });
		Assert.Equal("<s><a><cost>0</cost></a><b><pack>1</pack></b></s>", doc.OuterXml);
	}

	[Fact]
	public void EasingCurvesRunFromZeroToOne()
	{
		foreach (System.Func<float, float> ease in new System.Func<float, float>[] { Tweens.CircEaseOut, Tweens.SineEaseIn, Tweens.SineEaseOut })
		{
			Assert.Equal(0f, ease(0f), 4);
			Assert.Equal(1f, ease(1f), 4);
		}
		Assert.Equal(Mathf.Sqrt(0.75f), Tweens.CircEaseOut(0.5f), 4);
	}
}
