// Part of the plain Unity engine stand-in: AudioSource and AudioClip (silent; a non-looping clip stops playing after its length in real time).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float _Length;

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        public float length
        {
            get { return _Length; }
        }
    }

    /// <summary>
    /// Only clip, volume, loop and mute are kept; Unity's pitch, time, pause and spatial settings
    /// have no counterpart here.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [System.NonSerialized] private bool _Playing;
        [System.NonSerialized] private float _StartTime;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!_Playing || m_Clip == null) return false;
                if (!m_Loop && Time.realtimeSinceStartup - _StartTime >= m_Clip.length) _Playing = false;
                return _Playing;
            }
        }

        public void Play()
        {
            _Playing = m_Clip != null;
            _StartTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            _Playing = false;
        }
    }
}
