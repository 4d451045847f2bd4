/*
 * Animates a sprite that swims and now and then turns around, at a random playback rate. Start
 * picks a frame rate between 15 and 40 and begins the Swim clip at a random point. From then on,
 * each finished clip chains the next through the AnimationCompleted callback, and every finished
 * Turn flips the sprite horizontally.
 */
using UnityEngine;

public class RandomSwimming : MonoBehaviour
{
    bool direction;

    tk2dSpriteAnimator animation;
    tk2dSprite sprite;

    tk2dSpriteAnimationClip swimClip;
    tk2dSpriteAnimationClip turnClip;

    float fps = 30f;

    void Start()
    {
        fps = UnityEngine.Random.Range(15f, 40f);

        sprite = GetComponent<tk2dSprite>();

        animation = GetComponent<tk2dSpriteAnimator>();
        // Assigning rather than adding replaces any completion handler already on the animator.
        animation.AnimationCompleted = AnimationComplete;

        swimClip = animation.Library.GetClipByName("Swim");
        turnClip = animation.Library.GetClipByName("Turn");

        animation.Play(swimClip, Random.Range(0f, 1f), fps);
    }

    void AnimationComplete(
        tk2dSpriteAnimator caller,
        tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "Turn")
        {
            direction = !direction;
            sprite.scale = new Vector3(-sprite.scale.x, sprite.scale.y, sprite.scale.z);

            animation.Play(swimClip, 0f, fps);
        }
        else
        {
            // The integer overload of Random.Range excludes its upper bound, so 0 to 3 gives a
            // 3-in-4 chance to keep swimming and 1-in-4 to turn.
            if (Random.Range(0, 4) < 3)
            {
                animation.Play(swimClip, 0f, fps);
            }
            else
            {
                animation.Play(turnClip, 0f, fps);
            }
        }
    }
}
