// Stand-in for UnityEngine.Animator: holds its speed and the triggers and bools set; no clips run.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public float speed { get; set; } = 1f;

		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }

		public void Stop() { }
	}
}
