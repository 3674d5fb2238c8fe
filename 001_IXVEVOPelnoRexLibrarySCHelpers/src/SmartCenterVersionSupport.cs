using System;
using System.IO;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    public static class SmartCenterVersionSupport
    {
        /// <summary>
        /// Smartlets came with SmartCenter 2.0; the host is that version when its 2.0 Smartlets
        /// folder exists for this user (this library creates the other 2.0 folders itself).
        /// </summary>
        public static bool IsSmartletCapable
        {
            get
            {
                return Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Hewlett-Packard\PelnoRex\SmartCenter 2.0\Smartlets");
            }
        }
    }
}
