// Part of the engine stand-in: OnBecameVisible/OnBecameInvisible to a renderer's object when its Renderer.isVisible changes (checked once a frame).
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Visibility
	{
		static readonly HashSet<Renderer> visible = new HashSet<Renderer>();

		internal static void Check()
		{
			visible.RemoveWhere(r => r.destroyed || !r.gameObject.activeInHierarchy);
			foreach (Object o in Engine.FindObjects(typeof(Renderer)))
			{
				Renderer r = (Renderer)o;
				bool now = r.isVisible;
				if (now == visible.Contains(r)) continue;
				if (now) visible.Add(r);
				else visible.Remove(r);
				Messages.SendToObject(r.gameObject, now ? "OnBecameVisible" : "OnBecameInvisible", null);
			}
		}
	}
}
