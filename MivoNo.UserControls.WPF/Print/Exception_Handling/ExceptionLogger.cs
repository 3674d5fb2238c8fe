using System;
using System.IO;

namespace MivoNo.UserControls.WPF.Print.Exception_Handling
{
    /// <summary>
    /// Appends the print engine's errors to a plain text log beside its preferences file. Logging never
    /// throws, so it can be called from any catch block.
    /// </summary>
    internal static class ExceptionLogger
    {
        private static readonly object logLock = new object();

        private static string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PelnoRexData\Smart Printing\PrintErrors.log");

        internal static void AppendToLog(Exception ex)
        {
            try
            {
                lock (logLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                    File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
