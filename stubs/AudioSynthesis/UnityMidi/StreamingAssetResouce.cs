// Stand-in for the UnityMidi resource glue (StreamingAssetResouce): hands the bytes MidiPlayer downloaded to the AudioSynthesis readers.
using System;
using System.IO;
using AudioSynthesis;

namespace UnityMidi
{
    public class StreamingAssetResouce : IResource
    {
        public string streamingAssetPath;
        public byte[] content;

        public bool ReadAllowed()
        {
            return true;
        }

        public bool WriteAllowed()
        {
            return false;
        }

        public bool DeleteAllowed()
        {
            return false;
        }

        public string GetName()
        {
            return Path.GetFileName(streamingAssetPath);
        }

        public Stream OpenResourceForRead()
        {
            return new MemoryStream(content ?? new byte[0], false);
        }

        public Stream OpenResourceForWrite()
        {
            throw new NotSupportedException();
        }

        public void DeleteResource()
        {
            throw new NotSupportedException();
        }
    }
}
