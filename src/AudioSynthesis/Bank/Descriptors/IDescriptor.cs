/*
 * Contract for descriptors read from text fields or binary, and written to binary.
 */
using System.IO;

namespace AudioSynthesis.Bank.Descriptors {
    public interface IDescriptor {
        void Read(string[] description);
        int Read(BinaryReader reader);
        int Write(BinaryWriter writer);
    }
}
