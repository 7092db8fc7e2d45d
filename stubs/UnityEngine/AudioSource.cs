// Stand-in for UnityEngine.AudioSource: holds its clip, volume, pitch and play state; nothing sounds.
// A played clip counts as playing until Stop; a one-shot leaves no state.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying => playing;

		public void Play() { playing = clip != null; }
		public void Stop() { playing = false; }

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
