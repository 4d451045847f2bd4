// Stand-in for HOTween 1.x (Holoville.HOTween.Tweener): one tween of named public fields/properties
// of a target, made by HOTween.To/From. Start values are read when the delay is over (a From tween
// jumps to its from-value at once); each frame the plugins set the eased value.
using System.Collections.Generic;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
    /// <summary>
    /// Builds a plugin per named property, keeping those that bind; GoTo subtracts the delay,
    /// starts plugins once (speed-based: longest plugin duration), mirrors odd yoyo loops and
    /// updates each plugin.
    /// </summary>
    public class Tweener : ABSTweenComponent
    {
        internal readonly object target;
        internal readonly List<ABSTweenPlugin> plugins = new List<ABSTweenPlugin>();
        readonly bool from;
        readonly bool speedBased;
        bool started;

        internal Tweener(object p_target, float p_duration, TweenParms p_parms, bool p_isFrom)
        {
            target = p_target;
            duration = p_duration;
            from = p_isFrom;
            delay = p_parms.delay;
            loops = p_parms.loops;
            onComplete = p_parms.onComplete;
            speedBased = p_parms.speedBased;
            foreach (TweenParms.PropSpec spec in p_parms.props)
            {
                ABSTweenPlugin plugin = spec.endVal as ABSTweenPlugin ?? new PlugValue(spec.endVal, spec.isRelative);
                if (plugin.Bind(this, target, spec.name, EaseCurves.Get(p_parms.easeType)))
                {
                    plugins.Add(plugin);
                }
            }
            if (from && !TargetGone())
            {
                Startup();
                foreach (ABSTweenPlugin plugin in plugins) plugin.Update(0);
            }
        }

        public bool isFrom
        {
            get { return from; }
        }

        /// <summary>
        /// This stub always gives HOTween's defaults here and in easePeriod, read-only, unlike
        /// HOTween, which lets a tween set its own.
        /// </summary>
        public float easeOvershootOrAmplitude
        {
            get { return HOTween.DefaultOvershootOrAmplitude; }
        }

        public float easePeriod
        {
            get { return HOTween.DefaultPeriod; }
        }

        bool TargetGone()
        {
            return target == null || (target is UnityEngine.Object && (UnityEngine.Object)target == null);
        }

        void Startup()
        {
            started = true;
            foreach (ABSTweenPlugin plugin in plugins) plugin.Startup(from);
            if (speedBased)
            {
                float speed = duration;
                duration = 0;
                foreach (ABSTweenPlugin plugin in plugins)
                {
                    float d = plugin.SpeedBasedDuration(speed);
                    if (d > duration) duration = d;
                }
            }
            foreach (ABSTweenPlugin plugin in plugins) plugin.SetDuration(duration);
        }

        internal override void GoTo(float time)
        {
            if (killed) return;
            float t = time - delay;
            if (t < 0 && !started) return;
            if (t < 0) t = 0;
            // A tween whose target was destroyed is dropped quietly, as HOTween does.
            if (TargetGone())
            {
                Kill();
                return;
            }
            if (!started) Startup();
            int loop;
            float position;
            Split(t, out loop, out position);
            if (_loopType == LoopType.Yoyo && loop % 2 == 1) position = duration - position;
            foreach (ABSTweenPlugin plugin in plugins) plugin.Update(position);
            if (Ended(t)) Finish();
            else _isComplete = false;
        }
    }
}
