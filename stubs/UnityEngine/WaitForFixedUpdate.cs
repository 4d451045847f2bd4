// Stand-in for Unity (UnityEngine.WaitForFixedUpdate): a coroutine resumes on the next frame (one
// fixed step a frame here).
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
        public WaitForFixedUpdate()
        {
        }
    }
}
