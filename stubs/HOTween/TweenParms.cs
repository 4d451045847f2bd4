// Stand-in for HOTween 1.x (Holoville.HOTween.TweenParms): the fluent settings of one tween.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal class PropSpec
        {
            internal string name;
            internal object endVal;     // a value, or an ABSTweenPlugin
            internal bool isRelative;
        }

        internal readonly List<PropSpec> props = new List<PropSpec>();
        internal float delay;
        internal EaseType easeType = HOTween.DefaultEase;
        internal int loops = 1;
        internal bool speedBased;
        internal TweenDelegate.TweenCallback onComplete;

        public TweenParms Prop(string p_propName, object p_endVal)
        {
            return Prop(p_propName, p_endVal, false);
        }

        /// <summary>A relative end value is added to the value the property has when the tween starts.</summary>
        public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
        {
            props.Add(new PropSpec { name = p_propName, endVal = p_endVal, isRelative = p_isRelative });
            return this;
        }

        public TweenParms Delay(float p_delay)
        {
            delay = p_delay;
            return this;
        }

        public TweenParms Ease(EaseType p_easeType)
        {
            easeType = p_easeType;
            return this;
        }

        /// <summary>Number of loops; -1 loops forever.</summary>
        public TweenParms Loops(int p_loops)
        {
            loops = p_loops;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = p_function;
            return this;
        }

        /// <summary>The duration given to HOTween.To becomes a speed: units per second.</summary>
        public TweenParms SpeedBased()
        {
            speedBased = true;
            return this;
        }
    }
}
