// Stand-in for Unity (UnityEngine.AnimationCurve): only named as a parameter type (PlugDouble); holds nothing.
namespace UnityEngine
{
    public class AnimationCurve
    {
    }
}
