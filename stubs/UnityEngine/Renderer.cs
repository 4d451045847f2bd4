// Stand-in for Unity (UnityEngine.Renderer): draws nothing; holds its material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        internal Material m_material;

        public Material material
        {
            get
            {
                if (m_material == null)
                {
                    m_material = new Material(name);
                }
                return m_material;
            }
        }
    }
}
