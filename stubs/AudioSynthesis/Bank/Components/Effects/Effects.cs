// Stand-in for the AudioSynthesis synthesizer library (IAudioEffect, Flanger): what Delay and Chorus need to compile.
namespace AudioSynthesis.Bank.Components.Effects
{
    public interface IAudioEffect
    {
        void ApplyEffect(float[] source);
        void ApplyEffect(float[] source1, float[] source2);
        void Reset();
    }

    /// <summary>The stand-in synthesizer applies no effects.</summary>
    public class Flanger
    {
        public Flanger(int sampleRate, double minDelay, double maxDelay)
        {
        }
    }
}
