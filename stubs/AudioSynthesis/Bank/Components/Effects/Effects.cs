// Stand-in for the AudioSynthesis synthesizer library (IAudioEffect, Flanger): what Delay and Chorus need to compile.
namespace AudioSynthesis.Bank.Components.Effects
{
    public interface IAudioEffect
    {
        void ApplyEffect(float[] source);
        void ApplyEffect(float[] source1, float[] source2);
        void Reset();
    }

    /// <summary>Keeps its settings only; the stand-in synthesizer applies no effects.</summary>
    public class Flanger
    {
        public int SampleRate;
        public double MinDelay;
        public double MaxDelay;

        public Flanger(int sampleRate, double minDelay, double maxDelay)
        {
            SampleRate = sampleRate;
            MinDelay = minDelay;
            MaxDelay = maxDelay;
        }
    }
}
