/*
 * Drives a WPF settings panel where the user picks an SMTP provider and enters mail credentials
 * for notes, either reusing the calendar account or a separate one, and verifies them before they
 * are saved. On load it finds its template parts, wires their handlers, reads the current user's
 * settings into objUser, blanks any provider other than smtp.gmail.com, and fills the main form;
 * unloading detaches the handlers. Field edits go through CheckForEmail and
 * ChecksForAdvanceEmailLogin, which recompute the shared authentication flags that enable or
 * disable Login and Done. Login queues an authentication method on the dispatcher, the advanced
 * overlay writes accepted values back into objUser and the main fields, and Done persists them
 * through UserClass and raises SettingDone_Clicked.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using BelreRio.Classes;
using BelreRio.DAL.Common;
using BelreRio.CommonControls;
using BelreRio.Objects;

using LorvoVan.Common;
namespace BelreRio.Controls
{
    /// <summary>
    /// Interaction logic for NotesSetting.xaml
    /// </summary>
    public partial class NotesSetting : UserControl
    {
        #region Variables
        /// <summary>
        /// Created by the field initializer, so RestoreData.GetInstance runs with the
        /// NonWatermarkResources filter before the constructor body.
        /// </summary>
        RestoreData restoreDataFiles = RestoreData.GetInstance(RestoreData.fileFilter.NonWatermarkResources);
        
        /// <summary>
        /// The data-access helpers below stay null until InitializeControls creates them in the
        /// Loaded handler, so no method that uses them can run before the control has loaded.
        /// </summary>
        UserClass objUserClass = null;
        ProviderSettingsClass objProviderClass = null;
        CommonDataFunctions objCommon = null;
        
        MailToGoogle objSendMailClass = null;
        
        /// <summary>
        /// In-memory copy of the user's mail settings. Several handlers edit it without saving;
        /// _btnDone_Click later passes its Provider and IsSSLEnable to SaveUserEmailSettings.
        /// </summary>
        UserObject objUser = null;
        /// <summary>
        /// Filled from CommonDataFunctions.familyID on load and reused by FillDetails and
        /// RefreshSettingScreen to reload the same user.
        /// </summary>
        int userId;
        /// <summary>
        /// Port written whenever a port box is blank, reset or rejected, and whenever a non-Google
        /// provider is blanked out.
        /// </summary>
        private string googlePort = "587";
        private string googleDomain = "@gmail.com";

        #region user control variables

        /// <summary>
        /// Shared message overlay for progress, success, failure and port errors;
        /// Common_HandleOkOnError hides it again.
        /// </summary>
        ErrorMessage _uc_ErrorControl;

        Button _btnDone;
        Button _btnCancel;
        Button _btnLogin;
        CustomizedPasswordBox _pbxEmailPassword;
        ListBox _lbxSMTPList;

        Button _btnSMTPPro;
        /// <summary>
        /// Set when the main fields hold stored or just-verified credentials; the first later
        /// change to the user name then clears the password once and resets this flag.
        /// </summary>
        private bool _IsEmailSettingChangeFirstTime = false;

        Button _btnAbout;
        Button _btnOk;
        TextBlock _tblVersion;
        Button _onScreenTest;
        TextBox _txtEmailUserName;
        TextBox _txtEmailPort;
        /// <summary>
        /// Focus is parked here while a login is being verified, so none of the input fields keeps
        /// keyboard focus.
        /// </summary>
        TextBox _txtFocus;
        TextBlock _tblMessage;
        /// <summary>
        /// True while FillDetails runs after the calendar checkbox is clicked, so the TextChanged
        /// it causes on the user name does not clear the password.
        /// </summary>
        bool _boolIsCheckedCheckChanged = false;

        Grid _grdMain;
        Grid _grdSMTP;
        CheckBox _chbUseCalSettings;

        Rectangle _TransparentBG;

        Grid _grdContainerAbouts;
        ContentControl _conAbout;

        Window _wnd;
        /// <summary>
        /// Cloned from the OnCloseWindowClick resource in InitializeControls; its Completed event
        /// clears the main fields.
        /// </summary>
        Storyboard sbCloseSettings = null;

        Run _tblUrl;

        Run runHelpText;
        /// <summary>
        /// Whether the advanced values are verified or equal the stored ones; read by
        /// EnableDisableAdvanceDoneButton.
        /// </summary>
        private bool _IsAuthenticationSuceededForAdvanceEmail = true;
        #endregion
        #region EMail Setting Variable
        Button _btnAdvance;
        
        Rectangle _TransparentBGAdvance;
        ContentControl _conAdvanceSetting;
        Button _btnDoneAdvance;
        Button _btnCancelAdvance;
        ComboBox _cmbAdvanceSetting;

        TextBox _txtEmailUsernameAdvance;
        CustomizedPasswordBox _pbxEmailPasswordAdvance;
        TextBox _txtPort;
        TextBlock _tblUseDefault;
        Button _btnUseDefault;
        TextBox _txtSMTP;
        Button _btnAdvanceLogin;
        CheckBox _chbSSL;
        TextBlock _tblHeadingGoogleInfo;
        TextBlock _tblAdvanceHeading;
        
        /// <summary>
        /// Mirrors _IsEmailSettingChangeFirstTime for the advanced overlay: after stored values are
        /// copied in or a login starts, the first user name edit clears the advanced password.
        /// </summary>
        private bool _IsEmailSettingChangeFirstTimeAdvance = false;
        /// <summary>
        /// True while the advanced overlay is open; picks which panel's buttons get focus after a
        /// message and makes CloseAdvanceSettings act only once.
        /// </summary>
        bool boolIsAdvanceClick = false;
        #endregion

        /// <summary>
        /// Whether the main credentials may be saved: true for stored, empty or calendar-shared
        /// values and after a successful login, false after any other edit. EnableDisableDoneButton
        /// requires it.
        /// </summary>
        private bool _isUserAuthenticated = true;
        #endregion Variables

        #region Events

        #region SettingDone
        /// <summary>
        /// Raised after the main Done button has saved the settings, so the host can close or
        /// refresh the panel.
        /// </summary>
        public delegate void SettingDone();
        public event SettingDone SettingDone_Clicked;
        #endregion SettingDone
        #region SettingCancel
        /// <summary>
        /// Raised when the main Cancel button is clicked; nothing is saved here.
        /// </summary>
        public delegate void SettingCancel();
        public event SettingCancel SettingCancel_Clicked;
        #endregion SettingCancel
        #region LinkClicked
        /// <summary>
        /// Raised when the link run on the about screen is clicked.
        /// </summary>
        public delegate void LinkClicked();
        public event LinkClicked SourceLinkClicked;
        #endregion LinkClicked
        #endregion Events

        #region constuctor
        /// <summary>
        /// Constructor
        /// </summary>
        public NotesSetting()
        {
            // The template parts are not looked up here; that waits for Loaded, when the template
            // has been applied.
            InitializeComponent();

            // Template lookup and handler wiring happen in the Loaded handler; Unloaded removes
            // the handlers again.
            this.Loaded += new RoutedEventHandler(NotesSetting_Loaded);
            this.Unloaded += new RoutedEventHandler(NotesSetting_Unloaded);
        }
        #endregion
        #region Window level events
        private void NotesSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches every handler, including the ones on the window and on the
            // Common.HandleOkOnError event, so they do not keep calling this control after it is
            // unloaded.
            SetHandles(false);
        }
        private void NotesSetting_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stored so SetHandles can hook the window's KeyUp for the Tab focus trap.
                _wnd = Window.GetWindow(this);

                InitializeControls();
                SetHandles(true);
                // The rest of the loading runs only when tblAdvanceHeading was found in the
                // template; otherwise the form stays unfilled.
                if (_tblAdvanceHeading != null)
                {
                    // Russian UI text gets a normal font style for the advanced heading; every
                    // other language gets italics.
                    if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ru")
                    {
                        _tblAdvanceHeading.FontStyle = FontStyles.Normal;
                    }
                    else
                    {
                        _tblAdvanceHeading.FontStyle = FontStyles.Italic;
                    }
                    //Fill the objUser object based on the userId
                    //---

                    userId = CommonDataFunctions.familyID;
                    // Reads the stored settings; the checks below change only this in-memory copy,
                    // not the saved data.
                    objUser = objUserClass.GetUserDetails(userId);
                    if (objUser != null)
                    {
                        if (!string.IsNullOrEmpty(objUser.Provider))
                        {
                            // Any provider other than smtp.gmail.com (compared case-insensitively)
                            // is cleared with its user name and password, and the port goes back
                            // to googlePort.
                            if (objUser.Provider.ToLower() != "smtp.gmail.com")
                            {
                                objUser.Provider = string.Empty;
                                objUser.UserNameForMail = string.Empty;
                                objUser.Password = string.Empty;
                                objUser.Port = googlePort;
                            }
                        }
                        // The calendar account gets the same treatment, and sharing it is turned
                        // off because there is nothing left to share.
                        if (!string.IsNullOrEmpty(objUser.CalendarProvider) && objUser.CalendarProvider.ToLower() != "smtp.gmail.com")
                        {
                            objUser.CalendarProvider = string.Empty;
                            objUser.CalendarUserNameforMail = string.Empty;
                            objUser.CalendarUserPassword = string.Empty;
                            objUser.CalendarPort = googlePort;
                            objUser.IsSameAsCalendarSetting = false;
                        }
                    }
                    // The global notes flag becomes true only when the source in use, either the
                    // calendar account or the own account, has a provider, user name and password.
                    if (objUser.IsSameAsCalendarSetting)
                    {
                        if (!string.IsNullOrEmpty(objUser.CalendarProvider) && !string.IsNullOrEmpty(objUser.CalendarUserPassword) && !string.IsNullOrEmpty(objUser.CalendarUserNameforMail))
                        {
                            Common.IsSettingSetForNotes = true;
                        }
                        else
                        {
                            Common.IsSettingSetForNotes = false;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(objUser.Provider) && !string.IsNullOrEmpty(objUser.UserNameForMail) && !string.IsNullOrEmpty(objUser.Password))
                        {
                            Common.IsSettingSetForNotes = true;
                        }
                        else
                        {
                            Common.IsSettingSetForNotes = false;
                        }
                    }
                    #region Email Setting Functions
                    // The order matters: the list must be filled before FillDetails can select the
                    // stored provider in it, and the buttons are rechecked last against the filled
                    // fields.
                    FillSmtpProviderListBox();
                    FillDetails(objUser.IsSameAsCalendarSetting);
                    EnableDisableEmailButton();
                    EnableDisableDoneButton();
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// When Google is the selected provider and the port box is left empty, the box is filled
        /// with googlePort as focus leaves it.
        /// </summary>
        private void _txtEmailPort_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;

                if (itm != null)
                {
                    // Compares the item's display text with the localized SC_Google resource,
                    // because FillSmtpProviderListBox puts that resource into the Google item's
                    // Content.
                    if (itm.Content.ToString() == (string)this.FindResource("SC_Google") && _txtEmailPort.Text == string.Empty)
                    {
                        _txtEmailPort.Text = googlePort;
                    }
                }
            }
            catch (Exception ex)
            {
                //Log exception
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Runs when Common raises HandleOkOnError. It hides the message and returns focus to Done,
        /// or to Cancel when Done is disabled, in whichever panel is open.
        /// </summary>
        private void Common_HandleOkOnError(object sender)
        {
            if (_uc_ErrorControl.Visibility == Visibility.Visible)
            {
                _uc_ErrorControl.Visibility = Visibility.Hidden;
            }
            if (boolIsAdvanceClick)
            {
                if (_btnDoneAdvance.IsEnabled)
                {
                    _btnDoneAdvance.Focus();
                }
                else
                {
                    _btnCancelAdvance.Focus();
                }
            }
            else
            {
                if (_btnDone.IsEnabled)
                {
                    _btnDone.Focus();
                }
                else
                {
                    _btnCancel.Focus();
                }
            }
            // Restores the tab stops that the login click turned off while verification was
            // running.
            SetTab(true);
            // After a failed or pending verification, focus goes to the user name so the user can
            // correct it.
            if (!_isUserAuthenticated)
            {
                _txtEmailUserName.Focus();
            }
        }
        private void _lbxSMTPList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;

                if (itm != null)
                {
                    // Choosing Google with a blank or invalid port fills in googlePort; other
                    // providers leave the port box as it is.
                    if (itm.Content.ToString() == (string)this.FindResource("SC_Google"))
                    {
                        if (!objCommon.ValidateEventObjectProperty(_txtEmailPort.Text))
                        {
                            _txtEmailPort.Text = googlePort;
                        }
                    }
                }
                
                // Recomputes the provider caption, the authentication flag and both button states
                // for the new selection.
                CheckForEmail();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _txtEmailUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Builds the stored name in the form that FillDetails or a login would leave in
                // the box, so an unchanged name does not count as an edit.
                string strTemp = objUser.UserNameForMail;
                if (strTemp != string.Empty)
                {
                    if (!(strTemp.Contains("@")))
                    {
                        strTemp = strTemp + googleDomain;
                    }
                }
                if (_IsEmailSettingChangeFirstTime && !_boolIsCheckedCheckChanged)
                {
                    if (_txtEmailUserName.Text != strTemp)
                    {
                        _pbxEmailPassword.Text = string.Empty;
                        _IsEmailSettingChangeFirstTime = false;
                    }
                }
                CheckForEmail();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Any edit to the password or port goes through CheckForEmail, which marks the credentials
        /// as unverified and refreshes the buttons.
        /// </summary>
        private void _pbxEmailPassword_PasswordChanged(object sender, TextChangedEventArgs e)
        {
            CheckForEmail();
        }
        private void _txtEmailPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckForEmail();
        }
        #endregion Window level events

        #region Button / Click events
        #region General Email settings
        
        /// <summary>
        /// Checks the port first. An empty port becomes googlePort; a port that is not a natural
        /// number fitting in an int aborts with ERR_Port and clears the credentials.
        /// </summary>
        private void _btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _txtEmailPort.Text = _txtEmailPort.Text.Trim();
                bool boolPortTextBoxIsNotEmpty = objCommon.ValidateEventObjectProperty(_txtEmailPort.Text);
                bool boolIsNaturalNumber = true;
                
                if (boolPortTextBoxIsNotEmpty)
                {
                    bool boolIsMatch = false;
                    // IsNaturalNumber rejects signs, spaces and zero; IsIntValue then rejects
                    // values too large for Int32, such as "99999999999".
                    boolIsMatch = IsNaturalNumber(_txtEmailPort.Text);
                    if (boolIsMatch)
                    {
                        boolIsNaturalNumber = IsIntValue(_txtEmailPort.Text);
                    }
                    else
                    {
                        boolIsNaturalNumber = false;
                    }
                }
                else
                {
                    _txtEmailPort.Text = googlePort;
                }

                if (boolIsNaturalNumber)
                {
                    // Login is disabled, focus is parked and tabbing is turned off so nothing can
                    // be changed while the verifying message is shown.
                    _btnLogin.IsEnabled = false;
                    _txtFocus.Focus();
                    SetTab(false);
                    
                    _uc_ErrorControl.Visibility = Visibility.Visible;
                    _uc_ErrorControl.Focus();
                    // The two flags passed to Open differ from the final messages: the progress
                    // message is opened with false, the result messages with true.
                    _uc_ErrorControl.Open((string)this.FindResource("ERR_Verifying"), this, false, true);

                    #region Advance Settings
                    // The advanced fields are seeded with the main values so that either
                    // authentication method can read its server, port and SSL setting from them.
                    _txtSMTP.Text = objUser.Provider;
                    _txtPort.Text = _txtEmailPort.Text;
                    _txtEmailUsernameAdvance.Text = _txtEmailUserName.Text;
                    _pbxEmailPasswordAdvance.Text = _pbxEmailPassword.Text;
                    _chbSSL.IsChecked = objUser.IsSSLEnable;
                    #endregion
                    // An empty or Gmail provider uses the list-based Google check; a provider set
                    // through the advanced overlay uses the advanced check with SSL.
                    if (string.IsNullOrEmpty(objUser.Provider) || objUser.Provider.ToLower() == "smtp.gmail.com")
                    {
                        // Background priority is below Render, so the verifying message is drawn
                        // before the authentication runs on the UI thread.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.ThreadStart)delegate() { PerformAuthentication(); });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.ThreadStart)delegate() { PerformAuthenticationForAdvanceSettings(); });
                    }
                }
                else
                {
                    // On a bad port the user name and password are wiped and the port is reset, so
                    // the form returns to an empty state.
                    _uc_ErrorControl.Visibility = Visibility.Visible;
                    _uc_ErrorControl.Open((string)this.FindResource("ERR_Port"), this, true, true);
                    _txtEmailUserName.Text = string.Empty;
                    _pbxEmailPassword.Text = string.Empty;
                    _txtEmailPort.Text = googlePort;
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _chbUseCalSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops the user name TextChanged handler from treating the refill below as a user
                // edit; FillDetails resets the flag when it finishes.
                _boolIsCheckedCheckChanged = true;
                Boolean isChecked = _chbUseCalSettings.IsChecked.Value;
                // Checked loads the calendar account into the main fields; unchecked loads the
                // user's own stored account.
                FillDetails(isChecked);


            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// A click anywhere in the main grid first closes the SMTP provider popup if it is open.
        /// </summary>
        private void _grdMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_grdSMTP != null)
                {
                    if (_grdSMTP.Visibility == Visibility.Visible)
                    {
                        Storyboard PopUpCloseStoryBoard = (Storyboard)this.FindResource("OnBtnSMTPCloseClick");
                        PopUpCloseStoryBoard.Begin(_lbxSMTPList, true);
                    }
                }

                // Only a click that lands directly on a Grid, not on a child control, moves focus
                // from an input field to Cancel. This makes the field lose focus, so handlers such
                // as _txtEmailPort_LostFocus run.
                if (e.Source.GetType().ToString() == "System.Windows.Controls.Grid")
                {
                    if (_txtEmailUserName.IsFocused || _pbxEmailPassword.IsFocused || _txtEmailPort.IsFocused)
                    {
                        _btnCancel.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised only if a host has subscribed.
            if (SettingCancel_Clicked != null)
            {
                SettingCancel_Clicked();
            }
        }

        /// <summary>
        /// Saves the main settings, updates the notes-enabled and global flags, then tells the
        /// host.
        /// </summary>
        private void _btnDone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region CheckEmailSetting
                // Without a selection the first list item is used, so the later null test on itm
                // relies on the list not being empty.
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;
                if (itm == null)
                {
                    SMTPProviderItem tempItem = _lbxSMTPList.Items[0] as SMTPProviderItem;
                    itm = new SMTPProviderItem(tempItem.CalProvider, tempItem.ReqAuthenication);
                    itm = _lbxSMTPList.Items[0] as SMTPProviderItem;
                }
                // When both the user name and password are blank, the port is blanked too, so no
                // port is saved without an account.
                if (!(objCommon.ValidateEventObjectProperty(_txtEmailUserName.Text)) && !(objCommon.ValidateEventObjectProperty(_pbxEmailPassword.Text)))
                {
                    _txtEmailPort.Text = string.Empty;
                }

                // Saves the checkbox state, the typed credentials and port, together with the
                // provider and SSL flag from objUser, which the advanced overlay may have changed.
                Boolean blnIsSuccess = objUserClass.SaveUserEmailSettings(_chbUseCalSettings.IsChecked.Value, _txtEmailUserName.Text, _pbxEmailPassword.Text, objUser.Provider, _txtEmailPort.Text, objUser.IsSSLEnable);
                // Notes mail is switched on when the calendar account is shared or both
                // credentials are filled. This method never switches it off; only the advanced
                // None choice does that.
                if (_chbUseCalSettings.IsChecked.Value || (!_chbUseCalSettings.IsChecked.Value && (!string.IsNullOrEmpty(_txtEmailUserName.Text)) && (!string.IsNullOrEmpty(_pbxEmailPassword.Text))))
                {
                    objUser.IsNotesEmailSettingEnable = true;
                }
                blnIsSuccess = objUserClass.SetEnableFieldForNotes(objUser.IsNotesEmailSettingEnable);
                if (((!objCommon.ValidateEventObjectProperty(_txtEmailUserName.Text)) || (itm == null) || (!objCommon.ValidateEventObjectProperty(_pbxEmailPassword.Text)) || (_chbUseCalSettings.IsChecked.Value)) && (_chbUseCalSettings.IsChecked.Value == false))
                {
                    Common.IsSettingSetForNotes = false;
                }
                else
                {
                    Common.IsSettingSetForNotes = true;
                }

                #endregion CheckEmailSetting
                if (SettingDone_Clicked != null)
                {
                    SettingDone_Clicked();
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion
        #region Advance settings
        /// <summary>
        /// Tabbing away from the advanced Done button wraps focus back to the provider combo box,
        /// keeping focus inside the overlay.
        /// </summary>
        private void _btnDoneAdvance_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _cmbAdvanceSetting.Focus();
        }
        /// <summary>
        /// When Done is disabled, Cancel is the last focusable button, so leaving it wraps focus to
        /// the combo box.
        /// </summary>
        private void _btnCancelAdvance_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!_btnDoneAdvance.IsEnabled)
            {
                _cmbAdvanceSetting.Focus();
            }
        }
        /// <summary>
        /// Toggling SSL rechecks only the server, user name and password, not the port, to decide
        /// whether advanced Login is enabled.
        /// </summary>
        private void _chbSSL_Click(object sender, RoutedEventArgs e)
        {
            
            if (string.IsNullOrEmpty(_txtSMTP.Text) || string.IsNullOrEmpty(_txtEmailUsernameAdvance.Text) || string.IsNullOrEmpty(_pbxEmailPasswordAdvance.Text))
            {
                _btnAdvanceLogin.IsEnabled = false;
            }
            else
            {
                _btnAdvanceLogin.IsEnabled = true;
            }
        }
        /// <summary>
        /// Puts the default port for the chosen provider into the box: googlePort when the display
        /// name is "google" (any case), otherwise "25".
        /// </summary>
        private void _btnUseDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            { 
                ProviderComboBoxItem item = _cmbAdvanceSetting.SelectedItem as ProviderComboBoxItem;
                if (item != null)
                {
                    // Content holds ProviderName, as set in FillAdvanceSettingsComboBox, so this
                    // is a name comparison, not a server comparison.
                    if (item.Content.ToString().ToLower() == "google")
                    {
                        _txtPort.Text = googlePort;
                    }
                    else
                    {
                        _txtPort.Text = "25";
                    }
                }
            }
            catch(Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Each of the four advanced inputs reruns ChecksForAdvanceEmailLogin, which decides Login
        /// and Done for the overlay.
        /// </summary>
        private void _txtPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ChecksForAdvanceEmailLogin();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _txtSMTP_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ChecksForAdvanceEmailLogin();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _pbxEmailPasswordAdvance_PasswordChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ChecksForAdvanceEmailLogin();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _txtEmailUsernameAdvance_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The check runs first; the password may then be cleared, which raises its own
                // TextChanged and reruns the check with the empty password.
                ChecksForAdvanceEmailLogin();
                // The first user name change after stored values were copied in or after a login
                // click clears the advanced password once.
                if (_IsEmailSettingChangeFirstTimeAdvance)
                {
                    _pbxEmailPasswordAdvance.Text = string.Empty;
                    _IsEmailSettingChangeFirstTimeAdvance = false;
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _btnAdvanceLogin_Click(object sender, RoutedEventArgs e)
        {
            // Trimming happens outside the try block, so an exception here is not logged by this
            // handler.
            _txtPort.Text = _txtPort.Text.Trim();
            bool boolPortTextBoxIsNotEmpty = objCommon.ValidateEventObjectProperty(_txtPort.Text);
            try
            {

                bool boolIsNaturalNumber = true;

                if (boolPortTextBoxIsNotEmpty)
                {
                    bool boolIsMatch = false;
                    boolIsMatch = IsNaturalNumber(_txtPort.Text);
                    if (boolIsMatch)
                    {
                        boolIsNaturalNumber = IsIntValue(_txtPort.Text);
                    }
                    else
                    {
                        boolIsNaturalNumber = false;
                    }
                }
                else
                {
                    // An empty port is replaced by googlePort and then accepted, because
                    // boolIsNaturalNumber stays true.
                    _txtPort.Text = googlePort;
                }
                if (boolIsNaturalNumber)
                {
                    _btnAdvanceLogin.IsEnabled = false;
                    _txtFocus.Focus();
                    // Arms the one-time password clear, so editing the name after this login
                    // attempt requires the password to be typed again.
                    _IsEmailSettingChangeFirstTimeAdvance = true;

                    _uc_ErrorControl.Visibility = Visibility.Visible;
                    _uc_ErrorControl.Focus();
                    _uc_ErrorControl.Open((string)this.FindResource("ERR_Verifying"), this, false, true);
                    // The method is chosen by objUser.Provider, not by the combo box, so a new
                    // non-Gmail server entered here still goes through PerformAuthentication until
                    // the overlay's Done stores it.
                    if (string.IsNullOrEmpty(objUser.Provider) || objUser.Provider.ToLower() == "smtp.gmail.com")
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.ThreadStart)delegate() { PerformAuthentication(); });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.ThreadStart)delegate() { PerformAuthenticationForAdvanceSettings(); });
                    }
                }
                else
                {
                    _uc_ErrorControl.Visibility = Visibility.Visible;
                    _uc_ErrorControl.Open((string)this.FindResource("ERR_Port"), this, true, true);
                    // A rejected port falls back to the main panel's port text rather than to
                    // googlePort.
                    _txtPort.Text = _txtEmailPort.Text;
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _cmbAdvanceSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ProviderComboBoxItem itm = _cmbAdvanceSetting.SelectedItem as ProviderComboBoxItem;
                if (itm != null)
                {
                    // Runs first so the controls are re-enabled and the Gmail fields are filled;
                    // the None branch below then clears and disables them again.
                    FillAdvanceDetails();
                    if (itm.ItemProvider.ToString().ToLower() == "none")
                    {
                        _txtEmailUsernameAdvance.Text = string.Empty;
                        _pbxEmailPasswordAdvance.Text = string.Empty;
                        _txtPort.Text = string.Empty;
                        _chbSSL.IsChecked = false;
                        _txtSMTP.Text = string.Empty;
                        // With None chosen every advanced input is disabled, so the overlay's Done
                        // can only switch notes mail off.
                        _txtPort.IsEnabled = false;
                        EnableDisableAdvanceCalControls(false);
                    }
                    ChecksForAdvanceEmailLogin();
                }
            }
            catch (Exception ex)
            {
                //Log the exception
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Runs from the dispatcher after a login click. It completes the user name with a domain
        /// taken from the server name, calls AuthenicateUser with the SSL choice, and updates the
        /// Done buttons from the result.
        /// </summary>
        private void PerformAuthenticationForAdvanceSettings()
        {
            try
            {
                bool boolIsAuthenticated = false;
                string temp = _txtEmailUsernameAdvance.Text;

                string _sDomain = _txtSMTP.Text;
                // The domain is everything after the first dot of the server. Example:
                // "smtp.gmail.com" has its first dot at 4, so "gmail.com" is kept and gives
                // "@gmail.com". A server without a dot gives "@" plus the whole server text.
                _sDomain = "@" + _sDomain.Substring(_sDomain.IndexOf(".") + 1, _sDomain.Length - (_sDomain.IndexOf(".") + 1));

                // Only a name without "@" is completed, and the completed name is written back
                // into the box before it is sent.
                if (!(temp.Contains("@")))
                {
                    temp = temp + _sDomain;
                    _txtEmailUsernameAdvance.Text = temp;
                }
                // Convert.ToInt32 relies on the click handler having already checked the port; if
                // it throws, the catch only logs and the Login button stays disabled.
                boolIsAuthenticated = objSendMailClass.AuthenicateUser(_txtSMTP.Text, Convert.ToInt32(_txtPort.Text), _txtEmailUsernameAdvance.Text, _pbxEmailPasswordAdvance.Text, _chbSSL.IsChecked.Value);
                if (boolIsAuthenticated)
                {
                    _uc_ErrorControl.Open((string)this.FindResource("ERR_Authentication_Success"), this, true, true);
                    _uc_ErrorControl.Visibility = Visibility.Visible;
                }
                else
                {
                    _uc_ErrorControl.Open((string)this.FindResource("ERR_Authentication_Failure"), this, true, true);
                    _uc_ErrorControl.Visibility = Visibility.Collapsed;
                }
                _btnAdvanceLogin.IsEnabled = true;
                // Both the overlay's Done and the main Done follow the result, and
                // _isUserAuthenticated is kept equal to the advanced flag.
                _btnDoneAdvance.IsEnabled = boolIsAuthenticated;
                _IsAuthenticationSuceededForAdvanceEmail = boolIsAuthenticated;
                _isUserAuthenticated = _IsAuthenticationSuceededForAdvanceEmail;
                _btnDone.IsEnabled = boolIsAuthenticated;
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Rebuilds the provider combo box from the provider settings. It keeps providers marked
        /// UseForEmailSetting and always adds a final None item. A null or empty provider list
        /// leaves the box unchanged.
        /// </summary>
        private void FillAdvanceSettingsComboBox()
        {
            try
            {
                bool boolIsAlreadySelected = false;
                List<ProviderSettingsObject> lstProviders = new List<ProviderSettingsObject>();
                lstProviders = objProviderClass.GetProviderSettings();
                if (lstProviders != null && lstProviders.Count > 0)
                {
                    if (_cmbAdvanceSetting != null)
                    {
                        _cmbAdvanceSetting.Items.Clear();
                        // The None item gets an id one above the provider count. Example: three
                        // providers give None the id 4.
                        int noneIndex = lstProviders.Count+1;
                        ProviderComboBoxItem itm;
                        for (int i = 0; i < lstProviders.Count; i++)
                        {
                            if (lstProviders[i].UseForEmailSetting)
                            {
                                itm = new ProviderComboBoxItem(lstProviders[i].ProviderId, lstProviders[i].ProviderSMTPSetting.ToString());
                                itm.ItemId = lstProviders[i].ProviderId;
                                itm.ItemProvider = lstProviders[i].ProviderSMTPSetting.ToString();
                                itm.Content = lstProviders[i].ProviderName.ToString();
                                _cmbAdvanceSetting.Items.Add(itm);
                                // The provider whose SMTP setting matches the user's stored
                                // provider is preselected, but only while notes mail is enabled.
                                // The match ignores case.
                                if(objUser!= null)
                                {
                                    if(objUser.IsNotesEmailSettingEnable)
                                    {
                                        if(objUser.Provider.ToLower() == lstProviders[i].ProviderSMTPSetting.ToString().ToLower())
                                        {
                                            itm.IsSelected = true;
                                            boolIsAlreadySelected = true;
                                        }
                                    }
                                }
                            }
                        }
                        itm = new ProviderComboBoxItem(noneIndex, "None");
                        itm.ItemId = noneIndex;
                        itm.ItemProvider = "None";
                        itm.Content = this.FindResource("SC_None") as string;
                        _cmbAdvanceSetting.Items.Add(itm);
                        // When no stored provider matched, None is selected, which stands for no
                        // separate notes account.
                        if (!boolIsAlreadySelected)
                        {
                            itm.IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Log exception
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Used when the overlay opens. If None is selected, the first provider is selected
        /// instead, so the overlay starts on a real provider. Its SelectionChanged handler has
        /// already filled the fields, and FillAdvanceDetails runs again afterwards.
        /// </summary>
        private void FillAdvanceSettingsDetails()
        {
            try
            {
                #region select by default the None
                ProviderComboBoxItem itm = _cmbAdvanceSetting.SelectedItem as ProviderComboBoxItem;
                if (itm != null)
                {
                    if (itm.ItemProvider.ToString().ToLower() == "none")
                    {
                        _cmbAdvanceSetting.SelectedIndex = 0;
                    }
                    FillAdvanceDetails();
                }
                #endregion
            }
            catch (Exception ex)
            {
                //Log exception
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Enables the advanced inputs and fills them for smtp.gmail.com. For any other provider
        /// the inputs are enabled, but their current text is kept.
        /// </summary>
        private void FillAdvanceDetails()
        {
            try
            {
                ProviderComboBoxItem itm = _cmbAdvanceSetting.SelectedItem as ProviderComboBoxItem;
                if (itm != null)
                {
                    EnableDisableAdvanceCalControls(true);
                    if (itm.ItemProvider.ToString().ToLower() == "smtp.gmail.com")
                    {
                        // The main panel's values are reused when the stored provider, or the
                        // shared calendar provider, is Gmail. Otherwise the fields start blank
                        // with googlePort and SSL on.
                        if (objUser.Provider.ToLower() == "smtp.gmail.com" || (objUser.IsSameAsCalendarSetting && !string.IsNullOrEmpty(objUser.CalendarProvider) && objUser.CalendarProvider.ToLower() == "smtp.gmail.com"))
                        {
                            _txtEmailUsernameAdvance.Text = _txtEmailUserName.Text;
                            _pbxEmailPasswordAdvance.Text = _pbxEmailPassword.Text;
                            // Set after the user name was copied, so the copy itself does not
                            // trigger the one-time password clear.
                            _IsEmailSettingChangeFirstTimeAdvance = true;
                            if (!string.IsNullOrEmpty(_txtEmailPort.Text))
                            {
                                _txtPort.Text = _txtEmailPort.Text;
                            }
                            else
                            {
                                _txtPort.Text = googlePort;
                            }
                            _chbSSL.IsChecked = objUser.IsSSLEnable;
                        }
                        else
                        {
                            _txtEmailUsernameAdvance.Text = string.Empty;
                            _pbxEmailPasswordAdvance.Text = string.Empty;
                            _txtPort.Text = googlePort;
                            _chbSSL.IsChecked = true;
                        }
                        // The server name is fixed for Gmail; only the port stays editable.
                        _txtSMTP.Text = "smtp.gmail.com";
                        _txtSMTP.IsEnabled = false;
                        _txtPort.IsEnabled = true;
                    }
                    ChecksForAdvanceEmailLogin();
                }
            }
            catch (Exception ex)
            {
                //Log exception
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Port and the Login button are not included; callers set those separately.
        /// </summary>
        private void EnableDisableAdvanceCalControls(bool boolIsEnabled)
        {
            try
            {
                _txtEmailUsernameAdvance.IsEnabled = boolIsEnabled;
                _pbxEmailPasswordAdvance.IsEnabled = boolIsEnabled;
                _txtSMTP.IsEnabled = boolIsEnabled;
                _chbSSL.IsEnabled = boolIsEnabled;
                _btnUseDefault.IsEnabled = boolIsEnabled;
            }
            catch (Exception ex)
            {
                //Log exception
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Opens the advanced overlay and rebuilds its combo box before filling the details,
        /// because FillAdvanceSettingsDetails reads the selection that the rebuild makes.
        /// </summary>
        private void _btnAdvance_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                boolIsAdvanceClick = true;
                _TransparentBGAdvance.Visibility = Visibility.Visible;
                _conAdvanceSetting.Visibility = Visibility.Visible;
                _cmbAdvanceSetting.Focus();
                FillAdvanceSettingsComboBox();
                FillAdvanceSettingsDetails();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// The overlay's Done is enabled when the advanced values are verified or match the stored
        /// ones, or when None is selected, because choosing None needs no login.
        /// </summary>
        private void EnableDisableAdvanceDoneButton()
        {
            try
            {
                if (_IsAuthenticationSuceededForAdvanceEmail)
                {
                    _btnDoneAdvance.IsEnabled = true;
                }
                else
                {
                    _btnDoneAdvance.IsEnabled = false;
                }

                ProviderComboBoxItem itm = _cmbAdvanceSetting.SelectedItem as ProviderComboBoxItem;
                if (itm != null)
                {
                    if (itm.ItemProvider.ToString().ToLower() == "none")
                    {
                        _btnDoneAdvance.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                //Log the exception
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void _btnCancelAdvance_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseAdvanceSettings();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Public so the host can close the overlay; the flag makes a second call do nothing.
        /// </summary>
        public void CloseAdvanceSettings()
        {
            if (boolIsAdvanceClick)
            {
                boolIsAdvanceClick = false;
                _TransparentBGAdvance.Visibility = Visibility.Collapsed;
                _conAdvanceSetting.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Closes the overlay and applies its choice to the main panel and to objUser. Nothing is
        /// saved until the main Done is pressed.
        /// </summary>
        private void _btnDoneAdvance_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                boolIsAdvanceClick = false;
                _TransparentBGAdvance.Visibility = Visibility.Collapsed;
                _conAdvanceSetting.Visibility = Visibility.Hidden;
                Boolean boolSettingIsSuccess = false;
                ProviderComboBoxItem itm = _cmbAdvanceSetting.SelectedItem as ProviderComboBoxItem;
                
                if (itm != null)
                {
                    // None switches notes mail off in memory and clears the main credentials; the
                    // heading goes back to the Google subheading.
                    if (itm.ItemProvider.ToString().ToLower() == "none")
                    {
                        objUser.IsNotesEmailSettingEnable = false;
                        _txtEmailUserName.Text = string.Empty;
                        _pbxEmailPassword.Text = string.Empty;

                        _chbUseCalSettings.IsChecked = false;
                        _tblHeadingGoogleInfo.Text = this.FindResource("SC_SubHeading").ToString();
                        _tblMessage.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // The user name is written before the password. Any password clear
                        // triggered by the user name's TextChanged is therefore overwritten on the
                        // next line.
                        _txtEmailUserName.Text = _txtEmailUsernameAdvance.Text;
                        _pbxEmailPassword.Text = _pbxEmailPasswordAdvance.Text;
                        _txtEmailPort.Text = _txtPort.Text;
                        _chbUseCalSettings.IsChecked = false;
                        // objUser now holds the accepted server, credentials, port and SSL flag.
                        // The main Done reads Provider and IsSSLEnable from it when saving, and
                        // the main Login uses Provider to choose the advanced authentication.
                        objUser.Provider = _txtSMTP.Text;
                        objUser.UserNameForMail = _txtEmailUsernameAdvance.Text;
                        objUser.Password = _pbxEmailPasswordAdvance.Text;
                        objUser.Port = _txtPort.Text;
                        objUser.IsSSLEnable = _chbSSL.IsChecked.Value;
                        objUser.IsSameAsCalendarSetting = false;
                        objUser.IsNotesEmailSettingEnable = true;
                        _IsAuthenticationSuceededForAdvanceEmail = true;
                        _isUserAuthenticated = _IsAuthenticationSuceededForAdvanceEmail;
                        // Gmail shows the generic subheading and the extra message; any other
                        // server shows its name after the SC_btnSMTPPro label and hides the
                        // message.
                        if (objUser.Provider.ToLower() == "smtp.gmail.com")
                        {
                            _tblHeadingGoogleInfo.Text = this.FindResource("SC_SubHeading").ToString();
                            _tblMessage.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _tblHeadingGoogleInfo.Text = FindResource("SC_btnSMTPPro").ToString() + ": " + _txtSMTP.Text;
                            _tblMessage.Visibility = Visibility.Hidden;
                        }
                        if (_isUserAuthenticated)
                        {
                            _btnDone.IsEnabled = true;
                        }
                        else
                        {
                            _btnDone.IsEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion Advance settings
        #endregion Button / Click events

        #region Link Events
        /// <summary>
        /// Passes clicks on the about screen's link run to the host through SourceLinkClicked.
        /// </summary>
        private void _tblUrl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (SourceLinkClicked != null)
            {
                SourceLinkClicked();
            }
        }
        #endregion Link Events

        #region StoryBoard Completed Events
        /// <summary>
        /// Clears the main fields once the close animation has finished, so they are not emptied
        /// while still visible.
        /// </summary>
        private void sbCloseSettings_Completed(object sender, EventArgs e)
        {
            ClearControls();
        }
        #endregion StoryBoard Completed Events

        #region about screen click events
        // Handles the click of the about button.
        //---
        private void _btnAbout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _TransparentBG.Visibility = Visibility.Visible;
                _grdContainerAbouts.Visibility = Visibility.Visible;
                _conAbout.Visibility = Visibility.Visible;

                // The about texts are read from resources each time the screen opens, so they
                // follow the current resource dictionary.
                _tblUrl.Text = (string)this.FindResource("AU_tblNavigationLink");
                runHelpText.Text = (string)this.FindResource("AU_tblCopyNote");

                // Shows the SC_Version label followed by
                // CommonDataFunctions.ApplicationAssemblyVersion.
                _tblVersion.Text = FindResource("SC_Version").ToString() + " " + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString();

                _btnOk.Focus();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        //Handles the click of the OK button of about screen.
        // Return the control to the settings page.
        //---
        private void _btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _TransparentBG.Visibility = Visibility.Hidden;
                _grdContainerAbouts.Visibility = Visibility.Hidden;
                _conAbout.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Public teardown for the host. It hides the about screen, collapses the control, closes
        /// the advanced overlay and hides any open message.
        /// </summary>
        public void CloseSettingsScreen()
        {
            _TransparentBG.Visibility = Visibility.Hidden;
            _grdContainerAbouts.Visibility = Visibility.Hidden;
            _conAbout.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Collapsed;
            CloseAdvanceSettings();
            if (_uc_ErrorControl.Visibility == Visibility.Visible)
            {
                _uc_ErrorControl.Visibility = Visibility.Hidden;
            }
        }

        #endregion about screen click events

        #region Functions
        /// <summary>
        /// While a message or the about screen is showing, Tab sends focus back to its OK button,
        /// so keyboard focus cannot move to the form underneath.
        /// </summary>
        private void _wnd_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (_uc_ErrorControl.Visibility == Visibility.Visible)
                {
                    _uc_ErrorControl.SetFocusToOkButton();
                }
                if (_grdContainerAbouts.Visibility == Visibility.Visible)
                {
                    _btnOk.Focus();
                }
            }
        }

        // Enables or disables tab stops on the main settings controls.
        //---
        private void SetTab(bool boolSetTab)
        {
            // Only the main panel's inputs and buttons are covered; the advanced overlay keeps its
            // tab stops.
            _btnCancel.IsTabStop = boolSetTab;
            _btnDone.IsTabStop = boolSetTab;
            _txtEmailPort.IsTabStop = boolSetTab;
            _txtEmailUserName.IsTabStop = boolSetTab;
            _pbxEmailPassword.IsTabStop = boolSetTab;
            _btnLogin.IsTabStop = boolSetTab;
        }

        /// <summary>
        /// Central recheck after any main field or provider change. It updates the provider
        /// caption, decides whether the current credentials still count as verified, and refreshes
        /// Login and Done.
        /// </summary>
        private void CheckForEmail()
        {
            try
            {
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;
                if (itm != null)
                {
                    _btnSMTPPro.Content = itm.Content.ToString();
                }
                else
                {
                    _btnSMTPPro.Content = this.FindResource("SC_btnSMTPPro").ToString();
                }
                // Shared calendar credentials and an empty account count as verified. Any other
                // combination is treated as unverified until PerformAuthentication succeeds.
                if (_chbUseCalSettings.IsChecked.Value || (!objCommon.ValidateEventObjectProperty(_txtEmailUserName.Text) && !objCommon.ValidateEventObjectProperty(_pbxEmailPassword.Text)))
                {
                    _isUserAuthenticated = true;
                }
                else
                {
                    _isUserAuthenticated = false;
                }
                EnableDisableEmailButton();
                EnableDisableDoneButton();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        // Finds the template controls and creates the helper objects.
        //---
        private void InitializeControls()
        {
            // Each part is found by name in the control template, so a name missing from the
            // template leaves its field null; SetHandles skips null controls.
            try
            {
                objUserClass = new UserClass();
                objProviderClass = new ProviderSettingsClass();
                objCommon = CommonDataFunctions.Instance;
                objSendMailClass = new MailToGoogle();
                // An empty placeholder; the Loaded handler replaces it with the stored user right
                // after this method returns.
                objUser = new UserObject();
                _btnSMTPPro = this.Template.FindName("btnSMTPPro", this) as Button;
                _btnDone = this.Template.FindName("btnDone", this) as Button;
                _btnCancel = this.Template.FindName("btnCancel", this) as Button;
                _btnLogin = this.Template.FindName("btnLogin", this) as Button;
                _txtEmailUserName = this.Template.FindName("txtEmailUsername", this) as TextBox;
                _txtEmailPort = this.Template.FindName("txtEmailPort", this) as TextBox;
                _txtFocus = this.Template.FindName("txtFocus", this) as TextBox;
                _pbxEmailPassword = this.Template.FindName("pbxEmailPassword", this) as CustomizedPasswordBox;
                _lbxSMTPList = this.Template.FindName("lbxSMTPList", this) as ListBox;
                _chbUseCalSettings = this.Template.FindName("chbUseCalSettings", this) as CheckBox;
                _grdMain = this.Template.FindName("grdMain", this) as Grid;
                _grdSMTP = this.Template.FindName("grdSMTP", this) as Grid;
                _uc_ErrorControl = this.Template.FindName("uc_ErrorControl", this) as ErrorMessage;
                _btnAbout = this.Template.FindName("btnAbout", this) as Button;
                _btnOk = this.Template.FindName("btnOK", this) as Button;
                _tblVersion = this.Template.FindName("tblVersion", this) as TextBlock;
                _TransparentBG = this.Template.FindName("TransparentBG", this) as Rectangle;
                _grdContainerAbouts = this.Template.FindName("grdContainerAbout", this) as Grid;
                _conAbout = this.Template.FindName("conAbout", this) as ContentControl;
                sbCloseSettings = (Storyboard)this.FindResource("OnCloseWindowClick");
                // A private copy, so the Completed handler is attached to this control's
                // storyboard and not to the shared resource.
                sbCloseSettings = sbCloseSettings.Clone();
                _tblUrl = this.Template.FindName("tblUrl", this) as Run;
                runHelpText = this.Template.FindName("runHelpText", this) as Run;
                _btnAdvance = this.Template.FindName("btnAdvance", this) as Button;
                _TransparentBGAdvance = this.Template.FindName("TransparentBGAdvance", this) as Rectangle;
                _conAdvanceSetting = this.Template.FindName("conAdvanceSetting", this) as ContentControl;
                _btnDoneAdvance = this.Template.FindName("btnDoneAdvance", this) as Button;
                _btnCancelAdvance = this.Template.FindName("btnCancelAdvance", this) as Button;
                _cmbAdvanceSetting = this.Template.FindName("cmbAdvanceSetting", this) as ComboBox;
                _txtEmailUsernameAdvance = this.Template.FindName("txtEmailUsernameAdvance", this) as TextBox;
                _txtPort = this.Template.FindName("txtPort", this) as TextBox;
                _tblUseDefault = this.Template.FindName("tblUseDefault", this) as TextBlock;
                _btnUseDefault = this.Template.FindName("btnUseDefault", this) as Button;
                _pbxEmailPasswordAdvance = this.Template.FindName("pbxEmailPasswordAdvance", this) as CustomizedPasswordBox;
                _txtSMTP = this.Template.FindName("txtSMTP", this) as TextBox;
                _btnAdvanceLogin = this.Template.FindName("btnAdvanceLogin", this) as Button;
                _chbSSL = this.Template.FindName("chbSSL", this) as CheckBox;
                _tblHeadingGoogleInfo = this.Template.FindName("tblHeadingGoogleInfo", this) as TextBlock;
                _tblMessage = this.Template.FindName("tblMessage", this) as TextBlock;
                _tblAdvanceHeading = this.Template.FindName("tblAdvanceHeading", this) as TextBlock;
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        // Attaches or detaches the event handlers of the controls.
        //---
        private void SetHandles(bool boolSetHandles)
        {
            // Attaching and detaching use new delegates for the same methods; removal still works
            // because delegates compare equal when target and method match.
            try
            {
                if (boolSetHandles)
                {
                    if (_btnDone != null)
                    {
                        _btnDone.Click += new RoutedEventHandler(_btnDone_Click);
                    }
                    if (_btnCancel != null)
                    {
                        _btnCancel.Click += new RoutedEventHandler(_btnCancel_Click);
                    }
                    if (_btnLogin != null)
                    {
                        _btnLogin.Click += new RoutedEventHandler(_btnLogin_Click);
                    }
                    if (_lbxSMTPList != null)
                    {
                        _lbxSMTPList.SelectionChanged += new SelectionChangedEventHandler(_lbxSMTPList_SelectionChanged);
                    }
                    if (_pbxEmailPassword != null)
                    {
                        _pbxEmailPassword.TextChanged += new TextChangedEventHandler(_pbxEmailPassword_PasswordChanged);
                    }
                    if (_txtEmailPort != null)
                    {
                        _txtEmailPort.TextChanged += new TextChangedEventHandler(_txtEmailPort_TextChanged);
                        _txtEmailPort.LostFocus += new RoutedEventHandler(_txtEmailPort_LostFocus);
                    }
                    if (_txtEmailUserName != null)
                    {
                        _txtEmailUserName.TextChanged += new TextChangedEventHandler(_txtEmailUserName_TextChanged);
                    }
                    if (_chbUseCalSettings != null)
                    {
                        _chbUseCalSettings.Click += new RoutedEventHandler(_chbUseCalSettings_Click);
                    }
                    if (_grdMain != null)
                    {
                        _grdMain.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_grdMain_PreviewMouseLeftButtonUp);
                    }
                    if (_btnAbout != null)
                    {
                        _btnAbout.Click += new RoutedEventHandler(_btnAbout_Click);
                    }
                    if (_btnOk != null)
                    {
                        _btnOk.Click += new RoutedEventHandler(_btnOk_Click);
                    }
                    if (_tblUrl != null)
                    {
                        _tblUrl.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_tblUrl_PreviewMouseLeftButtonUp);
                    }
                    if (_btnAdvance != null)
                    {
                        _btnAdvance.Click += new RoutedEventHandler(_btnAdvance_Click);
                    }
                    if (_btnDoneAdvance != null)
                    {
                        _btnDoneAdvance.Click += new RoutedEventHandler(_btnDoneAdvance_Click);
                        _btnDoneAdvance.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(_btnDoneAdvance_LostKeyboardFocus);
                    }
                    if (_btnCancelAdvance != null)
                    {
                        _btnCancelAdvance.Click += new RoutedEventHandler(_btnCancelAdvance_Click);
                        _btnCancelAdvance.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(_btnCancelAdvance_LostKeyboardFocus);
                    }
                    if (_cmbAdvanceSetting != null)
                    {
                        _cmbAdvanceSetting.SelectionChanged += new SelectionChangedEventHandler(_cmbAdvanceSetting_SelectionChanged);
                    }
                    if (_btnUseDefault != null)
                    {
                        _btnUseDefault.Click += new RoutedEventHandler(_btnUseDefault_Click);
                    }
                    if (_btnAdvanceLogin != null)
                    {
                        _btnAdvanceLogin.Click += new RoutedEventHandler(_btnAdvanceLogin_Click);
                    }
                    if (_txtEmailUsernameAdvance != null)
                    {
                        _txtEmailUsernameAdvance.TextChanged += new TextChangedEventHandler(_txtEmailUsernameAdvance_TextChanged);
                    }
                    if (_pbxEmailPasswordAdvance != null)
                    {
                        _pbxEmailPasswordAdvance.TextChanged += new TextChangedEventHandler(_pbxEmailPasswordAdvance_PasswordChanged);
                    }
                    if (_txtSMTP != null)
                    {
                        _txtSMTP.TextChanged += new TextChangedEventHandler(_txtSMTP_TextChanged);
                    }
                    if (_txtPort != null)
                    {
                        _txtPort.TextChanged += new TextChangedEventHandler(_txtPort_TextChanged);
                    }
                    // The static Common event and the window are used without a null check, unlike
                    // the template parts.
                    Common.HandleOkOnError += new Common.handleOkOnError(Common_HandleOkOnError);
                    _wnd.KeyUp += new KeyEventHandler(_wnd_KeyUp);
                    if (sbCloseSettings != null)
                    {
                        sbCloseSettings.Completed += new EventHandler(sbCloseSettings_Completed);
                    }
                    if (_chbSSL != null)
                    {
                        _chbSSL.Click += new RoutedEventHandler(_chbSSL_Click);
                    }
                }
                else
                {
                    if (_btnDone != null)
                    {
                        _btnDone.Click -= new RoutedEventHandler(_btnDone_Click);
                    }
                    if (_btnCancel != null)
                    {
                        _btnCancel.Click -= new RoutedEventHandler(_btnCancel_Click);
                    }
                    if (_btnLogin != null)
                    {
                        _btnLogin.Click -= new RoutedEventHandler(_btnLogin_Click);
                    }
                    if (_lbxSMTPList != null)
                    {
                        _lbxSMTPList.SelectionChanged -= new SelectionChangedEventHandler(_lbxSMTPList_SelectionChanged);
                    }
                    if (_pbxEmailPassword != null)
                    {
                        _pbxEmailPassword.TextChanged -= new TextChangedEventHandler(_pbxEmailPassword_PasswordChanged);
                    }
                    if (_txtEmailPort != null)
                    {
                        _txtEmailPort.TextChanged -= new TextChangedEventHandler(_txtEmailPort_TextChanged);
                        _txtEmailPort.LostFocus -= new RoutedEventHandler(_txtEmailPort_LostFocus);
                    }
                    if (_txtEmailUserName != null)
                    {
                        _txtEmailUserName.TextChanged -= new TextChangedEventHandler(_txtEmailUserName_TextChanged);
                    }
                    if (_chbUseCalSettings != null)
                    {
                        _chbUseCalSettings.Click -= new RoutedEventHandler(_chbUseCalSettings_Click);
                    }
                    if (_grdMain != null)
                    {
                        _grdMain.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(_grdMain_PreviewMouseLeftButtonUp);
                    }
                    if (_btnAbout != null)
                    {
                        _btnAbout.Click -= new RoutedEventHandler(_btnAbout_Click);
                    }
                    if (_btnOk != null)
                    {
                        _btnOk.Click -= new RoutedEventHandler(_btnOk_Click);
                    }
                    if (_tblUrl != null)
                    {
                        _tblUrl.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(_tblUrl_PreviewMouseLeftButtonUp);
                    }
                    if (_btnAdvance != null)
                    {
                        _btnAdvance.Click -= new RoutedEventHandler(_btnAdvance_Click);
                    }
                    if (_btnDoneAdvance != null)
                    {
                        _btnDoneAdvance.Click -= new RoutedEventHandler(_btnDoneAdvance_Click);
                        _btnDoneAdvance.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(_btnDoneAdvance_LostKeyboardFocus);
                    }
                    if (_btnCancelAdvance != null)
                    {
                        _btnCancelAdvance.Click -= new RoutedEventHandler(_btnCancelAdvance_Click);
                        _btnCancelAdvance.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(_btnCancelAdvance_LostKeyboardFocus);
                    }
                    if (_cmbAdvanceSetting != null)
                    {
                        _cmbAdvanceSetting.SelectionChanged -= new SelectionChangedEventHandler(_cmbAdvanceSetting_SelectionChanged);
                    }
                    if (_btnUseDefault != null)
                    {
                        _btnUseDefault.Click -= new RoutedEventHandler(_btnUseDefault_Click);
                    }
                    if (_btnAdvanceLogin != null)
                    {
                        _btnAdvanceLogin.Click -= new RoutedEventHandler(_btnAdvanceLogin_Click);
                    }
                    if (_txtEmailUsernameAdvance != null)
                    {
                        _txtEmailUsernameAdvance.TextChanged -= new TextChangedEventHandler(_txtEmailUsernameAdvance_TextChanged);
                    }
                    if (_pbxEmailPasswordAdvance != null)
                    {
                        _pbxEmailPasswordAdvance.TextChanged -= new TextChangedEventHandler(_pbxEmailPasswordAdvance_PasswordChanged);
                    }
                    if (_txtSMTP != null)
                    {
                        _txtSMTP.TextChanged -= new TextChangedEventHandler(_txtSMTP_TextChanged);
                    }
                    if (_txtPort != null)
                    {
                        _txtPort.TextChanged -= new TextChangedEventHandler(_txtPort_TextChanged);
                    }
                    Common.HandleOkOnError -= new Common.handleOkOnError(Common_HandleOkOnError);
                    _wnd.KeyUp -= new KeyEventHandler(_wnd_KeyUp);
                    if (sbCloseSettings != null)
                    {
                        sbCloseSettings.Completed -= new EventHandler(sbCloseSettings_Completed);
                    }
                    if (_chbSSL != null)
                    {
                        _chbSSL.Click -= new RoutedEventHandler(_chbSSL_Click);
                    }
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Login is enabled only when user name, password, port and server are all filled. The
        /// values count as verified only if they equal the stored ones.
        /// </summary>
        private void ChecksForAdvanceEmailLogin()
        {
            try
            {
                if (!string.IsNullOrEmpty(_txtEmailUsernameAdvance.Text) && !string.IsNullOrEmpty(_pbxEmailPasswordAdvance.Text) && !string.IsNullOrEmpty(_txtPort.Text) && !string.IsNullOrEmpty(_txtSMTP.Text))
                {
                    _btnAdvanceLogin.IsEnabled = true;
                    // User name and server are compared without case; password, port and server
                    // are trimmed. Example: a stored "smtp.gmail.com" matches a typed
                    // "SMTP.Gmail.com ", so Done stays enabled without a new login.
                    if (_txtEmailUsernameAdvance.Text.ToLower() == objUser.UserNameForMail.ToLower() && _pbxEmailPasswordAdvance.Text.Trim() == objUser.Password.Trim() && _txtPort.Text.Trim() == objUser.Port.Trim() && _txtSMTP.Text.ToLower().Trim() == objUser.Provider.ToLower().Trim())
                    {
                        _IsAuthenticationSuceededForAdvanceEmail = true;
                    }
                    else
                    {
                        _IsAuthenticationSuceededForAdvanceEmail = false;
                    }
                }
                else
                {
                    _btnAdvanceLogin.IsEnabled = false;
                    _IsAuthenticationSuceededForAdvanceEmail = false;
                }
                EnableDisableAdvanceDoneButton();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Verifies Google credentials for whichever panel is visible. Any other list provider is
        /// accepted with a plain message, without a check.
        /// </summary>
        private void PerformAuthentication()
        {
            try
            {
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;
                if (itm == null)
                {
                    // With no selection the first list item is used, as in _btnDone_Click.
                    SMTPProviderItem tempItem = _lbxSMTPList.Items[0] as SMTPProviderItem;
                    itm = new SMTPProviderItem(tempItem.CalProvider, tempItem.ReqAuthenication);
                    itm = _lbxSMTPList.Items[0] as SMTPProviderItem;
                }
                // Compares the item's localized display text with SC_Google; every other provider
                // takes the unchecked path and is marked authenticated.
                if (itm.Content.ToString() != this.FindResource("SC_Google").ToString())
                {
                    _isUserAuthenticated = true;
                    string strMessage = "Authentication for " + itm.Content.ToString() + " is yet to be implemented.";
                    _uc_ErrorControl.Open(strMessage, this, true, true);
                }
                else
                {
                    bool boolIsAuthenticated = false;
                    string _sDomain = _txtSMTP.Text;
                    // Same derivation as in the advanced method. The server text was copied from
                    // objUser.Provider by the login click or fixed by FillAdvanceDetails. An empty
                    // server gives just "@".
                    _sDomain = "@" + _sDomain.Substring(_sDomain.IndexOf(".") + 1, _sDomain.Length - (_sDomain.IndexOf(".") + 1));
                    string strEmailId = string.Empty;
                    string strPassword;
                    // The visible advanced overlay decides which pair of fields supplies the
                    // address and password.
                    if (_TransparentBGAdvance.Visibility == Visibility.Visible)
                    {
                        strPassword = _pbxEmailPasswordAdvance.Text;
                        if (!_txtEmailUsernameAdvance.Text.Contains("@"))
                        {
                            _txtEmailUsernameAdvance.Text = _txtEmailUsernameAdvance.Text + _sDomain;
                            // The password saved above is written back after the user name change,
                            // in case that change's TextChanged handler cleared it.
                            _pbxEmailPasswordAdvance.Text = strPassword;
                        }
                        strEmailId = _txtEmailUsernameAdvance.Text;
                    }
                    else
                    {
                        strPassword = _pbxEmailPassword.Text;
                        if (!_txtEmailUserName.Text.Contains("@"))
                        {
                            _txtEmailUserName.Text = _txtEmailUsernameAdvance.Text + _sDomain;
                            _pbxEmailPassword.Text = strPassword;
                        }
                        strEmailId = _txtEmailUserName.Text;
                    }
                    // The failure message is prepared and collapsed in advance. An invalid address
                    // therefore leaves only the HandleError report visible.
                    _uc_ErrorControl.Open(this.FindResource("ERR_Authentication_Failure").ToString(), this, true, true);
                    _uc_ErrorControl.Visibility = Visibility.Collapsed;
                    // Common.ValidateEmail decides whether the completed address is tried at all.
                    // An invalid one is reported through Common.HandleError, and
                    // boolIsAuthenticated stays false.
                    if (Common.ValidateEmail(strEmailId))
                    {
                        if (_TransparentBGAdvance.Visibility == Visibility.Visible)
                        {
                            // The advanced path uses the server and port from the overlay and the
                            // four-argument AuthenicateUser without an SSL flag. The main path
                            // uses the list item's server and the main port.
                            boolIsAuthenticated = objSendMailClass.AuthenicateUser(_txtSMTP.Text, Convert.ToInt32(_txtPort.Text), _txtEmailUsernameAdvance.Text, _pbxEmailPasswordAdvance.Text);
                            _btnDoneAdvance.IsEnabled = boolIsAuthenticated;
                        }
                        else
                        {
                            boolIsAuthenticated = objSendMailClass.AuthenicateUser(itm.CalProvider.ToString(), Convert.ToInt32(_txtEmailPort.Text), _txtEmailUserName.Text, _pbxEmailPassword.Text);
                        }
                    }
                    else
                    {
                        Exception exAuthentication = new Exception(this.FindResource("ERR_Authentication_Failure").ToString());
                        Common.HandleError(exAuthentication, this);
                    }
                    if (boolIsAuthenticated)
                    {
                        _uc_ErrorControl.Open(this.FindResource("ERR_Authentication_Success").ToString(), this, true, true);
                        _uc_ErrorControl.Visibility = Visibility.Visible;
                        // Arms the one-time password clear for the next user name edit.
                        _IsEmailSettingChangeFirstTime = true;
                    }
                    else
                    {
                        _uc_ErrorControl.Open(this.FindResource("ERR_Authentication_Failure").ToString(), this, true, true);
                        _uc_ErrorControl.Visibility = Visibility.Collapsed;
                    }
                    // After a failure Login stays disabled until an edit reruns
                    // EnableDisableEmailButton. _isUserAuthenticated decides Done in the call
                    // below.
                    _btnLogin.IsEnabled = boolIsAuthenticated;
                    _isUserAuthenticated = boolIsAuthenticated;
                }
                EnableDisableDoneButton();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Empties the main panel and deselects the provider. It runs when the close storyboard
        /// completes.
        /// </summary>
        private void ClearControls()
        {
            try
            {
                _pbxEmailPassword.Text = string.Empty;
                _txtEmailPort.Text = string.Empty;
                _txtEmailUserName.Text = string.Empty;
                _chbUseCalSettings.IsChecked = false;
                _lbxSMTPList.UnselectAll();
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Public reload used by the host before showing the panel. It re-reads the user, checks
        /// for the calendar application, and blanks non-Gmail providers. It fills the form or
        /// resets it when notes mail is off, then plays the open animation.
        /// </summary>
        public void FillDetails()
        {
            try
            {
                objUser = objUserClass.GetUserDetails(userId);
                // Runs before the provider checks so that, when no calendar application is found,
                // sharing is already off when FillDetails(bool) reads IsSameAsCalendarSetting.
                ChaeckIfCalenadeAppInstalled();
                if (objUser != null)
                {
                    if (!string.IsNullOrEmpty(objUser.Provider))
                    {
                        if (objUser.Provider.ToLower() != "smtp.gmail.com")
                        {
                            objUser.Provider = string.Empty;
                            objUser.UserNameForMail = string.Empty;
                            objUser.Password = string.Empty;
                            objUser.Port = googlePort;
                        }
                    }
                    if (!string.IsNullOrEmpty(objUser.CalendarProvider) && objUser.CalendarProvider.ToLower() != "smtp.gmail.com")
                    {
                        objUser.CalendarProvider = string.Empty;
                        objUser.CalendarUserNameforMail = string.Empty;
                        objUser.CalendarUserPassword = string.Empty;
                        objUser.CalendarPort = googlePort;
                        objUser.IsSameAsCalendarSetting = false;
                    }
                    // With notes mail disabled, the form shows empty credentials, the checkbox
                    // unchecked and googlePort. FillDetails(bool) is skipped, so the list
                    // selection and buttons keep their previous state.
                    if (!objUser.IsNotesEmailSettingEnable)
                    {
                        _chbUseCalSettings.IsChecked = false;
                        _txtEmailUserName.Text = string.Empty;
                        _pbxEmailPassword.Text = string.Empty;
                        _txtEmailPort.Text = googlePort;
                        objUser.Port = googlePort;
                    }
                    else
                    {
                        FillDetails(objUser.IsSameAsCalendarSetting);
                    }
                }
                Storyboard sbOpenSettings = (Storyboard)this.FindResource("OnOpenWindowClick");
                // The open animation targets grdControlContainer from the template and runs even
                // if reading the user failed.
                sbOpenSettings.Begin((Grid)this.Template.FindName("grdControlContainer", this), true);
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// The calendar checkbox is shown only when a file exists at
        /// CommonDataFunctions.CalendarPath. Otherwise sharing is turned off in memory and the
        /// checkbox is hidden.
        /// </summary>
        private void ChaeckIfCalenadeAppInstalled()
        {
            if (File.Exists(CommonDataFunctions.CalendarPath))
            {
                _chbUseCalSettings.Visibility = Visibility.Visible;
            }
            else
            {
                if (objUser != null)
                {
                    objUser.IsSameAsCalendarSetting = false;
                }
                _chbUseCalSettings.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reloads the user and refills the form without the open animation. It only clears the
        /// global notes flag, never sets it, when the own account is incomplete and the calendar
        /// account is not shared.
        /// </summary>
        public void RefreshSettingScreen()
        {
            if (objUserClass != null)
            {
                objUser = objUserClass.GetUserDetails(userId);
            }
            if (objUser != null)
            {
                if (!objUser.IsSameAsCalendarSetting)
                {
                    if (string.IsNullOrEmpty(objUser.Provider) || string.IsNullOrEmpty(objUser.UserNameForMail) || string.IsNullOrEmpty(objUser.Password))
                    {
                        Common.IsSettingSetForNotes = false;
                    }
                }
                if (!string.IsNullOrEmpty(objUser.Provider))
                {
                    if (objUser.Provider.ToLower() != "smtp.gmail.com")
                    {
                        objUser.Provider = string.Empty;
                        objUser.UserNameForMail = string.Empty;
                        objUser.Password = string.Empty;
                        objUser.Port = googlePort;
                    }
                    // Here the calendar provider is checked only inside the non-empty Provider
                    // branch, so a calendar provider is kept when the own provider is empty.
                    if (!string.IsNullOrEmpty(objUser.CalendarProvider) && objUser.CalendarProvider.ToLower() != "smtp.gmail.com")
                    {
                        objUser.CalendarProvider = string.Empty;
                        objUser.CalendarUserNameforMail = string.Empty;
                        objUser.CalendarUserPassword = string.Empty;
                        objUser.CalendarPort = googlePort;
                        objUser.IsSameAsCalendarSetting = false;
                    }
                }
                FillDetails(objUser.IsSameAsCalendarSetting);
            }
        }

        /// <summary>
        /// Fills the main fields from the calendar account when _IsChecked is true, otherwise from
        /// the user's own account. It then selects the matching provider and re-enables the buttons
        /// as for verified stored values.
        /// </summary>
        private void FillDetails(bool _IsChecked)
        {
            try
            {
                // Done starts enabled and is recomputed by EnableDisableDoneButton at the end.
                _btnDone.IsEnabled = true;
                _chbUseCalSettings.IsChecked = _IsChecked;
                string strProvider = string.Empty;
                if (_IsChecked)
                {
                    _txtEmailUserName.Text = objUser.CalendarUserNameforMail;
                    _pbxEmailPassword.Text = objUser.CalendarUserPassword;
                    _txtEmailPort.Text = objUser.CalendarPort;
                    // strProvider is captured before the empty provider is defaulted, so an empty
                    // stored provider gives GetIndexOfItem an empty string and no selection.
                    strProvider = objUser.CalendarProvider;
                    if (string.IsNullOrEmpty(objUser.CalendarProvider))
                    {
                        // Defaulting to smtp.gmail.com changes only the in-memory copy and decides
                        // which heading is shown.
                        objUser.CalendarProvider = "smtp.gmail.com";
                    }
                    if (objUser.CalendarProvider != "smtp.gmail.com")
                    {
                        _tblHeadingGoogleInfo.Text = this.FindResource("SC_btnSMTPPro").ToString() + ": " + objUser.CalendarProvider;
                        _tblMessage.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        _tblHeadingGoogleInfo.Text = this.FindResource("SC_SubHeading").ToString();
                        _tblMessage.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    _txtEmailUserName.Text = objUser.UserNameForMail;
                    strProvider = objUser.Provider;
                    _pbxEmailPassword.Text = objUser.Password;
                    if (string.IsNullOrEmpty(objUser.Port))
                    {
                        objUser.Port = googlePort;
                    }
                    _txtEmailPort.Text = objUser.Port;
                    // Stored values in both fields arm the one-time password clear, so editing the
                    // loaded user name asks for the password again.
                    if (objCommon.ValidateEventObjectProperty(objUser.UserNameForMail) && objCommon.ValidateEventObjectProperty(objUser.Password))
                    {
                        _IsEmailSettingChangeFirstTime = true;
                    }
                    if (string.IsNullOrEmpty(objUser.Provider))
                    {
                        objUser.Provider = "smtp.gmail.com";
                    }
                    if (objUser.Provider != "smtp.gmail.com")
                    {
                        _tblHeadingGoogleInfo.Text = this.FindResource("SC_btnSMTPPro").ToString() + ": " + objUser.Provider;
                        _tblMessage.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        _tblHeadingGoogleInfo.Text = this.FindResource("SC_SubHeading").ToString();
                        _tblMessage.Visibility = Visibility.Visible;
                    }
                }
                _chbUseCalSettings.IsChecked = _IsChecked;
                _lbxSMTPList.SelectedIndex = GetIndexOfItem(strProvider);
                // When both credential fields are blank, nothing is selected and the port is
                // cleared, so an empty account shows no provider or port.
                if (!objCommon.ValidateEventObjectProperty(_txtEmailUserName.Text) && !objCommon.ValidateEventObjectProperty(_pbxEmailPassword.Text))
                {
                    _lbxSMTPList.SelectedIndex = -1;
                    _txtEmailPort.Text = string.Empty;
                }
                // A list with a single provider always has it selected, even when the fields are
                // blank.
                if (_lbxSMTPList.Items.Count == 1)
                {
                    _lbxSMTPList.SelectedIndex = 0;
                }
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;
                if (itm != null)
                {
                    _btnSMTPPro.Content = itm.Content.ToString();
                }
                else
                {
                    _btnSMTPPro.Content = this.FindResource("SC_btnSMTPPro").ToString();
                }
                // Setting the fields above raised TextChanged, and CheckForEmail marked filled
                // values as unverified; stored values are trusted again here before the buttons
                // are refreshed.
                _isUserAuthenticated = true;
                EnableDisableEmailButton();
                EnableDisableDoneButton();
                EnableDisableCheckBox();
                // Ends the refill window opened by _chbUseCalSettings_Click.
                _boolIsCheckedCheckChanged = false;
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// The checkbox can be clicked only when the stored calendar account has a password, port
        /// and user name that pass ValidateEventObjectProperty.
        /// </summary>
        private void EnableDisableCheckBox()
        {
            try
            {
                if (objCommon.ValidateEventObjectProperty(objUser.CalendarUserPassword) && objCommon.ValidateEventObjectProperty(objUser.CalendarPort) && objCommon.ValidateEventObjectProperty(objUser.CalendarUserNameforMail))
                {
                    _chbUseCalSettings.IsEnabled = true;
                }
                else
                {
                    _chbUseCalSettings.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Login is enabled only when a provider that requires authentication is selected, user
        /// name, port and password are filled, and the calendar account is not shared.
        /// Convert.ToBoolean turns an unset checkbox (null) into false.
        /// </summary>
        private void EnableDisableEmailButton()
        {
            try
            {
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;
                if (itm == null || !objCommon.ValidateEventObjectProperty(_txtEmailUserName.Text) || !objCommon.ValidateEventObjectProperty(_txtEmailPort.Text) || !objCommon.ValidateEventObjectProperty(_pbxEmailPassword.Text) || Convert.ToBoolean(_chbUseCalSettings.IsChecked))
                {
                    _btnLogin.IsEnabled = false;
                }
                else
                {
                    if (itm.ReqAuthenication)
                    {
                        _btnLogin.IsEnabled = true;
                    }
                    else
                    {
                        _btnLogin.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Done is enabled for a selected provider with filled, verified credentials, or for a
        /// completely empty account. Example: a typed user name with a blank password disables it.
        /// </summary>
        private void EnableDisableDoneButton()
        {
            try
            {
                SMTPProviderItem itm = _lbxSMTPList.SelectedItem as SMTPProviderItem;
                if ((itm != null && objCommon.ValidateEventObjectProperty(_txtEmailUserName.Text) && objCommon.ValidateEventObjectProperty(_pbxEmailPassword.Text) && _isUserAuthenticated) || (!objCommon.ValidateEventObjectProperty(_txtEmailUserName.Text) && !objCommon.ValidateEventObjectProperty(_pbxEmailPassword.Text)))
                {
                    _btnDone.IsEnabled = true;
                }
                else
                {
                    _btnDone.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Rebuilds the provider list from the provider settings. Only entries marked
        /// UseForEmailSetting become items, with their SMTP server and authentication requirement
        /// stored on the item.
        /// </summary>
        private void FillSmtpProviderListBox()
        {
            try
            {
                if (_lbxSMTPList.Items.Count > 0)
                {
                    _lbxSMTPList.Items.Clear();
                }
                List<ProviderSettingsObject> lstProviders = new List<ProviderSettingsObject>();
                lstProviders = objProviderClass.GetProviderSettings();
                ListBoxItem selectedItem;
                if (lstProviders != null)
                {
                    for (int i = 0; i < lstProviders.Count; i++)
                    {
                        ProviderSettingsObject objProvider = lstProviders[i];
                        if (lstProviders[i].UseForEmailSetting)
                        {
                            SMTPProviderItem itm = new SMTPProviderItem(objProvider.ProviderSMTPSetting, objProvider.RequireAuthenication);
                            // Google, Yahoo and Hotmail get localized display text. Any other
                            // provider name leaves the item's Content unset.
                            switch (objProvider.ProviderName.ToLower())
                            {
                                case "google":
                                    itm.Content = this.FindResource("SC_Google").ToString();
                                    break;
                                case "yahoo":
                                    itm.Content = this.FindResource("SC_Yahoo").ToString();
                                    break;
                                case "hotmail":
                                    itm.Content = this.FindResource("SC_Hotmail").ToString();
                                    break;
                            }
                            itm.Style = this.FindResource("SettingFontPopUpListBoxItemStyle") as Style;
                            _lbxSMTPList.Items.Add(itm);
                        }
                    }
                }
                // The count is of all providers returned, not of the items added. A single default
                // provider is selected and the list and provider button are locked.
                if (lstProviders.Count == 1 && lstProviders[0].IsDefault)
                {
                    _lbxSMTPList.SelectedIndex = 0;
                    _lbxSMTPList.IsEnabled = false;
                    selectedItem = _lbxSMTPList.SelectedItem as ListBoxItem;
                    if (selectedItem != null)
                    {
                        _btnSMTPPro.Content = selectedItem.Content.ToString();
                    }
                    _btnSMTPPro.IsEnabled = false;
                }
                else
                {
                    _btnSMTPPro.IsEnabled = true;
                    _lbxSMTPList.IsEnabled = true;
                    selectedItem = _lbxSMTPList.SelectedItem as ListBoxItem;
                    if (selectedItem != null)
                    {
                        _btnSMTPPro.Content = selectedItem.Content.ToString();
                    }
                    else
                    {
                        _btnSMTPPro.Content = this.FindResource("SC_btnSMTPPro").ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Returns the index of the first item whose display text or SMTP server equals strTitle,
        /// ignoring case. Example: "smtp.gmail.com" matches the Google item's server. A title that
        /// is found nowhere returns 0; a blank title or an error returns -1.
        /// </summary>
        private int GetIndexOfItem(string strTitle)
        {
            try
            {
                if (objCommon.ValidateEventObjectProperty(strTitle))
                {
                    int index = 0;
                    for (int i = 0; i < _lbxSMTPList.Items.Count; i++)
                    {
                        SMTPProviderItem itm = _lbxSMTPList.Items[i] as SMTPProviderItem;
                        if (itm.Content.ToString().ToLower() == strTitle.ToLower() || itm.CalProvider.ToString().ToLower() == strTitle.ToLower())
                        {
                            index = i;
                            break;
                        }
                    }
                    return index;
                }
                return -1;
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
                return -1;
            }
        }

        /// <summary>
        /// True only when the text is made of digits with at least one non-zero digit. Example:
        /// "0587" passes, while "0", "" and "58a" fail.
        /// </summary>
        private bool IsNaturalNumber(string strNumber)
        {
            try
            {
                Regex objNotNaturalPattern = new Regex("[^0-9]");
                Regex objNaturalPattern = new Regex("0*[1-9][0-9]*");
                return !objNotNaturalPattern.IsMatch(strNumber) && objNaturalPattern.IsMatch(strNumber);
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Uses Convert.ToInt32 only to see whether it throws. Digit strings longer than
        /// Int32.MaxValue overflow, and that error is logged before false is returned.
        /// </summary>
        private bool IsIntValue(string strNumber)
        {
            try
            {
                int intValue = Convert.ToInt32(strNumber);
                return true;
            }
            catch (Exception ex)
            {
                // Log the exception.
                //---
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Collapses only the control itself; unlike CloseSettingsScreen, any open overlay or
        /// message keeps its visibility.
        /// </summary>
        public void HideSettingsScreen()
        {
            this.Visibility = Visibility.Collapsed;
        }
        #endregion Functions

        #region Nested items
        /// <summary>
        /// List item for one SMTP provider. It carries the server name passed to AuthenicateUser
        /// and matched by GetIndexOfItem, and whether that provider requires Login before saving.
        /// </summary>
        private class SMTPProviderItem : ListBoxItem
        {
            public string CalProvider
            {
                get { return (string)this.GetValue(CalendarProvider); }
                set { this.SetValue(CalendarProvider, value); }
            }
            public bool ReqAuthenication
            {
                get { return (bool)this.GetValue(RequireAuthenication); }
                set { this.SetValue(RequireAuthenication, value); }
            }
            public SMTPProviderItem(string SMTPProvider, bool boolReqAuthentication)
            {
                CalProvider = SMTPProvider;
                ReqAuthenication = boolReqAuthentication;
            }
            /// <summary>
            /// Both properties are registered under the CLR wrapper names with this item type as
            /// owner, and the wrappers read and write them through GetValue and SetValue.
            /// </summary>
            public static readonly DependencyProperty CalendarProvider = DependencyProperty.Register("CalProvider", typeof(string), typeof(SMTPProviderItem));
            public static readonly DependencyProperty RequireAuthenication = DependencyProperty.Register("ReqAuthenication", typeof(bool), typeof(SMTPProviderItem));
        }

        /// <summary>
        /// Combo box item for the advanced overlay. ItemProvider holds the provider's SMTP setting
        /// or "None", and ItemId holds its id or the id computed for None.
        /// </summary>
        private class ProviderComboBoxItem : ComboBoxItem
        {
            public ProviderComboBoxItem(int IdItem, string ProviderItem)
            {
                ItemId = IdItem;
                ItemProvider = ProviderItem;
            }
            public string ItemProvider
            {
                get { return (string)this.GetValue(Provider); }
                set { this.SetValue(Provider, value); }
            }
            public int ItemId
            {
                get { return (int)this.GetValue(Id); }
                set { this.SetValue(Id, value); }
            }
            public static readonly DependencyProperty Provider = DependencyProperty.Register("ItemProvider", typeof(string), typeof(ProviderComboBoxItem));
            public static readonly DependencyProperty Id = DependencyProperty.Register("ItemId", typeof(int), typeof(ProviderComboBoxItem));
        }
        #endregion Nested items
    }
}
