// Stand-in for UnityEngine.Plane: a plane by unit normal and distance from the origin.
namespace UnityEngine
{
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		// The plane through three points; its normal follows the winding a, b, c.
		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			normal = Vector3.Cross(b - a, c - a).normalized;
			distance = -Vector3.Dot(normal, a);
		}
	}
}
