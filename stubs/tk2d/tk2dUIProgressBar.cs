// Stand-in for 2D Toolkit (tk2dUIProgressBar): keeps its value, 0 to 1.
using System;
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    float percent;

    /// <summary>Readable too, since HOTween tweens it by name.</summary>
    public float Value
    {
        get { return percent; }
        set { percent = Math.Max(0f, Math.Min(1f, value)); }
    }
}
