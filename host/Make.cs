// Builders for the scenes and prefabs: objects, components, buttons, and the unset UI fields of the
// game's components filled with children named after the fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIns;
using UnityEngine;

static class Make
{
    static readonly Type[] UITypes = { typeof(GameObject), typeof(tk2dUIItem), typeof(tk2dTextMesh), typeof(tk2dSprite),
        typeof(tk2dSlicedSprite), typeof(tk2dClippedSprite), typeof(Camera), typeof(AudioSource), typeof(tk2dUIProgressBar),
        typeof(tk2dUIScrollableArea) };

    sealed class Pending
    {
        public Component Component;
        public GameObject Holder;
        public string[] Leave;
    }

    static List<Pending> pending = new List<Pending>();

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // at its parent's origin, as a scene lays its objects out in their parents' space
        if (parent != null) { go.transform.parent = parent.transform; go.transform.localPosition = Vector3.zero; }
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>Adds T to the object. A game component's UI fields still unset when the build ends are
    /// filled with children named after them (under holder, else its own object; fields named in
    /// leave stay unset). A UI item gets a sprite of its own and a "Label" text mesh.</summary>
    public static T Add<T>(GameObject go, GameObject holder = null, params string[] leave) where T : Component
    {
        return (T)Add(go, typeof(T), holder, leave);
    }

    public static Component Add(GameObject go, Type type, GameObject holder = null, params string[] leave)
    {
        Component c = (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
        if (type.Assembly == typeof(GameLogic).Assembly)
        {
            pending.Add(new Pending { Component = c, Holder = holder, Leave = leave ?? new string[0] });
        }
        else if (c is tk2dUIItem)
        {
            go.AddComponent<tk2dSprite>();
            Obj("Label", go).AddComponent<tk2dTextMesh>();
        }
        return c;
    }

    public static T Child<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        return Add<T>(Obj(name, parent, active));
    }

    /// <summary>A UI item whose click calls the action (a method of a component, so copies of a prefab call their own).</summary>
    public static tk2dUIItem Button(GameObject parent, string name, Action click)
    {
        tk2dUIItem item = Child<tk2dUIItem>(parent, name);
        item.OnClick += click;
        return item;
    }

    public static T[] Many<T>(GameObject parent, string name, int count) where T : Component
    {
        T[] all = new T[count];
        for (int i = 0; i < count; i++) all[i] = Child<T>(parent, name + i);
        return all;
    }

    /// <summary>A prefab (an asset, not live) for a field that points at one.</summary>
    public static GameObject Prefab(Func<GameObject> build)
    {
        List<Pending> outer = pending;
        pending = new List<Pending>();
        try
        {
            return Player.Prefab(() => { GameObject go = build(); FillAll(); return go; });
        }
        finally
        {
            pending = outer;
        }
    }

    public static T Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        T c = null;
        Prefab(() => { c = Add<T>(Obj(name)); if (set != null) set(c); return c.gameObject; });
        return c;
    }

    /// <summary>The scene build: objects made by build, then the unset fields filled.</summary>
    public static Action Scene(Action build)
    {
        return () => { build(); FillAll(); };
    }

    public static Func<GameObject> Asset(Func<GameObject> build)
    {
        return () => { GameObject go = build(); FillAll(); return go; };
    }

    static void FillAll()
    {
        for (int i = 0; i < pending.Count; i++) Fill(pending[i]);
        pending.Clear();
    }

    static void Fill(Pending p)
    {
        Component c = p.Component;
        GameObject holder = p.Holder ?? c.gameObject;
        FieldInfo content = c.GetType().GetField("Content");
        if (content != null && content.FieldType == typeof(GameObject) && content.GetValue(c) == null)
        {
            // a dialog's own parts sit in its Content, hidden until it opens
            holder = Obj("Content", holder, false);
            content.SetValue(c, holder);
        }
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (Array.IndexOf(UITypes, f.FieldType) < 0 || Array.IndexOf(p.Leave, f.Name) >= 0 || f.GetValue(c) != null)
            {
                continue;
            }
            GameObject child = Obj(f.Name, holder);
            f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)child : Add(child, f.FieldType, null, null));
        }
    }
}
