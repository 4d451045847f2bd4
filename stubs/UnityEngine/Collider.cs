// Stand-in for Unity (UnityEngine.Collider): a box that Physics.Raycast can hit. Its centre and size
// are local to its transform (the host or tk2d sets them, StandIns.Player.SetCollider); bounds are
// in world space.
namespace UnityEngine
{
    public class Collider : Component
    {
        internal Vector3 center;
        internal Vector3 size;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center),
                                  new Vector3(System.Math.Abs(s.x * size.x), System.Math.Abs(s.y * size.y), System.Math.Abs(s.z * size.z)));
            }
        }
    }
}
