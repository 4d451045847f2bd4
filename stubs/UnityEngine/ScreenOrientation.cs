// Stand-in for Unity (UnityEngine.ScreenOrientation): the screen orientation asked for.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        LandscapeLeft = 3,
        AutoRotation = 5
    }
}
