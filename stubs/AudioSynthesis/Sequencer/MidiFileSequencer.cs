// Stand-in for the AudioSynthesis synthesizer library (AudioSynthesis.Sequencer.MidiFileSequencer): real work, builds the chart's timeline in ms and feeds the synthesizer.
using System;
using System.Collections.Generic;
using AudioSynthesis.Midi;
using AudioSynthesis.Synthesis;

namespace AudioSynthesis.Sequencer
{
    /// <summary>
    /// Plays a loaded MidiFile into the synthesizer one audio block at a time. LoadMidi also builds
    /// DrumMidiDataList, the note events with times in ms; the caller may clear that list, since
    /// playback runs from its own copy.
    /// </summary>
    public class MidiFileSequencer
    {
        public List<DrumMidiData> DrumMidiDataList = new List<DrumMidiData>();
        public double PlaySpeed = 1.0;

        private Synthesizer synth;
        private List<MidiNoteEvent> events = new List<MidiNoteEvent>();
        private List<double> eventTimes = new List<double>();
        private int eventIndex;
        private double playTime;
        private bool playing;
        private bool muted;
        private bool loaded;
        private int endTime;

        public MidiFileSequencer(Synthesizer synth)
        {
            this.synth = synth;
        }

        public bool IsPlaying
        {
            get { return playing; }
        }

        /// <summary>True once a MIDI file and the synthesizer's sound bank are both loaded.</summary>
        public bool IsReady
        {
            get { return loaded && synth.SoundBank != null; }
        }

        /// <summary>Length of the loaded file in ms (its last event, end of track included).</summary>
        public int EndTime
        {
            get { return endTime; }
        }

        /// <summary>
        /// tempo &lt;= 0 follows the file's tempo map (120 BPM until its first tempo event);
        /// tempo &gt; 0 plays the whole file at that BPM.
        /// </summary>
        public void LoadMidi(MidiFile midiFile, int tempo)
        {
            UnloadMidi();
            DrumMidiDataList = new List<DrumMidiData>();
            foreach (MidiNoteEvent e in midiFile.Notes)
            {
                double bpm;
                double ms = TickToMs(midiFile, e.Tick, tempo, out bpm);
                DrumMidiDataList.Add(new DrumMidiData(DrumMidiDataList.Count, ms, e.Note, e.Command, bpm, e.Velocity));
                events.Add(e);
                eventTimes.Add(ms);
            }
            double unused;
            endTime = (int)Math.Ceiling(TickToMs(midiFile, midiFile.EndTick, tempo, out unused));
            loaded = true;
        }

        private static double TickToMs(MidiFile midiFile, long tick, int tempo, out double bpm)
        {
            if (tempo > 0)
            {
                bpm = tempo;
                return tick * 60000.0 / ((double)tempo * midiFile.Division);
            }
            double ms = 0;
            long lastTick = 0;
            int usPerQuarter = 500000;
            foreach (KeyValuePair<long, int> change in midiFile.TempoMap)
            {
                if (change.Key > tick)
                {
                    break;
                }
                ms += (change.Key - lastTick) * usPerQuarter / 1000.0 / midiFile.Division;
                lastTick = change.Key;
                usPerQuarter = change.Value;
            }
            // Rounded so that a file written at 92 BPM (652174 us) reports 92, not 91.99998.
            bpm = Math.Round(60000000.0 / usPerQuarter, 2);
            return ms + (tick - lastTick) * usPerQuarter / 1000.0 / midiFile.Division;
        }

        public void UnloadMidi()
        {
            Stop();
            loaded = false;
            events.Clear();
            eventTimes.Clear();
            endTime = 0;
        }

        public void Play()
        {
            if (loaded)
            {
                playing = true;
            }
        }

        public void Pause()
        {
            playing = false;
            synth.NoteOffAll();
        }

        public void Stop()
        {
            playing = false;
            playTime = 0;
            eventIndex = 0;
            synth.NoteOffAll();
        }

        public void MuteAllChannels()
        {
            muted = true;
            synth.NoteOffAll();
        }

        public void UnMuteAllChannels()
        {
            muted = false;
        }

        /// <summary>
        /// Moves playback to the time MidiPlayer holds after ResetTime: its running clock while
        /// playing, otherwise the restart point it keeps in lastCurrentTime (both ms).
        /// </summary>
        public void ResetEventIndex()
        {
            UnityMidi.MidiPlayer player = UnityMidi.MidiPlayer.GetInstance();
            playTime = playing ? player.CurrentTime : player.lastCurrentTime;
            synth.NoteOffAll();
            eventIndex = 0;
            while (eventIndex < eventTimes.Count && eventTimes[eventIndex] < playTime)
            {
                eventIndex++;
            }
        }

        /// <summary>
        /// Sends the synthesizer the events due within its next block and moves on by that block's
        /// duration times PlaySpeed.
        /// </summary>
        public void FillMidiEventQueue()
        {
            if (!playing)
            {
                return;
            }
            playTime += synth.BlockSamples * 1000.0 / synth.SampleRate * PlaySpeed;
            while (eventIndex < events.Count && eventTimes[eventIndex] < playTime)
            {
                MidiNoteEvent e = events[eventIndex++];
                if (e.Command == MidiEventTypeEnum.NoteOff)
                {
                    synth.NoteOff(e.Channel, e.Note);
                }
                else if (!muted)
                {
                    synth.NoteOn(e.Channel, e.Note, e.Velocity);
                }
            }
        }
    }
}
