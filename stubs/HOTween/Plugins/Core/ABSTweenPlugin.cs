// Stand-in for HOTween 1.x (Holoville.HOTween.Plugins.Core.ABSTweenPlugin): the base of the plugins
// that tween one named public field or property of a target (the game's PlugDouble derives from it).
// The Tweener binds it to the member, gives it start/end values when the tween starts (endVal
// first, then startVal, then SetChangeVal), sets _duration, and calls DoUpdate with the time in the
// current loop; the plugin eases through `ease` and writes with SetValue.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        protected object _startVal;
        protected object _endVal;
        protected float _duration;
        protected bool isRelative;
        protected Tweener tweenObj;
        protected TweenDelegate.EaseFunc ease;

        readonly object givenVal;           // the value passed in: the end, or for a From tween the start
        object target;
        PropertyInfo memberProperty;
        FieldInfo memberField;

        protected ABSTweenPlugin(object p_endVal, bool p_isRelative)
        {
            _endVal = givenVal = p_endVal;
            isRelative = p_isRelative;
        }

        protected ABSTweenPlugin(object p_endVal, EaseType p_easeType, bool p_isRelative) : this(p_endVal, p_isRelative)
        {
            ease = Holoville.HOTween.Core.Easing.EaseCurves.Get(p_easeType);
        }

        /// <summary>The curve is only carried (the stand-in's AnimationCurve has no keys): eases linearly.</summary>
        protected ABSTweenPlugin(object p_endVal, AnimationCurve p_easeAnimCurve, bool p_isRelative) : this(p_endVal, p_isRelative)
        {
            ease = Holoville.HOTween.Core.Easing.EaseCurves.Get(EaseType.Linear);
        }

        protected abstract object startVal { get; set; }

        protected abstract object endVal { get; set; }

        protected abstract float GetSpeedBasedDuration(float p_speed);

        protected abstract void SetChangeVal();

        protected abstract void SetIncremental(int p_diffIncr);

        protected abstract void DoUpdate(float p_totElapsed);

        /// <summary>Writes the value to the tweened member, converted to its type (a double into an int or float member, etc.).</summary>
        protected virtual void SetValue(object p_value)
        {
            object value = ConvertTo(p_value, MemberType);
            try
            {
                if (memberProperty != null) memberProperty.SetValue(target, value, null);
                else memberField.SetValue(target, value);
            }
            catch (TargetInvocationException e)
            {
                // What the game's setter threw, not reflection's wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal Type MemberType
        {
            get { return memberProperty != null ? memberProperty.PropertyType : memberField.FieldType; }
        }

        internal object GetValue()
        {
            try
            {
                return memberProperty != null ? memberProperty.GetValue(target, null) : memberField.GetValue(target);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Finds the public member; false (with a log line) when the target has none of that name.</summary>
        internal bool Bind(Tweener p_tweener, object p_target, string p_propName, TweenDelegate.EaseFunc p_tweenEase)
        {
            tweenObj = p_tweener;
            target = p_target;
            if (ease == null) ease = p_tweenEase;
            Type type = p_target == null ? null : p_target.GetType();
            for (; type != null && memberProperty == null && memberField == null; type = type.BaseType)
            {
                memberProperty = type.GetProperty(p_propName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (memberProperty != null && (!memberProperty.CanRead || !memberProperty.CanWrite || memberProperty.GetIndexParameters().Length > 0)) memberProperty = null;
                if (memberProperty == null) memberField = type.GetField(p_propName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            }
            if (memberProperty == null && memberField == null)
            {
                Debug.Log("HOTween: " + (p_target == null ? "null" : p_target.GetType().Name) + " has no public memberProperty or memberField \"" + p_propName + "\" to tween");
                return false;
            }
            return true;
        }

        internal void Startup(bool p_isFrom)
        {
            if (p_isFrom)
            {
                endVal = GetValue();
                startVal = givenVal;
            }
            else
            {
                endVal = givenVal;
                startVal = GetValue();
            }
            SetChangeVal();
        }

        internal float SpeedBasedDuration(float p_speed)
        {
            return GetSpeedBasedDuration(p_speed);
        }

        internal void SetDuration(float p_duration)
        {
            _duration = p_duration;
        }

        internal void Update(float p_totElapsed)
        {
            DoUpdate(p_totElapsed);
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(int)) return (int)Math.Round(System.Convert.ToDouble(value));
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type);
            return value;
        }
    }
}
