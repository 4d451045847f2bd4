// Stand-in for HOTween 1.x (Holoville.HOTween.LoopType): Restart (the default) replays each loop
// from the start, Yoyo plays every other loop backwards.
namespace Holoville.HOTween
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }
}
