namespace hp.SmartCenter
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The personalize view: the tiles page (ManageTiles), the preferences page and the Done button.
    /// </summary>
    public partial class PersonalizeContainer : UserControl
    {
        public PersonalizeContainer()
        {
            InitializeComponent();
            // Done is disabled while a tile dialog covers the tiles page (ManageTiles reads this).
            ManageTilesUI.RectangleCover.IsVisibleChanged += (sender, e) => GridDoneButton.IsEnabled = !(bool)e.NewValue;
        }

        private void ButtonTiles_Click(object sender, RoutedEventArgs e)
        {
            PreferencesControl.Visibility = Visibility.Collapsed;
            ManageTilesUI.Visibility = Visibility.Visible;
        }

        private void ButtonPreferences_Click(object sender, RoutedEventArgs e)
        {
            ManageTilesUI.Visibility = Visibility.Collapsed;
            PreferencesControl.Visibility = Visibility.Visible;
        }

        private void ButtonDone_Click(object sender, RoutedEventArgs e)
        {
            ((ControlWindow)Application.Current.MainWindow).ClosePersonalizeContainer();
        }
    }
}
