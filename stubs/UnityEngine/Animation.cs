// Stand-in for UnityEngine.Animation (legacy) and AnimationClip: Play starts nothing; nothing moves.
namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string animation) { return true; }
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }

		public float length { get; set; }
	}
}
