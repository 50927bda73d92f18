namespace AudioSynthesis.Bank.Components.Effects
{
    /// <summary>
    /// This class applies a chorus effect to the source buffer.
    /// </summary>
    public class Chorus : Flanger
    {
        /// <summary>
        /// Adds nothing to Flanger; chorus behaviour comes from the delay bounds passed in.
        /// </summary>
        public Chorus(int sampleRate, double minDelay, double maxDelay)
            : base(sampleRate, minDelay, maxDelay)
        {
        }
    }
}
