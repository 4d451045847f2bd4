// Stand-in for Unity (UnityEngine.Resources): Load(path) gives, in this order, the prefab the host
// registered under that path (StandIns.Player.RegisterPrefab), a TextAsset of
// <StandIns.Settings.ResourcesFolder>/<path>.bytes (or .txt), a blank AudioClip for a path under
// "Audio/" (a missing sound); else null, as Unity. Each asset is made
// once and the same object is returned again.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset = StandIns.Player.FindPrefab(path, false);
            if (asset != null)
            {
                return asset;
            }
            if (loaded.TryGetValue(path, out asset))
            {
                return asset;
            }
            string name = Path.GetFileName(path);
            foreach (string ext in new[] { ".bytes", ".txt" })
            {
                string file = Path.Combine(StandIns.Settings.ResourcesFolder, path + ext);
                if (File.Exists(file))
                {
                    asset = new TextAsset(name, File.ReadAllBytes(file));
                    break;
                }
            }
            if (asset == null && path.StartsWith("Audio/", StringComparison.Ordinal))
            {
                asset = new AudioClip(name, StandIns.Settings.PlaceholderClipLength);
            }
            if (asset != null)
            {
                loaded[path] = asset;
            }
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_progress = 1f, done = true };
        }
    }
}
