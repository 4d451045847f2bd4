// Stand-in for 2D Toolkit (tk2dUIItem): a touchable UI item. Nothing is touched on a screen here:
// the host presses it through StandIns.Tk2d (Click, or Hold then Release), which raises OnDown, then
// OnUp and OnClick on release, if the item is enabled and its GameObject active in the hierarchy.
// As in Unity a touch goes to the nearest collider: an item with a live collider in front of it
// (lower z, the camera looking along +z) over its x and y, as a modal background, is not pressed.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;

    internal bool Touchable()
    {
        if (!enabled || !gameObject.activeInHierarchy) return false;
        Vector3 p = transform.position;
        foreach (Component c in StandIns.Loop.LiveComponents())
        {
            Collider col = c as Collider;
            if (col != null && col.gameObject.activeInHierarchy && col.bounds.ContainsXY(p.x, p.y) && col.bounds.max.z < p.z) return false;
        }
        return true;
    }

    internal bool Down()
    {
        if (!Touchable()) return false;
        if (OnDown != null) OnDown();
        return true;
    }

    internal bool Up()
    {
        if (!enabled || !gameObject.activeInHierarchy) return false;
        if (OnUp != null) OnUp();
        if (OnClick != null) OnClick();
        return true;
    }
}
