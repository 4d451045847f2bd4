// Stand-in for Unity (UnityEngine.RaycastHit): what Physics.Raycast hit and where.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_collider;
        internal Vector3 m_point;

        public Collider collider { get { return m_collider; } }
        public Vector3 point { get { return m_point; } }
    }
}
