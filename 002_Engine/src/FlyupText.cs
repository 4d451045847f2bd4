using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A short text, such as "+500 Credits", that rises from where it is fired and fades out, then
/// destroys itself. The text is the tk2dTextMesh on a child of the prefab. HOTween moves
/// "position" and Alpha by name, so renaming Alpha breaks the fade.
/// </summary>
public class FlyupText : MonoBehaviour
{
    /// <summary>
    /// Set before Fire: half-size text that rises half as far.
    /// </summary>
    public bool SmallMode { get; set; }

    tk2dTextMesh text;
    float alpha = 1f;

    public void Fire(string message, Vector3 position)
    {
        text = GetComponentInChildren<tk2dTextMesh>();
        transform.position = position;

        float rise = 80f;
        if (SmallMode)
        {
            text.scale = text.scale * 0.5f;
            rise = 40f;
        }

        text.text = message;
        text.Commit();
        Alpha = 1f;

        // The text rises for 1.5 s and fades over the last 0.5 s. Both tweens end together, and
        // the object is destroyed when the fade completes.
        HOTween.To(transform, 1.5f, new TweenParms()
                                        .Prop("position", new Vector3(0, rise, 0), true)
                                        .Ease(EaseType.EaseOutSine));
        HOTween.To(this, 0.5f, new TweenParms()
                                        .Prop("Alpha", 0f)
                                        .Delay(1f)
                                        .OnComplete(() => {
                                            HOTween.Kill(transform);
                                            Destroy(gameObject);
                                        }));
    }

    public float Alpha
    {
        get
        {
            return alpha;
        }
        set
        {
            alpha = value;
            text.color = new Color(1f, 1f, 1f, value);
        }
    }
}
