namespace hp.SmartCenter
{
    using System.ComponentModel;
    using System.Windows;
    using hp.SmartCenter.AmsRuntime;

    /// <summary>
    /// The shell's main window: the tiles, which start their programs, and the personalize view,
    /// created the first time it is opened.
    /// </summary>
    public partial class ControlWindow : Window
    {
        private PersonalizeContainer _personalizeContainer;

        public ControlWindow()
        {
            AmsRuntimeMgr = new AmsRuntimeMgr();
            InitializeComponent();
            TileList.ItemsSource = AmsRuntimeMgr.HostedAppColl;
            Closing += ControlWindow_Closing;
            Activated += ControlWindow_Activated;
        }

        public AmsRuntimeMgr AmsRuntimeMgr { get; private set; }

        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ((HostedApplicationInfo)((FrameworkElement)sender).DataContext).Launch(AmsRuntimeMgr.HostedAppColl);
        }

        /// <summary>
        /// The user is back at the tiles: the running hosted programs get the home-view notice.
        /// </summary>
        private void ControlWindow_Activated(object sender, System.EventArgs e)
        {
            foreach (HostedApplicationInfo hostedApp in AmsRuntimeMgr.HostedAppColl)
            {
                hostedApp.PostNotice(HostedApplicationInfo.HomeViewMessage, System.IntPtr.Zero);
            }
        }

        /// <summary>
        /// The wait indicator runs until ManageTiles or Preferences becomes visible and stops it.
        /// The view is created the first time and put back into LazyLoadedPersonalizeContainer on
        /// each later opening, so it is loaded again.
        /// </summary>
        private void ButtonPersonalize_Click(object sender, RoutedEventArgs e)
        {
            WaitIndicatorElement.StartAnimation();
            if (_personalizeContainer == null)
            {
                _personalizeContainer = new PersonalizeContainer();
            }
            else
            {
                // PersonalizeUiControl_Exit cleared the list when the view was last closed.
                _personalizeContainer.ManageTilesUI.InitializeData();
            }
            LazyLoadedPersonalizeContainer.Content = _personalizeContainer;
            LazyLoadedPersonalizeContainer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// When the personalize view is open (the only place the store is changed), writes back the
        /// pending tile changes, takes the view out (which unloads it) and saves the store.
        /// </summary>
        public void ClosePersonalizeContainer()
        {
            if (LazyLoadedPersonalizeContainer.Content != null)
            {
                _personalizeContainer.ManageTilesUI.PersonalizeUiControl_Exit();
                LazyLoadedPersonalizeContainer.Content = null;
                LazyLoadedPersonalizeContainer.Visibility = Visibility.Collapsed;
                AmsRuntimeMgr.StoreManager.Save();
            }
        }

        private void ControlWindow_Closing(object sender, CancelEventArgs e)
        {
            ClosePersonalizeContainer();
        }
    }
}
