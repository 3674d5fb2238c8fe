using System.Linq;
using System.Windows;
using System.Windows.Controls;

using hp.SmartCenter;
using hp.SmartCenter.AmsConfig;
using hp.SmartCenter.AmsRuntime;

namespace Ixvevo.SmartCenter.Controls
{
  /// <summary>
  /// Dialog listing the tiles deleted without Shift (still in the store, flagged UserDeleted). OK
  /// brings the chosen one back as a tile in RestoredHostedApp (null when none) and hides the dialog.
  /// </summary>
  public partial class RestoreDeletedAppControl : UserControl
  {
    public RestoreDeletedAppControl()
    {
      InitializeComponent();
    }

    public HostedApplicationInfo RestoredHostedApp { get; private set; }

    private static AmsRuntimeMgr RuntimeMgr
    {
      get { return ((ControlWindow)Application.Current.MainWindow).AmsRuntimeMgr; }
    }

    public void RefreshColl()
    {
      ListBoxDeletedApps.ItemsSource = RuntimeMgr.StoreManager.AppStoreSettings.Settings.Where(ams => ams.UserDeleted).OrderBy(ams => ams.DisplayName).ToList();
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
      RestoredHostedApp = null;
      var ams = ListBoxDeletedApps.SelectedItem as AppManagementSetting;
      if (ams != null)
      {
        ams.UserDeleted = false;
        RestoredHostedApp = RuntimeMgr.AddHostedApplication(ams);
        RefreshColl();
      }
      Visibility = Visibility.Collapsed;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      RestoredHostedApp = null;
      Visibility = Visibility.Collapsed;
    }
  }
}
