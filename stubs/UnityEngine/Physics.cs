// Stand-in for Unity (UnityEngine.Physics): a ray straight into the screen hits the nearest (lowest
// z) live collider on an active object whose bounds contain the ray's x and y.
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Collider best = null;
            float bestZ = 0;
            foreach (Component c in StandIns.Loop.LiveComponents())
            {
                Collider col = c as Collider;
                if (col == null || !col.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Bounds b = col.bounds;
                if (!b.ContainsXY(ray.origin.x, ray.origin.y) || b.max.z < ray.origin.z)
                {
                    continue;
                }
                float z = b.min.z < ray.origin.z ? ray.origin.z : b.min.z;
                if (z - ray.origin.z > distance)
                {
                    continue;
                }
                if (best == null || z < bestZ)
                {
                    best = col;
                    bestZ = z;
                }
            }
            if (best == null)
            {
                return false;
            }
            hitInfo.m_collider = best;
            hitInfo.m_point = new Vector3(ray.origin.x, ray.origin.y, bestZ);
            return true;
        }
    }
}
