using System;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Sprays doobers (coins, diamonds) from random points of an area around the emitter. Each one
/// flies to Target and is destroyed when it arrives.
/// </summary>
public class DooberEmitter : MonoBehaviour
{
    public GameObject DooberPrefab;
    public GameObject Target;

    /// <summary>
    /// The doobers leave one after another, spread evenly over interval seconds: 60 doobers over
    /// 3 s leave 0.05 s apart. The area is in the emitter's local space; Rect.MinMaxRect(-50, 100,
    /// 50, 40) spans x -50..50 and y 40..100.
    /// </summary>
    public void Emit(int count, float interval, Rect area)
    {
        StartCoroutine(EmitDoobers(count, interval, area));
    }

    /// <summary>
    /// Each frame launches every doober whose time has come, so the spray takes interval seconds
    /// whatever the frame rate.
    /// </summary>
    IEnumerator EmitDoobers(int count, float interval, Rect area)
    {
        float start = Time.time;
        int launched = 0;
        while (launched < count)
        {
            while (launched < count && Time.time - start >= launched * interval / count)
            {
                Launch(area);
                launched++;
            }
            yield return null;
        }
    }

    void Launch(Rect area)
    {
        GameObject doober = Instantiate(DooberPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        doober.transform.parent = transform;
        doober.transform.localPosition = new Vector3(
            UnityEngine.Random.Range(area.x, area.xMax),
            UnityEngine.Random.Range(area.y, area.yMax),
            0);

        // The target's position is taken at launch, so a doober still lands if the target moves
        // later.
        HOTween.To(doober.transform, 0.75f, new TweenParms()
                                               .Prop("position", Target.transform.position)
                                               .Ease(EaseType.EaseInSine)
                                               .OnComplete(() => {
                                                   Destroy(doober);
                                               }));
    }
}
