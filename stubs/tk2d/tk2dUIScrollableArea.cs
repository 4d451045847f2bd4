// Stand-in for 2D Toolkit (tk2dUIScrollableArea): keeps the length of its content and the scroll position (0 to 1).
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    float contentLength;
    float percent;

    public float ContentLength
    {
        set { contentLength = value; }
    }

    public void SetScrollPercentWithoutEvent(float percent)
    {
        this.percent = Math.Max(0f, Math.Min(1f, percent));
    }
}
