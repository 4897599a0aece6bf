/*
 * Stand-ins for Unity's audio. Nothing is heard: an AudioSource holds its clip and settings and
 * keeps play time on the frame clock (Time.time, scaled by pitch), so it reports playing until a
 * clip that does not loop has run its length; its one-shots are listed. An AudioClip has a name and
 * a length (a blank clip from Resources lasts no time).
 */
namespace UnityEngine
{
    public partial class AudioClip
    {
        public float length { get; internal set; }
    }

    public partial class AudioSource : Behaviour
    {
        float m_StartTime;
        float m_PausedAt = -1f;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        /// <summary>Seconds into the clip, wrapped to its length while looping.</summary>
        public float time
        {
            get
            {
                if (!m_Playing) return 0f;
                float t = ((m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime) * pitch;
                float length = clip == null ? 0f : clip.length;
                return loop && length > 0f ? t % length : Mathf.Min(t, length);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_PausedAt >= 0f || clip == null) return false;
                return loop || time < clip.length;
            }
        }

        public void Play()
        {
            m_StartTime = Time.time;
            m_PausedAt = -1f;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_PausedAt = -1f;
        }

        public void Pause()
        {
            if (m_Playing && m_PausedAt < 0f) m_PausedAt = Time.time;
        }

        public void UnPause()
        {
            if (m_PausedAt < 0f) return;
            m_StartTime += Time.time - m_PausedAt;
            m_PausedAt = -1f;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>Not in the engine: the clips played as one-shots, in order.</summary>
        public System.Collections.Generic.List<AudioClip> oneShots { get; } = new System.Collections.Generic.List<AudioClip>();

        /// <summary>A one-shot plays over the source's own clip and changes none of its state; it is only listed.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
    }
}
