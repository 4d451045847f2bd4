using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Persistent singleton that plays the game's sound effects, each on an AudioSource of its own
/// object; a source is reused once its sound is over. Nothing plays while the user has muted
/// sound.
/// </summary>
public class SlotsAudioManager : MonoBehaviour {
    private static SlotsAudioManager instance;

    private List<AudioSource> sources = new List<AudioSource>();
    /// <summary>
    /// Time.time at which the sound on the source of the same index ends; -1 once it is stopped.
    /// </summary>
    private List<float> endTimes = new List<float>();

    /// <summary>
    /// Reuses a scene instance if one exists, otherwise creates a GameObject to host the component.
    /// </summary>
    public static SlotsAudioManager Instance { get { if (instance == null) { instance = FindObjectOfType(typeof(SlotsAudioManager)) as SlotsAudioManager; if (instance == null) { instance = new GameObject("SlotsAudioManager").AddComponent<SlotsAudioManager>(); } } return instance; } }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Stops the sounds whose time is over (a duration cut short or a loop ended).
    /// </summary>
    void Update()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (endTimes[i] >= 0 && Time.time >= endTimes[i])
            {
                sources[i].Stop();
                endTimes[i] = -1;
            }
        }
    }

    /// <summary>
    /// Plays the clip from startOffset seconds in. A duration above 0 plays it for that long,
    /// repeating the clip if it is shorter; -1 plays it once. Returns how long the sound lasts,
    /// or 0 when nothing plays (no clip, or sound muted).
    /// </summary>
    public float Play(AudioClip clip, float volume = 1f, float startOffset = 0f, float duration = -1f)
    {
        if (clip == null || UserManager.Instance.User.MuteSound)
        {
            return 0f;
        }

        float length = duration > 0 ? duration : clip.length - startOffset;
        if (length < 0)
        {
            length = 0;
        }
        PlayOnFreeSource(clip, volume, startOffset, duration > 0, length);
        return length;
    }

    /// <summary>
    /// Repeats the clip for duration seconds, or until Stop when duration is 0 or less. Returns
    /// the source it plays on (so its volume can be faded), or null when nothing plays.
    /// </summary>
    public AudioSource Loop(AudioClip clip, float volume, float startOffset, float duration)
    {
        if (clip == null || UserManager.Instance.User.MuteSound)
        {
            return null;
        }

        return PlayOnFreeSource(clip, volume, startOffset, true, duration > 0 ? duration : Mathf.Infinity);
    }

    /// <summary>
    /// Plays one of the named clips (under Resources/Audio), picked at random.
    /// </summary>
    public void PlayFromSet(List<string> clipNames, float volume, float startOffset)
    {
        string clipName = clipNames[UnityEngine.Random.Range(0, clipNames.Count)];
        Play(Resources.Load("Audio/" + clipName) as AudioClip, volume, startOffset, -1);
    }

    /// <summary>
    /// Stops every sound this manager plays.
    /// </summary>
    public void Stop()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (endTimes[i] >= 0)
            {
                sources[i].Stop();
                endTimes[i] = -1;
            }
        }
    }

    private AudioSource PlayOnFreeSource(AudioClip clip, float volume, float startOffset, bool loop, float length)
    {
        int index = endTimes.FindIndex(end => end < 0 || Time.time >= end);
        if (index < 0)
        {
            sources.Add(gameObject.AddComponent<AudioSource>());
            endTimes.Add(-1);
            index = sources.Count - 1;
        }

        AudioSource source = sources[index];
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.time = startOffset;
        source.Play();
        endTimes[index] = Time.time + length;
        return source;
    }
}
