// Stand-in for HOTween 1.x (Holoville.HOTween.Core.Easing): the ease curves behind EaseType, as the
// usual Penner equations (t elapsed, b start, c change, d duration, a overshoot/amplitude, p period).
using System;

namespace Holoville.HOTween.Core.Easing
{
    internal static class EaseCurves
    {
        const float HalfPi = (float)(Math.PI / 2);
        const float TwoPi = (float)(Math.PI * 2);

        internal static TweenDelegate.EaseFunc Get(EaseType type)
        {
            switch (type)
            {
                case EaseType.Linear: return Linear;
                case EaseType.EaseInSine: return InSine;
                case EaseType.EaseOutSine: return OutSine;
                case EaseType.EaseOutCubic: return OutCubic;
                case EaseType.EaseOutBack: return OutBack;
                case EaseType.EaseOutElastic: return OutElastic;
                case EaseType.EaseOutBounce: return OutBounce;
                default: return OutQuad;
            }
        }

        static float Linear(float t, float b, float c, float d, float a, float p)
        {
            // This and the matching d <= 0 checks in the other curves give the end value at once;
            // the plain Penner equations divide by d and have no such check.
            if (d <= 0) return b + c;
            return c * t / d + b;
        }

        static float InSine(float t, float b, float c, float d, float a, float p)
        {
            if (d <= 0) return b + c;
            return -c * (float)Math.Cos(t / d * HalfPi) + c + b;
        }

        static float OutSine(float t, float b, float c, float d, float a, float p)
        {
            if (d <= 0) return b + c;
            return c * (float)Math.Sin(t / d * HalfPi) + b;
        }

        static float OutQuad(float t, float b, float c, float d, float a, float p)
        {
            if (d <= 0) return b + c;
            t /= d;
            return -c * t * (t - 2) + b;
        }

        static float OutCubic(float t, float b, float c, float d, float a, float p)
        {
            if (d <= 0) return b + c;
            t = t / d - 1;
            return c * (t * t * t + 1) + b;
        }

        static float OutBack(float t, float b, float c, float d, float s, float p)
        {
            if (d <= 0) return b + c;
            t = t / d - 1;
            return c * (t * t * ((s + 1) * t + s) + 1) + b;
        }

        static float OutElastic(float t, float b, float c, float d, float a, float p)
        {
            // The Penner equation returns b or b + c only when t is exactly 0 or d; here any t at
            // or beyond either end is clamped to that end's value.
            if (t <= 0) return b;
            if (d <= 0 || t >= d) return b + c;
            t /= d;
            if (p == 0) p = d * 0.3f;
            float s;
            if (a == 0 || a < Math.Abs(c))
            {
                a = c;
                s = p / 4;
            }
            else
            {
                s = p / TwoPi * (float)Math.Asin(c / a);
            }
            return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p) + c + b;
        }

        static float OutBounce(float t, float b, float c, float d, float a, float p)
        {
            if (d <= 0) return b + c;
            t /= d;
            if (t < 1 / 2.75f) return c * (7.5625f * t * t) + b;
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return c * (7.5625f * t * t + 0.75f) + b;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return c * (7.5625f * t * t + 0.9375f) + b;
            }
            t -= 2.625f / 2.75f;
            return c * (7.5625f * t * t + 0.984375f) + b;
        }
    }
}
