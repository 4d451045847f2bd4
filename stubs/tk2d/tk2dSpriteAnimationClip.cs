// Stand-in for 2D Toolkit (tk2dSpriteAnimationClip): a named clip of blank art - its frame count and
// frames per second; it plays once.
public class tk2dSpriteAnimationClip
{
    public string name;

    internal float fps = 30;
    internal int frameCount = 1;

    /// <summary>Seconds one pass takes at the given rate.</summary>
    internal float Length(float framesPerSecond)
    {
        return framesPerSecond > 0 ? frameCount / framesPerSecond : 0;
    }
}
