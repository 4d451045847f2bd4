// Stand-in for 2D Toolkit (tk2dUIItem): a touchable UI item. Nothing is touched on a screen here:
// the host presses it through StandIns.Tk2d (Click, or Hold then Release), which raises OnDown, then
// OnUp and OnClick on release, if the item is enabled and its GameObject active in the hierarchy.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;

    internal bool Down()
    {
        if (!enabled || !gameObject.activeInHierarchy) return false;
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
