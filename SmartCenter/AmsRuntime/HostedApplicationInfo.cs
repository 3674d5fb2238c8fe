namespace hp.SmartCenter.AmsRuntime
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using hp.SmartCenter.AmsConfig;
    using IXVEVO.PelnoRex.Library.SCHelpers;

    /// <summary>
    /// A tile at run time: its setting, how it is shown, and the process it started.
    /// </summary>
    public class HostedApplicationInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The host library's notices, which its SmartCenter class turns into AppEvent in the
        /// hosted program.
        /// </summary>
        public static readonly uint AttachedMessage = AppNotifyMessages.RegisterWindowMessage(AppNotifyMessages.MessageAppAttached);
        public static readonly uint LargeViewMessage = AppNotifyMessages.RegisterWindowMessage(AppNotifyMessages.MessageSmartCenterLargeView);
        public static readonly uint HomeViewMessage = AppNotifyMessages.RegisterWindowMessage(AppNotifyMessages.MessageSmartCenterHomeView);

        private string _caption;
        private ImageSource _icon;
        private Color _splashColor;
        private Process _process;

        public HostedApplicationInfo(AppManagementSetting ams)
        {
            Ams = ams;
            _caption = ams.DisplayName;
            _icon = LoadIcon(ams);
            _splashColor = ams.ChromeColor;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public AppManagementSetting Ams { get; private set; }
        public string Caption { get { return _caption; } set { Set(ref _caption, value); } }
        public ImageSource Icon { get { return _icon; } set { Set(ref _icon, value); } }
        public Color SplashColor { get { return _splashColor; } set { Set(ref _splashColor, value); } }

        public bool IsRunning
        {
            get { return _process != null && !_process.HasExited; }
        }

        /// <summary>
        /// The program's main window, or zero when it is not running or shows none yet.
        /// </summary>
        public IntPtr MainWindowHandle
        {
            get
            {
                if (!IsRunning)
                {
                    return IntPtr.Zero;
                }
                _process.Refresh();
                return _process.MainWindowHandle;
            }
        }

        /// <summary>
        /// Starts the tile's program with its arguments (a website tile's browser with the URL
        /// alone), waits for its main window, and posts it the attach notice and, like every
        /// hosted program, the large-view notice with that window's handle. A running program is
        /// brought to the front and the large-view notice posted again.
        /// </summary>
        public void Launch(IEnumerable<HostedApplicationInfo> hostedApps)
        {
            List<HostedApplicationInfo> notified = hostedApps.ToList();
            if (IsRunning)
            {
                IntPtr running = MainWindowHandle;
                SetForegroundWindow(running);
                PostLargeView(running, notified);
                return;
            }
            if (!File.Exists(Ams.AppPath))
            {
                return;
            }
            string parameters = Ams.AppParameters ?? string.Empty;
            var startInfo = new ProcessStartInfo(Ams.AppPath, Ams.AmsType == AppType.WebSite ? parameters.Replace("chromeless ", string.Empty) : parameters);
            startInfo.WorkingDirectory = Path.GetDirectoryName(Ams.AppPath);
            _process = Process.Start(startInfo);
            int waitTime = Properties.Settings.Default.WindowHandleInitialWaitTime;
            ThreadPool.QueueUserWorkItem(state =>
            {
                IntPtr window = IntPtr.Zero;
                Stopwatch waited = Stopwatch.StartNew();
                while (IsRunning && (window = MainWindowHandle) == IntPtr.Zero
                    && waited.ElapsedMilliseconds < waitTime)
                {
                    Thread.Sleep(100);
                }
                if (window != IntPtr.Zero)
                {
                    PostMessage(window, AttachedMessage, window, IntPtr.Zero);
                    PostLargeView(window, notified);
                }
            });
        }

        /// <summary>
        /// Posts a notice to the program's main window, when it has one.
        /// </summary>
        public void PostNotice(uint message, IntPtr wParam)
        {
            IntPtr window = MainWindowHandle;
            if (window != IntPtr.Zero)
            {
                PostMessage(window, message, wParam, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Each hosted program compares the large window's handle with its own.
        /// </summary>
        private static void PostLargeView(IntPtr largeWindow, IEnumerable<HostedApplicationInfo> hostedApps)
        {
            foreach (HostedApplicationInfo hostedApp in hostedApps)
            {
                hostedApp.PostNotice(LargeViewMessage, largeWindow);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Asks the program to close its main window and kills it when it has not exited after
        /// msBeforeKill milliseconds.
        /// </summary>
        public void Close(int msBeforeKill)
        {
            if (!IsRunning)
            {
                return;
            }
            _process.CloseMainWindow();
            if (!_process.WaitForExit(msBeforeKill))
            {
                _process.Kill();
            }
        }

        /// <summary>
        /// The tile's image: IconPath when set, else the icon of the program's executable.
        /// </summary>
        public static ImageSource LoadIcon(AppManagementSetting ams)
        {
            try
            {
                if (!string.IsNullOrEmpty(ams.IconPath) && File.Exists(ams.IconPath))
                {
                    return new BitmapImage(new Uri(ams.IconPath));
                }
                if (File.Exists(ams.AppPath))
                {
                    using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(ams.AppPath))
                    {
                        return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable image leaves the tile without an icon.
            }
            return null;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
