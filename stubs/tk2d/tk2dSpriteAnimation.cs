// Stand-in for 2D Toolkit (tk2dSpriteAnimation): a library of clips. Art is blank, so a clip the
// library does not hold is made on first asking: a blank clip of that name, 30 frames at 30 fps,
// played once (one second at its own rate).
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
    internal List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        foreach (tk2dSpriteAnimationClip clip in clips)
        {
            if (clip.name == name) return clip;
        }
        tk2dSpriteAnimationClip blank = new tk2dSpriteAnimationClip { name = name, fps = 30, frameCount = 30 };
        clips.Add(blank);
        return blank;
    }
}
