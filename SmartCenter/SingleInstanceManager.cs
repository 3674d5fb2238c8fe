/*
 * Starts the WPF SmartCenterApp under the Visual Basic single-instance framework, so a later
 * launch is handed to the running instance. OnStartup loads the app from its XAML, reads flags
 * from the command line, loads the string dictionaries and runs the app. Later launches reach
 * OnStartupNextInstance, which relies on that app already existing.
 */
namespace hp.SmartCenter
{
    using System;
    using Microsoft.VisualBasic.ApplicationServices;
    using hp.SmartCenter.Lib;

    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private SmartCenterApp _smartCenterApp;

        public SingleInstanceManager()
        {
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs e)
        {
            this._smartCenterApp = new SmartCenterApp();

            System.Windows.Application.LoadComponent(this._smartCenterApp, new Uri("SmartCenterApp.xaml", UriKind.RelativeOrAbsolute));

            bool useGarbledNames = false;
            bool loadAllStrings = true;
            this._smartCenterApp.UseUICulture = true;

            // Only the first two arguments are checked, ignoring case, so both "GARBLED" and
            // "region garbled" set the flag.
            if (e.CommandLine.Count > 0 && (e.CommandLine[0].ToLower().Equals("garbled") || (e.CommandLine.Count > 1 && e.CommandLine[1].ToLower().Equals("garbled"))))
            {
                useGarbledNames = true;
            }
            if (e.CommandLine.Count > 0 && (e.CommandLine[0].ToLower().Equals("region") || (e.CommandLine.Count > 1 && e.CommandLine[1].ToLower().Equals("region"))))
            {
                loadAllStrings = false;
                this._smartCenterApp.UseUICulture = false;
            }

            StringResourceLoader.LoadStringDictionaries(useGarbledNames, loadAllStrings);

            this._smartCenterApp.Run();

            // Run blocks until the WPF app exits; returning false keeps the base class from going
            // on with its own Windows Forms startup.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            this._smartCenterApp.Activate(eventArgs);
        }
    }
}
