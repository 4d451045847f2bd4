// Stand-in for Unity (UnityEngine.Component): something attached to a GameObject; reaches its
// object, transform and the object's other components.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        /// <summary>Creation order over all components; pending Starts and Updates follow it.</summary>
        internal long seq;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject.transform; } }

        public Camera camera { get { return GetComponent<Camera>(); } }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        internal override string Name
        {
            get { return m_gameObject != null ? m_gameObject.name : m_name; }
            set { if (m_gameObject != null) m_gameObject.Name = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        /// <summary>Whether the component is live: on a non-asset object and not destroyed.</summary>
        internal bool IsLive
        {
            get { return !destroyed && m_gameObject != null && !m_gameObject.asset; }
        }
    }
}
