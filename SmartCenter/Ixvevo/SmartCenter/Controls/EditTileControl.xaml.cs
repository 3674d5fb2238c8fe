using System;
using System.Windows;
using System.Windows.Controls;

using hp.SmartCenter.AmsConfig;
using hp.SmartCenter.AmsRuntime;

namespace Ixvevo.SmartCenter.Controls
{
  /// <summary>
  /// Dialog that edits a tile's name, URL (website tiles) and icon. Its DataContext is an AmsForEdit;
  /// OK writes it back to CurrentHostedAppInfo's setting, and both buttons hide the dialog. ManageTiles
  /// handles the same clicks afterwards to refresh its list.
  /// </summary>
  public partial class EditTileControl : UserControl
  {
    public EditTileControl()
    {
      InitializeComponent();
    }

    public HostedApplicationInfo CurrentHostedAppInfo { get; set; }

    public EditTileControlAction Action { get; set; }

    /// <summary>
    /// Set when the user types in the URL box; only then is the setting's AppParameters rewritten.
    /// </summary>
    public bool UrlParameterChanged { get; set; }

    /// <summary>
    /// A tile needs a name; a website tile also needs an absolute URL.
    /// </summary>
    public bool IsTileDataValid
    {
      get
      {
        var edit = DataContext as AmsForEdit;
        return edit != null && !string.IsNullOrWhiteSpace(edit.DisplayName)
          && (edit.AmsType != AppType.WebSite || Uri.IsWellFormedUriString((edit.AppParameters ?? string.Empty).Trim(), UriKind.Absolute));
      }
    }

    public void SetDataContext(AppManagementSetting ams)
    {
      var edit = new AmsForEdit();
      edit.CopyFromAms(ams);
      DataContext = edit;
    }

    public void CleanUpData()
    {
      DataContext = null;
      CurrentHostedAppInfo = null;
      UrlParameterChanged = false;
    }

    private void TextBoxUrl_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (TextBoxUrl.IsKeyboardFocused)
      {
        UrlParameterChanged = true;
      }
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
      var edit = DataContext as AmsForEdit;
      if (!IsTileDataValid || CurrentHostedAppInfo == null)
      {
        return;
      }

      AppManagementSetting ams = CurrentHostedAppInfo.Ams;
      ams.DisplayName = edit.DisplayName.Trim();
      ams.IconPath = edit.IconPath;
      if (UrlParameterChanged)
      {
        // Website tiles are opened by the browser app as "chromeless <url>".
        ams.AppParameters = edit.AmsType == AppType.WebSite ? "chromeless " + edit.AppParameters.Trim() : edit.AppParameters;
      }
      CurrentHostedAppInfo.Caption = ams.DisplayName;
      CurrentHostedAppInfo.Icon = HostedApplicationInfo.LoadIcon(ams);
      Visibility = Visibility.Collapsed;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      UrlParameterChanged = false;
      Visibility = Visibility.Collapsed;
    }
  }
}
