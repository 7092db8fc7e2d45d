/*
 * Plays named one-shot sound effects through a single AudioSource and mutes itself when sound is
 * off in the settings. The last instance to run Awake becomes the static Instance. The enabled
 * flag is read from DataManager once in Awake and then kept in step by the OnSoundStatusChanged
 * event, which is subscribed only while the component is enabled.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [System.Serializable]
    public struct SoundItem
    {
        public string name;
        public AudioClip sound;
    }

    protected AudioSource source;
    /// <summary>
    /// Filled in the inspector; GetSound returns the clip of the first entry whose name matches.
    /// </summary>
    public SoundItem[] sounds;

    private static SoundManager _instance;
    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }

    protected bool isEnabled = true;

    void Awake()
    {
        _instance = this;
        source = GetComponent<AudioSource>();
        isEnabled = DataManager.Instance.isSoundEnabled;
    }

    /// <summary>
    /// An unknown name gives a null clip, which the other overload skips without playing anything.
    /// </summary>
    public void Play(string name, float volume = 1)
    {
        if (!isEnabled) return;
        Play(GetSound(name), volume);
    }

    public void Play(AudioClip audio, float volume = 1)
    {
        if (!isEnabled || audio == null) return;
        // PlayOneShot lets several effects overlap on the same source instead of cutting each
        // other off.
        source.PlayOneShot(audio, volume);
    }

    public AudioClip GetSound(string name)
    {
        foreach (SoundItem sound in sounds)
        {
            if (sound.name == name)
                return sound.sound;
        }
        return null;
    }

    private void OnSoundStatusChanged(bool enabled)
    {
        isEnabled = enabled;
    }

    void OnEnable()
    {
        RegisterEvents();
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        // Removing a handler that is not subscribed does nothing, so unsubscribing again after
        // OnDisable has no effect.
        UnregisterEvents();
    }

    protected virtual void RegisterEvents()
    {
        EventManager.OnSoundStatusChanged += OnSoundStatusChanged;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnSoundStatusChanged -= OnSoundStatusChanged;
    }
}
