// Stands in for EasyTouch: turns the engine's Input touches into static gesture events and picks the touched object.
// Host hook: while EasyTouch.forcedPickedObject is set (the host's `tap NAME` sets it for the tap), every
// touch picks that object instead of the one under the finger.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public static GameObject forcedPickedObject;

	public static event Action<Gesture> On_TouchStart;
	public static event Action<Gesture> On_TouchDown;
	public static event Action<Gesture> On_TouchUp;
	public static event Action<Gesture> On_DragStart;
	public static event Action<Gesture> On_Drag;
	public static event Action<Gesture> On_DragEnd;
	public static event Action<Gesture> On_SwipeStart;
	public static event Action<Gesture> On_Swipe;
	public static event Action<Gesture> On_SwipeEnd;

	static EasyTouch instance;

	// The cameras a touch is cast through, in order; with none, Camera.main.
	public List<ECamera> touchCameras = new List<ECamera>();

	// The finger now down: where it started, what it picked then, and whether it has moved.
	bool fingerDown;
	bool moving;
	Vector2 startPosition;
	GameObject startPicked;

	public static void AddCamera(Camera cam)
	{
		instance.touchCameras.Add(new ECamera { camera = cam });
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	// A touch raises TouchStart when it begins, TouchDown each frame it is down, and TouchUp when
	// it ends. Once it moves it is a drag when it began on an object, else a swipe.
	void Update()
	{
		if (instance != this || Input.touchCount == 0)
			return;
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
		{
			fingerDown = true;
			moving = false;
			startPosition = touch.position;
			startPicked = PickObject(touch.position);
			Raise(On_TouchStart, touch);
		}
		if (!fingerDown)
			return;
		bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
		if (touch.deltaPosition != Vector2.zero)
		{
			if (!moving)
			{
				moving = true;
				Raise(startPicked != null ? On_DragStart : On_SwipeStart, touch);
			}
			Raise(startPicked != null ? On_Drag : On_Swipe, touch);
		}
		if (!ended)
		{
			Raise(On_TouchDown, touch);
			return;
		}
		if (moving)
			Raise(startPicked != null ? On_DragEnd : On_SwipeEnd, touch);
		Raise(On_TouchUp, touch);
		fingerDown = false;
	}

	void Raise(Action<Gesture> handler, Touch touch)
	{
		if (handler != null)
			handler(new Gesture { startPosition = startPosition, position = touch.position, deltaPosition = touch.deltaPosition });
	}

	// The nearest enabled collider of an active object under the screen point, cast through each
	// touch camera in turn; the first camera that hits something decides.
	internal static GameObject PickObject(Vector2 screenPosition)
	{
		if (forcedPickedObject != null)
			return forcedPickedObject;
		List<Camera> cameras = new List<Camera>();
		if (instance != null)
		{
			foreach (ECamera eCamera in instance.touchCameras)
				cameras.Add(eCamera.camera);
		}
		if (cameras.Count == 0)
			cameras.Add(Camera.main);
		foreach (Camera cam in cameras)
		{
			if (cam == null)
				continue;
			Ray ray = cam.ScreenPointToRay(screenPosition);
			GameObject nearest = null;
			float nearestDistance = float.MaxValue;
			foreach (Collider collider in FindObjectsOfType<Collider>())
			{
				float distance;
				if (collider.enabled && collider.gameObject.activeInHierarchy && HitsBox(ray, collider.bounds, out distance) && distance < nearestDistance)
				{
					nearest = collider.gameObject;
					nearestDistance = distance;
				}
			}
			foreach (Collider2D collider in FindObjectsOfType<Collider2D>())
			{
				float distance;
				if (collider.enabled && collider.gameObject.activeInHierarchy && HitsFlatBox(ray, collider.bounds, out distance) && distance < nearestDistance)
				{
					nearest = collider.gameObject;
					nearestDistance = distance;
				}
			}
			if (nearest != null)
				return nearest;
		}
		return null;
	}

	// Slab test: the distance along the ray where it enters the box, if it does in front of the origin.
	static bool HitsBox(Ray ray, Bounds box, out float distance)
	{
		float enter = 0f, exit = float.MaxValue;
		for (int axis = 0; axis < 3; axis++)
		{
			float origin = ray.origin[axis], direction = ray.direction[axis];
			if (Mathf.Abs(direction) < 1e-6f)
			{
				if (origin < box.min[axis] || origin > box.max[axis])
				{
					distance = 0f;
					return false;
				}
				continue;
			}
			float t1 = (box.min[axis] - origin) / direction, t2 = (box.max[axis] - origin) / direction;
			enter = Mathf.Max(enter, Mathf.Min(t1, t2));
			exit = Mathf.Min(exit, Mathf.Max(t1, t2));
		}
		distance = enter;
		return enter <= exit;
	}

	// A 2D collider lies in the plane z = its centre's z; the ray hits it where it crosses that plane inside the box.
	static bool HitsFlatBox(Ray ray, Bounds box, out float distance)
	{
		distance = 0f;
		if (Mathf.Abs(ray.direction.z) < 1e-6f)
			return false;
		distance = (box.center.z - ray.origin.z) / ray.direction.z;
		Vector3 point = ray.GetPoint(distance);
		return distance >= 0f && point.x >= box.min.x && point.x <= box.max.x && point.y >= box.min.y && point.y <= box.max.y;
	}
}
