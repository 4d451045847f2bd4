// Stand-in for Unity (UnityEngine.TransparencySortMode): how a camera sorts transparent objects.
namespace UnityEngine
{
    public enum TransparencySortMode
    {
        Orthographic = 2
    }
}
