/*
 * Logs unhandled WPF dispatcher exceptions to a file in local application data, then decides
 * whether the application keeps running: only animation errors, or errors raised before a main
 * window exists, are marked handled.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.IO;

namespace PhotoCanvas
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
            : base()
        {
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }
        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // The last segment is the log file itself; if its folders are missing or the write
                // fails, the empty catch drops the entry.
                string filePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Velvito-Calmelix\PelnoRex\Canvas");
                File.AppendAllText(filePath, DateTime.Now.ToString() + "---------------------------------------Unhandled");
                File.AppendAllText(filePath, e.Exception.ToString());
            }
            catch 
            {
            }
            // Left unhandled, the exception ends the application; the type check is exact, so
            // subclasses of AnimationException stay unhandled.
            e.Handled = false;
            if (e.Exception.GetType() == typeof(System.Windows.Media.Animation.AnimationException))
            {
                e.Handled = true;
            }
            if (this.MainWindow == null)
            {
                e.Handled = true;
            }
        }
    }
}
