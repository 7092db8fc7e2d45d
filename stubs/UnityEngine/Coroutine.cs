// Stands in for UnityEngine.Coroutine and what a coroutine yields: WaitForSeconds, WaitForEndOfFrame, AsyncOperation (others with isDone: wait until true).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float waitUntil;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool isDone;
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			running.Add(c);
			Step(c);
			return c;
		}

		// Runs the coroutine until it waits on something not yet ready.
		static void Step(Coroutine c)
		{
			c.waitingOn = null;
			while (!c.done && c.stack.Count > 0)
			{
				if (c.owner.destroyed) { Finish(c); return; }
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				if (y is Coroutine other && other.done) continue;
				if (y is AsyncOperation op && op.isDone) continue;
				c.waitingOn = y;
				if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
				return;
			}
			Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= c.waitUntil;
			if (w is Coroutine other) return other.done;
			if (w is AsyncOperation op) return op.isDone;
			var isDone = w.GetType().GetProperty("isDone");
			if (isDone != null && isDone.PropertyType == typeof(bool)) return (bool)isDone.GetValue(w);
			return true;
		}

		// Resumes every coroutine waiting for this point of the frame.
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == owner && c.methodName == methodName) Finish(c);
		}

		internal static void StopInactive()
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) Finish(c);
		}
	}
}
