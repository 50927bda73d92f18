// Stand-in for the AudioSynthesis synthesizer library (AudioSynthesis.Bank.PatchBank): keeps the SoundFont's name and size, loads no instruments.
using System.IO;

namespace AudioSynthesis.Bank
{
    public class PatchBank
    {
        public string Name;
        public long Size;

        public PatchBank(IResource bankFile)
        {
            Name = bankFile.GetName();
            using (Stream stream = bankFile.OpenResourceForRead())
            {
                Size = stream.Length;
            }
        }
    }
}
