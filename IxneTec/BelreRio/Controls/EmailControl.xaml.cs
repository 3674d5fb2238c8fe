/*
 * Manages a list of email recipients as checkable rows in lbxEmail, for an object chosen by an
 * EmailForObject value and an ID. GetEmailAddresses fills the rows for that object and keeps a
 * separate snapshot of them. Addresses typed into the textbox, separated by commas or semicolons,
 * get prefix suggestions from the user's saved addresses, and Save validates them and appends them
 * as checked rows. Done persists every row's address and makes the rows the new snapshot, while
 * Cancel rebuilds the rows from the snapshot; each then notifies the host through EmailClosed or
 * EmailCanceled, and the host reads the outcome with GetSelectedAddresses. Template parts are
 * looked up and their handlers attached on Loaded, and the handlers are detached on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BelreRio.DAL.Common;
using System.Windows.Input;
using System.Net.Mail;
using BelreRio.CommonControls;
using BelreRio.Classes;
using BelreRio.Objects;
using System.Collections.Generic;
using System.Globalization;
using LorvoVan.Common;
namespace BelreRio.Controls {
    /// <summary>
    /// Interaction logic for EmailControl.xaml
    /// </summary>
    public partial class EmailControl : UserControl {
        /// <summary>
        /// Stores a value indicating whether the list of exisitng email address is fetched from xml or not.
        /// </summary>
        public static bool IsEmailLoaded = false;
        /// <summary>
        /// Template parts looked up by name in InitializeControls during Loaded; they stay null
        /// until then, so calls made before Loaded have no parts to work on.
        /// </summary>
        private Button btnDone;
        private Button btnSave;
        private Button btnCancel;
        private TextBox txtEmailAddress;
        private ListBox lbxEmail;
        /// <summary>
        /// Stores the instance of user class
        /// </summary>
        private UserClass objUser;
        /// <summary>
        /// Stores the instance of note class
        /// </summary>
        private NoteClass objNote;
        /// <summary>
        /// Stores the instance of to do msg class
        /// </summary>
        private ToDoListClass objList;

        /// <summary>
        /// Chooses the data source GetEmailAddresses reads: Note goes to objNote, while List and
        /// Event both go to objList; SetTextForCheckBox likewise gives Note its own caption and
        /// shares one for List and Event.
        /// </summary>
        public enum EmailForObject {
            Note,
            List,
            Event
        }

        /// <summary>
        /// Set by GetEmailAddresses, together with ObjectID, to record which object the current
        /// rows belong to.
        /// </summary>
        private EmailForObject _emailControl;
        public EmailForObject EmailFor {
            get { return _emailControl; }
            set { _emailControl = value; }
        }

        /// <summary>
        /// Kept as text; GetEmailAddresses passes it through Convert.ToInt32, so a non-numeric
        /// value makes that call fail into its catch block before the rows are replaced.
        /// </summary>
        private string _objectID;
        public string ObjectID {
            get { return _objectID; }
            set { _objectID = value; }
        }

        /// <summary>
        /// Stores a value whether to move focus to save button 
        /// </summary>
        private bool _boolMoveFocus = false;

        /// <summary>
        /// tbEmailSelected and tbEmailSelectedCount form the count label that UpdateSelectionCount
        /// refreshes and Close blanks; tblContentForCheckBox holds the caption set by
        /// SetTextForCheckBox and gets its font style on Loaded.
        /// </summary>
        TextBlock tbEmailSelected, tbEmailSelectedCount, tblContentForCheckBox;
        Grid _grdContainer;

        /// <summary>
        /// Window hosting the control, captured on Loaded; its KeyUp event carries the Up, Down and
        /// Return handling, so those keys are seen at window level rather than only in the textbox.
        /// </summary>
        Window wnd;
        TextBlock tblEmailHelpText;
        /// <summary>
        /// Autocomplete dropdown under the textbox: FetchFilteredEmails fills it on each edit,
        /// wnd_KeyUp moves its highlight, and it is emptied or collapsed when a suggestion is
        /// taken, the textbox loses focus or a row in lbxEmail is clicked.
        /// </summary>
        private ListBox _lbxFilteredEmails;

        /// <summary>
        /// Touch scroller around the row list; InitializeControls sets its offsets and child size,
        /// and lbxEmail_PreviewMouseLeftButtonUp asks it to readjust after each handled click on a
        /// row.
        /// </summary>
        public TouchVerticalScroller scvMainTS;
        /// <summary>
        /// Variable that stores a value that determines if the email address textbox has lost focus
        /// </summary>
        bool boolLostFocusFired = false;
        /// <summary>
        /// True only while _lbxFilteredEmails_PreviewMouseLeftButtonDown runs; while it is set,
        /// txtEmailAddress_LostFocus neither collapses the dropdown nor enables Save.
        /// boolLostFocusFired above is only ever set to true, in that LostFocus handler, and gates
        /// EmailControl_MouseLeftButtonUp.
        /// </summary>
        bool boolAjaxItemClicked = false;

        /// <summary>
        /// Text of the last suggestion copied into the textbox; txtEmailAddress_TextChanged skips
        /// filtering when the current term equals it, so taking a suggestion does not reopen the
        /// dropdown with that same address.
        /// </summary>
        string _strSelectedFiltered = string.Empty;

        /// <summary>
        /// Rows removed with a row's delete button since the last load, Save, Done or Cancel, each
        /// of which clears it again.
        /// </summary>
        private List<ListBoxItem> _lstDeletedEmails = new List<ListBoxItem>();

        /// <summary>
        /// Rows created by btnSave_Click since the last load, Done or Cancel, which all clear it.
        /// </summary>
        private List<ListBoxItem> _lstAddedEmails = new List<ListBoxItem>();

        /// <summary>
        /// Baseline copy of the rows, address and checked state, taken by GetEmailAddresses,
        /// btnDone_Click or SetsValuesToExistingList. Cancel rebuilds lbxEmail from it, and its
        /// count is compared with the row count to decide whether Done is enabled. Its entries are
        /// separate EmailObject instances, so checking or removing rows does not change it.
        /// </summary>
        private List<EmailObject> _lstExistingEmails = new List<EmailObject>();

        /// <summary>
        /// Contains the error message and the severity of the error that occured while operation.
        /// </summary>
        private ErrorMessage errMsg = new ErrorMessage();
        /// <summary>
        /// Constructor
        /// </summary>
        public EmailControl() {
            InitializeComponent();
            objUser = new UserClass();
            objNote = new NoteClass();
            objList = new ToDoListClass();
            // Template parts are not looked up here because Template.FindName only finds them once
            // the template has been applied, so InitializeControls runs from the Loaded handler
            // instead.
            this.Loaded += new RoutedEventHandler(EmailControl_Loaded);
            this.Unloaded += new RoutedEventHandler(EmailControl_Unloaded);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(EmailControl_MouseLeftButtonUp);
        }

        /// <summary>
        /// Click anywhere on the control: once the textbox has lost focus at least once, a visible
        /// dropdown is emptied and collapsed, and Save is enabled if the textbox still has text,
        /// matching what txtEmailAddress_LostFocus does.
        /// </summary>
        void EmailControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try {
                if(_lbxFilteredEmails != null) {
                    if(_lbxFilteredEmails.IsVisible && boolLostFocusFired) {
                        _lbxFilteredEmails.Items.Clear();
                        _lbxFilteredEmails.Visibility = Visibility.Collapsed;
                        if(!string.IsNullOrEmpty(txtEmailAddress.Text)) {
                            btnSave.IsEnabled = true;
                        }
                    }
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Loaded event of control.
        /// Initialized the control
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void EmailControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Order matters: wnd must be set before InitializeControls, whose SetHandles(true)
                // subscribes to wnd.KeyUp, and the parts must exist before
                // SetEmailControlLoadDefaults sets the button states.
                wnd = Window.GetWindow(this);
                InitializeControls();
                SetEmailControlLoadDefaults();
                // A Russian UI culture gets normal text for the caption and the help text, and
                // every other culture gets italic. The help text sits inside the textbox's own
                // template and may be null.
                tblContentForCheckBox.FontStyle = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName != null && (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ru") ? System.Windows.FontStyles.Normal : System.Windows.FontStyles.Italic;
                if(tblEmailHelpText != null) {
                    if(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant() == "ru") {
                        tblEmailHelpText.FontStyle = FontStyles.Normal;
                    }
                    else {
                        tblEmailHelpText.FontStyle = FontStyles.Italic;
                    }
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        void EmailControl_Unloaded(object sender, RoutedEventArgs e) {
            // Detaches the mouse-up handler and everything SetHandles(true) attached.
            // Common.HandleOkOnError is a static event, so leaving it subscribed would keep this
            // control reachable after it leaves the tree.
            this.MouseLeftButtonUp -= EmailControl_MouseLeftButtonUp;
            SetHandles(false);
        }

        /// <summary>
        /// Click event of Cancel button
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            try {
                Cancel();
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public void Cancel() {
            // Close only blanks the count label. The restore below runs only when a host
            // subscribes to EmailCanceled. Rows are rebuilt from fresh copies of the snapshot, so
            // later edits cannot alter _lstExistingEmails; pending lists are dropped, the count is
            // refreshed, the host is notified, and the textbox is emptied and refocused. Example:
            // with snapshot a, b, the user adds c and deletes a, and Cancel shows a, b again with
            // their old checked states.
            Close();
            if(EmailCanceled != null) {
                lbxEmail.Items.Clear();
                if(_lstExistingEmails != null) {
                    for(int i = 0; i < _lstExistingEmails.Count; i++) {
                        EmailObject objEmail = new EmailObject();
                        objEmail.Content = _lstExistingEmails[i].Content.ToString();
                        objEmail.IsSelected = _lstExistingEmails[i].IsSelected;
                        lbxEmail.Items.Add(objEmail);

                    }
                }
                _lstDeletedEmails.Clear();
                _lstAddedEmails.Clear();
                UpdateSelectionCount();
                EmailCanceled();
                txtEmailAddress.Text = "";
                txtEmailAddress.Focus();
            }
        }
        /// <summary>
        ///  Sets the event handlers.
        /// </summary>
        /// <param name="boolSethandler">Flag for adding or removing the events </param>
        private void SetHandles(bool boolSethandler) {
            // Attaches (true) or detaches (false) the same set of handlers. Each template part is
            // null-checked, so a template missing one still gets the others wired. Removal with a
            // freshly built delegate works because delegate equality compares target and method,
            // not the instance. wnd is not checked: if it is null the exception is logged, and the
            // window and static error handlers stay as they were.
            try {
                if(boolSethandler) {

                    if(btnDone != null) {
                        btnDone.Click += new RoutedEventHandler(btnDone_Click);
                        btnDone.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(btnDone_LostKeyboardFocus);
                    }
                    if(btnSave != null) {
                        btnSave.Click += new RoutedEventHandler(btnSave_Click);
                    }
                    if(btnCancel != null) {
                        btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
                        btnCancel.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(btnCancel_LostKeyboardFocus);
                    }
                    if(lbxEmail != null) {
                        lbxEmail.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(lbxEmail_PreviewMouseLeftButtonUp);
                    }
                    if(txtEmailAddress != null) {
                        txtEmailAddress.TextChanged += new TextChangedEventHandler(txtEmailAddress_TextChanged);
                        txtEmailAddress.LostFocus += new RoutedEventHandler(txtEmailAddress_LostFocus);

                    }
                    if(_lbxFilteredEmails != null) {
                        _lbxFilteredEmails.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(_lbxFilteredEmails_PreviewMouseLeftButtonDown);
                        _lbxFilteredEmails.SelectionChanged += new SelectionChangedEventHandler(_lbxFilteredEmails_SelectionChanged);
                    }
                    wnd.KeyUp += new KeyEventHandler(wnd_KeyUp);
                    Common.HandleOkOnError += new Common.handleOkOnError(Common_HandleOkOnError);
                }
                else {
                    if(btnDone != null) {
                        btnDone.Click -= new RoutedEventHandler(btnDone_Click);
                        btnDone.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(btnDone_LostKeyboardFocus);
                    }
                    if(btnSave != null) {
                        btnSave.Click -= new RoutedEventHandler(btnSave_Click);
                    }
                    if(btnCancel != null) {
                        btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
                        btnCancel.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(btnCancel_LostKeyboardFocus);
                    }
                    if(lbxEmail != null) {
                        lbxEmail.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(lbxEmail_PreviewMouseLeftButtonUp);
                    }
                    if(txtEmailAddress != null) {
                        txtEmailAddress.TextChanged -= new TextChangedEventHandler(txtEmailAddress_TextChanged);
                        txtEmailAddress.LostFocus -= new RoutedEventHandler(txtEmailAddress_LostFocus);
                    }
                    if(_lbxFilteredEmails != null) {
                        _lbxFilteredEmails.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(_lbxFilteredEmails_PreviewMouseLeftButtonDown);
                        _lbxFilteredEmails.SelectionChanged -= new SelectionChangedEventHandler(_lbxFilteredEmails_SelectionChanged);
                    }
                    wnd.KeyUp -= new KeyEventHandler(wnd_KeyUp);
                    Common.HandleOkOnError -= new Common.handleOkOnError(Common_HandleOkOnError);
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Moves focus back to the textbox. Because Common.HandleOkOnError is static, every
        /// EmailControl that currently has handlers attached receives it.
        /// </summary>
        void Common_HandleOkOnError(object sender) {
            /// This event is invoked when the OK button is clicked on an error dialog
            txtEmailAddress.Focus();
        }

        /// <summary>
        /// Lost focus event of the email address textbox
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedeventArgs</param>
        private void txtEmailAddress_LostFocus(object sender, RoutedEventArgs e) {
            // Records the focus loss for EmailControl_MouseLeftButtonUp. Unless a suggestion click
            // is in progress, the dropdown collapses as focus leaves.
            boolLostFocusFired = true;
            if(!boolAjaxItemClicked) {
                _lbxFilteredEmails.Visibility = Visibility.Collapsed;
                /// Enables the save button
                if(!string.IsNullOrEmpty(txtEmailAddress.Text)) {
                    btnSave.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Handles the lostfocus event of Done button
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">KeyboardFocusChangedEventArgs</param>
        private void btnDone_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            /// Sets the focus on email address textbox
            txtEmailAddress.Focus();
        }
        /// <summary>
        /// Handles the lostfocus event of Cancel button
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">KeyboardFocusChangedEventArgs</param>
        void btnCancel_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            /// Check if the done button is enabled
            if(!btnDone.IsEnabled) {
                // When Done is disabled, focus leaving Cancel is pulled back to the textbox; when
                // Done is enabled, it is left to move on.
                txtEmailAddress.Focus();
            }
        }
        /// <summary>
        /// Key up event of window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wnd_KeyUp(object sender, KeyEventArgs e) {
            // Up and Down move the highlight in a visible dropdown by one, clamped to the first
            // and last items. With no selection (-1), Down selects item 0 and Up leaves it at -1.
            // Return first copies a highlighted suggestion into the textbox and then may trigger
            // Save.
            try {
                if(e.Key == Key.Up || e.Key == Key.Down) {
                    int ListSelectedIndex = 0;
                    if(_lbxFilteredEmails.Visibility == System.Windows.Visibility.Visible) {
                        ListSelectedIndex = _lbxFilteredEmails.SelectedIndex;
                        if(e.Key == Key.Up) {
                            if(ListSelectedIndex > 0) {
                                ListSelectedIndex--;
                            }
                        }
                        else if(e.Key == Key.Down) {
                            if(ListSelectedIndex < _lbxFilteredEmails.Items.Count - 1) {
                                ListSelectedIndex++;
                            }
                        }
                        _lbxFilteredEmails.SelectedIndex = ListSelectedIndex;
                    }
                }
                if(e.Key == Key.Return) {
                    if(_lbxFilteredEmails.Visibility == Visibility.Visible && _lbxFilteredEmails.SelectedIndex != -1) {
                        SetSelectedItem();
                    }
                    // SetSelectedItem ends in SetEmailControlLoadDefaults, which focuses the
                    // textbox, so a suggestion picked with Return can pass this check and be added
                    // by the same keystroke.
                    if(txtEmailAddress.IsFocused) {
                        btnSave.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
                    }
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }


        /// <summary>
        /// Click event of the save button
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnSave_Click(object sender, RoutedEventArgs e) {
            try {
                string[] strMultipleEmails = txtEmailAddress.Text.Split(new char[] { ',', ';' });
                bool boolDuplicate = false;
                foreach(string mails in strMultipleEmails) {
                    boolDuplicate = false;
                    // A piece equal to the EC_txtEmailAddress resource text, ignoring case, is
                    // ignored entirely; this comparison uses the untrimmed piece.
                    if(mails.ToLower() != FindResource("EC_txtEmailAddress").ToString().ToLower()) {
                        if(Common.ValidateEmail(mails.Trim())) {
                            // A second check after Common.ValidateEmail: MailAddressCollection.Add
                            // throws on text it cannot parse as an address, and that case returns
                            // early, so the cleanup after the loop does not run.
                            MailMessage mail = new MailMessage();
                            try {
                                mail.To.Add(mails.Trim());
                            }
                            catch {
                                Exception exEmail = new Exception(FindResource("ERR_EmailControl").ToString());
                                Common.HandleError(exEmail,this);
                                txtEmailAddress.Text = "";
                                return;
                            }
                            finally {
                                mail = null;
                            }
                            EmailObject objEmail = new EmailObject();
                            objEmail.Content = mails.Trim();
                            for(int i = 0; i < lbxEmail.Items.Count; i++) {
                                ListBoxItem tempItem = lbxEmail.Items[i] as ListBoxItem;
                                if(tempItem.Content.ToString().ToLower() == objEmail.Content.ToString().ToLower()) {
                                    boolDuplicate = true;
                                    break;
                                }
                            }
                            // New rows start checked and enable Done. For a duplicate, Done is
                            // enabled only when the row count already differs from the snapshot,
                            // for example 3 rows against a snapshot of 2 entries.
                            if(!boolDuplicate) {
                                objEmail.IsSelected = true;
                                lbxEmail.Items.Add(objEmail);
                                btnDone.IsEnabled = true;
                                if(!_lstAddedEmails.Contains(objEmail)) {
                                    _lstAddedEmails.Add(objEmail);
                                }
                            }
                            else {
                                if(_lstExistingEmails.Count != lbxEmail.Items.Count) {
                                    btnDone.IsEnabled = true;
                                }
                            }
                            UpdateSelectionCount();
                            txtEmailAddress.Focus();
                        }
                        else {
                            /// If the email id if null, then no need to validate
                            if(mails.Trim() != string.Empty) {
                                Exception exEmail = new Exception(FindResource("ERR_EmailControl").ToString());
                                Common.HandleError(exEmail,this);
                            }
                        }
                    }
                }
                // Reached only if no piece hit the MailMessage failure: pending deletions are
                // forgotten, the textbox is emptied and the dropdown is hidden.
                _lstDeletedEmails.Clear();
                txtEmailAddress.Text = "";
                _lbxFilteredEmails.Visibility = Visibility.Hidden;
            }
            catch(Exception ex) {
                Exception exEmail = ex;
                ExceptionLogger.AppendToLog(exEmail);
            }
        }
        /// <summary>
        /// Click event of Done button
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnDone_Click(object sender, RoutedEventArgs e) {
            try {
                // Commits the rows. Each row's address is persisted through SaveEmailAddress and
                // the snapshot is rebuilt from the rows, so a later Cancel returns to this state.
                // Then the pending lists are cleared. The count refresh, the EmailClosed notice
                // and the textbox reset happen only when something subscribes to EmailClosed.
                Close();
                if(_lstExistingEmails != null) {
                    _lstExistingEmails.Clear();
                }
                for(int i = 0; i < lbxEmail.Items.Count; i++) {
                    ListBoxItem temp = new ListBoxItem();
                    temp = lbxEmail.Items[i] as ListBoxItem;
                    EmailObject objEmail = new EmailObject();
                    SaveEmailAddress(temp.Content.ToString());
                    if(_lstExistingEmails == null) {
                        _lstExistingEmails = new List<EmailObject>();
                    }
                    objEmail.Content = temp.Content.ToString();
                    objEmail.IsSelected = temp.IsSelected;
                    _lstExistingEmails.Add(objEmail);
                }
                if(_lstDeletedEmails != null) {
                    _lstDeletedEmails.Clear();
                }
                if(_lstAddedEmails != null) {
                    _lstAddedEmails.Clear();
                }
                if(EmailClosed != null) {
                    UpdateSelectionCount();
                    EmailClosed();
                    txtEmailAddress.Text = "";
                    txtEmailAddress.Focus();
                }
                // Done is left enabled after a commit; SetEmailControlLoadDefaults, or deleting
                // the last row while the snapshot is empty, disables it again.
                btnDone.IsEnabled = true;
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Sets the email address list to the existing list
        /// </summary>
        public void SetsValuesToExistingList() {
            // Rebuilds the snapshot from the current rows without persisting anything or raising
            // events, so the host can make the displayed rows the state Cancel returns to. Content
            // is copied as the same object, not through ToString, and nothing happens if the
            // snapshot is null.
            if(_lstExistingEmails != null) {
                _lstExistingEmails.Clear();
                for(int i = 0; i < lbxEmail.Items.Count; i++) {
                    EmailObject obj = new EmailObject();
                    ListBoxItem temp = new ListBoxItem();
                    temp = lbxEmail.Items[i] as ListBoxItem;
                    obj.Content = temp.Content;
                    obj.IsSelected = temp.IsSelected;
                    _lstExistingEmails.Add(obj);
                }
            }
        }
        /// <summary>
        /// Sets the values of email control while loading
        /// </summary>
        public void SetEmailControlLoadDefaults() {
            // Resets the inputs: the caret moves to the end of any text, Save is enabled only when
            // there is text and the dropdown is not visible, the textbox takes focus and Done is
            // disabled. SetSelectedItem also calls this, so taking a suggestion disables Done as
            // well.
            try {
                if(txtEmailAddress != null) {
                    txtEmailAddress.SelectionStart = txtEmailAddress.Text.Length;
                    /// Saves button is enabled if email address alone is obtained to save it in the viewing list
                    if(txtEmailAddress.Text != string.Empty && !_lbxFilteredEmails.IsVisible) {
                        btnSave.IsEnabled = true;
                    }
                    else {
                        btnSave.IsEnabled = false;
                    }
                    txtEmailAddress.Focus();
                }
                /// Disables the done button
                if(btnDone != null) {
                    btnDone.IsEnabled = false;
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Toggles the visibility of the email control
        /// </summary>
        /// <param name="Visible">Visiblity of the control</param>
        public void SetVisible(Visibility Visible) {
            // Shows or hides the template grid grdControlContainer with the OnEmailToOpenClick or
            // OnEmailToCloseClick storyboard. Showing makes the control and the grid visible
            // before the storyboard starts; hiding starts the storyboard and sets the grid Hidden,
            // leaving the control's own Visibility unchanged.
            try {
                Grid grid = (Grid)Template.FindName("grdControlContainer", this);
                Storyboard storyToggleVisiblity;
                if(Visible == Visibility.Visible) {
                    Visibility = Visible;
                    grid.Visibility = Visible;
                    storyToggleVisiblity = (Storyboard)FindResource("OnEmailToOpenClick");
                    storyToggleVisiblity.Begin(grid, true);
                }
                else {
                    storyToggleVisiblity = (Storyboard)FindResource("OnEmailToCloseClick");
                    storyToggleVisiblity.Begin(grid, true);
                    grid.Visibility = Visibility.Hidden;
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Get the values of controls
        /// Initializes the controls
        /// </summary>
        private void InitializeControls() {
            // Looks up each part by its template name; FindName returns null for a name it does
            // not find, and SetHandles checks for those nulls. This runs on every Loaded and ends
            // with SetHandles(true), which pairs it with the SetHandles(false) in the Unloaded
            // handler.
            btnDone = (Button)Template.FindName("btnDone", this);
            btnSave = (Button)Template.FindName("btnSaveEmail", this);
            btnCancel = (Button)Template.FindName("btnCancel", this);
            lbxEmail = (ListBox)Template.FindName("lbxEmail", this);
            tblContentForCheckBox = (TextBlock)Template.FindName("tblContentForCheckBox", this);
            txtEmailAddress = (TextBox)Template.FindName("txtEmailAddress", this);
            if(txtEmailAddress != null) {
                txtEmailAddress.Focus();
            }
            scvMainTS = (TouchVerticalScroller)Template.FindName("scvMainTS", this);
            if(scvMainTS != null) {
                scvMainTS.ButtomScrollOffSet = 630;
                scvMainTS.ChildSize = new Size(275, 120000);
                scvMainTS.VerticalScrollBarrier = -20;
            }
            tbEmailSelected = (TextBlock)Template.FindName("tbEmailSelected", this);
            tbEmailSelectedCount = (TextBlock)Template.FindName("tbEmailSelectedCount", this);
            _lbxFilteredEmails = Template.FindName("lbxFilteredEmails", this) as ListBox;
            _grdContainer = Template.FindName("grdContainer", this) as Grid;
            // The help text is searched for inside the textbox's own template, and only while the
            // field is still null, so a reference found on an earlier Loaded is kept.
            if(tblEmailHelpText == null) {
                tblEmailHelpText = txtEmailAddress.Template.FindName("HelpText", txtEmailAddress) as TextBlock;
            }
            SetHandles(true);
        }

        #region Events

        /// <summary>
        /// Fires when the mouse is clicked on any listbox item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lbxEmail_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            //if the event occurs due to scrolling, then ignore
            if(CommonDataFunctions.HasScrolled) {
                return;
            }
            // Handles a mouse release on a row in the preview phase, before the row's button or
            // checkbox reacts to it. The pressed element is identified by the exact type name of
            // OriginalSource, so a subclass of Button or CheckBox matches neither branch.
            ListBoxItem ContentPresenter = new ListBoxItem();
            try {
                /// Check the originalsource item is of button type or not
                if(e.OriginalSource.GetType().ToString() == "System.Windows.Controls.Button") {
                    // Delete button: the row is unchecked, removed and recorded in
                    // _lstDeletedEmails. Done is disabled only when the snapshot and the rows are
                    // both empty. Example: with an empty snapshot, adding one row and deleting it
                    // disables Done, while deleting one of two loaded rows enables it.
                    ContentPresenter = e.Source as ListBoxItem;
                    /// If the content has to be deleted, then it should be unselected before deletion
                    if(ContentPresenter.IsSelected) {
                        ContentPresenter.IsSelected = false;
                    }
                    lbxEmail.Items.Remove(ContentPresenter);
                    UpdateSelectionCount();
                    _lstDeletedEmails.Add(ContentPresenter);
                    /// Enables the done button if anything has changed in the list
                    if(_lstExistingEmails.Count == 0 && lbxEmail.Items.Count == 0) {
                        btnDone.IsEnabled = false;
                    }
                    else {
                        btnDone.IsEnabled = true;
                    }
                }
                else if(e.OriginalSource.GetType().ToString() == "System.Windows.Controls.CheckBox") {
                    // The checkbox toggles on its own mouse-up, after this preview handler, so
                    // (IsChecked == false) is the state the click is about to give it. Done is
                    // enabled when that new state differs from the snapshot entry whose Content is
                    // the same object (== on object compares references), or when the box is
                    // indeterminate. Example: the snapshot entry is checked and the box is
                    // checked, so the click will clear it; true != false, and Done is enabled.
                    // This branch never disables Done.
                    ContentPresenter = e.Source as ListBoxItem;
                    CheckBox chkfav = e.OriginalSource as CheckBox;
                    // To find that wether the checkbox is checked or not
                    for(int i = 0; i < _lstExistingEmails.Count; i++) {
                        if(_lstExistingEmails[i].Content == ContentPresenter.Content) {
                            if(_lstExistingEmails[i].IsSelected != (chkfav.IsChecked == false ? true : false) || chkfav.IsChecked == null) {
                                btnDone.IsEnabled = true;
                                break;
                            }
                        }
                    }
                }
                /// Disables the visibility of search item
                if(_lbxFilteredEmails.Visibility == Visibility.Visible) {
                    _lbxFilteredEmails.Visibility = Visibility.Collapsed;
                    /// Enables the save button
                    if(!string.IsNullOrEmpty(txtEmailAddress.Text)) {
                        btnSave.IsEnabled = true;
                    }
                }
                // UpdateLayout runs first so the scroller adjusts to the list's new height after a
                // removal.
                lbxEmail.UpdateLayout();
                scvMainTS.AdjustScrollPosition();
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }


        /// <summary>
        /// Handles when any filtered items are clicked
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseEventArgs</param>
        void _lbxFilteredEmails_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // The flag brackets the selection so txtEmailAddress_LostFocus leaves the dropdown
                // open meanwhile. The item under the pointer is selected explicitly because this
                // preview mouse-down runs before the list changes its own selection.
                boolAjaxItemClicked = true;
                ListBoxItem item = e.Source as ListBoxItem;
                if(item != null) {
                    _lbxFilteredEmails.SelectedItem = item;
                }
                SetSelectedItem();
                boolAjaxItemClicked = false;
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }


        /// <summary>
        /// Sets tthe selected item to textbox
        /// </summary>
        private void SetSelectedItem() {
            ListBoxItem temp = new ListBoxItem();
            temp = _lbxFilteredEmails.SelectedItem as ListBoxItem;
            try {
                if(temp != null) {
                    _strSelectedFiltered = temp.Content.ToString();
                    if(txtEmailAddress.Text.Contains(",") || txtEmailAddress.Text.Contains(";")) {
                        txtEmailAddress.Text = txtEmailAddress.Text.Remove(txtEmailAddress.Text.LastIndexOfAny(new char[] { ',', ';' }) + 1);
                        txtEmailAddress.Text = txtEmailAddress.Text.Insert((txtEmailAddress.Text.LastIndexOfAny(new char[] { ',', ';' })) + 1, temp.Content.ToString());
                    }
                    else {
                        txtEmailAddress.Text = temp.Content.ToString();
                    }
                    // The dropdown is then emptied and collapsed, and the defaults are reapplied,
                    // which also refocuses the textbox.
                    _lbxFilteredEmails.Items.Clear();
                    _lbxFilteredEmails.Visibility = Visibility.Collapsed;
                    SetEmailControlLoadDefaults();
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Handles when the selection is changed
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">SelectionChangedEventArgs</param>
        void _lbxFilteredEmails_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Scrolls the highlighted suggestion into view, so the highlight that Up and Down move
            // in wnd_KeyUp stays visible.
            ListBoxItem temp = new ListBoxItem();
            temp = _lbxFilteredEmails.SelectedItem as ListBoxItem;
            if(temp != null) {
                temp.BringIntoView();
            }
        }
        /// <summary>
        /// Fires when the text in email address is changed.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">TextChangedEventArgs</param>
        void txtEmailAddress_TextChanged(object sender, TextChangedEventArgs e) {
            string strFilteredText = string.Empty;
            try {
                if(txtEmailAddress.Text.Contains(",") || txtEmailAddress.Text.Contains(";")) {
                    string[] fil = txtEmailAddress.Text.Split(new char[] { ',', ';' });
                    strFilteredText = fil[fil.Length - 1].ToString().Trim();
                }
                else {
                    strFilteredText = txtEmailAddress.Text.Trim();
                }
                if(strFilteredText != null && strFilteredText != string.Empty && strFilteredText != _strSelectedFiltered) {
                    _lbxFilteredEmails.Items.Clear();
                    _lbxFilteredEmails.Visibility = Visibility.Visible;
                    FetchFilteredEmails(strFilteredText);
                    // The height is 42 per suggestion, so 3 matches give 126. The top margin has
                    // one value for general counts and separate values for one and for two
                    // matches, and zero matches collapses the list again.
                    _lbxFilteredEmails.Height = _lbxFilteredEmails.Items.Count * 42;
                    _lbxFilteredEmails.Margin = new Thickness(0, -60, 15, 0);
                    if(_lbxFilteredEmails.Items.Count == 1) {
                        _lbxFilteredEmails.Margin = new Thickness(0, -132, 15, 0);
                    }
                    if(_lbxFilteredEmails.Items.Count == 2) {
                        _lbxFilteredEmails.Margin = new Thickness(0, -89, 15, 0);
                    }
                    if(_lbxFilteredEmails.Items.Count == 0) {
                        _lbxFilteredEmails.Visibility = Visibility.Collapsed;
                    }
                }
                else if(strFilteredText == string.Empty) {
                    _lbxFilteredEmails.Visibility = Visibility.Collapsed;
                }
                #region Save button Enabling logic
                /////If all the email addresses in the textbox are deleted, then the save button should be disabled automatically.
                if(txtEmailAddress.Text != string.Empty) {
                    // Any text at all, even only spaces or separators, enables Save.
                    btnSave.IsEnabled = true;
                }
                else {
                    btnSave.IsEnabled = false;
                }
                #endregion
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Performs search and adds the filtered value to the texbox.
        /// </summary>
        /// <param name="Filter"></param>
        private void FetchFilteredEmails(string Filter) {
            try {
                // The candidates are the user's saved addresses from objUser plus the trimmed
                // address of each row not already among them; row addresses are appended to the
                // list GetUserEmailAddresses returned. A null list gives no suggestions.
                List<string> MailID = objUser.GetUserEmailAddresses(); //A public function within other class which returns the list of all mail id.
                if(MailID == null) {
                    return;
                }
                int l = Filter.Length;
                /// Add current search list too
                ListBoxItem currentItem;
                for(int i = 0; i < lbxEmail.Items.Count; i++) {
                    currentItem = lbxEmail.Items[i] as ListBoxItem;
                    if(!MailID.Contains(currentItem.Content.ToString().Trim())) {
                        MailID.Add(currentItem.Content.ToString().Trim());
                    }
                }
                if(MailID != null) {
                    foreach(string mail in MailID) {
                        if(!(mail.Length > Filter.Length)) {
                            l = mail.Length;
                        }
                        else {
                            l = Filter.Length;
                        }
                        if(mail.Substring(0, l) == Filter) {
                            currentItem = new ListBoxItem();
                            currentItem.Content = mail;
                            // Each suggestion is a new ListBoxItem styled with the
                            // AddressBookListBoxItem resource. FindResource throws if that key is
                            // missing; the catch logs it and filling ends early.
                            currentItem.Style = (Style)FindResource("AddressBookListBoxItem");
                            _lbxFilteredEmails.Items.Add(currentItem);
                        }
                    }
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion
        /// <summary>
        /// Updates the number of selected differnent emails for the tbEmailSelectedCount and tbEmailSelectedCountthe emails selected for 
        /// Attachment to toggle button respectively
        /// </summary>
        public void UpdateSelectionCount() {
            try {
                // A German UI culture uses the EC_tbEmailSelectedOpion label and every other
                // culture uses EC_tbEmailSelected. The number shown counts all rows, checked or
                // not, with a leading space: 3 rows with one checked give " 3".
                if(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "de") {
                    tbEmailSelected.Text = FindResource("EC_tbEmailSelectedOpion").ToString();
                }
                else {
                    tbEmailSelected.Text = FindResource("EC_tbEmailSelected").ToString();
                }
                tbEmailSelectedCount.Text = " " + Convert.ToString(lbxEmail.Items.Count);
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Sets the text for the checkbox used for selecting email addresses to be included as attachment
        /// </summary>
        /// <param name="EmailForControl"></param>
        public void SetTextForCheckBox(EmailForObject EmailForControl) {
            try {
                // Note gets the MAIL_AttachmentNote caption, and List and Event both get
                // MAIL_AttachmentList. Before Loaded the caption block is null and nothing
                // changes.
                if(tblContentForCheckBox != null) {
                    if(EmailForControl == EmailForObject.Note) {
                        tblContentForCheckBox.Text = FindResource("MAIL_AttachmentNote").ToString();
                    }
                    else {
                        tblContentForCheckBox.Text = FindResource("MAIL_AttachmentList").ToString();
                    }
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Closes the email control
        /// </summary>
        private void Close() {
            // Only blanks the count label; hiding is the job of SetVisible. Cancel and
            // btnDone_Click call this first, and UpdateSelectionCount refills the label when they
            // notify the host.
            tbEmailSelected.Text = string.Empty;
        }

        /// <summary>
        /// Raised by Cancel once the rows have been restored from the snapshot.
        /// </summary>
        public delegate void cancelEmailControl();
        /// <summary>
        /// Event to intimates the the email control is canceled.
        /// </summary>
        public event cancelEmailControl EmailCanceled;

        /// <summary>
        /// Raised by btnDone_Click after the rows are persisted and the snapshot is rebuilt; a
        /// handler can read the result with GetSelectedAddresses.
        /// </summary>
        public delegate void closeEmailControl();
        /// <summary>
        /// Event to intimates the closing of email control.
        /// </summary>
        public event closeEmailControl EmailClosed;

        /// <summary>
        /// Methods gets the user's email address which needs to be persisted and set list of email ids to list box
        /// </summary>
        /// <param name="strNoteId">Note Id</param>
        public void GetEmailAddresses(EmailForObject EmailForControl, string ID) {
            try {
                // Loads rows for one object: the pending lists are cleared and EmailFor and
                // ObjectID are recorded. When the user's saved address list is null, the rows are
                // cleared and the method returns without touching the snapshot or IsEmailLoaded.
                _lstAddedEmails.Clear();
                _lstDeletedEmails.Clear();
                EmailFor = EmailForControl;
                ObjectID = ID;
                List<string> EmailAddresses = new List<string>();
                EmailAddresses = objUser.GetUserEmailAddresses();
                if(EmailAddresses == null) {
                    if(lbxEmail.Items.Count > 0) {
                        lbxEmail.Items.Clear();
                    }
                    return;
                }
                List<EmailObject> ReturnEmails = new List<EmailObject>();
                // Note reads from objNote, and List and Event read from objList. Convert.ToInt32
                // returns 0 for a null ID but throws for an empty or non-numeric one; the catch
                // logs that and leaves the rows as they were.
                if(EmailForControl == EmailForObject.Note) {
                    ReturnEmails = objNote.GetEmailAddresses(Convert.ToInt32(ID));
                }
                else {
                    ReturnEmails = objList.GetEmailAddresses(Convert.ToInt32(ID));
                }
                if(ReturnEmails == null) {
                    ReturnEmails = new List<EmailObject>();
                }
                // ID "0", null or empty gives an empty snapshot. Otherwise the snapshot holds
                // copies of the returned addresses, separate from the displayed rows.
                if(ID == "0" || ID == null || ID == string.Empty) {
                    if(_lstExistingEmails != null) {
                        _lstExistingEmails.Clear();
                    }
                }
                else {
                    if(_lstExistingEmails == null) {
                        _lstExistingEmails = new List<EmailObject>();
                    }
                    _lstExistingEmails.Clear();
                    for(int i = 0; i < ReturnEmails.Count; i++) {
                        EmailObject objCopy = new EmailObject();
                        objCopy.Content = ReturnEmails[i].Content;
                        objCopy.IsSelected = ReturnEmails[i].IsSelected;
                        _lstExistingEmails.Add(objCopy);
                    }
                }
                // The rows are the returned objects themselves, kept only when their trimmed
                // content passes Common.ValidateEmail. The snapshot above copies every returned
                // entry, so an entry left out here still comes back as a row after Cancel.
                lbxEmail.Items.Clear();
                if(ReturnEmails != null) {
                    for(int i = 0; i < ReturnEmails.Count; i++) {
                        if(Common.ValidateEmail(ReturnEmails[i].Content.ToString().Trim())) {
                            lbxEmail.Items.Add(ReturnEmails[i]);
                        }
                    }
                }
                // Static, so one successful load sets it for all instances; nothing here resets
                // it.
                IsEmailLoaded = true;
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Saves the email address in the main list
        /// </summary>
        /// <param name="Email"></param>
        public void SaveEmailAddress(string Email) {
            // Persists one address through objUser.SaveEmailAddress, passing it untrimmed; blank
            // or whitespace-only text is skipped. Each save also collapses the dropdown.
            bool boolEmailSaveSuccess = false;
            ListBoxItem EmailItem = new ListBoxItem();
            try {
                if(Email.Trim() != string.Empty) {
                    boolEmailSaveSuccess = objUser.SaveEmailAddress(Email);
                    _lbxFilteredEmails.Visibility = Visibility.Collapsed;
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Gets all the selected email addresses for mail to when clicking the save button
        /// </summary>
        /// <returns></returns>
        public List<EmailObject> GetSelectedAddresses(out string MailToList, out string MailToWithAttchmentList) {
            // Reads the rows into a list of copies and two semicolon-joined strings: checked rows
            // go to MailToWithAttchmentList and unchecked rows to MailToList. Example: rows a
            // (checked), b and c give MailToList "b;c" and MailToWithAttchmentList "a". Both
            // outputs are set to empty before the try, so they are assigned even when an exception
            // is logged.
            List<EmailObject> ReturnList = new List<EmailObject>();
            MailToList = string.Empty;
            MailToWithAttchmentList = string.Empty;
            try {
                for(int i = 0; i < lbxEmail.Items.Count; i++) {
                    ListBoxItem tempItem = new ListBoxItem();
                    tempItem = lbxEmail.Items[i] as ListBoxItem;

                    EmailObject obj = new EmailObject();
                    if(tempItem != null) {
                        obj.Content = tempItem.Content.ToString();
                        /// Stores all the checked EmailIDs to MailToList
                        /// Stored all the non checked ids to MailToWithAttcahmentList
                        if(tempItem.IsSelected) {
                            MailToWithAttchmentList = MailToWithAttchmentList + tempItem.Content.ToString() + ";";
                            obj.IsSelected = true;
                        }
                        else {
                            MailToList = MailToList + tempItem.Content.ToString() + ";";
                            obj.IsSelected = false;
                        }
                        ReturnList.Add(obj);
                    }
                }
                /// Replaces ; at the end of string with string.empty
                if(MailToList.Length > 0) {
                    MailToList = MailToList.Substring(0, MailToList.Length - 1);
                }
                if(MailToWithAttchmentList.Length > 0) {
                    MailToWithAttchmentList = MailToWithAttchmentList.Substring(0, MailToWithAttchmentList.Length - 1);
                }
            }
            catch(Exception ex) {
                ExceptionLogger.AppendToLog(ex);
            }
            return ReturnList;
        }
    }
}
