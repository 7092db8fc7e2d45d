// Stands in for UnityEngine's small enums: SendMessageOptions, RuntimePlatform, TouchPhase, KeyCode.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27 }
}
