using System;
using System.IO;

namespace LorvoVan.Common
{
    /// <summary>
    /// Appends errors to a plain text log in the user's temp folder. Logging never throws, so it
    /// can be called from any catch block.
    /// </summary>
    public static class ExceptionLogger
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// Full path of the log file.
        /// </summary>
        public static string LogFile = Path.Combine(Path.GetTempPath(), "IxneTec.log");

        public static void AppendToLog(Exception ex)
        {
            if (ex != null)
            {
                AppendToLog(ex.ToString());
            }
        }

        public static void AppendToLog(string message)
        {
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
