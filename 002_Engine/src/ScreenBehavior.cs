/*
 * Base component for screens that exposes the screen's state machine and can shake the screen with
 * a HOTween sequence.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScreenBehavior : MonoBehaviour {

    protected ScreenStateMachine StateMachine;
    public string ScreenType;

    public ScreenStateMachine GetStateMachine()
    {
        return StateMachine;
    }

    public void Shake(float delay)
    {
        Sequence shake = new Sequence();

        shake.AppendInterval(delay);

        Vector3 original = transform.position;

        // After the delay, three random offsets of up to 10 units in x and y, 0.1 s each, then a
        // 0.1 s return to the starting position.
        for (int i = 0; i < 3; i++)
        {
            Vector3 shift = Random.insideUnitSphere;
            shift.z = 0;
            shift.x *= 10;
            shift.y *= 10;

            shake.Append(HOTween.To(transform, 0.1f, new TweenParms().Prop("position", original + shift)));
        }

        shake.Append(HOTween.To(transform, 0.1f, new TweenParms().Prop("position", original)));

        shake.Play();

    }
}
