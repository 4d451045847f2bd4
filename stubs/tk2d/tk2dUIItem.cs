// Stand-in for 2D Toolkit (tk2dUIItem): a touchable UI item. Nothing is touched on a screen here:
// the host clicks it through StandIns.Tk2d.Click, which raises OnClick if the item is enabled and
// its GameObject active in the hierarchy.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnClick;

    internal bool Click()
    {
        if (!enabled || !gameObject.activeInHierarchy) return false;
        if (OnClick != null) OnClick();
        return true;
    }
}
