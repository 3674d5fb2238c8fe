// Stand-in for ShellInterop.ShellLibrary, PhotoCanvas's wrapper of the Windows 7 shell libraries:
// the default save folder of a standard library, read from its *.library-ms file through the
// Windows7.DesktopIntegration stand-in.
using System.IO;
using LibraryFile = Windows7.DesktopIntegration.ShellLibrary;
using Microsoft.SDK.Samples.VistaBridge.Library.KnownFolders;

namespace ShellInterop
{
    public static class ShellLibrary
    {
        public enum LibraryKnownFolder
        {
            Pictures
        }

        /// <summary>The library's default save folder, or "" when the library or its default is missing.</summary>
        public static string GetDefaultSaveFolder(LibraryKnownFolder library)
        {
            string path = Path.Combine(KnownFolders.Libraries, library + ".library-ms");
            if (!File.Exists(path))
                return string.Empty;
            return LibraryFile.Load(path, false).DefaultSaveFolder;
        }
    }
}
