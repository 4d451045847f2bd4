// Stand-in for HOTween 1.x (Holoville.HOTween.IHOTweenComponent): what a Sequence accepts (a Tweener or a Sequence).
namespace Holoville.HOTween
{
    public interface IHOTweenComponent
    {
    }
}
