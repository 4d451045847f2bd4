// Stand-in for Unity (the engine's Instantiate, not part of Unity's API): copies a GameObject tree
// with all its components. Every instance field of a component (public and private, below the
// engine's base classes) is copied: values as they are; references to an object or component of
// the copied tree point at its copy, also inside arrays and List<T> (which are new collections);
// delegates aimed at a component of the tree are aimed at its copy; other references are shared,
// except other System.Collections.Generic collections (Dictionary, HashSet, ...), which Unity does
// not copy: the copy keeps the one its own constructor made.
// The copies are live: they get Awake/OnEnable once all are made (if active), and Start before
// their first Update, in the order of the originals' creation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIns
{
    internal static class Copier
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject root = original as GameObject;
            if (root == null && original is Component)
            {
                root = ((Component)original).gameObject;
            }
            if (root == null)
            {
                // Unity can also instantiate assets such as a ScriptableObject or a material; here
                // only a GameObject or a component is copied, and anything else throws.
                throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<Component> sources = new List<Component>();
            Loop.BeginBuild();
            try
            {
                GameObject copyRoot = CopyTree(root, null, map, sources);
                copyRoot.m_name = root.name + "(Clone)";
                // components in the originals' creation order, so Starts keep that order
                sources.Sort((a, b) => a.seq.CompareTo(b.seq));
                foreach (Component src in sources)
                {
                    GameObject copyGo = (GameObject)map[src.gameObject];
                    Component copy;
                    if (src is Transform)
                    {
                        copy = copyGo.m_transform;
                    }
                    else
                    {
                        copy = (Component)Activator.CreateInstance(src.GetType(), true);
                        Loop.RegisterCopy(copyGo, copy);
                    }
                    map[src] = copy;
                }
                foreach (Component src in sources)
                {
                    CopyFields(src, (Component)map[src], map);
                }
                if (place)
                {
                    copyRoot.m_transform.m_localPosition = position;
                    copyRoot.m_transform.m_localRotation = rotation;
                }
                else
                {
                    copyRoot.m_transform.m_localPosition = root.m_transform.position;
                    copyRoot.m_transform.m_localRotation = root.m_transform.rotation;
                }
                copyRoot.m_transform.m_localScale = root.m_transform.m_localScale;
                return map[original];
            }
            finally
            {
                Loop.EndBuild();
            }
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            // live, unless made while the host builds a prefab
            GameObject copy = new GameObject(src.name);
            copy.m_activeSelf = src.m_activeSelf;
            copy.m_layer = src.m_layer;
            map[src] = copy;
            Transform t = copy.m_transform;
            t.m_localPosition = src.m_transform.m_localPosition;
            t.m_localRotation = src.m_transform.m_localRotation;
            t.m_localScale = src.m_transform.m_localScale;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.children.Add(t);
            }
            foreach (Component c in src.components)
            {
                if (!c.destroyed)
                {
                    sources.Add(c);
                }
            }
            foreach (Transform child in src.m_transform.children)
            {
                CopyTree(child.m_gameObject, t, map, sources);
            }
            return copy;
        }

        static List<FieldInfo> FieldsOf(Type type)
        {
            List<FieldInfo> fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        // Every instance field that is not readonly or const is copied here,
                        // private ones included. Unity copies through serialization, so its clone
                        // gives a private field without SerializeField its default value. Readonly
                        // fields here keep what the copy's constructor set.
                        if (!f.IsInitOnly && !f.IsLiteral && !IsUncopiedCollection(f.FieldType))
                        {
                            fields.Add(f);
                        }
                    }
                }
                fieldCache[type] = fields;
            }
            return fields;
        }

        static bool IsUncopiedCollection(Type type)
        {
            return type.IsGenericType && type.Namespace == "System.Collections.Generic" && type.GetGenericTypeDefinition() != typeof(List<>);
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour b = src as Behaviour;
            if (b != null)
            {
                ((Behaviour)dst).m_enabled = b.m_enabled;
            }
            if (src is Transform)
            {
                return;
            }
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                f.SetValue(dst, Remap(f.GetValue(src), map));
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : value;
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array src = (Array)value;
                Array dst = (Array)src.Clone();
                if (!type.GetElementType().IsValueType && src.Rank == 1)
                {
                    for (int i = 0; i < src.Length; i++)
                    {
                        dst.SetValue(Remap(src.GetValue(i), map), i);
                    }
                }
                return dst;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(type, src.Count);
                bool refs = !type.GetGenericArguments()[0].IsValueType;
                foreach (object item in src)
                {
                    dst.Add(refs ? Remap(item, map) : item);
                }
                return dst;
            }
            // Unity does not serialize plain delegate fields, so its clone starts with null there.
            // Here the delegate is kept, and each part aimed at a copied object is re-aimed at
            // that object's copy.
            Delegate del = value as Delegate;
            if (del != null)
            {
                Delegate result = null;
                foreach (Delegate d in del.GetInvocationList())
                {
                    Object target = d.Target as Object;
                    Object copy;
                    Delegate one = d;
                    if (target != null && map.TryGetValue(target, out copy))
                    {
                        one = Delegate.CreateDelegate(d.GetType(), copy, d.Method);
                    }
                    result = Delegate.Combine(result, one);
                }
                return result;
            }
            // Any other reference, such as an instance of a plain class, is shared with the
            // original here. Unity gives the clone its own copy of a Serializable class held in a
            // serialized field.
            return value;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
