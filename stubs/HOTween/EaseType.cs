// Stand-in for HOTween 1.x (Holoville.HOTween.EaseType): the eases the game asks for.
// A tween without Ease(...) uses EaseOutQuad.
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInSine,
        EaseOutSine,
        EaseOutQuad,
        EaseOutCubic,
        EaseOutBack,
        EaseOutElastic,
        EaseOutBounce
    }
}
