// Stand-in for Unity (UnityEngine.Behaviour): a component that can be enabled and disabled;
// a MonoBehaviour gets OnEnable/OnDisable when that changes on an active object.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                StandIns.Loop.EnabledChanged(this);
            }
        }
    }
}
