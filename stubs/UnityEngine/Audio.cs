// Stand-in for the Unity engine (audio: AudioSource, AudioClip): a silent device that keeps its state and clock.
using System;
using System.Text;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        MPEG = 13,
        OGGVORBIS = 14,
        WAV = 20
    }

    public enum FFTWindow
    {
        Rectangular,
        Triangle,
        Hamming,
        Hanning,
        Blackman,
        BlackmanHarris
    }

    public class AudioClip : Object
    {
        AudioClip()
        {
        }

        public int samples { get; private set; }

        public int frequency { get; private set; }

        public int channels { get; private set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        // Ogg Vorbis: rate and channels from the identification header, samples from the last page's granule position.
        internal static AudioClip FromFileBytes(byte[] data, string name)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            string head = Encoding.ASCII.GetString(data, 0, Math.Min(data.Length, 512));
            int id = head.StartsWith("OggS") ? head.IndexOf("\u0001vorbis", StringComparison.Ordinal) : -1;
            if (id >= 0 && id + 16 <= data.Length)
            {
                clip.channels = data[id + 11];
                clip.frequency = BitConverter.ToInt32(data, id + 12);
                for (int i = data.Length - 14; i >= 0; i--)
                {
                    if (data[i] == 'O' && data[i + 1] == 'g' && data[i + 2] == 'g' && data[i + 3] == 'S')
                    {
                        clip.samples = (int)BitConverter.ToInt64(data, i + 6);
                        break;
                    }
                }
            }
            return clip;
        }
    }

    // The play position is computed from a start stamp on the engine's unscaled clock (audio ignores timeScale).
    public class AudioSource : Behaviour
    {
        AudioClip source;
        bool playing, paused;
        float startPos, startStamp;

        public float volume { get; set; } = 1f;

        public bool mute { get; set; }

        public bool loop { get; set; }

        public AudioClip clip
        {
            get { return source; }
            set
            {
                Stop();
                source = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return playing && !paused;
            }
        }

        public float time
        {
            get
            {
                Advance();
                return Position();
            }
            set
            {
                startPos = Math.Max(0f, value);
                startStamp = Time.unscaledTime;
            }
        }

        float Position()
        {
            return playing && !paused ? startPos + (Time.unscaledTime - startStamp) : startPos;
        }

        void Advance()
        {
            if (!playing || paused)
            {
                return;
            }
            float len = source == null ? 0f : source.length;
            float pos = Position();
            if (len > 0f && pos >= len && loop)
            {
                startPos = pos % len;
                startStamp = Time.unscaledTime;
            }
            else if (pos >= len && !loop)
            {
                Stop();
            }
        }

        public void Play()
        {
            if (source == null)
            {
                return;
            }
            Advance();
            if (playing && !paused)
            {
                startPos = 0f;
            }
            playing = true;
            paused = false;
            startStamp = Time.unscaledTime;
        }

        public void Pause()
        {
            Advance();
            if (playing && !paused)
            {
                startPos = Position();
                paused = true;
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            startPos = 0f;
        }

        public void SetScheduledStartTime(double time)
        {
        }

        // No sound is rendered, so the spectrum is silence.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
        }
    }
}
