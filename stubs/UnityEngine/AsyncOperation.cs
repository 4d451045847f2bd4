// Stand-in for Unity (UnityEngine.AsyncOperation): a load that finishes on a later frame; its
// progress rises frame by frame to 1 when done. Yielding it waits until it is done.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float m_progress;
        internal bool done;

        internal AsyncOperation()
        {
        }

        public float progress { get { return m_progress; } }
    }
}
