using System;
using System.IO;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    public static class SmartCenterVersionSupport
    {
        /// <summary>
        /// The host's folder for this user, which the shell shares with this library.
        /// </summary>
        public static readonly string HostFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Hewlett-Packard\PelnoRex\SmartCenter 2.0";

        /// <summary>
        /// Smartlets came with SmartCenter 2.0; the host is that version when its 2.0 Smartlets
        /// folder exists for this user (this library creates the other 2.0 folders itself).
        /// </summary>
        public static bool IsSmartletCapable
        {
            get
            {
                return Directory.Exists(HostFolder + Path.DirectorySeparatorChar + "Smartlets");
            }
        }
    }
}
