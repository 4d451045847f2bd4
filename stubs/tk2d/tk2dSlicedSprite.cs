// Stand-in for 2D Toolkit (tk2dSlicedSprite): a nine-sliced sprite that keeps its dimensions; once
// set, they are its size.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    bool dimensionsSet;
    Vector2 _dimensions;

    public Vector2 dimensions
    {
        set
        {
            _dimensions = value;
            dimensionsSet = true;
        }
    }

    internal override Vector2 LocalSize()
    {
        return dimensionsSet ? _dimensions : base.LocalSize();
    }
}
