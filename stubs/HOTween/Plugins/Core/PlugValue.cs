// Stand-in for HOTween 1.x (the built-in plugins of Holoville.HOTween.Plugins): tweens a float, double
// or int member, a struct of floats (Vector2, Vector3, Vector4, Color, Rect) component by component,
// and a Quaternion through its Euler angles (a relative value adds its angles; an absolute one turns
// each angle the short way).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
    /// <summary>
    /// This one class serves every supported member type, whereas HOTween 1.x picks a separate
    /// plugin for each type, such as PlugFloat, PlugVector3 or PlugColor.
    /// </summary>
    internal class PlugValue : ABSTweenPlugin
    {
        static readonly Dictionary<Type, FieldInfo[]> structFields = new Dictionary<Type, FieldInfo[]>();

        float[] typedStart, typedEnd, typedChange;

        internal PlugValue(object p_endVal, bool p_isRelative) : base(p_endVal, p_isRelative)
        {
        }

        protected override object startVal
        {
            get { return _startVal; }
            set
            {
                typedStart = Parts(value);
                if (tweenObj.isFrom && isRelative)
                {
                    for (int i = 0; i < typedStart.Length; i++) typedStart[i] += typedEnd[i];
                }
                _startVal = Compose(typedStart);
            }
        }

        protected override object endVal
        {
            get { return _endVal; }
            set
            {
                typedEnd = Parts(value);
                _endVal = Compose(typedEnd);
            }
        }

        protected override float GetSpeedBasedDuration(float p_speed)
        {
            double length = 0;
            foreach (float c in typedChange) length += c * c;
            return (float)(Math.Sqrt(length) / p_speed);
        }

        protected override void SetChangeVal()
        {
            typedChange = new float[typedEnd.Length];
            for (int i = 0; i < typedEnd.Length; i++)
            {
                if (isRelative && !tweenObj.isFrom) typedChange[i] = typedEnd[i];
                else if (IsRotation) typedChange[i] = ShortAngle(typedEnd[i] - typedStart[i]);
                else typedChange[i] = typedEnd[i] - typedStart[i];
            }
        }

        protected override void SetIncremental(int p_diffIncr)
        {
            for (int i = 0; i < typedStart.Length; i++) typedStart[i] += typedChange[i] * p_diffIncr;
        }

        protected override void DoUpdate(float p_totElapsed)
        {
            float[] now = new float[typedStart.Length];
            for (int i = 0; i < now.Length; i++)
            {
                now[i] = ease(p_totElapsed, typedStart[i], typedChange[i], _duration, tweenObj.easeOvershootOrAmplitude, tweenObj.easePeriod);
            }
            SetValue(Compose(now));
        }

        bool IsRotation
        {
            get { return MemberType == typeof(Quaternion); }
        }

        static float ShortAngle(float angle)
        {
            angle %= 360;
            if (angle > 180) angle -= 360;
            else if (angle <= -180) angle += 360;
            return angle;
        }

        float[] Parts(object value)
        {
            Type type = MemberType;
            value = ConvertTo(value, type);
            if (type == typeof(float) || type == typeof(double) || type == typeof(int))
            {
                return new float[] { System.Convert.ToSingle(value) };
            }
            if (type == typeof(Quaternion))
            {
                Vector3 euler = ((Quaternion)value).eulerAngles;
                return new float[] { euler.x, euler.y, euler.z };
            }
            FieldInfo[] fields = FieldsOf(type);
            float[] parts = new float[fields.Length];
            for (int i = 0; i < fields.Length; i++) parts[i] = (float)fields[i].GetValue(value);
            return parts;
        }

        object Compose(float[] parts)
        {
            Type type = MemberType;
            if (type == typeof(float)) return parts[0];
            if (type == typeof(double)) return (double)parts[0];
            if (type == typeof(int)) return (int)Math.Round(parts[0]);
            if (type == typeof(Quaternion)) return Quaternion.Euler(parts[0], parts[1], parts[2]);
            object value = Activator.CreateInstance(type);
            FieldInfo[] fields = FieldsOf(type);
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(value, parts[i]);
            return value;
        }

        /// <summary>The float fields of a struct such as Vector3 or Color, in declaration order.</summary>
        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (!structFields.TryGetValue(type, out fields))
            {
                List<FieldInfo> found = new List<FieldInfo>();
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (f.FieldType == typeof(float)) found.Add(f);
                }
                found.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
                if (!type.IsValueType || found.Count == 0) throw new ArgumentException("HOTween cannot tween a " + type.Name);
                fields = found.ToArray();
                structFields[type] = fields;
            }
            return fields;
        }
    }
}
