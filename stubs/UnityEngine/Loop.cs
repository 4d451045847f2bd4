// Stand-in for Unity (the engine's player loop, not part of Unity's API): the live objects, their
// lifecycle messages, coroutines, Invoke, SendMessage, Destroy, scene loads, downloads and input,
// on a virtual clock that StandIns.Player.Frame steps. One frame: input and downloads, pending
// Starts (in creation order), Update, LateUpdate, coroutines and Invokes, then the end of the
// frame: OnGUI, WaitForEndOfFrame, Destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIns
{
    /// <summary>
    /// Runs the game's scripts on a frame counter and a clock, keeping every list it needs (live
    /// components and objects, pending Starts, waiting coroutines, Invokes, queued destroys, scene
    /// loads) in static fields shared by all scripts. Components made while a prefab is built stay
    /// off these lists. Those made during a build wait in one list and get Awake and OnEnable
    /// together, in the order they were attached, once the outermost build closes. A queued destroy
    /// is carried out at the end of the frame, and destroyed entries leave the live lists only
    /// then, so lookups skip them meanwhile by their destroyed flag.
    /// </summary>
    internal static class Loop
    {
        internal static double time;
        internal static float deltaTime;
        internal static long frame;
        internal static readonly InputState input = new InputState();

        static long nextSeq;
        static readonly List<Component> live = new List<Component>();
        static readonly List<GameObject> liveObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static bool compact;

        static int assetDepth;
        static int buildDepth;
        static List<Component> toAwaken = new List<Component>();

        static List<Coroutine> waiting = new List<Coroutine>();
        static List<Coroutine> endOfFrame = new List<Coroutine>();
        static List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<WWW> downloads = new List<WWW>();

        internal static readonly List<string> sceneNames = new List<string>();
        internal static readonly List<Action> sceneBuilds = new List<Action>();
        internal static int loadedLevel = -1;
        static int pendingLoad = -1;
        static readonly List<AsyncLoad> asyncLoads = new List<AsyncLoad>();

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal long frame;
        }

        sealed class AsyncLoad
        {
            internal AsyncOperation op;
            internal int index;
            internal bool additive;
        }

        internal static bool BuildingAsset { get { return assetDepth > 0; } }

        // ---- objects ----

        internal static void Created(GameObject go)
        {
            if (!go.asset)
            {
                liveObjects.Add(go);
            }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            c.seq = nextSeq++;
            go.components.Add(c);
            if (!go.asset)
            {
                live.Add(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    pendingStart.Add(mb);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            Attach(go, c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !go.asset)
            {
                if (buildDepth > 0)
                {
                    toAwaken.Add(mb);
                }
                else if (go.activeInHierarchy)
                {
                    AwakeAndEnable(mb);
                }
            }
            return c;
        }

        /// <summary>Objects made inside are prefab assets (not live).</summary>
        internal static void BeginAsset()
        {
            assetDepth++;
        }

        internal static void EndAsset()
        {
            assetDepth--;
        }

        /// <summary>Live objects made inside get Awake/OnEnable only when the outermost build ends,
        /// as a scene's or a copy's objects do once all are made and their fields set.</summary>
        internal static void BeginBuild()
        {
            buildDepth++;
        }

        internal static void EndBuild()
        {
            if (--buildDepth > 0)
            {
                return;
            }
            List<Component> list = toAwaken;
            toAwaken = new List<Component>();
            list.Sort((a, b) => a.seq.CompareTo(b.seq));
            foreach (Component c in list)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.awoken && mb.IsLive && mb.gameObject.activeInHierarchy)
                {
                    AwakeAndEnable(mb);
                }
            }
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.awoken)
            {
                return;
            }
            mb.awoken = true;
            Messages m = Messages.For(mb);
            Messages.Call(mb, m.Awake, null);
            if (mb.m_enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Messages.Call(mb, m.OnEnable, null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.IsLive || !mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            Messages m = Messages.For(mb);
            Messages.Call(mb, mb.m_enabled ? m.OnEnable : m.OnDisable, null);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_activeSelf == value)
            {
                return;
            }
            bool before = go.activeInHierarchy;
            go.m_activeSelf = value;
            if (go.asset || go.destroyed || before == go.activeInHierarchy)
            {
                return;
            }
            if (value)
            {
                Activated(go);
            }
            else
            {
                Deactivated(go);
            }
        }

        /// <summary>The object and its descendants that are active in the hierarchy, parents first.</summary>
        static List<GameObject> ActiveSubtree(GameObject go, List<GameObject> into)
        {
            if (go.m_activeSelf)
            {
                into.Add(go);
                foreach (Transform child in go.m_transform.children)
                {
                    ActiveSubtree(child.m_gameObject, into);
                }
            }
            return into;
        }

        static List<GameObject> Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_transform.children)
            {
                Subtree(child.m_gameObject, into);
            }
            return into;
        }

        static void Activated(GameObject go)
        {
            foreach (GameObject o in ActiveSubtree(go, new List<GameObject>()))
            {
                foreach (Component c in o.components.ToArray())
                {
                    // an audio source plays its clip when its object comes on (Unity's play on awake)
                    AudioSource audio = c as AudioSource;
                    if (audio != null && audio.m_clip != null && o.activeInHierarchy)
                    {
                        audio.Play();
                    }
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed || !o.activeInHierarchy)
                    {
                        continue;
                    }
                    if (!mb.awoken)
                    {
                        if (buildDepth == 0)
                        {
                            AwakeAndEnable(mb);
                        }
                        else if (!toAwaken.Contains(mb))
                        {
                            toAwaken.Add(mb);
                        }
                    }
                    else if (mb.m_enabled)
                    {
                        Messages.Call(mb, Messages.For(mb).OnEnable, null);
                    }
                }
            }
        }

        static void Deactivated(GameObject go)
        {
            // go is already inactive; its subtree below was active through it
            List<GameObject> objs = new List<GameObject>();
            objs.Add(go);
            foreach (Transform child in go.m_transform.children)
            {
                ActiveSubtree(child.m_gameObject, objs);
            }
            foreach (GameObject o in objs)
            {
                foreach (Component c in o.components.ToArray())
                {
                    // and stops when it goes off
                    AudioSource audio = c as AudioSource;
                    if (audio != null)
                    {
                        audio.Stop();
                    }
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed)
                    {
                        continue;
                    }
                    if (mb.awoken && mb.m_enabled)
                    {
                        Messages.Call(mb, Messages.For(mb).OnDisable, null);
                    }
                    StopAllCoroutines(mb);
                }
            }
        }

        internal static void SetParent(Transform t, Transform parent)
        {
            if (t.m_parent == parent)
            {
                return;
            }
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            GameObject go = t.gameObject;
            bool before = go.activeInHierarchy;
            if (t.m_parent != null)
            {
                t.m_parent.children.Remove(t);
            }
            t.m_parent = parent;
            if (parent != null)
            {
                parent.children.Add(t);
                Vector3 ps = parent.lossyScale;
                t.m_localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            else
            {
                t.m_localScale = scale;
            }
            t.position = position;
            t.rotation = rotation;
            bool after = go.activeInHierarchy;
            if (!go.asset && !go.destroyed && before != after)
            {
                if (after)
                {
                    Activated(go);
                }
                else
                {
                    // as if go were deactivated: it and its active descendants
                    foreach (GameObject o in ActiveSubtree(go, new List<GameObject>()))
                    {
                        foreach (Component c in o.components.ToArray())
                        {
                            MonoBehaviour mb = c as MonoBehaviour;
                            if (mb != null && !mb.destroyed)
                            {
                                if (mb.awoken && mb.m_enabled)
                                {
                                    Messages.Call(mb, Messages.For(mb).OnDisable, null);
                                }
                                StopAllCoroutines(mb);
                            }
                        }
                    }
                }
            }
        }

        internal static void Keep(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.keep = true;
            }
        }

        /// <summary>Live objects of the type on active objects, in creation order.</summary>
        internal static List<Object> FindLive(Type type, bool first)
        {
            List<Object> found = new List<Object>();
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in liveObjects)
                {
                    if (!go.destroyed && go.activeInHierarchy)
                    {
                        found.Add(go);
                        if (first)
                        {
                            return found;
                        }
                    }
                }
                if (type == typeof(GameObject))
                {
                    return found;
                }
            }
            foreach (Component c in live)
            {
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
                {
                    found.Add(c);
                    if (first)
                    {
                        return found;
                    }
                }
            }
            return found;
        }

        internal static Component[] LiveComponents()
        {
            return live.ToArray();
        }

        internal static List<GameObject> LiveRoots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in liveObjects)
            {
                if (!go.destroyed && go.m_transform.m_parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        /// <summary>Registers a copy's component as live (its Awake comes at EndBuild).</summary>
        internal static void RegisterCopy(GameObject go, Component c)
        {
            Attach(go, c);
            if (c is MonoBehaviour && !go.asset)
            {
                toAwaken.Add(c);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (go != null && go.asset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                bool active = c.gameObject.activeInHierarchy;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.awoken && mb.m_enabled && active)
                    {
                        Messages.Call(mb, Messages.For(mb).OnDisable, null);
                    }
                    if (mb.awoken)
                    {
                        Messages.Call(mb, Messages.For(mb).OnDestroy, null);
                    }
                    StopAllCoroutines(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                compact = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> objs = Subtree(go, new List<GameObject>());
            foreach (GameObject o in objs)
            {
                bool active = o.activeInHierarchy;
                foreach (Component c in o.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.awoken && mb.m_enabled && active)
                    {
                        Messages.Call(mb, Messages.For(mb).OnDisable, null);
                    }
                }
            }
            foreach (GameObject o in objs)
            {
                foreach (Component c in o.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.awoken)
                    {
                        Messages.Call(mb, Messages.For(mb).OnDestroy, null);
                    }
                }
            }
            foreach (GameObject o in objs)
            {
                foreach (Component c in o.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StopAllCoroutines(mb);
                    }
                    c.destroyed = true;
                }
                o.destroyed = true;
            }
            if (go.m_transform.m_parent != null)
            {
                go.m_transform.m_parent.children.Remove(go.m_transform);
            }
            compact = true;
        }

        // ---- coroutines, Invoke, SendMessage ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!mb.IsLive || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine, methodName);
            mb.coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value, bool withValue)
        {
            MethodInfo m = Messages.Find(mb.GetType(), methodName, withValue ? 1 : 0) ?? Messages.Find(mb.GetType(), methodName, -1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = Messages.Call(mb, m, value) as IEnumerator;
            return routine == null ? null : StartCoroutine(mb, routine, methodName);
        }

        internal static void StopCoroutines(MonoBehaviour mb, string methodName)
        {
            foreach (Coroutine co in mb.coroutines.ToArray())
            {
                if (co.methodName == methodName)
                {
                    co.stopped = true;
                    mb.coroutines.Remove(co);
                }
            }
        }

        static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.coroutines)
            {
                co.stopped = true;
            }
            mb.coroutines.Clear();
        }

        /// <summary>Runs the routine up to its next yield and files it by what it waits for.</summary>
        static void Step(Coroutine co)
        {
            while (!co.stopped)
            {
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Player.LogException(e);
                    more = false;
                }
                if (co.stopped)
                {
                    return;
                }
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object y = co.routine.Current;
                co.waitFrame = frame;
                co.waitOn = y;
                if (y is Coroutine)
                {
                    Coroutine other = (Coroutine)y;
                    if (other.done)
                    {
                        continue;
                    }
                    co.waitKind = 4;
                    if (other.waiters == null)
                    {
                        other.waiters = new List<Coroutine>();
                    }
                    other.waiters.Add(co);
                    return;
                }
                if (y is IEnumerator)
                {
                    Coroutine child = StartCoroutine(co.owner, (IEnumerator)y, null);
                    if (child == null || child.done)
                    {
                        continue;
                    }
                    co.waitKind = 4;
                    if (child.waiters == null)
                    {
                        child.waiters = new List<Coroutine>();
                    }
                    child.waiters.Add(co);
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.waitKind = 3;
                    endOfFrame.Add(co);
                    return;
                }
                if (y is WaitForSeconds)
                {
                    co.waitKind = 1;
                    co.waitUntil = time + ((WaitForSeconds)y).seconds;
                }
                else if (y is WWW || y is AsyncOperation || y is IYieldUntil)
                {
                    co.waitKind = 2;
                }
                else
                {
                    co.waitKind = 0;
                }
                waiting.Add(co);
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines.Remove(co);
            if (co.waiters != null)
            {
                foreach (Coroutine w in co.waiters)
                {
                    if (!w.stopped)
                    {
                        Step(w);
                    }
                }
                co.waiters = null;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitKind)
            {
                case 0:
                    return frame > co.waitFrame;
                case 1:
                    return frame > co.waitFrame && time + 1e-5 >= co.waitUntil;
                case 2:
                    WWW www = co.waitOn as WWW;
                    if (www != null)
                    {
                        return www.done;
                    }
                    AsyncOperation op = co.waitOn as AsyncOperation;
                    if (op != null)
                    {
                        return op.done;
                    }
                    return ((IYieldUntil)co.waitOn).Done;
            }
            return false;
        }

        static void RunCoroutines()
        {
            List<Coroutine> list = waiting;
            waiting = new List<Coroutine>();
            List<Coroutine> kept = new List<Coroutine>();
            foreach (Coroutine co in list)
            {
                if (co.stopped)
                {
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(co);
                }
                catch (Exception e)
                {
                    Player.LogException(e);
                    ready = true;
                }
                if (ready)
                {
                    Step(co);
                }
                else
                {
                    kept.Add(co);
                }
            }
            kept.AddRange(waiting);
            waiting = kept;
        }

        internal static void Invoke(MonoBehaviour mb, string methodName, float delay)
        {
            invokes.Add(new Invocation { owner = mb, method = methodName, due = time + delay, frame = frame });
        }

        static void RunInvokes()
        {
            List<Invocation> list = invokes;
            invokes = new List<Invocation>();
            List<Invocation> kept = new List<Invocation>();
            foreach (Invocation inv in list)
            {
                if (inv.owner.destroyed)
                {
                    continue;
                }
                if (frame > inv.frame && time + 1e-5 >= inv.due)
                {
                    MethodInfo m = Messages.Find(inv.owner.GetType(), inv.method, 0);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                    }
                    else
                    {
                        Messages.Call(inv.owner, m, null);
                    }
                }
                else
                {
                    kept.Add(inv);
                }
            }
            kept.AddRange(invokes);
            invokes = kept;
        }

        internal static void SendMessage(GameObject go, string methodName, object value, bool withValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed)
                    {
                        continue;
                    }
                    MethodInfo m = Messages.FindMessage(mb.GetType(), methodName, withValue);
                    if (m != null)
                    {
                        received = true;
                        Messages.Call(mb, m, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- scenes ----

        internal static int SceneIndex(string name)
        {
            return sceneNames.IndexOf(name);
        }

        internal static void RequestLoad(int index, bool additive, AsyncOperation op)
        {
            if (index < 0 || index >= sceneNames.Count)
            {
                Debug.LogError("Level (" + index + ") couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (op == null)
            {
                pendingLoad = index;
            }
            else
            {
                asyncLoads.Add(new AsyncLoad { op = op, index = index, additive = additive });
            }
        }

        /// <summary>Destroys every live object not kept (unless additive) and builds the scene.</summary>
        internal static void LoadNow(int index, bool additive)
        {
            if (!additive)
            {
                ProcessDestroyQueue();
                foreach (GameObject root in LiveRoots())
                {
                    if (root.keep || root.destroyed)
                    {
                        continue;
                    }
                    foreach (GameObject o in Subtree(root, new List<GameObject>()))
                    {
                        if (o.keep && o != root)
                        {
                            SetParent(o.m_transform, null);
                        }
                    }
                    DestroyGameObject(root);
                }
                loadedLevel = index;
            }
            BeginBuild();
            try
            {
                sceneBuilds[index]();
            }
            catch (Exception e)
            {
                Player.LogException(e);
            }
            finally
            {
                EndBuild();
            }
        }

        // ---- downloads ----

        internal static void StartDownload(WWW www)
        {
            www.startFrame = frame;
            downloads.Add(www);
        }

        // ---- the frame ----

        internal static void Frame()
        {
            frame++;
            // Every frame advances game time by exactly Settings.FrameStep, unlike Unity, where
            // deltaTime is the measured time since the last frame and varies. Because of this,
            // timed waits and Invokes land on predictable frames.
            deltaTime = Settings.FrameStep;
            time += deltaTime;
            input.BeginFrame();

            foreach (WWW www in downloads.ToArray())
            {
                // A download takes no network time here, unlike Unity, whose progress and
                // completion follow the real transfer. It reports progress 0.5 until it completes
                // on the second frame after it was started. For example, one started on frame 10
                // reads 0.5 on frame 11 and completes during frame 12.
                if (frame - www.startFrame >= 2)
                {
                    downloads.Remove(www);
                    www.Complete();
                }
                else
                {
                    www.m_progress = 0.5f;
                }
            }
            foreach (AsyncLoad load in asyncLoads)
            {
                // Async loads gain 0.3 per frame, capped at 0.9, whatever the scene holds, unlike
                // Unity, where progress reflects the real loading work. Starting from 0, progress
                // reads 0.3, then 0.6, then 0.9 on the third frame, and the scene is built at the
                // end of that frame.
                load.op.m_progress = Math.Min(0.9f, load.op.m_progress + 0.3f);
            }

            RunStarts();

            // This frame calls no FixedUpdate, unlike Unity's loop, which runs FixedUpdate and
            // physics on their own fixed timestep alongside Update.
            foreach (Component c in live.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && Runs(mb))
                {
                    CallFast(mb, Messages.For(mb).Update, ref mb.update);
                }
            }
            foreach (Component c in live.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && Runs(mb))
                {
                    CallFast(mb, Messages.For(mb).LateUpdate, ref mb.lateUpdate);
                }
            }

            RunCoroutines();
            RunInvokes();

            // end of frame
            foreach (Component c in live.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && Runs(mb))
                {
                    // OnGUI is called exactly once per frame, with no event, unlike Unity, which
                    // calls it once for each GUI event, so at least a layout pass and a repaint
                    // pass every frame.
                    CallFast(mb, Messages.For(mb).OnGUI, ref mb.onGUI);
                }
            }
            List<Coroutine> eof = endOfFrame;
            endOfFrame = new List<Coroutine>();
            foreach (Coroutine co in eof)
            {
                if (!co.stopped)
                {
                    Step(co);
                }
            }
            ProcessDestroyQueue();
            if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                LoadNow(index, false);
                ProcessDestroyQueue();
            }
            foreach (AsyncLoad load in asyncLoads.ToArray())
            {
                if (load.op.m_progress >= 0.9f)
                {
                    asyncLoads.Remove(load);
                    LoadNow(load.index, load.additive);
                    load.op.m_progress = 1f;
                    load.op.done = true;
                    ProcessDestroyQueue();
                }
            }
            if (compact)
            {
                compact = false;
                live.RemoveAll(c => c.destroyed);
                liveObjects.RemoveAll(go => go.destroyed);
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.started && mb.m_enabled && mb.gameObject.activeInHierarchy;
        }

        static void CallFast(MonoBehaviour mb, MethodInfo m, ref Action cached)
        {
            if (m == null)
            {
                return;
            }
            if (cached == null)
            {
                if (m.ReturnType != typeof(void))
                {
                    Messages.Call(mb, m, null);
                    return;
                }
                cached = (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
            }
            try
            {
                cached();
            }
            catch (Exception e)
            {
                Player.LogException(e);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool ran = false;
                foreach (MonoBehaviour mb in pendingStart.ToArray())
                {
                    if (mb.destroyed || mb.started || !mb.awoken || !mb.m_enabled || !mb.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    mb.started = true;
                    ran = true;
                    object result = Messages.Call(mb, Messages.For(mb).Start, null);
                    IEnumerator routine = result as IEnumerator;
                    if (routine != null && !mb.destroyed)
                    {
                        StartCoroutine(mb, routine, null);
                    }
                }
                pendingStart.RemoveAll(mb => mb.started || mb.destroyed);
                if (!ran)
                {
                    break;
                }
            }
        }

        /// <summary>Sends a message with no receiver check to every awoken script on an active object.</summary>
        internal static void Broadcast(Func<Messages, MethodInfo> pick, object value)
        {
            foreach (Component c in live.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
                {
                    MethodInfo m = pick(Messages.For(mb));
                    if (m != null)
                    {
                        Messages.Call(mb, m, value);
                    }
                }
            }
        }
    }
}
