// Stand-in for 2D Toolkit (tk2dSpriteCollectionSize): how a collection made at run time maps pixels to units (only carried).
public class tk2dSpriteCollectionSize
{
    internal float orthoSize = 1;
    internal float width = 1024;
    internal float height = 768;

    tk2dSpriteCollectionSize()
    {
    }

    public static tk2dSpriteCollectionSize Default()
    {
        return new tk2dSpriteCollectionSize();
    }

    public static tk2dSpriteCollectionSize ForResolution(float orthoSize, float width, float height)
    {
        return new tk2dSpriteCollectionSize { orthoSize = orthoSize, width = width, height = height };
    }
}
