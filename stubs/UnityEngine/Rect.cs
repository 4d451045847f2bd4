// Stand-in for Unity (UnityEngine.Rect): a rectangle by position and size.
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        /// <summary>
        /// Width and height are internal here, public in Unity.
        /// </summary>
        internal float width;
        internal float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
