/*
 * Lists the hosted application tiles sorted by display name and lets the user recolour the
 * selected tile and edit, delete, restore or create tiles through overlay panels shown over
 * RectangleCover. Colour edits go into the _amsForEdit buffer, which is filled from a tile's
 * setting when that tile is selected. ApplyChanges writes the buffer back to the tile at
 * _previousSelectedIndex when the selection moves, before the list is rebuilt, and on exit. That
 * index is reset to -1 after a rebuild or a removal, so the buffer is never written into a tile
 * that merely took the old slot. Handlers are attached in Loaded and detached in Unloaded, and
 * hiding the cover hands keyboard focus back to the control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

using hp.SmartCenter;
using hp.SmartCenter.AmsConfig;
using hp.SmartCenter.AmsRuntime;
using hp.BRANEREX.UI.Toolkit.Controls;

namespace Ixvevo.SmartCenter.Controls
{
  public partial class ManageTiles : UserControl
  {
    #region "private variables"
    /// <summary>
    /// Edit buffer bound as DataContext of this control and the tile detail panel. It holds the
    /// selected tile's colours until ApplyChanges copies ChromeColor and CustomChromeColor back to
    /// the list item's setting.
    /// </summary>
    private AmsForEdit _amsForEdit;
    /// <summary>
    /// Snapshot of the selected tile's setting, refreshed by SetItemContext. Cancel in the edit
    /// dialog makes it the edit buffer, which drops unconfirmed edits; after that both fields refer
    /// to one instance.
    /// </summary>
    private AmsForEdit _amsForCancel;
    private SmartCenterApp _smartCenterApp = (SmartCenterApp)Application.Current;
    /// <summary>
    /// Index of the tile whose colours are in _amsForEdit. A value of -1 means no colours are
    /// buffered, so nothing is written back.
    /// </summary>
    private int _previousSelectedIndex = -1;
    /// <summary>
    /// Colours of the preset swatches in the detail panel. A tile whose ChromeColor is not among
    /// them is treated as having a custom colour.
    /// </summary>
    private List<Color> _standardColors;
    private ControlWindow _controlWindowDataContext;
    private PersonalizeContainer _lazyLoadedContainer;
    #endregion "private variables"

    public ControlWindow ControlWindowDataContext
    {
      // Resolved from the main window on first use and cached. A null result is not cached, so the
      // lookup runs again on the next call.
      get { return _controlWindowDataContext ?? (_controlWindowDataContext = Application.Current.MainWindow as ControlWindow); }
    }

    public PersonalizeContainer LazyLoadedContainer
    {
      // Cached after the first non-null result. It dereferences ControlWindowDataContext, so the
      // main window must be a ControlWindow.
      get { return _lazyLoadedContainer ?? (_lazyLoadedContainer = ControlWindowDataContext.LazyLoadedPersonalizeContainer.Content as PersonalizeContainer); }
    }

    public ManageTiles()
    {
      InitializeComponent();
      // Data is set up before events are wired, and the DirectSelectionChanged handler is attached
      // only in Loaded. So the first selection made during construction does not run the selection
      // handler.
      InitializeData();
      InitializeEvents();
    }

    #region "Initialize methods"

    internal void InitializeData()
    {
      _standardColors = new List<Color>();
      // The buffer is kept across repeated calls so existing bindings to it stay valid; the cancel
      // snapshot is recreated each time.
      if (_amsForEdit == null)
      {
        _amsForEdit = new AmsForEdit();
      }
      _amsForCancel = new AmsForEdit();

      // The presets must be collected before any tile is loaded, because SetItemContext tests
      // ChromeColor against them.
      CollectColorsInPanel(TileDetailControlUI.PanelColors);
      TileDetailControlUI.InitializeData();

      FillListItemsSource();

      // Selects index 0 on the first run, or reselects the last index. During construction no
      // selection handler is attached yet, so the tile details are loaded just below.
      SelectFirstItemInList(this, null);

      // Autoselect first tile (if empty string)
      if (string.IsNullOrEmpty(_amsForEdit.AppPath))
      {
        // An empty AppPath means the buffer has never been filled from a tile, so the selected
        // tile's details are loaded directly.
        SetItemContext();
      }
    }

    internal void InitializeEvents()
    {
      // The remaining handlers are attached in Loaded and removed in Unloaded, so they follow each
      // load and unload cycle.
      Loaded += ManageTiles_Loaded;
      Unloaded += PersonalizeUiControlUnloaded;
      KeyDown += ManageTiles_KeyDown;
      IsVisibleChanged += ManageTiles_IsVisibleChanged;
    }

    #endregion "Initialize methods"

    #region "Cleanup methods"

    /// <summary>
    /// Order matters: pending colours are written back before CleanUpData clears the list, because
    /// ApplyChanges reaches the tile through ItemsSource.
    /// </summary>
    public void PersonalizeUiControl_Exit()
    {
      // Apply the pending changes of the selected tile
      PostFinalChanges();

      CleanUpData();
      EditTileControlUI.CleanUpData();
      TileDetailControlUI.CleanUpData();
      CreateWebsiteControlUI.CleanupData();
    }

    public void PostFinalChanges()
    {
      if (_previousSelectedIndex >= 0)
      {
        ApplyChanges(_previousSelectedIndex);
      }
    }

    private void CleanUpData()
    {
      // A direct cast, so an ItemsSource of another collection type throws InvalidCastException; a
      // null ItemsSource passes.
      ObservableCollection<HostedApplicationInfo> itemsSource = (ObservableCollection<HostedApplicationInfo>)PersonalizeListItemSelector.ItemsSource;
      if (itemsSource != null)
      {
        itemsSource.Clear();
      }

      if (_standardColors != null)
      {
        _standardColors.Clear();
      }

      _amsForCancel = null;

      DataContext = null;
    }

    private void PersonalizeUiControlUnloaded(object sender, RoutedEventArgs e)
    {
      // Mirrors ManageTiles_Loaded so handlers are not attached twice when the control is loaded
      // again. RemoveHandler with a new delegate still matches, because delegates compare by
      // target and method.
      PersonalizeListItemSelector.DirectSelectionChanged -= PersonalizeListItemSelector_SelectionChanged;

      RemoveHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(RadioButtonColor_Checked));
      RemoveHandler(ColorPicker.ColorChangedEvent, new RoutedEventHandler(CpColorChanged));

      TileDetailControlUI.ButtonChange.Click -= ButtonChange_Click;
      TileDetailControlUI.ButtonDelete.Click -= ButtonDelete_Click;

      EditTileControlUI.ButtonCancel.Click -= EditTileControlDismissed;
      EditTileControlUI.ButtonOK.Click -= EditTileControlDismissed;

      DeleteConfirmationControlUI.ButtonYes.Click -= ButtonYes_Click;
      DeleteConfirmationControlUI.ButtonNo.Click -= ButtonNo_Click;

      RectangleCover.IsVisibleChanged -= RectangleCoverIsVisibleChanged;

      RestoreDeletedAppControlUI.ButtonOK.Click -= RestoreDeletedAppControlButtonOkClick;
      CreateWebsiteControlUI.ButtonOK.Click -= CreateWebsiteButtonOkClick;
    }

    #endregion "Cleanup methods"

    #region "External Event handlers"

    private void ManageTiles_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (IsVisible)
      {
        // Stops the main window's wait indicator whenever this control becomes visible.
        ControlWindowDataContext.WaitIndicatorElement.StopAnimation();
      }
    }

    private void ManageTiles_KeyDown(object sender, KeyEventArgs e)
    {
      IInputElement focusedElement = Keyboard.FocusedElement;

      // Ignore keydown corresponding to a text box
      TextBox tb = focusedElement as TextBox;
      // Typing in a text box must not move the list selection.
      if (tb != null)
      {
        return;
      }

      // Search tile only if DoneButton is enabled
      // DoneButton is disable if a subelement are being edited (active)
      if (LazyLoadedContainer != null && LazyLoadedContainer.GridDoneButton.IsEnabled)
      {
        // Jumps to the first tile, in display-name order, whose name starts with the key's name,
        // ignoring case. For example, pressing A gives "A" and matches "Audio". A digit key gives
        // a name such as "D1", which matches only names that begin that way.
        ObservableCollection<HostedApplicationInfo> itemsSource = PersonalizeListItemSelector.ItemsSource as ObservableCollection<HostedApplicationInfo>;

        if (itemsSource != null)
        {
          var count = itemsSource.Count;
          for (var i = 0; i < count; i++)
          {
            if (itemsSource[i].Ams.DisplayName.StartsWith(e.Key.ToString(), StringComparison.OrdinalIgnoreCase))
            {
              PersonalizeListItemSelector.SelectedIndex = i;
              // Marking the key as handled stops the search and keeps the key from other handlers.
              e.Handled = true;
              break;
            }
          }
        }
      }
    }

    private void ManageTiles_Loaded(object sender, RoutedEventArgs e)
    {
      Focusable = true;

      if (!BrowserAppIsInstalled())
      {
        // Adding a website needs the browser app. The button is disabled here and never re-enabled
        // in this control.
        ButtonAddWebsite.IsEnabled = false;
      }

      PersonalizeListItemSelector.DirectSelectionChanged += PersonalizeListItemSelector_SelectionChanged;

      // Registered on this control so that Checked events bubbling from any radio button inside it
      // reach RadioButtonColor_Checked, which sorts them by their parent panel.
      AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(RadioButtonColor_Checked));
      AddHandler(ColorPicker.ColorChangedEvent, new RoutedEventHandler(CpColorChanged));

      TileDetailControlUI.ButtonChange.Click += ButtonChange_Click;
      TileDetailControlUI.ButtonDelete.Click += ButtonDelete_Click;

      EditTileControlUI.ButtonCancel.Click += EditTileControlDismissed;
      EditTileControlUI.ButtonOK.Click += EditTileControlDismissed;

      DeleteConfirmationControlUI.ButtonYes.Click += ButtonYes_Click;
      DeleteConfirmationControlUI.ButtonNo.Click += ButtonNo_Click;

      RectangleCover.IsVisibleChanged += RectangleCoverIsVisibleChanged;

      RestoreDeletedAppControlUI.ButtonOK.Click += RestoreDeletedAppControlButtonOkClick;
      RestoreDeletedAppControlUI.ButtonCancel.Click += ButtonCancel_Click;
      CreateWebsiteControlUI.ButtonOK.Click += CreateWebsiteButtonOkClick;
      CreateWebsiteControlUI.ButtonCancel.Click += ButtonCancel_Click;
    }

    #endregion "External Event handlers"

    #region "UI Event handlers"

    public bool BrowserAppIsInstalled()
    {
      // Looks up a setting by a fixed type key. The result is true only when a setting is found
      // and its AppPath exists as a file.
      AppManagementSetting ams = ControlWindowDataContext.AmsRuntimeMgr.StoreManager.FindAmsInSettingsBySearchKey("f1a457c4-42cc-434c-bb9e-4aaeb4521956", SearchKey.Type);

      if (ams == null || !File.Exists(ams.AppPath))
      {
        return false;
      }

      return true;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      // Dismiss CreateWebsiteControlUI
      RectangleCover.Visibility = Visibility.Collapsed;
    }

    private void CreateWebsiteButtonOkClick(object sender, RoutedEventArgs e)
    {
      // Runs only when a website was created. The selection is cleared, the list is rebuilt (which
      // writes back buffered colours and resets the index), and layout is updated so IndexOf can
      // find the item. Selecting the item then raises the selection handler, which loads its
      // details.
      if (CreateWebsiteControlUI.RestoredHostedApp != null)
      {
        PersonalizeListItemSelector.SelectedIndex = -1;
        RebuildListItemsSource();
        PersonalizeListItemSelector.UpdateLayout();
        PersonalizeListItemSelector.SelectedIndex = PersonalizeListItemSelector.IndexOf(CreateWebsiteControlUI.RestoredHostedApp);
      }
      // Dismiss CreateWebsiteControlUI
      RectangleCover.Visibility = Visibility.Collapsed;
    }

    private void RestoreDeletedAppControlButtonOkClick(object sender, RoutedEventArgs e)
    {
      // Same sequence as for a created website, applied to the restored app.
      if (RestoreDeletedAppControlUI.RestoredHostedApp != null)
      {
        PersonalizeListItemSelector.SelectedIndex = -1;
        RebuildListItemsSource();
        PersonalizeListItemSelector.UpdateLayout();
        PersonalizeListItemSelector.SelectedIndex = PersonalizeListItemSelector.IndexOf(RestoreDeletedAppControlUI.RestoredHostedApp);
      }
      // Dismiss RestoreDeletedAppControlUI
      RectangleCover.Visibility = Visibility.Collapsed;
    }

    private void RectangleCoverIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      bool isCoverVisible = (bool)e.NewValue;

      // Set Keyboard.Focus to this control - otherwise it is NULL
      if (!isCoverVisible && IsVisible)
      {
        // The cover has just gone away while this control is shown, so focus returns here and key
        // search works again.
        Focus();
      }
    }

    private void CollectColorsInPanel(Panel panel)
    {
      foreach (var element in panel.Children)
      {
        // Each child of the panel must be a Panel row, or the cast throws InvalidCastException.
        // Only radio buttons with a solid-colour background add a colour.
        var row = (Panel)element;
        foreach (UIElement child in row.Children)
        {
          var radioButton = child as RadioButton;
          if (radioButton != null)
          {
            var brush = radioButton.Background as SolidColorBrush;
            if (brush != null)
            {
              _standardColors.Add(brush.Color);
            }
          }
        }
      }
    }


    private HostedApplicationInfo GetSelectedHostedAppInfo()
    {
      // Reads the item through SelectedIndex. The result is null when nothing is selected or
      // ItemsSource is not an ObservableCollection.
      var index = PersonalizeListItemSelector.SelectedIndex;
      if (index >= 0)
      {
        var itemsSource = PersonalizeListItemSelector.ItemsSource as ObservableCollection<HostedApplicationInfo>;
        if (itemsSource != null)
        {
          return itemsSource[index];
        }
      }
      return null;
    }

    private AppManagementSetting GetSelectedAms()
    {
      HostedApplicationInfo ha = GetSelectedHostedAppInfo();
      return ha == null ? null : ha.Ams;
    }

    private void SetChromeColorOnCurrentHostedAppInfo(Color color)
    {
      // Setting SplashColor on the list item shows the colour at once. The setting itself changes
      // only later, through ApplyChanges.
      var hostedApp = PersonalizeListItemSelector.SelectedItem as HostedApplicationInfo;
      if (hostedApp != null)
      {
        hostedApp.SplashColor = color;
      }
    }

    private void CpColorChanged(object sender, RoutedEventArgs e)
    {
      // Marks the buffer as custom, and makes its CustomChromeColor the active ChromeColor and the
      // item's splash colour.
      _amsForEdit.CustomColorSelected = true;
      _amsForEdit.ChromeColor = _amsForEdit.CustomChromeColor;
      SetChromeColorOnCurrentHostedAppInfo(_amsForEdit.CustomChromeColor);
    }

    private void RadioButtonColor_Checked(object sender, RoutedEventArgs e)
    {
      // Every Checked event inside this control arrives here. A swatch sits in a row whose parent
      // is PanelColors, the custom button sits directly in PanelCustomColor, and any other radio
      // button is ignored.
      var radioButton = e.OriginalSource as RadioButton;
      if (radioButton == null)
      {
        return;
      }

      var panel = radioButton.Parent as Panel;
      if (panel == null)
      {
        return;
      }

      var parentPanel = panel.Parent as Panel;
      if (parentPanel != null && parentPanel.Name.Equals("PanelColors"))
      {
        var brush = radioButton.Background as SolidColorBrush;
        if (brush != null)
        {
          // A preset sets both colours, so a later switch to custom starts from the last preset
          // chosen.
          _amsForEdit.ChromeColor = brush.Color;
          _amsForEdit.CustomChromeColor = brush.Color;

          SetChromeColorOnCurrentHostedAppInfo(brush.Color);

          _amsForEdit.CustomColorSelected = false;
        }
      }
      else if (panel.Name.Equals("PanelCustomColor"))
      {
        // Clears the preset mark so that only the custom choice appears selected, and makes the
        // custom colour active.
        TileDetailControlUI.UnCheckPreSelectedColor();
        _amsForEdit.ChromeColor = _amsForEdit.CustomChromeColor;
      }
    }

    private void SelectFirstItemInList(object sender, RoutedEventArgs e)
    {
      this.PersonalizeListItemSelector.Focusable = true;
      this.PersonalizeListItemSelector.Focus();
      HostedApplicationInfo hostedApp;
      if (this.PersonalizeListItemSelector.Items.Count > 0)
      {
        if (_previousSelectedIndex < 0)
        {
          this.PersonalizeListItemSelector.SelectedIndex = 0;
          _previousSelectedIndex = 0;
        }
        else
        {
          // Setting an unchanged index raises no change event. Clearing to -1 first forces the
          // selection to be applied again; for example, with both at 3, the index goes to -1 and
          // then back to 3.
          if (this.PersonalizeListItemSelector.SelectedIndex == _previousSelectedIndex)
          {
            this.PersonalizeListItemSelector.SelectedIndex = -1;
          }
          this.PersonalizeListItemSelector.SelectedIndex = _previousSelectedIndex;
        }
      }
      if ((this.PersonalizeListItemSelector.SelectedItem == null))
      {
        // GetSelectedHostedAppInfo reads SelectedIndex, so this fallback helps only when an index
        // is set but SelectedItem is still null.
        hostedApp = GetSelectedHostedAppInfo();
        if (hostedApp != null)
        {
          this.PersonalizeListItemSelector.SelectedItem = hostedApp;
        }
      }

      // Set parameters of RestoreDeletedAppControl (need to update the UI before calling the restore)
      RestoreDeletedAppControlUI.RefreshColl();
    }

    private void SetItemContext()
    {
      if (this.PersonalizeListItemSelector.SelectedItem != null)
      {
        HostedApplicationInfo hostedApp = this.PersonalizeListItemSelector.SelectedItem as HostedApplicationInfo;
        AppManagementSetting ams = hostedApp == null ? null : hostedApp.Ams;
        EditTileControlUI.CurrentHostedAppInfo = hostedApp;
        if (ams != null)
        {
          // Bindings are set once; later calls refill the same buffer through CopyFromAms, so the
          // bindings stay attached.
          if (this.DataContext == null)
          {
            this.DataContext = _amsForEdit;
            this.TileDetailControlUI.DataContext = _amsForEdit;
          }

          _amsForEdit.CopyFromAms(ams);
          _amsForCancel.CopyFromAms(ams);

          // Transparent black means no custom colour. The fallback order is CustomChromeColor,
          // then ChromeColor, then LightGreen; for example, when both colours are unset, the
          // custom colour becomes LightGreen.
          var emptyColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);

          if (_amsForEdit.CustomChromeColor == emptyColor)
          {
            _amsForEdit.CustomChromeColor = _amsForEdit.ChromeColor;
          }

          if (_amsForEdit.CustomChromeColor == emptyColor)
          {
            _amsForEdit.CustomChromeColor = Colors.LightGreen;
          }

          TileDetailControlUI.ColorPickerUI.CurrentColor = _amsForEdit.ChromeColor;

          // A ChromeColor equal to a preset swatch gives CustomColorSelected false; any other
          // value gives true.
          bool found = _standardColors.Any(stdColor => _amsForEdit.ChromeColor.Equals(stdColor));
          _amsForEdit.CustomColorSelected = !found;

          TileDetailControlUI.CheckColor(_amsForEdit.CustomChromeColor);
          this.TileDetailControlUI.iconApplication.Source = hostedApp.Icon;
          this.TileDetailControlUI.iconApplicationChrome.Source = hostedApp.Icon;

          var visibility = Visibility.Hidden;

          // The Change button shows only for user-editable websites, or when Left Ctrl and Left
          // Shift are held as the tile is selected.
          if (ams.AmsType == AppType.WebSite && ams.UserEditable)
          {
            visibility = Visibility.Visible;
          }

          if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
          {
            visibility = Visibility.Visible;
          }

          TileDetailControlUI.ButtonChange.Visibility = visibility;

          PersonalizeListItemSelector.UpdateLayout();
        }
      }
    }

    public void ApplyChanges(int index)
    {
      // Only the two colour fields are written back. The index is not checked against Count, so
      // callers must keep it valid; this is why it is reset to -1 after a rebuild or a removal.
      var itemsSource = PersonalizeListItemSelector.ItemsSource as ObservableCollection<HostedApplicationInfo>;
      if (itemsSource != null && itemsSource.Count > 0)
      {
        var ams = itemsSource[index].Ams;
        if (ams != null)
        {
          ams.ChromeColor = _amsForEdit.ChromeColor;
          ams.CustomChromeColor = _amsForEdit.CustomChromeColor;
        }
      }
    }

    private void PersonalizeListItemSelector_SelectionChanged(object sender, DirectSelectionChangedEventArgs e)
    {
      // The order matters: the buffer goes back to the old tile before the new tile is loaded into
      // it. Reversed, the new tile's colours would overwrite the old tile.
      if (_previousSelectedIndex >= 0)
      {
        ApplyChanges(_previousSelectedIndex);
      }

      SetItemContext();

      _previousSelectedIndex = PersonalizeListItemSelector.SelectedIndex;

      // Update EditTileControlUI
      var itemsSource = PersonalizeListItemSelector.ItemsSource as ObservableCollection<HostedApplicationInfo>;
      // A cleared selection leaves the index at -1, and the edit dialog keeps its previous tile.
      if (itemsSource != null && _previousSelectedIndex >= 0)
      {
        EditTileControlUI.CurrentHostedAppInfo = itemsSource[_previousSelectedIndex];
        EditTileControlUI.SetDataContext(EditTileControlUI.CurrentHostedAppInfo.Ams);
      }
    }

    private void FillListItemsSource()
    {
      // The list is rebuilt only when none exists yet or it is empty.
      if (PersonalizeListItemSelector.ItemsSource == null || !PersonalizeListItemSelector.HasItems)
      {
        RebuildListItemsSource();
      }
    }

    private void RebuildListItemsSource()
    {
      // Buffered colours belong to the tile at _previousSelectedIndex in the current list. Write
      // them back and forget the index, as the rebuilt list may hold another tile there.
      if (PersonalizeListItemSelector.HasItems)
      {
        PostFinalChanges();
        _previousSelectedIndex = -1;
      }
      // The new collection holds the runtime's own HostedApplicationInfo objects, sorted by
      // display name, so ApplyChanges changes the settings those objects share.
      PersonalizeListItemSelector.ItemsSource = new ObservableCollection<HostedApplicationInfo>(ControlWindowDataContext.AmsRuntimeMgr.HostedAppColl.OrderBy(hostAppInfo => hostAppInfo.Ams.DisplayName));
    }

    private void ButtonChange_Click(object sender, RoutedEventArgs e)
    {
      // Opens the edit dialog in Change mode over the cover.
      RectangleCover.Visibility = Visibility.Visible;

      EditTileControlUI.Action = EditTileControlAction.Change;
      EditTileControlUI.Visibility = Visibility.Visible;

      // For web sites, we only need to edit the URL contained in the parameters. 
      if (_amsForEdit.AmsType == AppType.WebSite)
      {
        // We just need to remove the 'chromeless' parameter and its value from the string that we are showing in UI
        _amsForEdit.AppParameters = _amsForEdit.AppParameters.Replace("chromeless ", string.Empty);

        // Rebinding the same object forces the dialog to read the changed AppParameters again.
        EditTileControlUI.DataContext = null;
        // set back AmsForEdit instance
        EditTileControlUI.DataContext = _amsForEdit;
      }
    }

    private void SelectItemBasedOnHostedApp(HostedApplicationInfo hostedApp)
    {
      var itemsSource = PersonalizeListItemSelector.ItemsSource as ObservableCollection<HostedApplicationInfo>;
      if (itemsSource != null)
      {
        int index = itemsSource.IndexOf(hostedApp);
        // Clearing both values first means the selection handler writes nothing back and loads the
        // target fresh. An item not in the list gives index -1, which leaves nothing selected.
        PersonalizeListItemSelector.SelectedIndex = -1;
        _previousSelectedIndex = -1;
        PersonalizeListItemSelector.SelectedIndex = index;
      }
    }

    private void EditTileControlDismissed(object sender, RoutedEventArgs e)
    {
      // OK and Cancel both come here and are told apart by button name. OK with invalid tile data
      // keeps the dialog open.
      bool dismiss = true;
      var btn = sender as Button;
      if (btn != null)
      {
        if (btn.Name.Equals("ButtonOK"))
        {
          if (EditTileControlUI.IsTileDataValid)
          {
            if (EditTileControlUI.Action == EditTileControlAction.New)
            {
              // A new tile is added to the runtime collection, so the list is rebuilt and the new
              // item is selected.
              RebuildListItemsSource();
              PersonalizeListItemSelector.UpdateLayout();
              if (EditTileControlUI.CurrentHostedAppInfo != null)
              {
                SelectItemBasedOnHostedApp(EditTileControlUI.CurrentHostedAppInfo);
              }
            }
            else if (EditTileControlUI.Action == EditTileControlAction.Change)
            {
              RebuildListItemsSource();
              PersonalizeListItemSelector.UpdateLayout();
              var itemsSource = PersonalizeListItemSelector.ItemsSource as ObservableCollection<HostedApplicationInfo>;
              if (itemsSource != null)
              {
                // Clearing first forces the handler to reload the changed tile even if it stays at
                // the same index.
                PersonalizeListItemSelector.SelectedIndex = -1;
                PersonalizeListItemSelector.SelectedIndex = itemsSource.IndexOf(EditTileControlUI.CurrentHostedAppInfo);
              }
              var currHostedApp = PersonalizeListItemSelector.SelectedItem as HostedApplicationInfo;
              if (currHostedApp != null)
              {
                // Required for when user changes name or icon for Website, and then changes URL.
                currHostedApp.Caption = EditTileControlUI.CurrentHostedAppInfo.Caption;
                currHostedApp.Icon = EditTileControlUI.CurrentHostedAppInfo.Icon;
              }

              EditTileControlUI.UrlParameterChanged = false;
            }

            if (EditTileControlUI.CurrentHostedAppInfo != null)
            {
              // The buffer is refilled from the edited setting, and the icon is kept separately.
              _amsForEdit.CopyFromAms(EditTileControlUI.CurrentHostedAppInfo.Ams);
              _amsForEdit.Icon = EditTileControlUI.CurrentHostedAppInfo.Icon; // required for when the user changes name and icon for a website but does not change the URL
              DataContext = _amsForEdit;
            }
          }
          else
          {
            dismiss = false;
          }
        }
        else
        {
          // Restores the snapshot taken at selection, and then reloads the colour controls from
          // the selected tile.
          _amsForEdit = _amsForCancel;
          TileDetailControlUI.DataContext = _amsForEdit;
          EditTileControlUI.DataContext = _amsForEdit;
          SetItemContext();
        }
      }

      if (dismiss)
      {
        // Hiding the cover raises RectangleCoverIsVisibleChanged, which gives focus back to this
        // control.
        RectangleCover.Visibility = Visibility.Hidden;
      }
    }

    private void ButtonCreateNewTile_Click(object sender, RoutedEventArgs e)
    {
      // The wait indicator runs while favourites are read for the website dialog.
      ControlWindowDataContext.WaitIndicatorElement.StartAnimation();

      CreateWebsiteControlUI.ReadFavorites();

      CreateWebsiteControlUI.Visibility = Visibility.Visible;
      RectangleCover.Visibility = Visibility.Visible;
    }

    private void ButtonRestoreDeletedApp_Click(object sender, RoutedEventArgs e)
    {
      RestoreDeletedAppControlUI.Visibility = Visibility.Visible;
      RectangleCover.Visibility = Visibility.Visible;
    }

    private void ButtonDelete_Click(object sender, RoutedEventArgs e)
    {
      var hostedApp = PersonalizeListItemSelector.SelectedItem as HostedApplicationInfo;
      if (hostedApp != null)
      {
        // With Shift held, the tile is deleted without confirmation. Since Shift is still down,
        // ButtonYes_Click also removes the setting from the store.
        var shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift));

        if (shiftPressed)
        {
          ButtonYes_Click(null, null);
          DeleteConfirmationControlUI.Visibility = Visibility.Hidden;
          RectangleCover.Visibility = Visibility.Hidden;
          return;
        }

        DeleteConfirmationControlUI.TextBlockTileName.Text = hostedApp.Ams.DisplayName;
        DeleteConfirmationControlUI.ImageTileIcon.Source = hostedApp.Icon;
      }

      // The dialog also opens when nothing is selected; Yes then does nothing, because the index
      // is -1.
      DeleteConfirmationControlUI.Visibility = Visibility.Visible;
      RectangleCover.Visibility = Visibility.Visible;
    }

    private void ButtonNo_Click(object sender, RoutedEventArgs e)
    {
      DeleteConfirmationControlUI.Visibility = Visibility.Hidden;
      RectangleCover.Visibility = Visibility.Hidden;
    }

    private void ButtonYes_Click(object sender, RoutedEventArgs e)
    {
      DeleteConfirmationControlUI.Visibility = Visibility.Hidden;
      RectangleCover.Visibility = Visibility.Hidden;

      var index = PersonalizeListItemSelector.SelectedIndex;
      if (index >= 0)
      {
        var itemsSource = PersonalizeListItemSelector.ItemsSource as ObservableCollection<HostedApplicationInfo>;
        if (itemsSource != null)
        {
          var ams = itemsSource[index].Ams;

          // The setting is marked as user-deleted, and it stays in the store unless Shift is held
          // below.
          ams.UserDeleted = true;

          itemsSource.RemoveAt(index);


          var hostedApp = ControlWindowDataContext.AmsRuntimeMgr.FindHostedApplicationInfo(ams);
          if (hostedApp != null)
          {
              // A running app is closed with the configured wait before it is dropped from the
              // runtime collection.
              if (hostedApp.IsRunning)
              {
                  hostedApp.Close(hp.SmartCenter.Properties.Settings.Default.CloseTimeBeforeKill);
              }
              ControlWindowDataContext.AmsRuntimeMgr.HostedAppColl.Remove(hostedApp);
          }

          // When SHIFT is pressed, remove the tile's setting from the store.
          var shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift));
          if (shiftPressed)
          {
            ControlWindowDataContext.AmsRuntimeMgr.StoreManager.AppStoreSettings.RemoveSetting(ams);
          }


          // Selects the tile that moved into the freed slot, or the new last tile. For example,
          // with 5 tiles, deleting index 4 leaves 4 tiles and selects index 3, while deleting
          // index 2 selects the former fourth tile.
          if (itemsSource.Count > 0)
          {
            if (index == itemsSource.Count)
            {
              index--;
            }

            ams = itemsSource[index].Ams;
            _amsForEdit.CopyFromAms(ams);

            // Need to load tile details for new selected tile
            _previousSelectedIndex = -1;
            // Clearing first forces the handler to load the tile even if the index is unchanged.
            PersonalizeListItemSelector.SelectedIndex = -1;
            PersonalizeListItemSelector.SelectedIndex = index;
          }
          else
          {
            // The list is empty, so the detail panel is cleared and has no data context.
            _previousSelectedIndex = -1;
            PersonalizeListItemSelector.SelectedIndex = -1;
            TileDetailControlUI.iconApplication.Source = null;
            TileDetailControlUI.iconApplicationChrome.Source = null;
            TileDetailControlUI.ColorPickerUI.CurrentColor = Colors.White;
            TileDetailControlUI.DataContext = null;
          }

          // Refreshes the restore list so that it reflects the deletion.
          RestoreDeletedAppControlUI.RefreshColl();
        }
      }
    }

    private void StackPanel_GiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
    }

    #endregion "UI Event handlers"
  }
}
