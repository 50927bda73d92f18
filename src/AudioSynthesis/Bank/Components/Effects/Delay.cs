using System;

namespace AudioSynthesis.Bank.Components.Effects
{
    /// <summary>
    /// This class implements a simple delay effect.
    /// </summary>
    public class Delay : IAudioEffect
    {
        /// <summary>
        /// Circular sample buffers, one per channel; buffer2 stays null when the mono constructor
        /// is used.
        /// </summary>
        private float[] buffer1;
        private float[] buffer2;
        private int position1;
        private int position2;

        /// <summary>
        /// Initializes a new instance of the Delay class.
        /// </summary>
        /// <param name="sampleRate">The sample rate of the source buffer.</param>
        /// <param name="delay">The amount of delay in seconds.</param>
        public Delay(int sampleRate, double delay)
        {
            // Buffer length is sampleRate * delay, truncated: 44100 Hz and 0.5 s give 22050 slots.
            this.buffer1 = new float[(int)(sampleRate * delay)];
            this.position1 = 0;
        }

        /// <summary>
        /// Initializes a new instance of the Delay class.
        /// For use with stereo sound buffers.
        /// </summary>
        /// <param name="sampleRate">The sample rate of the source buffer.</param>
        /// <param name="delay1">The amount of delay in seconds.</param>
        /// <param name="delay2">The amount of delay in seconds.</param>
        public Delay(int sampleRate, double delay1, double delay2)
        {
            this.buffer1 = new float[(int)(sampleRate * delay1)];
            this.position1 = 0;
            this.buffer2 = new float[(int)(sampleRate * delay2)];
            this.position2 = 0;
        }

        /// <summary>
        /// Modifies the source buffer based on the effect.
        /// Sound will be solely from the delay buffer.
        /// </summary>
        /// <param name="source">The source buffer to be modified.</param>
        public void ApplyEffect(float[] source)
        {
            // Each sample is written at position1 and the next slot is read back, so the output is
            // the input delayed by buffer1.Length - 1 samples and contains no dry signal.
            int index = 0;
            // position1 moves through 0..length and wraps to 0, and it carries over between calls
            // so the delay continues across buffers.
            int length = buffer1.Length - 1;
            while (index < source.Length)
            {
                // The cycle is finished only when the samples left reach its last slot; else they
                // all fit before it.
                if (source.Length - index > length - position1)
                {
                    while (position1 < length)
                    {
                        buffer1[position1++] = source[index];
                        source[index++] = buffer1[position1];
                    }
                    // Last slot of the cycle: write it, wrap, and read slot 0, the oldest sample.
                    buffer1[position1] = source[index];
                    position1 = 0;
                    source[index++] = buffer1[position1];
                }
                else
                {
                    while (index < source.Length)
                    {
                        buffer1[position1++] = source[index];
                        source[index++] = buffer1[position1];
                    }
                }
            }
        }

        /// <summary>
        /// Modifies the source buffer based on the effect.
        /// </summary>
        /// <param name="source1">The source buffer to be modified.</param>
        /// <param name="source2">The second source buffer to be modified.</param>
        public void ApplyEffect(float[] source1, float[] source2)
        {
            int index = 0;
            int length = buffer1.Length - 1;
            while (index < source1.Length)
            {
                if (source1.Length - index > length - position1)
                {
                    while (position1 < length)
                    {
                        buffer1[position1++] = source1[index];
                        source1[index++] = buffer1[position1];
                    }
                    buffer1[position1] = source1[index];
                    position1 = 0;
                    source1[index++] = buffer1[position1];
                }
                else
                {
                    while (index < source1.Length)
                    {
                        buffer1[position1++] = source1[index];
                        source1[index++] = buffer1[position1];
                    }
                }
            }

            // The second channel runs the same scheme on its own buffer and position.
            index = 0;
            length = buffer2.Length - 1;
            while (index < source2.Length)
            {
                if (source2.Length - index > length - position2)
                {
                    while (position2 < length)
                    {
                        buffer2[position2++] = source2[index];
                        source2[index++] = buffer2[position2];
                    }
                    buffer2[position2] = source2[index];
                    position2 = 0;
                    source2[index++] = buffer2[position2];
                }
                else
                {
                    while (index < source2.Length)
                    {
                        buffer2[position2++] = source2[index];
                        source2[index++] = buffer2[position2];
                    }
                }
            }
        }

        /// <summary>
        /// Resets the effect's state to the defaults.
        /// </summary>
        public void Reset()
        {
            this.position1 = 0;
            this.position2 = 0;
            Array.Clear(this.buffer1, 0, this.buffer1.Length);
            // Mono instances have no second buffer to clear.
            if (this.buffer2 != null)
                Array.Clear(this.buffer2, 0, this.buffer2.Length);
        }
    }
}
