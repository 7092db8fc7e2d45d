/*
 * Plays one named background track at a time through the AudioSource on its object, optionally
 * fading volume in or out with HOTween tweens of the public _volume field, which UpdateVolume
 * copies to the source on each tween update. The first instance registers itself as the singleton
 * and reads its default volume and the user's music setting. The music status event from
 * EventManager then starts or stops the current track, and Mute and UnMute override the source
 * volume without losing the intended level.
 */
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MusicManager : MonoBehaviour {
	private static MusicManager _instance;
	public static MusicManager Instance { get { return _instance; } }

	/// <summary>
	/// GetMusic searches these by name, and the first entry with a matching name wins.
	/// </summary>
	public MusicItem[] musics;

    private void Awake()
    {
        // Only the first instance becomes Instance and runs Init.
        if (_instance == null)
        {
            _instance = this;
            Init();
        }
    }

    private void Init()
    {
        source = GetComponent<AudioSource>();

        defaultVolume = source.volume;
        isEnabled = DataManager.Instance.isMusicEnabled;
    }

    private bool isEnabled = true;

    private AudioSource source;
    private float defaultVolume;

    public void Play(string name, float volume = -1, float fadeInDuration = 0)
    {
        // A repeated call with the name already playing is ignored, so the track is not restarted.
        if (name == null || playingMusicName == name) return;
        playingMusicName = name;

        AudioClip clip = GetMusic(name);
        if (clip == null) return;

        // Killing this object's tweens first stops a running fade-out from completing and calling
        // OnFadeOutDidFinish, which would otherwise stop the new clip and clear its name.
        HOTween.Kill(this);
        source.clip = clip;

        // A volume of -1 means the source's starting volume; for example, Play("x") uses
        // defaultVolume, while Play("x", 0.3f) uses 0.3.
        float targetVolume = volume == -1 ? defaultVolume : volume;

        // With music disabled, the clip and volume are set but not played, so a later enable event
        // starts this clip.
        if (!isEnabled)
        {
            SetVolume(targetVolume);
            return;
        }

        if (fadeInDuration == 0)
        {
            SetVolume(targetVolume);
            source.Play();
        }
        else
        {
            SetVolume(0);
            source.Play();
            // HOTween animates the field by name, so _volume must stay a public field with exactly
            // that name.
            HOTween.To(this, fadeInDuration, new TweenParms().Prop("_volume", targetVolume).OnUpdate(UpdateVolume));
        }
    }

    public void Stop(float fadeOutDuration = 0)
    {
        if (playingMusicName == null) return;

        // When music is disabled nothing is playing, so only the recorded name is cleared.
        if (!isEnabled)
        {
            playingMusicName = null;
            return;
        }

        if (fadeOutDuration == 0)
        {
            source.Stop();
            playingMusicName = null;
        }
        else
        {
            // The name stays recorded until the fade completes and OnFadeOutDidFinish clears it.
            HOTween.To(this, fadeOutDuration, new TweenParms().Prop("_volume", 0).OnUpdate(UpdateVolume).OnComplete(OnFadeOutDidFinish));
        }
    }

    private void UpdateVolume()
    {
        SetVolume(_volume);
    }

    private void SetVolume(float volume)
    {
        // _volume keeps the intended level even while muted, so UnMute can restore it.
        _volume = volume;
        if (!isMuted) source.volume = volume;
    }

    private bool isMuted = false;

    public void Mute()
    {
        if (isMuted) return;
        isMuted = true;
        source.volume = 0;
    }

    public void UnMute()
    {
        if (!isMuted) return;
        isMuted = false;
        source.volume = _volume;
    }

    [System.NonSerialized]
    public float _volume;

    private void OnFadeOutDidFinish()
    {
        source.Stop();
        playingMusicName = null;
    }

    private string playingMusicName;

    private AudioClip GetMusic(string name)
    {
        foreach (MusicItem musicItem in musics)
        {
            if (musicItem.name == name) return musicItem.sound;
        }
        return null;
    }

    [System.Serializable]
    public struct MusicItem
    {
        public string name;
        public AudioClip sound;
    }

    public void SetPitch(float value, float fadeDuration = 0)
    {
        if (fadeDuration == 0)
        {
            source.pitch = value;
        }
        else
        {
            // This tween targets the source rather than this object, so HOTween.Kill(this) in Play
            // leaves pitch fades running.
            HOTween.To(source, fadeDuration, new TweenParms().Prop("pitch", value));
        }
    }

    private void OnMusicStatusChanged(bool enabled)
    {
        // AudioSource.Play after a Stop starts the clip again from its beginning.
        if (enabled && playingMusicName != null)
        {
            source.Play();
        }
        else if (!enabled && playingMusicName != null)
        {
            source.Stop();
        }
        isEnabled = enabled;
    }

    private void OnEnable()
    {
        EventManager.OnMusicStatusChanged += OnMusicStatusChanged;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnMusicStatusChanged -= OnMusicStatusChanged;
    }
}
