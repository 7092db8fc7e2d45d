// Stands in for UnityEngine.Input (with Touch): one finger, the acceleration and a key press, fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		enum Kind { Begin, Move, End }

		static readonly Queue<(Kind kind, Vector2 pos)> events = new Queue<(Kind, Vector2)>();
		static Touch? touch;
		static KeyCode? pressedKey, keyDown;

		public static Vector3 acceleration { get; internal set; } = new Vector3(0f, 0f, -1f);

		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			if (index != 0 || !touch.HasValue) throw new System.ArgumentException("Index out of bounds.");
			return touch.Value;
		}

		// True during the one frame after the host pressed the key.
		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }

		internal static void Queue(int kind, float x, float y) { events.Enqueue(((Kind)kind, new Vector2(x, y))); }

		internal static void PressKey(KeyCode key) { pressedKey = key; }

		// Applies the host's touches for this frame: a touch begins, moves and ends on separate frames.
		internal static void BeginFrame()
		{
			keyDown = pressedKey;
			pressedKey = null;
			if (touch.HasValue && touch.Value.phase == TouchPhase.Ended) touch = null;
			Vector2 start = touch.HasValue ? touch.Value.position : Vector2.zero;
			Vector2 pos = start;
			TouchPhase? phase = null;
			while (events.Count > 0)
			{
				var e = events.Peek();
				if (e.kind == Kind.Begin)
				{
					if (touch.HasValue || phase.HasValue) break;
					phase = TouchPhase.Began;
					start = e.pos;
				}
				else if (!touch.HasValue && phase != TouchPhase.Began)
				{
					events.Dequeue();
					continue;
				}
				else if (e.kind == Kind.End)
				{
					if (phase == TouchPhase.Began) break;
					phase = TouchPhase.Ended;
				}
				else if (phase != TouchPhase.Began) phase = TouchPhase.Moved;
				pos = e.pos;
				events.Dequeue();
				if (phase == TouchPhase.Ended) break;
			}
			if (phase.HasValue) touch = new Touch { position = pos, deltaPosition = pos - start, phase = phase.Value };
			else if (touch.HasValue) touch = new Touch { position = touch.Value.position, phase = TouchPhase.Stationary };
		}
	}
}
