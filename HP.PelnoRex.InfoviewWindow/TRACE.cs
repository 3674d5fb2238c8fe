/*
 * Sends Trace output to a log file, but only when the "TraceFileEnabled" switch is on.
 * InitializeLogFile builds the path, adds a listener to the global Trace listeners and sets the
 * shared listening flag. CloseLogFile reads that flag, so it should run after InitializeLogFile.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.IO;

namespace IXVEVO.PelnoRex.Library
{
    public static class TRACE
    {
        static TextWriterTraceListener _tr;
        /// <summary>
        /// The default "0" leaves tracing off unless configuration enables this switch.
        /// </summary>
        static BooleanSwitch traceSwitch = new BooleanSwitch("TraceFileEnabled", "Enabling of trace file", "0"); 
        static bool _isListening = false; 

        public static void InitializeLogFile(string fileName)
        {
            if (traceSwitch.Enabled)
            {
                DateTime date = DateTime.Now;

                string TracePath;
                TracePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                TracePath += @"\Hewlett-Packard\PelnoRex\SmartCenter 2.0";
                if (!Directory.Exists(TracePath))
                {
                    Directory.CreateDirectory(TracePath);
                }
                string userName = Environment.UserName;
                // The "hhmmss" format is a 12-hour time with no date, so 14:05:09 gives
                // "app_020509_user1.log.txt".
                string filePath = TracePath + @"\" + fileName + "_" + date.ToString("hhmmss") + "_" + userName + ".log.txt";
                _tr = new TextWriterTraceListener(filePath);

                // AutoFlush writes each entry to the file at once.
                Trace.AutoFlush = true;
                Trace.IndentSize = 3;
                Trace.Indent();
                Trace.Listeners.Add(_tr);
                _isListening = true;
            }
        }

        public static void CloseLogFile()
        {
            // This guard keeps the close away from a null listener when logging was never
            // initialised.
            if (_isListening)
            {
                _tr.Close();
                _isListening = false;
            }
        }
    }
}
