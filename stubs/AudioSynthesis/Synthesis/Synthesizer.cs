// Stand-in for the AudioSynthesis synthesizer library (AudioSynthesis.Synthesis.Synthesizer): keeps the bank and the sounding notes, renders silence.
using System;
using System.Collections.Generic;
using AudioSynthesis.Bank;

namespace AudioSynthesis.Synthesis
{
    public class Synthesizer
    {
        public int SampleRate;
        public int AudioChannels;
        public int Polyphony;
        /// <summary>Samples per channel rendered by one GetNext.</summary>
        public int BlockSamples;
        /// <summary>Interleaved output of the last GetNext: BlockSamples * AudioChannels floats.</summary>
        public float[] WorkingBuffer;
        public PatchBank SoundBank;
        /// <summary>Sounding notes, as channel * 128 + note.</summary>
        public HashSet<int> ActiveNotes = new HashSet<int>();

        public Synthesizer(int sampleRate, int audioChannels, int bufferSize, int bufferCount, int polyphony = 40)
        {
            SampleRate = sampleRate;
            AudioChannels = audioChannels;
            Polyphony = polyphony;
            BlockSamples = bufferSize * bufferCount;
            WorkingBuffer = new float[BlockSamples * audioChannels];
        }

        public void LoadBank(PatchBank bank)
        {
            SoundBank = bank;
        }

        public void UnloadBank()
        {
            NoteOffAll();
            SoundBank = null;
        }

        public void NoteOn(int channel, int note, int velocity)
        {
            if (ActiveNotes.Count < Polyphony)
            {
                ActiveNotes.Add(channel * 128 + note);
            }
        }

        public void NoteOff(int channel, int note)
        {
            ActiveNotes.Remove(channel * 128 + note);
        }

        public void NoteOffAll()
        {
            ActiveNotes.Clear();
        }

        public void GetNext()
        {
            Array.Clear(WorkingBuffer, 0, WorkingBuffer.Length);
        }
    }
}
