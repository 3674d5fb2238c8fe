using System;
using System.IO;

namespace Hp.PelnoRex.SmartletShared
{
    public static class TsUtility
    {
        /// <summary>
        /// The smartlets folder of the shell's per-user data, beside the Messages folder that
        /// SmartCenter writes to.
        /// </summary>
        public static string SmarletPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Hewlett-Packard\PelnoRex\SmartCenter 2.0" + Path.DirectorySeparatorChar + @"Smartlets";
        }
    }
}
