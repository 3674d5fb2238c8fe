// Stand-in for the Vista Bridge sample library's KnownFolders (Microsoft.SDK.Samples.VistaBridge.Library):
// the path of the user's Libraries known folder, where the *.library-ms files live.
using System;
using System.IO;

namespace Microsoft.SDK.Samples.VistaBridge.Library.KnownFolders
{
    public static class KnownFolders
    {
        /// <summary>%APPDATA%\Microsoft\Windows\Libraries</summary>
        public static string Libraries
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Windows", "Libraries");
            }
        }
    }
}
