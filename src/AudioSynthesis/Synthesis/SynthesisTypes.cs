/*
 * Pan-law, voice-state and voice-steal enums, plus an eight-byte numeric overlay struct.
 */
using System.Runtime.InteropServices;

namespace AudioSynthesis.Synthesis {
    public enum PanFormulaEnum : int {
        Neg3dBCenter = 0,
        Neg6dBCenter = 1,
        ZeroCenter = 2,
    }

    /// <summary>
    /// Fields overlap: double1 covers bytes 0–7, float1 and int1 share bytes 0–3, and float2 and
    /// int2 share bytes 4–7, so writing one field changes the bits read through the fields it
    /// overlaps.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct UnionData {
        [FieldOffset(0)]
        public double double1;
        [FieldOffset(0)]
        public float float1;
        [FieldOffset(4)]
        public float float2;
        [FieldOffset(0)]
        public int int1;
        [FieldOffset(4)]
        public int int2;
    }

    public enum VoiceStateEnum : int {
        Stopped = 0,
        Stopping = 1,
        Playing = 2,
    }

    public enum VoiceStealEnum : int {
        Oldest = 0,
        Quietest = 1,
        Skip = 2,
    }
}
