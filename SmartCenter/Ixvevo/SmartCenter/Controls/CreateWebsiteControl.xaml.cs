using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using hp.SmartCenter;
using hp.SmartCenter.AmsRuntime;

namespace Ixvevo.SmartCenter.Controls
{
  /// <summary>
  /// Dialog that adds a website tile, typed in or picked from the user's Internet favourites. OK
  /// stores the new tile in RestoredHostedApp (null when none was added) and hides the dialog;
  /// ManageTiles then selects it.
  /// </summary>
  public partial class CreateWebsiteControl : UserControl
  {
    public CreateWebsiteControl()
    {
      InitializeComponent();
    }

    public HostedApplicationInfo RestoredHostedApp { get; private set; }

    private static ControlWindow MainControlWindow
    {
      get { return (ControlWindow)Application.Current.MainWindow; }
    }

    /// <summary>
    /// Lists the favourites (*.url shortcuts, name and URL) and stops the wait indicator that
    /// ManageTiles started.
    /// </summary>
    public void ReadFavorites()
    {
      CleanupData();
      var favorites = new List<KeyValuePair<string, string>>();
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
      if (Directory.Exists(folder))
      {
        foreach (string file in Directory.GetFiles(folder, "*.url", SearchOption.AllDirectories))
        {
          string url = File.ReadAllLines(file).Where(line => line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase)).Select(line => line.Substring(4)).FirstOrDefault();
          if (url != null)
          {
            favorites.Add(new KeyValuePair<string, string>(Path.GetFileNameWithoutExtension(file), url));
          }
        }
      }
      ListBoxFavorites.ItemsSource = favorites.OrderBy(favorite => favorite.Key).ToList();
      MainControlWindow.WaitIndicatorElement.StopAnimation();
    }

    public void CleanupData()
    {
      ListBoxFavorites.ItemsSource = null;
      TextBoxName.Text = string.Empty;
      TextBoxUrl.Text = string.Empty;
      RestoredHostedApp = null;
    }

    private void ListBoxFavorites_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (ListBoxFavorites.SelectedItem != null)
      {
        var favorite = (KeyValuePair<string, string>)ListBoxFavorites.SelectedItem;
        TextBoxName.Text = favorite.Key;
        TextBoxUrl.Text = favorite.Value;
      }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      ButtonOK.IsEnabled = TextBoxName.Text.Trim().Length > 0 && Uri.IsWellFormedUriString(TextBoxUrl.Text.Trim(), UriKind.Absolute);
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
      RestoredHostedApp = MainControlWindow.AmsRuntimeMgr.AddWebSite(TextBoxName.Text.Trim(), TextBoxUrl.Text.Trim());
      Visibility = Visibility.Collapsed;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      RestoredHostedApp = null;
      Visibility = Visibility.Collapsed;
    }
  }
}
