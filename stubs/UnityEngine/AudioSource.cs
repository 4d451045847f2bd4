// Stand-in for Unity (UnityEngine.AudioSource): plays nothing; keeps its clip, volume, loop and
// time, and whether it is playing (until Stop, or the clip's length has passed when not looping).
// As in Unity it plays when its object comes on with a clip set and stops when the object goes off;
// a source on an inactive object does not play.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        internal AudioClip m_clip;
        internal float m_volume = 1f;
        internal bool m_loop;
        internal float m_time;
        internal bool playing;
        internal double playStarted;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = value < 0 ? 0 : value > 1 ? 1 : value; }
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        public float time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        internal bool isPlaying
        {
            get
            {
                if (playing && !m_loop && m_clip != null && Time.time - playStarted >= m_clip.length - m_time)
                {
                    playing = false;
                }
                return playing;
            }
        }

        public void Play()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            playing = true;
            playStarted = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
