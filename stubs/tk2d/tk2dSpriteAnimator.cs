// Stand-in for 2D Toolkit (tk2dSpriteAnimator): plays a clip of its library on the virtual clock
// (art is blank, so the sprite is left as it is); the clip stops after frames/fps seconds and
// AnimationCompleted is called. With no library
// set, an empty one is added to its GameObject on first use. PlayFrom plays the default clip (the
// library's first), or nothing when the library has no clips.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    tk2dSpriteAnimation library;
    tk2dSpriteAnimationClip playing;
    float clipTime;
    float clipFps;

    public tk2dSpriteAnimation Library
    {
        get
        {
            if (library == null) library = gameObject.AddComponent<tk2dSpriteAnimation>();
            return library;
        }
    }

    /// <summary>Plays the clip from clipStartTime seconds in, at overrideFps frames a second (the clip's own rate when 0).</summary>
    public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
    {
        playing = clip;
        if (clip == null) return;
        clipFps = overrideFps > 0 ? overrideFps : clip.fps;
        clipTime = clipStartTime;
    }

    public void PlayFrom(float clipStartTime)
    {
        tk2dSpriteAnimation lib = Library;
        if (lib.clips.Count > 0) Play(lib.clips[0], clipStartTime, 0);
    }

    void Update()
    {
        if (playing == null) return;
        clipTime += Time.deltaTime;
        float length = playing.Length(clipFps);
        if (clipTime >= length)
        {
            tk2dSpriteAnimationClip done = playing;
            playing = null;
            if (AnimationCompleted != null) AnimationCompleted(this, done);
        }
    }
}
