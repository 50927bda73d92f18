// Stand-in for the AudioSynthesis synthesizer library (AudioSynthesis.Wave.PcmData): the base of the PCM sample readers.
using System;

namespace AudioSynthesis.Wave
{
    public abstract class PcmData
    {
        protected byte[] data;

        /// <summary>Keeps the samples little-endian, swapping each sample's bytes if needed.</summary>
        protected PcmData(int bits, byte[] pcmData, bool isDataInLittleEndianFormat)
        {
            data = pcmData;
            int bytes = bits / 8;
            if (!isDataInLittleEndianFormat && bytes > 1)
            {
                for (int i = 0; i + bytes <= data.Length; i += bytes)
                {
                    Array.Reverse(data, i, bytes);
                }
            }
        }

        public abstract float this[int index] { get; }
    }
}
