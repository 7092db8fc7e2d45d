// Stand-in for UnityEngine.Animator and RuntimeAnimatorController: holds its speed and the triggers and bools set; a
// trigger set, or a bool set to true, plays the controller's clip of that name in place of the clip playing on its layer,
// and each event of the clip is sent to the object at its time, in game time at the animator's speed (the engine's loop
// calls StepAll); Stop ends them. With no controller, or no clip of the name, nothing plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		static readonly List<Animator> live = new List<Animator>();
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
		ClipPlay[] playing = new ClipPlay[0];

		public Animator() { live.Add(this); }

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void SetTrigger(string name) { parameters[name] = true; Play(name); }
		public void ResetTrigger(string name) { parameters[name] = false; }

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
			if (value) Play(name);
		}

		// Ends the clips playing.
		public void Stop() { playing = new ClipPlay[playing.Length]; }

		void Play(string name)
		{
			if (runtimeAnimatorController == null) return;
			AnimationClip[][] layers = runtimeAnimatorController.layers;
			if (playing.Length < layers.Length) Array.Resize(ref playing, layers.Length);
			for (int i = 0; i < layers.Length; i++)
				foreach (AnimationClip clip in layers[i])
					if (clip.name == name) playing[i].Start(clip);
		}

		internal static void StepAll(float dt)
		{
			live.RemoveAll(a => a.destroyed);
			foreach (Animator a in live.ToArray())
				for (int i = 0; i < a.playing.Length && a.isActiveAndEnabled; i++) a.playing[i].Step(dt * a.speed, a.gameObject);
		}
	}

	// The animator's controller (an asset): its layers, each the clips of its states named after the trigger or bool that plays them.
	public sealed class RuntimeAnimatorController : Object
	{
		public AnimationClip[][] layers { get; set; }
	}
}
