// Stand-in for HOTween 1.x (Holoville.HOTween.Core.TweenDelegate): the callback and ease delegates.
namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();

        /// <summary>Value at elapsed time, from startValue moving by changeValue over duration.</summary>
        public delegate float EaseFunc(float elapsed, float startValue, float changeValue, float duration, float overshootOrAmplitude, float period);
    }
}
