// Stand-in for Unity (UnityEngine.Bounds): an axis-aligned box by centre and size.
namespace UnityEngine
{
    public struct Bounds
    {
        internal Vector3 center;
        Vector3 m_size;

        internal Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            m_size = size;
        }

        public Vector3 size { get { return m_size; } }

        internal Vector3 min { get { return center - m_size * 0.5f; } }
        internal Vector3 max { get { return center + m_size * 0.5f; } }

        /// <summary>Whether the point lies inside the box in x and y (the screen plane).</summary>
        internal bool ContainsXY(float px, float py)
        {
            Vector3 lo = min, hi = max;
            return px >= lo.x && px <= hi.x && py >= lo.y && py <= hi.y;
        }
    }
}
