// Part of the Facebook stand-in (FB): runs FB's callbacks on a later frame, as the SDK answers asynchronously.
// A kept GameObject named "FacebookStandIn" carries it.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class FBCallbacks : MonoBehaviour
{
    private static readonly List<Action> pending = new List<Action>();
    private static FBCallbacks runner;

    internal static void Later(Action callback)
    {
        pending.Add(callback);
        if (runner == null)
        {
            GameObject go = new GameObject("FacebookStandIn");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<FBCallbacks>();
        }
    }

    private void Update()
    {
        // One at a time, so a callback that throws leaves the later ones for the next frame.
        for (int due = pending.Count; due > 0 && pending.Count > 0; due--)
        {
            Action callback = pending[0];
            pending.RemoveAt(0);
            callback();
        }
    }

    private void OnDestroy()
    {
        if (runner == this)
            runner = null;
    }
}
