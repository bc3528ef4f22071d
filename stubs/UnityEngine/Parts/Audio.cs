// Stand-in of the Unity engine (4.6): AudioSource and AudioClip. No sound is made: each play/stop is
// recorded (UnityRuntime.Log "Audio: play <clip> on <object>") and a source "plays" for its clip's length.
using System;

namespace UnityEngine
{
    /// <summary>A sound asset: a name and a length (1 s for placeholders made from a Resources path).</summary>
    public sealed class AudioClip : Object
    {
        public const float PlaceholderLength = 1f;

        internal AudioClip()
        {
            length = PlaceholderLength;
            frequency = 44100;
            channels = 1;
        }

        /// <summary>Seconds. Settable here so a host can give a placeholder clip its real length.</summary>
        public float length { get; set; }
        public int samples { get { return (int)(length * frequency); } }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public bool isReadyToPlay { get { return true; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] private float m_StartTime = -1f;   // a clone is not playing
        [NonSerialized] private float m_PausedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;

        private string Owner { get { return gameObject != null ? gameObject.name : name; } }

        private static string ClipName(AudioClip c)
        {
            return c != null ? c.name : "(no clip)";
        }

        private string Flags()
        {
            string s = string.Empty;
            if (mute) s += " (muted)";
            if (loop) s += " (loop)";
            if (volume != 1f) s += " (volume " + volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ")";
            return s;
        }

        /// <summary>True from Play() until the clip's length has passed (always while looping), false after Stop().</summary>
        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || m_PausedAt >= 0f || clip == null)
                {
                    return false;
                }
                return loop || (Time.time - m_StartTime) * Math.Abs(pitch) < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (m_StartTime < 0f || clip == null) return 0f;
                float t = ((m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime) * Math.Abs(pitch);
                return loop && clip.length > 0f ? t % clip.length : Math.Min(t, clip.length);
            }
            set
            {
                m_StartTime = Time.time - value;
            }
        }

        public void Play()
        {
            if (m_PausedAt >= 0f && m_StartTime >= 0f)
            {
                m_StartTime += Time.time - m_PausedAt;
                m_PausedAt = -1f;
            }
            else
            {
                m_StartTime = Time.time;
            }
            UnityRuntime.Log("Audio: play " + ClipName(clip) + " on " + Owner + Flags());
        }

        public void Play(ulong delay)
        {
            // The delay is ignored and the clip starts at once. Unity waits that many samples
            // first.
            Play();
        }

        public void PlayDelayed(float delay)
        {
            // The delay is ignored and the clip starts at once. Unity waits that many seconds
            // first.
            Play();
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // This stub only logs the one-shot. volumeScale is ignored, and isPlaying and time are
            // left unchanged. Unity scales the one-shot's loudness by volumeScale.
            UnityRuntime.Log("Audio: play " + ClipName(clip) + " on " + Owner + " (one shot)" + (mute ? " (muted)" : string.Empty));
        }

        public void Stop()
        {
            bool wasPlaying = isPlaying;
            m_StartTime = -1f;
            m_PausedAt = -1f;
            if (wasPlaying)
            {
                UnityRuntime.Log("Audio: stop " + ClipName(clip) + " on " + Owner);
            }
        }

        public void Pause()
        {
            if (isPlaying)
            {
                m_PausedAt = Time.time;
            }
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            UnityRuntime.Log("Audio: play " + ClipName(clip) + " at " + position);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            // The volume is ignored and only the log line is written. Unity creates a temporary
            // GameObject with an AudioSource at that position, which plays the clip at that
            // volume.
            PlayClipAtPoint(clip, position);
        }
    }
}
