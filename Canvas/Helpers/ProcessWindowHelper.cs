using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace PhotoCanvas.Helpers
{
    /// <summary>
    /// Starts an outside program and handles its main window. ProcessLaunched and
    /// ProcessLaunchError are raised on a background thread, so a handler may wait on the process.
    /// </summary>
    public class ProcessWindowHelper
    {
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        public const uint SWP_SHOWWINDOW = 0x0040;

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", SetLastError = true)]
        private static extern bool SetWindowPosWin32(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        public event RoutedEventHandler ProcessLaunched;
        public event RoutedEventHandler ProcessLaunchError;

        public Process TargetProcess { get; set; }

        private readonly string FileName;
        private readonly string Arguments;

        public ProcessWindowHelper(string exe, string args)
        {
            FileName = exe;
            Arguments = args;
        }

        /// <summary>
        /// Starts the program. With waitForWindow, ProcessLaunched waits until its main window
        /// exists, and ProcessLaunchError is raised instead if it ends before showing one.
        /// </summary>
        public void LaunchProcess(Window owner, bool waitForWindow)
        {
            new Thread(delegate()
            {
                Process process;
                try
                {
                    process = Process.Start(new ProcessStartInfo(FileName, Arguments));
                }
                catch
                {
                    return;
                }
                while (waitForWindow && !process.HasExited && process.MainWindowHandle == IntPtr.Zero)
                {
                    Thread.Sleep(100);
                    process.Refresh();
                }
                TargetProcess = process;
                RoutedEventHandler handler = process.HasExited ? ProcessLaunchError : ProcessLaunched;
                if (handler != null)
                    handler(this, new RoutedEventArgs());
            }) { IsBackground = true }.Start();
        }

        public bool SetWindowPos(IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
        {
            Process process = TargetProcess;
            return process != null && SetWindowPosWin32(process.MainWindowHandle, hWndInsertAfter, x, y, cx, cy, flags);
        }

        /// <summary>
        /// Asks the main window to close; true once the program has gone.
        /// </summary>
        public bool CloseWindow()
        {
            Process process = TargetProcess;
            if (process == null || process.HasExited)
                return true;
            process.CloseMainWindow();
            return process.WaitForExit(0);
        }
    }
}
