// Stands in for UnityEngine.Camera: orthographic and perspective projection between the world and the host's screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		internal float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(Camera)))
					if (((Camera)o).enabled && ((Camera)o).tag == "MainCamera") return (Camera)o;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in Engine.FindObjects(typeof(Camera)))
					if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		// Half the view's height at the given distance in front of the camera.
		float HalfHeight(float depth)
		{
			return orthographic ? orthographicSize : depth * (float)System.Math.Tan(fieldOfView * 0.5f * System.Math.PI / 180.0);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeight(position.z);
			float x = (position.x / Screen.width * 2f - 1f) * halfH * aspect;
			float y = (position.y / Screen.height * 2f - 1f) * halfH;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeight(local.z);
			return new Vector3((local.x / (halfH * aspect) + 1f) * 0.5f * Screen.width, (local.y / halfH + 1f) * 0.5f * Screen.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : (near - transform.position).normalized;
			return new Ray(near, direction);
		}
	}
}
