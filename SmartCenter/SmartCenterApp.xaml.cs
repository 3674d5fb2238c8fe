namespace hp.SmartCenter
{
    using System;
    using System.IO;
    using System.Windows;
    using hp.SmartCenter.AmsRuntime;
    using IXVEVO.PelnoRex.Library.SCHelpers;
    using Microsoft.VisualBasic.ApplicationServices;

    /// <summary>
    /// The shell's WPF application, loaded from SmartCenterApp.xaml by SingleInstanceManager; it
    /// opens a ControlWindow as its main window.
    /// </summary>
    public partial class SmartCenterApp : Application
    {
        private RequestWatcher _requestWatcher;

        /// <summary>
        /// As the host that offers widgets, the shell creates the Smartlets folder by which the
        /// hosted programs find them on, and carries out their requests while it runs.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);
            Directory.CreateDirectory(Path.Combine(SmartCenterVersionSupport.HostFolder, "Smartlets"));
            _requestWatcher = new RequestWatcher(Path.Combine(SmartCenterVersionSupport.HostFolder, "Requests"));
            MainWindow = new ControlWindow();
            MainWindow.Show();
        }

        /// <summary>
        /// True when strings follow the UI culture, false when they follow the regional culture.
        /// </summary>
        public bool UseUICulture { get; set; }

        /// <summary>
        /// Brings the main window forward when the shell is started a second time. The call comes
        /// from the single-instance manager's thread, so it is passed to the dispatcher.
        /// </summary>
        public void Activate(StartupNextInstanceEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindow == null)
                {
                    return;
                }
                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    MainWindow.WindowState = WindowState.Normal;
                }
                MainWindow.Show();
                MainWindow.Activate();
            }));
        }
    }
}
