/*
 * MIDI status byte values for channel and system common messages.
 */
namespace AudioSynthesis.Midi {
    /// <summary>
    /// The channel nibble is zero here: NoteOn 144 is 0x90, so NoteOn on channel 3 is 147.
    /// </summary>
    public enum MidiEventTypeEnum : int {
        NoteOff = 128,
        NoteOn = 144,
        NoteAftertouch = 160,
        Controller = 176,
        ProgramChange = 192,
        ChannelAftertouch = 208,
        PitchBend = 224,
    }

    public enum SystemCommonTypeEnum : int {
        SystemExclusive = 240,
        MtcQuarterFrame = 241,
        SongPosition = 242,
        SongSelect = 243,
        TuneRequest = 246,
    }
}
