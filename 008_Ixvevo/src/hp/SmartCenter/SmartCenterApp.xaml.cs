namespace hp.SmartCenter
{
    using System;
    using System.Windows;
    using Microsoft.VisualBasic.ApplicationServices;

    /// <summary>
    /// The shell's WPF application, loaded from SmartCenterApp.xaml by SingleInstanceManager; it
    /// opens a ControlWindow as its main window.
    /// </summary>
    public partial class SmartCenterApp : Application
    {
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);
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
