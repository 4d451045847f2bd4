// Stand-in for 2D Toolkit (tk2dSpriteDefinition): one sprite of a collection - its name and size (art is blank).
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;

    internal Vector2 size;      // in local units, 0 x 0 when no size is known
}
