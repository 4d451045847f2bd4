// Stand-in for Unity (UnityEngine.TextAsset): a file under the resources folder, as bytes.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            m_name = name;
            m_bytes = bytes;
        }

        public byte[] bytes { get { return m_bytes; } }
    }
}
