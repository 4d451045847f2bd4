// Stand-in for Unity (UnityEngine.Material): data only; keeps the shader set on it.
namespace UnityEngine
{
    public class Material : Object
    {
        internal Shader m_shader;

        internal Material(string name)
        {
            m_name = name;
        }

        public Shader shader { set { m_shader = value; } }
    }
}
