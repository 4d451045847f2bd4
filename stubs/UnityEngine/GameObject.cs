// Stand-in for Unity (UnityEngine.GameObject): a named object in the hierarchy with its components,
// active state and layer. Made while the host builds a prefab it is an asset (not live: no
// messages, not found); otherwise it is live in the running scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal int m_layer;

        /// <summary>Part of a prefab (an asset): never awoken, started or updated, not found by Find.</summary>
        internal bool asset;

        /// <summary>Marked by DontDestroyOnLoad: a scene load keeps it.</summary>
        internal bool keep;

        public GameObject(string name)
        {
            m_name = name ?? "";
            asset = StandIns.Loop.BuildingAsset;
            m_transform = new Transform();
            StandIns.Loop.Attach(this, m_transform);
            StandIns.Loop.Created(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_transform; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>The layer (0 unless the host sets it, e.g. 8 for the reels' drag colliders).</summary>
        public int layer { get { return m_layer; } }

        public T AddComponent<T>() where T : Component
        {
            return (T)StandIns.Loop.AddComponent(this, typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        /// <summary>The first T on this object or its children, depth first, on active objects only (as Unity 4).</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            return FindInChildren<T>(this);
        }

        static T FindInChildren<T>(GameObject go)
        {
            if (!go.m_activeSelf)
            {
                return default(T);
            }
            T own = go.GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in go.m_transform.children)
            {
                T found = FindInChildren<T>(child.m_gameObject);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            StandIns.Loop.SetActive(this, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            StandIns.Loop.SendMessage(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            StandIns.Loop.SendMessage(this, methodName, value, true, options);
        }
    }
}
