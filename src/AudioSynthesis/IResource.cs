/*
 * Named resource contract: permission checks for read, write and delete, plus the matching stream
 * openers and delete.
 */
using System.IO;

namespace AudioSynthesis {
    public interface IResource {
        bool ReadAllowed();
        bool WriteAllowed();
        bool DeleteAllowed();
        string GetName();
        Stream OpenResourceForRead();
        Stream OpenResourceForWrite();
        void DeleteResource();
    }
}
