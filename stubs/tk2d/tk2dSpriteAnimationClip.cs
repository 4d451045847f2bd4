// Stand-in for 2D Toolkit (tk2dSpriteAnimationClip): a named clip - frames (the sprite name each
// shows; none for blank art), frames per second, and whether it loops or plays once.
public class tk2dSpriteAnimationClip
{
    public string name;

    internal float fps = 30;
    internal string[] frames = new string[0];
    internal int frameCount = 1;
    internal bool loop;

    /// <summary>Seconds one pass takes at the given rate.</summary>
    internal float Length(float framesPerSecond)
    {
        return framesPerSecond > 0 ? frameCount / framesPerSecond : 0;
    }
}
