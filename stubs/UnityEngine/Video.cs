// Stand-in for the Unity engine (UnityEngine.Video: VideoPlayer): a device with no picture that keeps its state, clock and events.
using System;

namespace UnityEngine.Video
{
    // A MonoBehaviour so that the engine's frame loop runs its Update, which raises the events on the main thread.
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        // Stand-in setting: every url plays this many seconds.
        public static double DefaultLength = 10;

        string address;
        bool preparing, playing, playWhenPrepared;
        int prepareFrame;
        double startPos, startStamp;
        long lastFrame = -1;
        Texture2D picture;

        public event EventHandler prepareCompleted;

        public event EventHandler loopPointReached;

        public event FrameReadyEventHandler frameReady;

        public bool sendFrameReadyEvents { get; set; }

        public bool isPrepared { get; private set; }

        public bool isPlaying
        {
            get { return playing; }
        }

        public float frameRate
        {
            get { return isPrepared ? 30f : 0f; }
        }

        public double length
        {
            get { return isPrepared ? DefaultLength : 0; }
        }

        public ulong frameCount
        {
            get { return (ulong)(length * frameRate); }
        }

        public long frame
        {
            get { return (long)(time * frameRate); }
        }

        public Texture texture
        {
            get { return isPrepared ? picture : null; }
        }

        public string url
        {
            get { return address; }
            set
            {
                if (value != address)
                {
                    Stop();
                }
                address = value;
            }
        }

        public double time
        {
            get { return playing ? Math.Min(length, startPos + Time.unscaledTime - startStamp) : startPos; }
            set
            {
                startPos = Math.Max(0, Math.Min(length, value));
                startStamp = Time.unscaledTime;
            }
        }

        public void Prepare()
        {
            if (!isPrepared && !preparing)
            {
                preparing = true;
                prepareFrame = Time.frameCount;
            }
        }

        public void Play()
        {
            if (!isPrepared)
            {
                playWhenPrepared = true;
                Prepare();
                return;
            }
            if (!playing)
            {
                playing = true;
                startStamp = Time.unscaledTime;
            }
        }

        public void Pause()
        {
            if (playing)
            {
                startPos = time;
                playing = false;
            }
        }

        public void Stop()
        {
            playing = false;
            preparing = false;
            playWhenPrepared = false;
            isPrepared = false;
            startPos = 0;
            lastFrame = -1;
        }

        void Update()
        {
            if (preparing && Time.frameCount > prepareFrame)
            {
                preparing = false;
                isPrepared = true;
                picture = picture ?? new Texture2D(2, 2);
                prepareCompleted?.Invoke(this);
                if (playWhenPrepared)
                {
                    playWhenPrepared = false;
                    Play();
                }
            }
            if (!playing)
            {
                return;
            }
            double now = startPos + Time.unscaledTime - startStamp;
            if (now >= length)
            {
                startPos = length;
                playing = false;
                loopPointReached?.Invoke(this);
                return;
            }
            long current = frame;
            if (sendFrameReadyEvents && current != lastFrame)
            {
                lastFrame = current;
                frameReady?.Invoke(this, current);
            }
        }
    }
}
