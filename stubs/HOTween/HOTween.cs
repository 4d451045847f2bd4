// Stand-in for HOTween 1.x (Holoville.HOTween.HOTween): the static API (To, From, Kill) and, as in
// HOTween 1.x, a MonoBehaviour on a hidden, kept GameObject whose Update plays every tween by
// Time.deltaTime, so tweens run with the player loop on its virtual clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public class HOTween : MonoBehaviour
    {
        internal const EaseType DefaultEase = EaseType.EaseOutQuad;
        internal const float DefaultOvershootOrAmplitude = 1.70158f;
        internal const float DefaultPeriod = 0;

        static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
        static HOTween instance;

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
        {
            return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
        }

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            Tweener tweener = new Tweener(p_target, p_duration, p_parms, false);
            Add(tweener);
            return tweener;
        }

        /// <summary>Tweens from the given values to the current ones; the target takes the given values at once.</summary>
        public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
        {
            Tweener tweener = new Tweener(p_target, p_duration, p_parms, true);
            Add(tweener);
            return tweener;
        }

        /// <summary>Kills every tween of the target (also inside sequences), or the tween/sequence itself if one is given; returns how many.</summary>
        public static int Kill(object p_target)
        {
            ABSTweenComponent component = p_target as ABSTweenComponent;
            if (component != null)
            {
                if (component.killed) return 0;
                component.Kill();
                return 1;
            }
            int count = 0;
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                count += KillTweensOf(tween, p_target);
            }
            return count;
        }

        static int KillTweensOf(ABSTweenComponent tween, object target)
        {
            Tweener tweener = tween as Tweener;
            if (tweener != null)
            {
                if (tweener.killed || !ReferenceEquals(tweener.target, target)) return 0;
                tweener.Kill();
                return 1;
            }
            int count = 0;
            foreach (ABSTweenComponent member in ((Sequence)tween).Members())
            {
                count += KillTweensOf(member, target);
            }
            return count;
        }

        internal static void Add(ABSTweenComponent tween)
        {
            tweens.Add(tween);
            if (instance == null)
            {
                GameObject holder = new GameObject("HOTween");
                instance = holder.AddComponent<HOTween>();
                DontDestroyOnLoad(holder);
            }
        }

        internal static void Remove(ABSTweenComponent tween)
        {
            tweens.Remove(tween);
        }

        void Update()
        {
            if (instance != this) return;
            float deltaTime = Time.deltaTime;
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                if (tween.owner != null) continue;
                // One tween's exception (a setter or callback of the game) is logged, as Unity logs
                // what a script throws, and does not stop the others.
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    StandIns.Player.LogException(e);
                }
            }
        }
    }
}
