using AudioSynthesis.Midi;

/// <summary>
/// One note event of the loaded chart, as the sequencer lists it: time in ms from the song start
/// at the effective tempo, the MIDI note number, NoteOn or NoteOff, the BPM in force and the
/// velocity. existTime (the note's length in ms) is filled in by MusicScoreAnalysis.
/// </summary>
public class DrumMidiData
{
    public int index;
    public double time;
    public int noteId;
    public MidiEventTypeEnum command;
    public double speed;
    public int dynamics;
    public double existTime;

    public DrumMidiData(int index, double time, int noteId, MidiEventTypeEnum command, double speed, int dynamics)
    {
        this.index = index;
        this.time = time;
        this.noteId = noteId;
        this.command = command;
        this.speed = speed;
        this.dynamics = dynamics;
    }
}
