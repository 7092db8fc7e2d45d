// Stand-in for UnityEngine.Animator: keeps its parameters, speed and the state last played; no clips run.
// A trigger stays set (GetBool gives true) until ResetTrigger, so it can be observed.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, int> ints = new Dictionary<string, int>();

		public float speed { get; set; } = 1f;
		// The state named in the last Play; null when stopped.
		public string playingState { get; private set; }

		public void SetTrigger(string name) { bools[name] = true; }
		public void ResetTrigger(string name) { bools[name] = false; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }

		public void Play(string stateName) { playingState = stateName; }
		public void Stop() { playingState = null; }
	}
}
