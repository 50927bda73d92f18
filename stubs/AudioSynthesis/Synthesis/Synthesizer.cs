// Stand-in for the AudioSynthesis synthesizer library (AudioSynthesis.Synthesis.Synthesizer): keeps the bank, renders silence.
using System;
using AudioSynthesis.Bank;

namespace AudioSynthesis.Synthesis
{
    public class Synthesizer
    {
        public int SampleRate;
        /// <summary>Samples per channel rendered by one GetNext.</summary>
        public int BlockSamples;
        /// <summary>Interleaved output of the last GetNext: BlockSamples * audioChannels floats.</summary>
        public float[] WorkingBuffer;
        public PatchBank SoundBank;

        public Synthesizer(int sampleRate, int audioChannels, int bufferSize, int bufferCount)
        {
            SampleRate = sampleRate;
            BlockSamples = bufferSize * bufferCount;
            WorkingBuffer = new float[BlockSamples * audioChannels];
        }

        public void LoadBank(PatchBank bank)
        {
            SoundBank = bank;
        }

        public void UnloadBank()
        {
            SoundBank = null;
        }

        // Notes sound nowhere: the sequencer's calls are taken and dropped.
        public void NoteOn(int channel, int note, int velocity)
        {
        }

        public void NoteOff(int channel, int note)
        {
        }

        public void NoteOffAll()
        {
        }

        public void GetNext()
        {
            Array.Clear(WorkingBuffer, 0, WorkingBuffer.Length);
        }
    }
}
