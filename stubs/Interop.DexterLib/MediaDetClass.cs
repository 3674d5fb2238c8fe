// Stand-in for DexterLib's MediaDetClass (Interop.DexterLib.dll, the COM wrapper of the DirectShow
// Editing Services media detector in qedit.dll). There is no media decoder behind this stand-in,
// so an existing file opens but reports no output streams, and no frame can be read.
using System;
using System.IO;

namespace DexterLib
{
    public class MediaDetClass
    {
        private string filename;

        public string Filename
        {
            get { return filename; }
            set
            {
                if (!File.Exists(value))
                    throw new FileNotFoundException("Media file not found.", value);
                filename = value;
            }
        }

        /// <summary>Number of streams the detector can decode in the file: none here.</summary>
        public int OutputStreams
        {
            get { return 0; }
        }

        public int CurrentStream
        {
            get { return 0; }
            set
            {
                if (value < 0 || value >= OutputStreams)
                    throw new ArgumentOutOfRangeException("value", "The file has no such stream.");
            }
        }

        /// <summary>Length of the current stream in seconds.</summary>
        public double StreamLength
        {
            get { throw new InvalidOperationException("No stream is selected."); }
        }

        /// <summary>Writes the frame at the given time (seconds) as a bitmap of the given size.</summary>
        public void WriteBitmapBits(double streamTime, int width, int height, string filename)
        {
            throw new InvalidOperationException("No stream is selected.");
        }
    }
}
