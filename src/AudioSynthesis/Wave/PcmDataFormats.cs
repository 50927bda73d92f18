/*
 * Converts raw PCM byte buffers into float samples of roughly -1 to 1, with one subclass per
 * sample width. Each indexer turns a sample index into a byte offset, builds the sample from its
 * bytes with the lowest byte first, and divides by that width's full-scale value.
 */
namespace AudioSynthesis.Wave
{
    public class PcmData8Bit : PcmData
    {
        public PcmData8Bit(int bits, byte[] pcmData, bool isDataInLittleEndianFormat)
            : base(bits, pcmData, isDataInLittleEndianFormat)
        {
        }

        public override float this[int index]
        {
            get
            {
                // 8-bit samples are unsigned, so they are mapped straight onto the range: 0 gives
                // -1, 255 gives 1, and 128 gives about 0.0039.
                return data[index] / 255f * 2f - 1f;
            }
        }
    }

    public class PcmData16Bit : PcmData
    {
        public PcmData16Bit(int bits, byte[] pcmData, bool isDataInLittleEndianFormat)
            : base(bits, pcmData, isDataInLittleEndianFormat)
        {
        }

        public override float this[int index]
        {
            get
            {
                index *= 2;
                // Shifting left 16 and then right 16 sign-extends the 16-bit value, so bytes 0x00
                // and 0x80 give 0x8000, which becomes -32768 and then -1.0.
                return ((data[index] | data[index + 1] << 8) << 16 >> 16) / 32768f;
            }
        }
    }

    public class PcmData24Bit : PcmData
    {
        public PcmData24Bit(int bits, byte[] pcmData, bool isDataInLittleEndianFormat)
            : base(bits, pcmData, isDataInLittleEndianFormat)
        {
        }

        public override float this[int index]
        {
            get
            {
                index *= 3;
                // The shift by 8 each way sign-extends the 24-bit value, so 0xFFFFFF becomes -1
                // and then about -1.19e-7.
                return ((data[index] | data[index + 1] << 8 | data[index + 2] << 16) << 8 >> 8) / 8388608f;
            }
        }
    }

    public class PcmData32Bit : PcmData
    {
        public PcmData32Bit(int bits, byte[] pcmData, bool isDataInLittleEndianFormat)
            : base(bits, pcmData, isDataInLittleEndianFormat)
        {
        }

        public override float this[int index]
        {
            get
            {
                index *= 4;
                // No sign extension is needed because the fourth byte fills the top of the int.
                return (data[index] | data[index + 1] << 8 | data[index + 2] << 16 | data[index + 3] << 24) / 2147483648f;
            }
        }
    }
}
