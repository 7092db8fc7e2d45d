using UnityEngine;

public partial class Clouds : MonoBehaviour
{
	// The corners of what the cloud draws, in world x/y
	private void FindMaxMin(Transform cloudTransform, out Vector2 max, out Vector2 min)
	{
		Bounds bounds = cloudTransform.GetComponent<Renderer>().bounds;
		max = bounds.max;
		min = bounds.min;
	}
}
