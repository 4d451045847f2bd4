// Stand-in for Unity (UnityEngine.TouchPhase): a touch's phase.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }
}
