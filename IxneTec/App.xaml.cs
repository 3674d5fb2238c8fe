/*
 * Sets up the application: the constructor loads the XAML-defined resources and startup loads the
 * string dictionaries. Each step catches any exception and appends it to the log, so a failure
 * there does not end startup.
 */
using System;
using System.Windows;

namespace IxneTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception lException)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(lException);
            }
             
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);

                    // Runs only after the base startup has finished; if it throws, the exception
                    // is logged and startup goes on.
                    hp.SmartCenter.Lib.StringResourceLoader.LoadStringDictionaries(false, true);

            }
            catch (Exception lException)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(lException);
            }
        }
    }
}
