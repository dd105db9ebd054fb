// Stand-in for UnityEngine.AudioSource and AudioClip: playing lasts the clip's length in simulated time; no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private float m_Volume = 1f;
        [SerializeField]
        private bool m_Loop;
        [SerializeField]
        private float m_SpatialBlend;
        private double startTime = -1;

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

        public float spatialBlend
        {
            get { return m_SpatialBlend; }
            set { m_SpatialBlend = value; }
        }

        /// <summary>
        /// Worked out from simulated time alone, and no sound is made: a 2 s clip played at time 10
        /// counts as playing until 12, or forever if looping.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (startTime < 0 || m_Clip == null)
                {
                    return false;
                }
                double now = Engine.Now;
                return now >= startTime && (m_Loop || now < startTime + m_Clip.length);
            }
        }

        public void Play()
        {
            startTime = Engine.Now;
        }

        public void PlayDelayed(float delay)
        {
            startTime = Engine.Now + delay;
        }
    }
}
