// Stand-in for the payline trail renderer (Wellezo.Core.Util.Trail): keeps the points of its line instead of drawing.
// BuildLine lays the whole line through requiredPoints at once; otherwise the trail follows its object, adding its
// position each frame until endEmit. Each point fades lifeTime seconds after it was drawn. Die stops it and destroys
// its GameObject lifeTime seconds later, when the trail would have faded out.
using System.Collections.Generic;
using UnityEngine;

namespace Wellezo.Core.Util
{
    public class Trail : MonoBehaviour
    {
        public struct Point
        {
            public Vector3 position;
            public Quaternion rotation;

            public Point(Vector3 position, Quaternion rotation)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        /// <summary>The points the line must pass through.</summary>
        public Point[] requiredPoints;

        /// <summary>Seconds a drawn point lasts before it fades (the prefab's value unless the caller sets it).</summary>
        public float lifeTime = 1f;

        /// <summary>Set when the object has reached the end of the line: no more points are added.</summary>
        public bool endEmit;

        private List<Point> points = new List<Point>();
        /// <summary>Time.time at which each point was drawn.</summary>
        private List<float> drawn = new List<float>();
        private bool dying;

        /// <summary>The points of the line as drawn so far and not yet faded (for the host and tests).</summary>
        public List<Point> Points
        {
            get { return points; }
        }

        private void Awake()
        {
            // A copy made by Instantiate starts with a line of its own.
            points = new List<Point>();
            drawn = new List<float>();
        }

        public void BuildLine()
        {
            points.Clear();
            drawn.Clear();
            if (requiredPoints != null)
                points.AddRange(requiredPoints);
            while (drawn.Count < points.Count)
                drawn.Add(Time.time);
            endEmit = true;
        }

        public void Die()
        {
            if (dying)
                return;
            dying = true;
            endEmit = true;
            Invoke("Faded", lifeTime);
        }

        private void Update()
        {
            while (drawn.Count > 0 && Time.time - drawn[0] >= lifeTime)
            {
                points.RemoveAt(0);
                drawn.RemoveAt(0);
            }
            if (endEmit)
                return;
            Vector3 at = transform.position;
            if (points.Count > 0)
            {
                Vector3 last = points[points.Count - 1].position;
                if (last.x == at.x && last.y == at.y && last.z == at.z)
                    return;
            }
            points.Add(new Point(at, transform.rotation));
            drawn.Add(Time.time);
        }

        private void Faded()
        {
            Destroy(gameObject);
        }
    }
}
