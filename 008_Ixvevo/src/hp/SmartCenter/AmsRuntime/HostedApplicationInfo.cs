namespace hp.SmartCenter.AmsRuntime
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using hp.SmartCenter.AmsConfig;

    /// <summary>
    /// A tile at run time: its setting, how it is shown, and the process it started.
    /// </summary>
    public class HostedApplicationInfo : INotifyPropertyChanged
    {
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
        /// Starts the tile's program with its arguments, unless it is already running or missing.
        /// </summary>
        public void Launch()
        {
            if (IsRunning || !File.Exists(Ams.AppPath))
            {
                return;
            }
            var startInfo = new ProcessStartInfo(Ams.AppPath, Ams.AppParameters ?? string.Empty);
            startInfo.WorkingDirectory = Path.GetDirectoryName(Ams.AppPath);
            _process = Process.Start(startInfo);
        }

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
