// Stands in for EasyTouch's ECamera: a camera that touches are cast through.
using UnityEngine;

public class ECamera
{
	public Camera camera;
}
