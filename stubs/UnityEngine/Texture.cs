// Stand-in for Unity (UnityEngine.Texture): an image's size (no pixels are drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }
    }
}
