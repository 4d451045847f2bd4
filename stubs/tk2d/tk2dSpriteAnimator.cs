// Stand-in for 2D Toolkit (tk2dSpriteAnimator): plays a clip of its library on the virtual clock,
// showing each frame's sprite name on the sprite of its GameObject (when the clip names frames); a
// clip played once stops after frames/fps seconds and AnimationCompleted is called. With no library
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
        ShowFrame();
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
        if (!playing.loop && clipTime >= length)
        {
            clipTime = length;
            ShowFrame();
            tk2dSpriteAnimationClip done = playing;
            playing = null;
            if (AnimationCompleted != null) AnimationCompleted(this, done);
            return;
        }
        ShowFrame();
    }

    void ShowFrame()
    {
        if (playing.frames.Length == 0) return;
        int frame = (int)(clipTime * clipFps);
        if (playing.loop) frame %= playing.frames.Length;
        if (frame >= playing.frames.Length) frame = playing.frames.Length - 1;
        if (frame < 0) frame = 0;
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null) sprite.SetSprite(playing.frames[frame]);
    }
}
