// Stand-in for Unity (UnityEngine.Transform): position, rotation and scale relative to the parent;
// world values are composed through the parents (point = parent.position + parent.rotation *
// (parent scale * local point)). Setting parent keeps the world position and rotation, as Unity 4.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : Quaternion.Mul(m_parent.rotation, m_localRotation); }
            set { m_localRotation = m_parent == null ? value : Quaternion.Mul(Quaternion.Inverse(m_parent.rotation), value); }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { StandIns.Loop.SetParent(this, value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            // An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException here,
            // unlike Unity, which throws a UnityException ("Transform child out of bounds").
            return children[index];
        }

        /// <summary>Rotates by angle degrees about the axis in local space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            axis.Normalize();
            m_localRotation = Quaternion.Mul(m_localRotation, Quaternion.AngleAxis(angle, axis.x, axis.y, axis.z));
        }

        /// <summary>The product of the local scales up the hierarchy.</summary>
        internal Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            return position + Quaternion.Rotate(rotation, Vector3.Scale(lossyScale, p));
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Rotate(Quaternion.Inverse(rotation), p - position);
            Vector3 s = lossyScale;
            return new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }
    }
}
