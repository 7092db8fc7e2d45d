using UnityEngine;
using System.Collections.Generic;
using miraTo;
using System.Linq;

#if UNITY_EDITOR
using UnityEditor;
#endif


public class MeshCreatorHelper
{
	public struct SliceResult
	{
		public bool success;
		public bool mainShapeTangled;
		public SliceResult(bool _success, bool _mainShapeTangled)
		{
			success = _success;
			mainShapeTangled = _mainShapeTangled;
		}
	}

	// OPTI: Don't need to allocate every frame
	private static List<ShapePoint> tmpSlicePoints1 = new List<ShapePoint>(100);
	private static List<ShapePoint> tmpSlicePoints2 = new List<ShapePoint>(100);
	private static List<float> tmpDistances = new List<float>(100);
	private static List<IntersectionPoint> tmpIntersections = new List<IntersectionPoint>(5);
	private static List<IntersectionPoint> distanceOrderedIntersections = new List<IntersectionPoint>(5);

	private static bool IsMidOfIntersectionPointsContained(IntersectionPoint p1, IntersectionPoint p2, ShapePoint[] points)
	{
		Vector2 mid = new Vector2((p1.x + p2.x) * 0.5f, (p1.y + p2.y) * 0.5f);
		return Math.PointInPolygon(mid, points);
	}
	private static bool IsThereValidIntersectionsForCut(List<IntersectionPoint> iPoints, ShapePoint[] shapePoints)
	{
		if (iPoints.Count < 2)
		{
			return false;
		}
		for (int i = 0; i < iPoints.Count - 1; i++)
		{
			if (IsMidOfIntersectionPointsContained (iPoints [i], iPoints [i + 1], shapePoints))
			{
				return true;
			}
		}
		return false;
	}

	private static void CleanUpAfterSliceFalse()
	{
		tmpIntersections.Clear();
		distanceOrderedIntersections.Clear();
	}
    private struct GetSlicesResult
    {
        public bool success;
        public bool isSlice1Tangled;
        public bool isSlice2Tangled;
    }
	public static SliceResult Slice(Vector3 point1_3d, Vector3 point2_3d, bool usingFirstShape, bool firstShapeIsToTheRightOfCut, ShapePoint[] shapePoints, ShapePoint[] removedBoundaryShapePoints_unused, out ShapePoint[] remaingShapePoints, out ShapePoint[] removedShapePoints, out IntersectionPoint intersection1, out IntersectionPoint intersection2, MCShape.ShapeLayer shapeLayer, MeshCreator mc, float extraInset)
	{
		tmpSlicePoints1.Clear();
		tmpSlicePoints2.Clear();
		tmpDistances.Clear();

		tmpIntersections.Clear();
		distanceOrderedIntersections.Clear();

		// Make sure the shape doesn't have any dublicate points
		List<ShapePoint> temp = new List<ShapePoint>(shapePoints);
		ClearDublicatePoints(ref temp);
		shapePoints = temp.ToArray();

		// Re-index the boundaries
		for (int i = 0; i < shapePoints.Length; i++)
			shapePoints[i].index = i;


		Vector2 point1 = new Vector2(point1_3d.x, point1_3d.y);
		Vector2 point2 = new Vector2(point2_3d.x, point2_3d.y);

		var unintersectedLine1 = point1;
		var unintersectedLine2 = point2;
		if (extraInset > 0)
		{
			MeshCreator.AddLengthToLineSegment(ref point1, ref point2, extraInset);
		}

		GetSegmentIntersectionPoints(point1, point2, shapePoints, tmpIntersections, distanceOrderedIntersections, shapeLayer);

		// If there are more than 2 intersections
		if (tmpIntersections.Count > 2)
		{
			// Make sure the intersectionPoints are the first two & closest ones
			IntersectionPoint closestTo1 = tmpIntersections[0];
			IntersectionPoint closestTo2 = tmpIntersections[1];
			float minDistance1 = 1000000f;
			float minDistance2 = 1000000f;

			int index1 = -1;
			int index2 = -1;

			for (int i = 0; i < tmpIntersections.Count; i++)
			{
				IntersectionPoint p = tmpIntersections[i];
				p = tmpIntersections[i];
				float distance1 = Vector2.SqrMagnitude(unintersectedLine1 - new Vector2(p.x, p.y));
				float distance2 = Vector2.SqrMagnitude(unintersectedLine2 - new Vector2(p.x, p.y));
				if (distance1 < minDistance1)
				{
					minDistance1 = distance1;
					closestTo1 = p;
					index1 = i;		
				}
				if (distance2 < minDistance2)
				{
					minDistance2 = distance2;
					closestTo2 = p;
					index2 = i;		
				}
			}

			tmpIntersections.Clear();

			if (index1 < index2)
			{
				tmpIntersections.Add(closestTo1);
				tmpIntersections.Add(closestTo2);
			}
			else
			{
				tmpIntersections.Add(closestTo2);
				tmpIntersections.Add(closestTo1);
			}
		}

		if (tmpIntersections.Count > 1)
        {

			IntersectionPoint t_intersection1 = tmpIntersections[0];
			IntersectionPoint t_intersection2 = tmpIntersections[1];

			t_intersection1.index = GetRealPointIndex(t_intersection1, shapePoints);
			t_intersection2.index = GetRealPointIndex(t_intersection2, shapePoints);

            ShapePoint[] s1 = null;
            ShapePoint[] s2 = null;



            bool resultFirstRemoved;
            var result = GetSlices(t_intersection1, t_intersection2, shapePoints, out s1, out s2, out resultFirstRemoved);
            if (!result.success)
            {
				CleanUpAfterSliceFalse();
                remaingShapePoints = removedShapePoints = null;
                intersection1 = IntersectionPoint.zero;
                intersection2 = IntersectionPoint.zero;
				return new SliceResult (false, false);
            }



			int i1 = -1;
			int i2 = -1;
			for (int i = 0; i < distanceOrderedIntersections.Count; i++)
			{
				if (t_intersection1.x == distanceOrderedIntersections[i].x && t_intersection1.y == distanceOrderedIntersections[i].y) i1 = i;
				if (t_intersection2.x == distanceOrderedIntersections[i].x && t_intersection2.y == distanceOrderedIntersections[i].y) i2 = i;
			}

			if (i2 <= i1) resultFirstRemoved = !resultFirstRemoved;



			bool giveFirst = (firstShapeIsToTheRightOfCut != resultFirstRemoved) ? !usingFirstShape : usingFirstShape; 
			if (giveFirst)
			{
				remaingShapePoints = s1;
				removedShapePoints = s2;
                if (result.isSlice1Tangled)
                {
                    CleanUpAfterSliceFalse();
                    remaingShapePoints = removedShapePoints = null;
                    intersection1 = IntersectionPoint.zero;
                    intersection2 = IntersectionPoint.zero;
					return new SliceResult (false, true);
                }

			if (t_intersection1.index < t_intersection2.index)
			{
					intersection1 = t_intersection1;
					intersection2 = t_intersection2;
			}
			else
			{
					intersection1 = t_intersection2;
					intersection2 = t_intersection1;
			}
			}
			else
			{
				remaingShapePoints = s2;
				removedShapePoints = s1;
                if (result.isSlice2Tangled)
                {
                    CleanUpAfterSliceFalse();
                    remaingShapePoints = removedShapePoints = null;
                    intersection1 = IntersectionPoint.zero;
                    intersection2 = IntersectionPoint.zero;
					return new SliceResult (false, true);
                }
			if (t_intersection1.index < t_intersection2.index)
			{
					intersection1 = t_intersection2;
					intersection2 = t_intersection1;
			}
			else
			{
					intersection1 = t_intersection1;
					intersection2 = t_intersection2;
			}
			}

            if (removedShapePoints == null || removedShapePoints.Length <= 2)
            {
                return new SliceResult(false, false);
            }

			tmpIntersections.Clear();
			distanceOrderedIntersections.Clear();

			return new SliceResult(true, false);
        }
        CleanUpAfterSliceFalse();
        remaingShapePoints = removedShapePoints = null;
        intersection1 = IntersectionPoint.zero;
        intersection2 = IntersectionPoint.zero;
		return new SliceResult (false, false);
	}

	static private void GetSegmentIntersectionPoints(Vector2 point1, Vector2 point2, ShapePoint[] shapePoints, List<IntersectionPoint> intersections, List<IntersectionPoint> distanceOrderedIntersections, MCShape.ShapeLayer shapeLayer)
	{
		intersections.Clear();
		tmpIntersections.Clear();
		distanceOrderedIntersections.Clear();

		ShapePoint p1, p2;
		IntersectionPoint iPoint;
		int length = shapePoints.Length;
		float distance = 0;
		int index = 0;
		bool exists = false;

		for (int i = 0; i < length; i++)
		{
			p1 = shapePoints[i];
			p2 = shapePoints[(i + 1) % length];
			bool willIntersect = Math.SegmentsIntersection(point1, point2, p1, p2, out iPoint, 0f);
			if (willIntersect)
			{
				// Check if there is an existing point with the same values
				exists = false;
				foreach (IntersectionPoint p in intersections)
				{
					if (p.x == iPoint.x && p.y == iPoint.y)
					{
						exists = true;
						break;
					}	
				}

				if (exists)
					continue;
				
				// Find the distance from the first point
				distance = Math.DistanceSquared(point1, new Vector2(iPoint.x, iPoint.y));
				index = 0;
				while (index < tmpDistances.Count && distance > tmpDistances [index])
					index++;
				
				// Add the intersection point
				tmpDistances.Insert(index, distance);
				distanceOrderedIntersections.Insert(index, iPoint);
				intersections.Add(iPoint);
			}
		}
		tmpDistances.Clear();
	}

	private static bool AreAddedEdgesTangled(List<ShapePoint> shapePoints, int index1, int index2)
	{
		if (index1 == index2)
		{
			Debug.LogError("AreAddedEdgesTangled - index1 == index2 == " + index1);

		}

		if (index1 == -1 || index2 == -1)
			return true;

		if (index1 > index2 && index2 != 0)
			index1 = (index1 + index2) - (index2 = index1);
		
		int index0;
		if (index1 == 0)
			index0 = shapePoints.Count - 1;
		else
			index0 = index1 - 1;


		int index3;
		if (index2 == shapePoints.Count - 1)
			index3 = 0;
		else
			index3 = index2 + 1;

		int length = shapePoints.Count;


		Vector2 p0 = shapePoints[index0].ToVector2();
		Vector2 p1 = shapePoints[index1].ToVector2();
		Vector2 p2 = shapePoints[index2].ToVector2();
		Vector2 p3 = shapePoints[index3].ToVector2();

		bool isTangled;
		IntersectionPoint iPoint = new IntersectionPoint();
		ShapePoint p, pLast;

		bool shouldCheckWhetherEdgeTangled = false;
		bool result = false;

		for (int i = 0; i < length; i++)
		{
			p = shapePoints[i];
			pLast = shapePoints[(i + 1) % length];

			shouldCheckWhetherEdgeTangled = ShouldCheckWhetherEdgeTangled(length, index0, i);			
			if (shouldCheckWhetherEdgeTangled)
			{
				isTangled = Math.SegmentsIntersection(p0, p1, p, pLast, out iPoint, 0f);
				if (isTangled)
				{
					result = true;
					break;
				}
			}

			shouldCheckWhetherEdgeTangled = ShouldCheckWhetherEdgeTangled(length, index1, i);			
			if (shouldCheckWhetherEdgeTangled)
			{
				isTangled = Math.SegmentsIntersection(p1, p2, p, pLast, out iPoint, 0f);
				if (isTangled)
				{
					result = true;
					break;
				}
			}

			shouldCheckWhetherEdgeTangled = ShouldCheckWhetherEdgeTangled(length, index2, i);			
			if (shouldCheckWhetherEdgeTangled)
			{
				isTangled = Math.SegmentsIntersection(p2, p3, p, pLast, out iPoint, 0f);
				if (isTangled)
				{
					Debug.Log(p2 + ", " + p3 + " == " + p + ", " + pLast);
					result = true;
					break;
				}
			}
		}

		return result;
	}

	private static bool ShouldCheckWhetherEdgeTangled(int length, int edgeToCheckStartIndex, int i)
	{
		// Let's not check the same edge
		if (edgeToCheckStartIndex == i)
			return false;
		
		if (edgeToCheckStartIndex == 0)
		{
			// Let's not check the last edge (because that's the edge that edgeToCheckStart starts)
			if (i == length - 1)
				return false;
		}
		else
		{
			// Not check the edge before the edgeToCheckStart's
			if (i == edgeToCheckStartIndex - 1)
				return false;
		}

		if (edgeToCheckStartIndex == length - 1)
		{
			if (i == 0)
				return false;
		}
		else
		{
			// Let's not check the edge that starts after edgeToCheckStart
			if (edgeToCheckStartIndex + 1 == i)
				return false;
		}

		return true;
	}

	static private GetSlicesResult GetSlices(IntersectionPoint point1, IntersectionPoint point2, ShapePoint[] shapePoints, out ShapePoint[] slices1, out ShapePoint[] slices2, out bool firstShapeIsToTheRightOfCut)
    {
        slices1 = slices2 = null;
        GetSlicesResult result;
        result = new GetSlicesResult();

        point1.index = GetRealPointIndex(point1, shapePoints);
        point2.index = GetRealPointIndex(point2, shapePoints);
        firstShapeIsToTheRightOfCut = false;

        if (point1.index == -1 || point2.index == -1)
        {
            result.success = false;
            return result;
        }
		
        firstShapeIsToTheRightOfCut = true;

        // For all the points of the poly
        int length = shapePoints.Length;
        IntersectionPoint firstPoint, secondPoint;
        if (point1.index < point2.index)
        {
            firstPoint = point1;
            secondPoint = point2;
        }
        else
        {
            firstPoint = point2;
            secondPoint = point1;
        }

		int firstPointBefore = shapePoints [firstPoint.index].cut;
		int secondPointBefore = shapePoints [secondPoint.index].cut;

		bool firstBordersRemoved = (firstPointBefore == 1 || firstPointBefore == 2);
		bool secondBordersRemoved = (secondPointBefore == 1 || secondPointBefore == 2);

        ShapePoint shapePoint;
        int pCount = 0;

        var e1p1_p = new ShapePoint() { x = -1, y = -1 };
        var e1p2_p = new ShapePoint() { x = -1, y = -1 };
        e1p1_p.index = -1;
        e1p2_p.index = -1;

        for (int i = 0; i < length; i++)
        {
            shapePoint = shapePoints[i];

            if (shapePoint.index != i)
            {
                Debug.LogError(shapePoint.index + ", " + i);
            }

            // First the first point
            shapePoint.index = pCount++;
            tmpSlicePoints1.Add(shapePoint);

            // Then the intersection point
            if (firstPoint.index == i)
            {
                // Second point to the first slice
                var p1 = new ShapePoint(firstPoint.x, firstPoint.y, ShapePointType.Normal, pCount++, firstBordersRemoved ? 2 : 1);
                var p2 = new ShapePoint(secondPoint.x, secondPoint.y, secondPoint.type, pCount++, secondBordersRemoved ? 2 : -1);
                tmpSlicePoints1.Add(p1);
                tmpSlicePoints1.Add(p2);
                e1p1_p = p1;
                e1p2_p = p2;
                // Jump to the second point's index
                i = secondPoint.index;
            }
        }


        int c1_b2_c = tmpSlicePoints1.Count;
        ClearDublicatePoints(ref tmpSlicePoints1);
        if (tmpSlicePoints1.Count != c1_b2_c)
        {
            c1_b2_c = tmpSlicePoints1.Count;
            for (int i = 0; i < c1_b2_c; i++)
            {
                var item = tmpSlicePoints1[i];
                if (e1p1_p.x == item.x && e1p1_p.y == item.y)
                {
                    e1p1_p = item;
                }
                if (e1p2_p.x == item.x && e1p2_p.y == item.y)
                {
                    e1p2_p = item;
                }
            }
        }

        result.isSlice1Tangled = AreAddedEdgesTangled(tmpSlicePoints1, e1p1_p.index, e1p2_p.index);

        pCount = 0;

		// Add the first intersection point
		var e2p1_p = new ShapePoint(firstPoint.x, firstPoint.y, firstPoint.type, pCount++, firstBordersRemoved ? 2 : -1);
        tmpSlicePoints2.Add(e2p1_p);
        e1p1_p = e2p1_p;

        for (int i = firstPoint.index + 1; i < length; i++)
        {
            shapePoint = shapePoints[i];
            shapePoint.index = pCount++;
            tmpSlicePoints2.Add(shapePoint);

            // When we reach the second intersection point -> stop
            if (secondPoint.index == i)
            {
                // Second point to the second slice
                e2p1_p = new ShapePoint(secondPoint.x, secondPoint.y, ShapePointType.Normal, pCount++, secondBordersRemoved ? 2 : 1);
                e1p2_p = e2p1_p;
                tmpSlicePoints2.Add(e2p1_p);
                break;
            }
        }

        int c2_b2_c = tmpSlicePoints2.Count;
        ClearDublicatePoints(ref tmpSlicePoints2);
        if (tmpSlicePoints2.Count != c2_b2_c)
        {
            c2_b2_c = tmpSlicePoints2.Count;
            for (int i = 0; i < c2_b2_c; i++)
            {
                var item = tmpSlicePoints2[i];
                if (e1p1_p.x == item.x && e1p1_p.y == item.y)
                {
                    e1p1_p = item;
                }
                if (e1p2_p.x == item.x && e1p2_p.y == item.y)
                {
                    e1p2_p = item;
                }
            }
        }
        result.isSlice2Tangled = AreAddedEdgesTangled(tmpSlicePoints2, e1p1_p.index, e1p2_p.index);

        ClearDublicatePoints(ref tmpSlicePoints1);
        ClearDublicatePoints(ref tmpSlicePoints2);
        
		slices1 = tmpSlicePoints1.ToArray();
		slices2 = tmpSlicePoints2.ToArray();
		tmpSlicePoints1.Clear();
		tmpSlicePoints2.Clear();

        result.success = true;
        return result;
	}

	// Can't use this for MCLine, because we need informations about line shape intersections & splitting the original line shapes for eraser.
	private static void ClearDublicatePoints(ref List<ShapePoint> array)
	{
		if (array.Count <= 1)
			return;

		{
			ShapePoint p, last;
			int j = 0; // Points to the head

			for (int i = 1; i < array.Count; i++)
			{
				// Compare array[i] to array[j]
				p = array[i];
				last = array[j];
				// If they're not simillar
				if (last.x != p.x || last.y != p.y)
				{
					// Be sure we want to copy
					if (j != i)
					{
						// Copy it to the positionin head
						p.index = j + 1;
						array[j + 1] = p;
					}
					// Let j point to the head for next item
					++j;
				}
			}

            j++;
			if (j < array.Count)
			{
				array.RemoveRange(j, array.Count - j);
			}
		}

    }

    private static int GetRealPointIndex(IntersectionPoint intersectionPoint, ShapePoint[] shapePoints)
    {
        {
            ShapePoint point;
            for (int i = 0; i < shapePoints.Length; i++)
            {
                point = shapePoints[i];
                if ((point.x == intersectionPoint.ox && point.y == intersectionPoint.oy) || (point.x == intersectionPoint.x && point.y == intersectionPoint.y))
                {
                    return i;
                }
            }
        }
        return -1;
	}
}
