// Stand-in for Unity (UnityEngine.Camera): no rendering. ScreenPointToRay maps a screen pixel to a
// ray straight into the scene (+z) at the camera's position plus (pixel - screen centre), one world
// unit per pixel.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal RenderTexture m_targetTexture;
        internal TransparencySortMode m_transparencySortMode;
        internal int renders;

        public RenderTexture targetTexture
        {
            get { return m_targetTexture; }
            set { m_targetTexture = value; }
        }

        public TransparencySortMode transparencySortMode { set { m_transparencySortMode = value; } }

        public void Render()
        {
            renders++;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Ray(new Vector3(c.x + (position.x - Screen.width * 0.5f),
                                       c.y + (position.y - Screen.height * 0.5f), c.z),
                           new Vector3(0, 0, 1));
        }
    }
}
