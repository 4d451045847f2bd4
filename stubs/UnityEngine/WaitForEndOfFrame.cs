// Stand-in for Unity (UnityEngine.WaitForEndOfFrame): a coroutine resumes at the end of this frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame()
        {
        }
    }
}
