// Stand-in for UnityEngine.Animation (legacy), AnimationClip and AnimationEvent: a clip is its length and its events
// (art: no curves, nothing moves); Play(name) plays the clip added under that name, and each event of a playing clip
// is sent to the object's scripts at its time, in game time (the engine's loop calls StepAll). The Animator plays clips so too.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		static readonly List<Animation> live = new List<Animation>();
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		ClipPlay playing;

		public Animation() { live.Add(this); }

		public AnimationClip clip { get; set; }

		public bool Play() { return clip != null && Play(clip.name); }

		// False when no clip was added under that name.
		public bool Play(string animation)
		{
			if (!clips.TryGetValue(animation, out AnimationClip c)) return false;
			playing.Start(c);
			return true;
		}

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

		internal static void StepAll(float dt)
		{
			live.RemoveAll(a => a.destroyed);
			foreach (Animation a in live.ToArray())
				if (a.isActiveAndEnabled) a.playing.Step(dt, a.gameObject);
		}
	}

	public sealed class AnimationClip : Object
	{
		AnimationEvent[] sorted = new AnimationEvent[0];

		public AnimationClip() { }

		public float length { get; set; }

		public AnimationEvent[] events
		{
			get { return sorted; }
			set { sorted = value.OrderBy(e => e.time).ToArray(); }
		}
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	// A clip playing on an object: its time and the next event to send; a clip started again (or another) from an event stops this pass.
	internal struct ClipPlay
	{
		AnimationClip clip;
		float time;
		int next, plays;

		internal void Start(AnimationClip c)
		{
			clip = c;
			time = 0f;
			next = 0;
			plays++;
		}

		// Sends the events reached in dt, in time order, to the object's scripts; the clip ends at its length.
		internal void Step(float dt, GameObject go)
		{
			if (clip == null) return;
			AnimationClip c = clip;
			int play = plays;
			time += dt;
			while (plays == play && next < c.events.Length && c.events[next].time <= time)
			{
				string function = c.events[next++].functionName;
				if (!Messages.SendToObject(go, function, null))
					Debug.LogError("AnimationEvent '" + function + "' on animation '" + c.name + "' has no receiver!");
			}
			if (plays == play && time >= c.length) clip = null;
		}
	}
}
