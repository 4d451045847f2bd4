// Stand-in for Unity (UnityEngine.Caching): the asset-bundle cache, kept in memory for the run:
// what LoadFromCacheOrDownload fetched, by address and version.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Caching.enabled is fixed at true here and cannot be set, unlike Unity, where it has a
    /// setter.
    /// </summary>
    public static class Caching
    {
        static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();

        public static bool enabled { get { return true; } }

        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, int version)
        {
            return cache.ContainsKey(Key(url, version));
        }

        public static bool CleanCache()
        {
            cache.Clear();
            return true;
        }

        internal static bool TryGet(string url, int version, out byte[] bytes)
        {
            return cache.TryGetValue(Key(url, version), out bytes);
        }

        internal static void Put(string url, int version, byte[] bytes)
        {
            cache[Key(url, version)] = bytes;
        }

        static string Key(string url, int version)
        {
            return version + " " + url;
        }
    }
}
