// Stand-in for UnityEngine.Animation (legacy) and AnimationClip: remembers the clip it plays until stopped; nothing moves.
namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		string current;

		public AnimationClip clip { get; set; }

		public bool isPlaying => current != null;

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string animation)
		{
			current = animation;
			return true;
		}

		public bool IsPlaying(string name) { return current == name; }

		public void Stop() { current = null; }
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }

		public float length { get; set; }
	}
}
