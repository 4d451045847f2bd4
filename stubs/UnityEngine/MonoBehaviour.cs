// Stand-in for Unity (UnityEngine.MonoBehaviour): the base of the game's scripts. The player loop
// (StandIns.Loop) finds their Awake/OnEnable/Start/Update/LateUpdate/OnGUI/OnDisable/OnDestroy/
// OnApplicationPause/OnApplicationQuit by reflection (private ones too) and calls them as Unity
// does; coroutines, Invoke and SendMessage run on its virtual clock.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal StandIns.Messages messages;
        internal System.Action update, lateUpdate, onGUI;

        public void Invoke(string methodName, float time)
        {
            StandIns.Loop.Invoke(this, methodName, time);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StandIns.Loop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StandIns.Loop.StartCoroutine(this, methodName, null, false);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StandIns.Loop.StartCoroutine(this, methodName, value, true);
        }

        public void StopCoroutine(string methodName)
        {
            StandIns.Loop.StopCoroutines(this, methodName);
        }
    }
}
