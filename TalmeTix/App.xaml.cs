using System.Windows;

namespace TalmeTix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The empty constructor leaves startup to the StartupUri in App.xaml, which opens Window1.
        /// </summary>
        public App()
        {
        }
    }
}
