// Stand-in for Unity (the engine's message lookup, not part of Unity's API): finds a script's
// Awake/Start/Update/... and any method reached by name (SendMessage, Invoke, StartCoroutine) by
// reflection, private ones and those of base classes included, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIns
{
    internal sealed class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;

        internal static Messages For(MonoBehaviour mb)
        {
            if (mb.messages == null)
            {
                Type t = mb.GetType();
                Messages m;
                if (!cache.TryGetValue(t, out m))
                {
                    m = new Messages();
                    m.Awake = Find(t, "Awake", 0);
                    m.OnEnable = Find(t, "OnEnable", 0);
                    m.Start = Find(t, "Start", 0);
                    m.Update = Find(t, "Update", 0);
                    m.LateUpdate = Find(t, "LateUpdate", 0);
                    m.OnGUI = Find(t, "OnGUI", 0);
                    m.OnDisable = Find(t, "OnDisable", 0);
                    m.OnDestroy = Find(t, "OnDestroy", 0);
                    m.OnApplicationPause = Find(t, "OnApplicationPause", 1);
                    m.OnApplicationQuit = Find(t, "OnApplicationQuit", 0);
                    cache[t] = m;
                }
                mb.messages = m;
            }
            return mb.messages;
        }

        /// <summary>The most derived method of that name and parameter count (-1: 0 or 1), below MonoBehaviour.</summary>
        internal static MethodInfo Find(Type t, string name, int parameters)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == 0 && zero == null)
                    {
                        zero = m;
                    }
                    else if (n == 1 && one == null)
                    {
                        one = m;
                    }
                }
                if (parameters == 0 && zero != null)
                {
                    return zero;
                }
                if (parameters == 1 && one != null)
                {
                    return one;
                }
                if (parameters == -1 && (zero != null || one != null))
                {
                    return zero ?? one;
                }
            }
            return null;
        }

        /// <summary>The receiver of a message by name: with a value, one taking one parameter is
        /// preferred, else one taking none; without, the other way round.</summary>
        internal static MethodInfo FindMessage(Type t, string name, bool withValue)
        {
            MethodInfo m = Find(t, name, withValue ? 1 : 0);
            return m ?? Find(t, name, withValue ? 0 : 1);
        }

        /// <summary>Calls the method, with the value if it takes one; an exception is logged, as Unity does.</summary>
        internal static object Call(MonoBehaviour mb, MethodInfo m, object value)
        {
            if (m == null)
            {
                return null;
            }
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new object[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
            }
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Player.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Player.LogException(e);
            }
            return null;
        }
    }
}
