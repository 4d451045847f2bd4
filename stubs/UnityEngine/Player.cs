// Stand-in for Unity (host-facing side, not part of Unity): what the host and tests call to drive
// the engine stand-in - register scenes and prefabs, build objects, step frames on the virtual
// clock, feed touches and keys, resume or quit the app, and read what the game opened or asked for.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIns
{
    public static class Player
    {
        static readonly Dictionary<string, Func<GameObject>> prefabBuilds = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>Whether log lines are also written to standard error (default true).</summary>
        public static bool EchoLog = true;

        /// <summary>Every address given to Application.OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Set when the game called Application.Quit.</summary>
        public static bool QuitRequested;

        // ---- scenes and prefabs ----

        /// <summary>Adds a scene; its build index is the number registered before it (the first is 0).
        /// Loading it (Application.LoadLevel, or LoadScene) runs build, which makes the scene's objects:
        /// their Awake/OnEnable come after build returns, as for a scene's objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Loop.sceneNames.Add(name);
            Loop.sceneBuilds.Add(build);
        }

        /// <summary>Adds a prefab under a path (as under Resources, e.g. "SlotBundles/Mayan"). It is
        /// built once, on first use, as an asset (not live); Resources.Load(path) returns its root, an
        /// asset bundle finds it by its last path part.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilds[path] = build;
            prefabs.Remove(path);
        }

        /// <summary>Builds an asset now (not live: no messages, not found): for a prefab that a scene's
        /// field refers to. Returns what build returns.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            Loop.BeginAsset();
            try
            {
                return build();
            }
            finally
            {
                Loop.EndAsset();
            }
        }

        /// <summary>Loads the scene now (as at the end of a frame): destroys what is not kept, builds it.</summary>
        public static void LoadScene(string name)
        {
            int index = Loop.SceneIndex(name);
            if (index < 0)
            {
                throw new ArgumentException("No scene registered as " + name);
            }
            Loop.LoadNow(index, false);
        }

        /// <summary>The name of the scene last loaded (null before any).</summary>
        public static string LoadedScene
        {
            get { return Loop.loadedLevel >= 0 ? Loop.sceneNames[Loop.loadedLevel] : null; }
        }

        /// <summary>The registered prefab of that path; byName: else one whose path ends in "/" + name.</summary>
        internal static Object FindPrefab(string pathOrName, bool byName)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(pathOrName, out prefab))
            {
                return prefab;
            }
            string path = null;
            if (prefabBuilds.ContainsKey(pathOrName))
            {
                path = pathOrName;
            }
            else if (byName)
            {
                foreach (string key in prefabBuilds.Keys)
                {
                    if (key.EndsWith("/" + pathOrName, StringComparison.Ordinal))
                    {
                        path = key;
                        break;
                    }
                }
            }
            if (path == null)
            {
                return null;
            }
            if (!prefabs.TryGetValue(path, out prefab))
            {
                prefab = Prefab(prefabBuilds[path]);
                prefabs[path] = prefab;
            }
            return prefab;
        }

        // ---- frames ----

        /// <summary>Runs one frame: advances Time.time by Settings.FrameStep, then input, downloads,
        /// pending Starts, Update, LateUpdate, coroutines, Invokes, OnGUI, WaitForEndOfFrame,
        /// Destroy and scene loads.</summary>
        public static void Frame()
        {
            Loop.Frame();
        }

        /// <summary>Runs frames until at least that much game time has passed (at least one frame).</summary>
        public static void Run(float seconds)
        {
            double end = Loop.time + seconds - 1e-6;
            do
            {
                Loop.Frame();
            }
            while (Loop.time < end);
        }

        // ---- input ----

        /// <summary>A finger goes down at the screen pixel (origin bottom left): Began on the next frame.</summary>
        public static void TouchDown(float x, float y)
        {
            Loop.input.Down(x, y);
        }

        /// <summary>The held finger moves to the pixel (seen on the next frames, phase Moved).</summary>
        public static void TouchMove(float x, float y)
        {
            Loop.input.Move(x, y);
        }

        /// <summary>The finger lifts where it is: Ended on the next frame.</summary>
        public static void TouchUp()
        {
            Loop.input.Up();
        }

        /// <summary>A touch drag from (x0, y0) to (x1, y1) over that much game time; runs the frames
        /// (Began, Moved along the line, Ended at the end point).</summary>
        public static void Drag(float x0, float y0, float x1, float y1, float seconds)
        {
            TouchDown(x0, y0);
            Frame();
            int steps = Math.Max(1, (int)Math.Round(seconds / Settings.FrameStep));
            for (int i = 1; i <= steps; i++)
            {
                float t = (float)i / steps;
                TouchMove(x0 + (x1 - x0) * t, y0 + (y1 - y0) * t);
                Frame();
            }
            TouchUp();
            Frame();
        }

        /// <summary>The key is down (Input.GetKeyDown) during exactly the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Loop.input.Key(key);
        }

        // ---- the application ----

        /// <summary>Sends OnApplicationPause(paused) to every script on an active object: true when
        /// the app goes to the background, false when it comes back.</summary>
        public static void ApplicationPause(bool paused)
        {
            Loop.Broadcast(m => m.OnApplicationPause, paused);
        }

        /// <summary>Sends OnApplicationQuit to every script on an active object (the host is quitting), then
        /// destroys every object as Unity does on quit (OnDisable, OnDestroy).</summary>
        public static void ApplicationQuit()
        {
            Loop.Broadcast(m => m.OnApplicationQuit, null);
            foreach (GameObject root in Loop.LiveRoots())
            {
                Loop.DestroyNow(root);
            }
        }

        /// <summary>Reseeds UnityEngine.Random.</summary>
        public static void SeedRandom(int seed)
        {
            UnityEngine.Random.generator = new System.Random(seed);
        }

        // ---- objects ----

        /// <summary>The live root objects, in creation order (walk them with transform.childCount/GetChild).</summary>
        public static List<GameObject> Roots()
        {
            return Loop.LiveRoots();
        }

        /// <summary>The live objects of that name (active or not), in creation order.</summary>
        public static List<GameObject> FindAll(string name)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in Loop.LiveRoots())
            {
                Collect(root, name, found);
            }
            return found;
        }

        static void Collect(GameObject go, string name, List<GameObject> found)
        {
            if (go.name == name)
            {
                found.Add(go);
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, name, found);
            }
        }

        /// <summary>The object's path from its root, names joined by "/".</summary>
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.gameObject.name + "/" + path;
            }
            return path;
        }

        /// <summary>Sets the object's layer (e.g. 8 for the colliders that start a reel drag).</summary>
        public static void SetLayer(GameObject go, int layer)
        {
            go.m_layer = layer;
        }

        /// <summary>Gives a collider its box, centre and size in its transform's local space.</summary>
        public static void SetCollider(Collider collider, Vector3 center, Vector3 size)
        {
            collider.center = center;
            collider.size = size;
        }

        /// <summary>The object's audio sources that are playing a clip now.</summary>
        public static List<AudioSource> Playing(GameObject go)
        {
            List<AudioSource> playing = new List<AudioSource>();
            foreach (Component c in go.components)
            {
                AudioSource source = c as AudioSource;
                if (source != null && source.isPlaying && source.m_clip != null)
                {
                    playing.Add(source);
                }
            }
            return playing;
        }

        // ---- log ----

        internal static void WriteLog(string line)
        {
            if (EchoLog)
            {
                Console.Error.WriteLine(line);
            }
        }

        internal static void LogException(Exception e)
        {
            WriteLog("Exception: " + e);
        }
    }
}
