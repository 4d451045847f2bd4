// Stand-in for Unity (UnityEngine.GUI): immediate-mode drawing; nothing is drawn, the colour is kept.
namespace UnityEngine
{
    public static class GUI
    {
        static Color m_color = Color.white;

        public static Color color { set { m_color = value; } }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
