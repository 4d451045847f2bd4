// Stand-in for 2D Toolkit (tk2dClippedSprite): a sprite that keeps the part of it shown (clip rect, 0..1 each way).
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
    Rect clipRect = new Rect(0, 0, 1, 1);

    internal Rect Clip { get { return clipRect; } }

    public Rect ClipRect
    {
        set { clipRect = value; }
    }
}
