// Stand-in for Unity (UnityEngine.Texture2D): a texture that keeps its size and the pixels set on
// it. One made from downloaded bytes (WWW.texture) takes its size from a PNG or JPEG header, else
// 8x8 as Unity's "missing" image; a blank placeholder (Resources.Load with no file) is 1x1.
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        internal Color[] pixels;
        internal bool applied;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height)
            {
                pixels[y * m_width + x] = color;
            }
        }

        public void Apply()
        {
            applied = true;
        }

        /// <summary>A texture of the size the image bytes declare (PNG or JPEG), else 8x8.</summary>
        internal static Texture2D FromImageBytes(byte[] b)
        {
            int w = 8, h = 8;
            if (b != null && b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            }
            else if (b != null && b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length && b[i] == 0xFF)
                {
                    int marker = b[i + 1];
                    int len = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (b[i + 5] << 8) | b[i + 6];
                        w = (b[i + 7] << 8) | b[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            return new Texture2D(w, h);
        }
    }
}
