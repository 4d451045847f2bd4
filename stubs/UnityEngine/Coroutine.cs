// Stand-in for Unity (UnityEngine.Coroutine): a running coroutine (what StartCoroutine returns);
// yielding it waits until it has finished. The player loop (StandIns.Loop) steps it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal bool stopped;

        /// <summary>What it waits for: 0 next frame, 1 game time, 2 a completion, 3 end of frame, 4 another coroutine.</summary>
        internal int waitKind;
        internal long waitFrame;
        internal double waitUntil;
        internal object waitOn;
        internal List<Coroutine> waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }
}
