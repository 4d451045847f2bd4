// Stand-in for Unity (UnityEngine.Ray): a ray from a screen point into the scene (Camera.ScreenPointToRay).
namespace UnityEngine
{
    public struct Ray
    {
        internal Vector3 origin;
        internal Vector3 direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }
}
