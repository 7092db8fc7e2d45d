// Stands in for HOTween's static entry (Holoville.HOTween.HOTween): starts, pauses, plays and kills tweens, and runs them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		static HOTweenDriver driver;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			return Start(new Tweener(target, duration, parms, false));
		}

		public static Tweener From(object target, float duration, TweenParms parms)
		{
			return Start(new Tweener(target, duration, parms, true));
		}

		static Tweener Start(Tweener tween)
		{
			if (!tween.hasProps)
				return null;
			Add(tween);
			return tween;
		}

		// A tween or sequence given is killed; for anything else, every tween of that target.
		public static void Kill(object target)
		{
			if (target == null)
				return;
			ABSTweenComponent given = target as ABSTweenComponent;
			if (given != null)
			{
				KillTween(given);
				return;
			}
			foreach (ABSTweenComponent t in tweens.ToArray())
			{
				Tweener tweener = t as Tweener;
				if (tweener != null && ReferenceEquals(tweener.target, target))
					KillTween(t);
				else if (t is Sequence)
					((Sequence)t).KillItems(target);
			}
		}

		public static void Kill(int intId)
		{
			foreach (ABSTweenComponent t in tweens.ToArray())
				if (t.intId == intId)
					KillTween(t);
		}

		public static void Pause(int intId)
		{
			foreach (ABSTweenComponent t in tweens)
				if (t.intId == intId)
					t.paused = true;
		}

		public static void Play(int intId)
		{
			foreach (ABSTweenComponent t in tweens)
				if (t.intId == intId)
					t.paused = false;
		}

		internal static void KillTween(ABSTweenComponent tween)
		{
			tween.killed = true;
			if (tween is Sequence)
				((Sequence)tween).KillItems(null);
			tweens.Remove(tween);
		}

		internal static void Add(ABSTweenComponent tween)
		{
			if (driver == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<HOTweenDriver>();
			}
			tweens.Add(tween);
		}

		internal static void Remove(ABSTweenComponent tween)
		{
			tweens.Remove(tween);
		}

		// Each frame: every running tween moves on by its clock; a complete or killed one leaves.
		internal static void Update()
		{
			foreach (ABSTweenComponent t in tweens.ToArray())
			{
				if (t.killed || t.paused)
					continue;
				Tweener tweener = t as Tweener;
				if (tweener != null && tweener.targetDestroyed)
				{
					t.killed = true;
					continue;
				}
				try
				{
					t.Step(t.updateType == UpdateType.Update ? Time.deltaTime : Time.unscaledDeltaTime);
				}
				catch (Exception e)
				{
					Debug.LogError("HOTween: " + e);
					t.killed = true;
				}
			}
			tweens.RemoveAll(t => t.killed || t.isComplete);
		}
	}

	internal class HOTweenDriver : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update();
		}
	}
}
