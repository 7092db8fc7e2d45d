// Stand-in for UnityEngine.Plane: a plane by unit normal and distance from the origin.
namespace UnityEngine
{
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		// The plane through three points; its normal follows the winding a, b, c.
		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			normal = Vector3.Cross(b - a, c - a).normalized;
			distance = -Vector3.Dot(normal, a);
		}

		public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;

		// True when the point lies on the side the normal points to.
		public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
	}
}
