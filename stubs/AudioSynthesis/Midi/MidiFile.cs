// Stand-in for the AudioSynthesis synthesizer library (AudioSynthesis.Midi.MidiFile): real work, reads the .mid through NAudio.Midi.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AudioSynthesis.Midi
{
    /// <summary>
    /// A note event of the file: absolute tick, NoteOn or NoteOff (a NoteOn with velocity 0 is a
    /// NoteOff), channel 0-15, note number and velocity.
    /// </summary>
    public class MidiNoteEvent
    {
        public long Tick;
        public MidiEventTypeEnum Command;
        public int Channel;
        public int Note;
        public int Velocity;
    }

    /// <summary>
    /// The file's note events with all tracks merged in absolute-tick order (ties keep track
    /// order), its tempo map (tick, microseconds per quarter note) and the tick of its last event.
    /// </summary>
    public class MidiFile
    {
        public int Division;
        public List<MidiNoteEvent> Notes = new List<MidiNoteEvent>();
        public List<KeyValuePair<long, int>> TempoMap = new List<KeyValuePair<long, int>>();
        public long EndTick;

        public MidiFile(IResource midiFile)
        {
            NAudio.Midi.MidiFile file;
            using (Stream stream = midiFile.OpenResourceForRead())
            {
                file = new NAudio.Midi.MidiFile(stream, false);
            }
            Division = file.DeltaTicksPerQuarterNote;
            var merged = Enumerable.Range(0, file.Tracks).SelectMany(t => file.Events[t]).OrderBy(e => e.AbsoluteTime);
            foreach (NAudio.Midi.MidiEvent e in merged)
            {
                EndTick = e.AbsoluteTime;
                NAudio.Midi.TempoEvent tempo = e as NAudio.Midi.TempoEvent;
                NAudio.Midi.NoteEvent note = e as NAudio.Midi.NoteEvent;
                if (tempo != null)
                {
                    TempoMap.Add(new KeyValuePair<long, int>(e.AbsoluteTime, tempo.MicrosecondsPerQuarterNote));
                }
                else if (note != null && (e.CommandCode == NAudio.Midi.MidiCommandCode.NoteOn || e.CommandCode == NAudio.Midi.MidiCommandCode.NoteOff))
                {
                    bool on = e.CommandCode == NAudio.Midi.MidiCommandCode.NoteOn && note.Velocity > 0;
                    Notes.Add(new MidiNoteEvent
                    {
                        Tick = e.AbsoluteTime,
                        Command = on ? MidiEventTypeEnum.NoteOn : MidiEventTypeEnum.NoteOff,
                        Channel = e.Channel - 1,
                        Note = note.NoteNumber,
                        Velocity = note.Velocity
                    });
                }
            }
        }
    }
}
