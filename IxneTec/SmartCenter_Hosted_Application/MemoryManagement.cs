using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SmartCenter_Hosted_Application
{
    /// <summary>
    /// Gives memory back to the system after a layout change or an update (the "memory" switch,
    /// on by default): a full collection, then the working set is trimmed.
    /// </summary>
    public static class MemoryManagement
    {
        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);

        public static void FlushMemory()
        {
            try
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, new IntPtr(-1), new IntPtr(-1));
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
