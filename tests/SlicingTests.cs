using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using miraTo;
using Xunit;

// Slicing the playfield, through BoundaryShape the way GameController calls it.
[Collection("Engine")]
public class SlicingTests
{
	// A 4x4 square around the origin, anticlockwise.
	static BoundaryShape SquareShape()
	{
		return TestWorld.Shape(new Vector2(-2, -2), new Vector2(2, -2), new Vector2(2, 2), new Vector2(-2, 2));
	}

	static float[] Coordinates(ShapePoint[] points)
	{
		List<float> coordinates = new List<float>();
		foreach (ShapePoint point in points)
		{
			coordinates.Add(point.x);
			coordinates.Add(point.y);
		}
		return coordinates.ToArray();
	}

	[Fact]
	public void SquareCutBySegmentGivesBothPiecesAndTheAreaPercentageLeft()
	{
		BoundaryShape shape = SquareShape();
		List<IntersectionPoint> intersections = new List<IntersectionPoint>();
		shape.GetSegmentIntersectionPoints(new Vector2(1f, -3f), new Vector2(1f, 3f), ref intersections);
		ShapePoint[] kept, removed;
		bool firstShapeIsToTheRightOfCut;
		bool sliced = shape.GetSlices(intersections[0], intersections[1], out kept, out removed, out firstShapeIsToTheRightOfCut);
		Vector2 point1 = intersections[0].ToVector2();
		Vector2 point2 = intersections[1].ToVector2();
		bool allowed = shape.MeshDoesAllowCut(point1, point2, true, firstShapeIsToTheRightOfCut);
		RemovedShape piece = shape.CreateSlice(point1, point2, ref kept, ref removed, true, Vector3.zero, Vector3.zero, Vector3.zero,
			new Plane[1], true, firstShapeIsToTheRightOfCut);

		Assert.True(sliced && allowed);
		Assert.Equal(new float[] { -2f, -2f, 1f, -2f, 1f, 2f, -2f, 2f }, Coordinates(kept));
		Assert.Equal(new float[] { 1f, -2f, 2f, -2f, 2f, 2f, 1f, 2f }, Coordinates(removed));
		Assert.Equal(kept, shape.shapePoints);
		Assert.Equal(0.75f, shape.areaPercentage, 4);
		Assert.NotNull(piece);
	}
}
