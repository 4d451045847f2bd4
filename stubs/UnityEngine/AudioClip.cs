// Stand-in for Unity (UnityEngine.AudioClip): a sound with no samples; only its name and length
// (a blank placeholder from Resources.Load is StandIns.Settings.PlaceholderClipLength seconds long).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float m_length;

        internal AudioClip(string name, float length)
        {
            m_name = name;
            m_length = length;
        }

        public float length { get { return m_length; } }
    }
}
