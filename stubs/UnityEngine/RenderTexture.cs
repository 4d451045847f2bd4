// Stand-in for Unity (UnityEngine.RenderTexture): a render target of a size (nothing is rendered).
namespace UnityEngine
{
    public sealed class RenderTexture : Texture
    {
        RenderTexture(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height);
        }
    }
}
