// Stand-in for Unity (UnityEngine.AssetBundle): a downloaded bundle whose assets resolve through
// the host's prefab registry (StandIns.Player.RegisterPrefab): an asset name finds the prefab
// registered under that path or under a path ending in "/" + name; the main asset is the one named
// like the bundle's file (without extension).
using System;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal bool unloaded;

        internal AssetBundle(string name)
        {
            m_name = name;
        }

        public Object mainAsset { get { return Load(name, typeof(Object)); } }

        public Object Load(string name, Type type)
        {
            if (unloaded)
            {
                return null;
            }
            Object asset = StandIns.Player.FindPrefab(name, true);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
        }
    }
}
