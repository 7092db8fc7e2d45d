// Stands in for EasyTouch's Gesture: one touch event's positions and the object under the finger.
using UnityEngine;

public class Gesture
{
	public Vector2 startPosition;
	public Vector2 position;
	public Vector2 deltaPosition;

	// The object under the finger now.
	public GameObject GetCurrentPickedObject()
	{
		return EasyTouch.PickObject(position);
	}
}
