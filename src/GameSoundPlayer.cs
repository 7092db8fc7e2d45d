using System.Collections;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Plays one (usually looping) sound on the object's AudioSource, with fades and delays; silent
/// while sound is off in the settings.
/// </summary>
public class GameSoundPlayer : MonoBehaviour
{
	private AudioSource source;
	private float volume;
	private int playId;		// a later Play or Stop cancels a delayed play

	private void Awake()
	{
		source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
	}

	public void Play(AudioClip clip, float volume, float fadeIn, float delay, bool loop)
	{
		if (!DataManager.Instance.isSoundEnabled || clip == null)
		{
			return;
		}
		this.volume = volume;
		HOTween.Kill(source);
		StartCoroutine(_Play(++playId, clip, fadeIn, delay, loop));
	}

	private IEnumerator _Play(int id, AudioClip clip, float fadeIn, float delay, bool loop)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (id != playId)
		{
			yield break;
		}
		source.clip = clip;
		source.loop = loop;
		source.volume = fadeIn > 0f ? 0f : volume;
		source.Play();
		if (fadeIn > 0f)
		{
			HOTween.To(source, fadeIn, new TweenParms().Prop("volume", volume));
		}
	}

	public void Stop(float fadeOut = 0f, float delay = 0f)
	{
		playId++;
		if (!source.isPlaying)
		{
			return;
		}
		HOTween.Kill(source);
		if (fadeOut <= 0f && delay <= 0f)
		{
			source.Stop();
			return;
		}
		HOTween.To(source, Mathf.Max(fadeOut, 0.01f), new TweenParms().Delay(delay).Prop("volume", 0f).OnComplete(OnFadeOutDidFinish));
	}

	private void OnFadeOutDidFinish()
	{
		source.Stop();
	}
}
