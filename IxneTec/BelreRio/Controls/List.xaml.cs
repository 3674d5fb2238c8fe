namespace BelreRio.Controls
{
    #region Namespaces.

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Printing;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml.Serialization;

    using BelreRio.Classes;
    using SendEmail = BelreRio.Classes.SendMail;
    using BelreRio.Objects;
    using BelreRio.CommonControls;
    using BelreRio.DAL.Common;
    using LorvoVan.Common;

    #endregion

    /// <summary>
    /// List control holding ListControls to handle TO DO LIST functionality. Call ListControl to start populating the control.
    /// </summary>
    public partial class List : UserControl
    {
        #region Delegate.

        /// <summary>
        /// Refresh delegate on the Corkboard
        /// </summary>        
        /// <param name="List">List to be saved</param>
        /// <param name="IsSaved">bool</param>
        public delegate void refreshCorkboard(ControlImage.ControlStructure List, bool IsSaved);

        public delegate void refreshCorkboard1(ToDoList List, bool IsSaved);

        /// <summary>
        /// sends mail delegate
        /// </summary>
        public delegate void PenSetttingEmailClicked(bool _boolMailBeSend);

        /// <summary>
        /// Signature of EditListClosed. Close raises it after starting the closing storyboard and
        /// before clearing Common.IsListInEditMode.
        /// </summary>
        public delegate void editListClosed();

        /// <summary>
        /// Signature of DeleteList. InitializeControls subscribes List_DeleteList to this control's
        /// own event, and DeleteCurrentList queues the event on the dispatcher, so the stored-list
        /// delete runs after the current handler returns.
        /// </summary>
        public delegate void deleteList();

        /// <summary>
        /// Event to launch XPS when printing same object again
        /// </summary>
        public delegate void OpenXPSDoc(string URL);

        /// <summary>
        /// Signature of CreateNewSmartLet. SaveList raises it with the rebuilt corkboard structure
        /// only when Common.IsNewSmartLetFileNeeded is set, which happens when the saved list had a
        /// nonzero SmartLetListId.
        /// </summary>
        public delegate void createNewSmartLet(ControlImage.ControlStructure Instance);
        #endregion

        #region Private Member
        /// <summary>
        /// Templated toolbar found in InitializeControls. It is null until Loaded has run, and the
        /// key handlers and pen callbacks read it without a null check.
        /// </summary>
        public PenSettings uc_PenSettings;
        /// <summary>
        /// The editable list surface taken from the template. The pen callbacks check it for null,
        /// while OpenList and OpenListForNewToDo fetch it from the template again before filling
        /// it.
        /// </summary>
        ToDoList uc_ToDoList;
        /// <summary>
        /// Shared message box for the delete confirmation, the update-mail confirmation and print
        /// errors. The Yes and No handlers tell which prompt is showing by comparing its text
        /// against the ERR_ToDo_Updated resource.
        /// </summary>
        public ErrorMessage uc_ErrorControl;

        /// <summary>
        /// Set to Add by SaveList when it assigns a new Id, otherwise Update. Sendmail passes it to
        /// the mail sender, and Close resets it to Update.
        /// </summary>
        BelreRio.Classes.SendMail.ObjectStatus objListStatus;
        /// <summary>
        /// Data-access helper for lists. SaveList and DeleteCurrentList set its CurrentList to the
        /// bound list object before it saves or deletes.
        /// </summary>
        BelreRio.Classes.ToDoListClass objListClass = new ToDoListClass();
        BelreRio.Classes.UserClass objUserClass;
        /// <summary>
        /// Hidden TextBox with the same size and wrapping as the item text box. Text is mirrored
        /// into it so that its LineCount shows how many lines the item text would take.
        /// </summary>
        TextBox txtBoxTestText;
        /// <summary>
        /// Last captured text of the item box. KeyUp and SetFont refresh it, the open methods set
        /// it to the new-item resource, SetTextPerFont writes it back, and Close clears it.
        /// </summary>
        string strtext;

        /// <summary>
        /// Clone of the list object taken when the list is opened. IsListUpdated compares against
        /// it, and Cancel rebuilds the corkboard tile from it so that unsaved edits are dropped.
        /// </summary>
        ToDoListObject _tempListObject;

        /// <summary>
        /// File path of the image made for the mail attachment. SetAttachment deletes the old file
        /// and replaces the path; DeleteAttachment removes the file but keeps the path, and only
        /// Close empties it.
        /// </summary>
        string strAttachmentPath = string.Empty;
        /// <summary>
        /// Recipient lists read from the pen-settings e-mail panel, one for mail with the image
        /// attachment and one for mail without. They are separated by semicolons until Sendmail
        /// turns the separators into commas.
        /// </summary>
        string strMailToWithAttachment = string.Empty;
        string strMailToWithoutAttachment = string.Empty;
        #endregion

        #region Public Member
        /// <summary>
        /// Print to XPS User Control
        /// </summary>
        public MivoNo.UserControls.WPF.Print.PrintUserControl uc_PrintUserControl;

        /// <summary>
        /// Grid to hold Print User Control
        /// </summary>
        Grid grdMainContainer;
        #endregion

        #region Events
        /// <summary>
        /// Event to refresh corkboard
        /// </summary>
        public event refreshCorkboard1 RefreshCorkboard1;
        /// <summary>
        /// Event to refresh corkboard
        /// </summary>
        public event refreshCorkboard RefreshCorkboard;
        /// <summary>
        /// Event to send mail
        /// </summary>
        public event PenSetttingEmailClicked onPenSetttingEmailClicked;
        /// <summary>
        /// Event to call when clsing the modal window
        /// </summary>
        public event editListClosed EditListClosed;
        /// <summary>
        /// Event to call when deleting a TO DO LIST
        /// </summary>
        public event deleteList DeleteList;
        /// <summary>
        /// Event to launch XPS when printing same object again
        /// </summary>
        public event OpenXPSDoc OpenXPSPrintDoc;
        /// <summary>
        /// Subscribers receive the structure before RefreshCorkboard is raised with it.
        /// </summary>
        public event createNewSmartLet CreateNewSmartLet;
        #endregion
  
        /// <summary>
        /// Only hooks Loaded and Unloaded. All template parts are looked up later in
        /// InitializeControls, once the template has been applied.
        /// </summary>
        public List()
        {
            InitializeComponent();

            //Events
            Loaded += new RoutedEventHandler(List_Loaded);
            // Unloading detaches only the print control's handlers.
            Unloaded += new RoutedEventHandler(List_Unloaded);
        }

        /// <summary>
        /// Handling on key up for changes in handling on key down events
        /// </summary>
        private void wndThis_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys with Key.ImeProcessed are skipped, so composition through an input method does
            // not switch modes.
            if (e.Key != Key.ImeProcessed)
            {
                // Keys are ignored while printing is open. PrintNote sets
                // Common.IsPrintControlOpened and ClosePrintControl clears it.
                if (!BelreRio.CommonControls.Common.IsPrintControlOpened)
                {
                    bool ret;
                    Grid grdMaster = (Grid)this.Template.FindName("grdControlContainer", this);
                    // The editor counts as open only when the container grid is visible and its
                    // opacity is exactly 1. Any fractional opacity counts as not open.
                    ret = (grdMaster.Opacity == 1 && grdMaster.IsVisible) ? true : false;
                    //Close the message box only when Note is Visible and opened in edit mode
                    if (ret == true)
                    {
                        // While the e-mail panel is open, typing must not move focus into the item
                        // text box.
                        if (!uc_PenSettings.IsEmailOpen)
                        {
                            // System, Ctrl, Alt, Tab and Return keys leave the mode alone. Any
                            // other key switches the list to keyboard text mode.
                            if (e.Key != Key.System && e.Key != Key.LeftCtrl && e.Key != Key.Tab && e.Key != Key.LeftAlt && e.Key != Key.RightAlt && e.Key != Key.RightCtrl && e.Key != Key.Return)
                            {
                                SetTextMode();
                            }
                        }
                        // Captures the item text after every key so that SetTextPerFont can
                        // restore it. This capture runs even when the e-mail panel is open.
                        strtext = ((TextBox)uc_ToDoList.Template.FindName("txtItem", uc_ToDoList)).Text;
                    }
                }
            }

        }

        /// <summary>
        /// Applies the same checks as the key-up handler but acts on key down. It calls ClearText
        /// on the list before SetTextMode, so the first typed key starts from the cleared state.
        /// </summary>
        private void wndThis_KeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key != Key.ImeProcessed)
            {
                if (!BelreRio.CommonControls.Common.IsPrintControlOpened)
                {
                    bool ret;
                    Grid grdMaster = (Grid)this.Template.FindName("grdControlContainer", this);
                    ret = (grdMaster.Opacity == 1 && grdMaster.IsVisible) ? true : false;
                    //Close the message box only when Note is Visible and opened in edit mode
                    if (ret == true)
                    {
                        if (!uc_PenSettings.IsEmailOpen)
                        {
                            if (e.Key != Key.System && e.Key != Key.LeftCtrl && e.Key != Key.Tab && e.Key != Key.LeftAlt && e.Key != Key.RightAlt && e.Key != Key.RightCtrl && e.Key != Key.Return)
                            {
                                uc_ToDoList.ClearText();
                                SetTextMode();
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// All lookup and wiring waits for Loaded, because the template parts do not exist any
        /// earlier.
        /// </summary>
        private void List_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeControls();

        }

        private void List_Unloaded(object sender, RoutedEventArgs e)
        {
            SetHandlesForPrintUserControl(false);
        }

        /// <summary>
        /// Sizes of zero or below are ignored. A valid size becomes the shared UserClass._PenSize,
        /// which ActivateInk applies again later and SaveList stores with the user settings.
        /// </summary>
        void uc_PenSettings_SetPenSize(double size)
        {

            if (uc_ToDoList != null)
            {
                if (size > 0)
                {
                    UserClass._PenSize = size;
                    uc_ToDoList.DefaultDrawingAttributes.Width = size;
                    uc_ToDoList.DefaultDrawingAttributes.Height = size;
                }
            }
        }

        void uc_PenSettings_SetTextMode()
        {
            SetTextMode();
        }

        /// <summary>
        /// Switches the list out of keyboard mode into erase-by-stroke. For example, a size of 8
        /// gives an 8 by 8 rectangular eraser; any lookup failure is only logged.
        /// </summary>
        void uc_PenSettings_SetEraser(double size)
        {
            try
            {
                if (uc_ToDoList != null)
                {
                    uc_ToDoList.IsKeyBoard = false;
                    uc_ToDoList.EditingMode = InkCanvasEditingMode.EraseByStroke;
                    // The eraser shape is set on the InkCanvas inside the list's template, not on
                    // the list control itself.
                    InkCanvas inkCanvas = (InkCanvas)uc_ToDoList.Template.FindName("inkCanvas", uc_ToDoList);
                    inkCanvas.EraserShape = new RectangleStylusShape(size, size);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Marks printing as open, which silences the key handlers, and creates the print control
        /// once with its handlers attached. It then places the control over the container grid and
        /// queues PrintStart.
        /// </summary>
        void uc_PenSettings_PrintNote()
        {
            BelreRio.CommonControls.Common.IsPrintControlOpened = true;

            if (uc_PrintUserControl == null)
            {
                // The control is built with the current UI culture and starts collapsed.
                // PrintStart calls Show once the page content has been set.
                uc_PrintUserControl = new MivoNo.UserControls.WPF.Print.PrintUserControl(System.Globalization.CultureInfo.CurrentUICulture, "IxneTec", BelreRio.CommonControls.Common.ApplicationIDForSmartCenter, Visibility.Collapsed);
                SetHandlesForPrintUserControl(true);
            }

            // An existing instance is reused. It is added only if it is not already in the grid,
            // spanning rows 0 to 1 and columns 0 to 2 so that it covers the editor.
            if (uc_PrintUserControl != null && !grdMainContainer.Children.Contains(uc_PrintUserControl))
            {
                Grid.SetRow(uc_PrintUserControl, 0);
                Grid.SetRowSpan(uc_PrintUserControl, 2);
                Grid.SetColumn(uc_PrintUserControl, 0);
                Grid.SetColumnSpan(uc_PrintUserControl, 3);
                grdMainContainer.Children.Add(uc_PrintUserControl);
                grdMainContainer.UpdateLayout();
            }

            // Running at Background priority lets the pending layout work finish first, so the
            // render sizes PrintStart reads are current.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(PrintStart));
        }

        void uc_PenSettings_SetFont(string font)
        {
            try
            {
                // The family is stored for the user before the null check, so it is kept even when
                // no list surface exists yet.
                UserClass._FontFamily = font;
                if (uc_ToDoList != null)
                {
                    //Set Binded FontType
                    uc_ToDoList.FontType = BelreRio.CommonControls.Common.GetFontResource(font);
                    // Captures the item text after the font change so that SetTextPerFont can
                    // restore it.
                    strtext = ((TextBox)uc_ToDoList.Template.FindName("txtItem", uc_ToDoList)).Text;

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Applies the pen color and the stored pen size to ink and text. The mode switches to ink
        /// only when IfModeChange is true, so picking a color alone leaves text mode in place.
        /// </summary>
        void uc_PenSettings_ActivateInk(System.Windows.Media.Color PenColor, bool IfModeChange)
        {
            try
            {
                if (uc_ToDoList != null)
                {
                    if (IfModeChange)
                    {
                        uc_ToDoList.IsKeyBoard = false;
                        uc_ToDoList.EditingMode = InkCanvasEditingMode.Ink;
                    }

                    // Pen width and height come from UserClass._PenSize, which
                    // uc_PenSettings_SetPenSize keeps up to date.
                    uc_ToDoList.DefaultDrawingAttributes.Width = UserClass._PenSize;
                    uc_ToDoList.DefaultDrawingAttributes.Height = UserClass._PenSize;
                    uc_ToDoList.DefaultDrawingAttributes.Color = PenColor;

                    //Change Font for the Text Field change of color of Text.
                    uc_ToDoList.FontColor = new SolidColorBrush(PenColor);

                    // The brush's string form, a hex color, becomes the user's pen color. SaveList
                    // stores it, and GetListItemControl uses it for items that have no color.
                    Classes.UserClass._PenColor = uc_ToDoList.FontColor.ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        void uc_PenSettings_CancelObject()
        {
            try
            {
                Cancel();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Deletes any attachment file and restores the corkboard tile of an already saved list
        /// from the clone taken on open, then closes.
        /// </summary>
        public void Cancel()
        {
            DeleteAttachment();

            // Restores only when the list was not opened from SmartCenter, or has SmartLetListId
            // 0, and also has an Id above 0. A new list with Id 0 has no tile to restore.
            if ((BelreRio.CommonControls.Common.IsOpenedFromSmartCenter == false || uc_ToDoList.ListObject.SmartLetListId == 0) && uc_ToDoList.ListObject.Id > 0)
            {
                if (RefreshCorkboard != null)
                {
                    ToDoList list = new ToDoList();
                    // The tile is rebuilt from _tempListObject, so edits made since opening are
                    // not shown.
                    list.GetToDoListFromListObject(_tempListObject, ToDoList.DisplayItemCount);
                    list.ToDoListState = ToDoList.ListState.LoadedOnCorkboard;
                    list.ListCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(list.ListObject);
                    // The image also comes from the clone, so the tile shows the list as it was
                    // when opened.
                    list.ListImage = list.ListObject.ListImage = _tempListObject.ListImage;

                    ControlImage.ControlStructure ObjControlStructure = GetCorkboardObjectFromList(list);
                    ObjControlStructure.IsTrashed = false;

                    //If the list is removed from SmartCenter, then refresh corkboard with the altered object.
                    if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter == true)
                    {
                        ObjControlStructure.IsSmartLetExists = false;
                    }
                    else
                    {
                        ObjControlStructure.IsSmartLetExists = list.ListObject.IsSmartLetExists;
                    }
                    // true is passed as IsSaved even on cancel, so the corkboard takes the
                    // restored structure.
                    RefreshCorkboard(ObjControlStructure, true);
                }
            }
            // Close runs whether or not a refresh happened.
            Close();
        }

        void uc_PenSettings_SaveObject()
        {
            SaveList();
        }

        /// <summary>
        /// Only asks for confirmation. The delete happens in uc_ErrorControl_Yes_Clicked, which
        /// reaches DeleteCurrentList because this message is not the update prompt.
        /// </summary>
        void uc_PenSettings_DeleteObject()
        {
            uc_ErrorControl.Visibility = Visibility.Visible;
            // The arguments differ from the update prompt, which SaveList opens with the same
            // method.
            uc_ErrorControl.Open(this.FindResource("ERR_DeleteToDoList").ToString(), string.Empty, this, false, true, true);
            uc_ErrorControl.Focus();
            uc_ErrorControl.btnOk.Focus();
        }

        void uc_ToDoList_SetListFont(string Font)
        {
            uc_PenSettings.DisplaySelectedFont(Font);
        }

        /// <summary>
        /// The toolbar's Done control is disabled while the list has no items, and SetControls
        /// refreshes the toolbar to match.
        /// </summary>
        void uc_ToDoList_SetItemStatus(bool IfItemsPresent)
        {
            uc_PenSettings.DisableDone = !IfItemsPresent;
            uc_PenSettings.SetControls();
        }

        /// <summary>
        /// Keeps the toolbar's pen color and pen selection in step with the color of the item being
        /// edited.
        /// </summary>
        void uc_ToDoList_SetItemFontColor(string FontColor)
        {
            uc_PenSettings.SetPenColor(FontColor);
            uc_PenSettings.SelectPenOnColorSelection();
        }

        /// <summary>
        /// Runs on every text change of the item box while it is visible. It strips the list's
        /// default text and then applies the two-line limit measured in the hidden box.
        /// </summary>
        void txtbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtbox = (TextBox)e.Source;
            if (txtbox.IsVisible == true)
            {
                // The check reads the hidden box's text, which still holds the previous text plus
                // the extra character. Removing the default text from the visible box fires this
                // handler again, and the caret is moved to the end.
                if (txtBoxTestText.Text.Contains(uc_ToDoList.defaultText))
                {
                    txtbox.Text = txtbox.Text.Replace(uc_ToDoList.defaultText, "");
                    txtbox.CaretIndex = txtbox.Text.Length;
                }

                int maxLines = 2;
                // A wide 'W' is appended, so the hidden box is measured as if one more character
                // had been typed. The limit therefore trips before the next character would wrap
                // onto a third line.
                txtBoxTestText.Text = txtbox.Text + "W";
                LimitTextBoxtext(txtbox, maxLines);
            }
        }

        /// <summary>
        /// Handler for this control's own DeleteList event. It reads uc_ToDoList.ListObject when
        /// the queued call finally runs, not when the delete was requested.
        /// </summary>
        void List_DeleteList()
        {
            objListClass.DeleteList(uc_ToDoList.ListObject);
        }

        #region Private Functions
        /// <summary>
        /// Finds the template parts, subscribes to pen-settings and list events, hooks the parent
        /// Window's keys, sets up the hidden measuring box and subscribes to
        /// Common.HandleOkOnError. A failure is only logged and leaves the later fields unset.
        /// </summary>
        private void InitializeControls()
        {
            try
            {
                // UserClass instance used by SaveList to store the user's pen, font and background
                // settings.
                objUserClass = new UserClass();

                //Get handle on Window object
                Window ParentWindow = Window.GetWindow(this);

                //List Controls
                uc_PenSettings = (PenSettings)Template.FindName("uc_PenSettings", this);
                uc_ToDoList = (ToDoList)Template.FindName("uc_ToDoList", this);
                // A top-left origin makes any render transform on the list scale and rotate about
                // its corner.
                uc_ToDoList.RenderTransformOrigin = new System.Windows.Point(0, 0);

                //Create Instance of the Hidden Text Box to calculate the words
                txtBoxTestText = new TextBox();

                //Events for Pen Settings control
                uc_PenSettings.SetFont += new BelreRio.Controls.PenSettings.setFont(uc_PenSettings_SetFont);
                uc_PenSettings.ActivateInk += new BelreRio.Controls.PenSettings.activateInk(uc_PenSettings_ActivateInk);
                uc_PenSettings.SetEraser += new BelreRio.Controls.PenSettings.setEraser(uc_PenSettings_SetEraser);
                uc_PenSettings.SetTextMode += new BelreRio.Controls.PenSettings.setTextMode(uc_PenSettings_SetTextMode);
                uc_PenSettings.SetPenSize += new BelreRio.Controls.PenSettings.changePenSize(uc_PenSettings_SetPenSize);
                uc_PenSettings.DeleteObject += new BelreRio.Controls.PenSettings.deleteObject(uc_PenSettings_DeleteObject);
                uc_PenSettings.SaveObject += new BelreRio.Controls.PenSettings.saveObject(uc_PenSettings_SaveObject);
                uc_PenSettings.CancelObject += new BelreRio.Controls.PenSettings.cancelObject(uc_PenSettings_CancelObject);
                uc_PenSettings.onEmailControlClicked += new BelreRio.Controls.PenSettings.EmailControlClicked(uc_PenSettings_onEmailControlClicked);
                uc_PenSettings.PrintNote += new BelreRio.Controls.PenSettings.printObject(uc_PenSettings_PrintNote);

                //Events for ToDoList control
                uc_ToDoList.SetListFont += new BelreRio.Controls.ToDoList.setListFont(uc_ToDoList_SetListFont);
                uc_ToDoList.SetItemStatus += new BelreRio.Controls.ToDoList.setItemStatus(uc_ToDoList_SetItemStatus);
                uc_ToDoList.SetItemFontColor += new BelreRio.Controls.ToDoList.setItemColor(uc_ToDoList_SetItemFontColor);

                // The control subscribes to its own event, so List_DeleteList runs alongside any
                // outside subscribers when DeleteCurrentList queues the event.
                this.DeleteList += new deleteList(List_DeleteList);

                // Key handlers go on the parent Window, so key presses are seen wherever focus is
                // inside it. If the control has no window, GetWindow returns null and this step
                // fails into the log.
                ParentWindow.KeyDown += new KeyEventHandler(wndThis_KeyDown);
                ParentWindow.KeyUp += new KeyEventHandler(wndThis_KeyUp);

                uc_ErrorControl = this.Template.FindName("uc_ErrorControl", this) as ErrorMessage;
                // Both answers of the shared message box come back to this control. Which action
                // runs depends on the text of the message that was open.
                uc_ErrorControl.Yes_Clicked += new ErrorMessage.YesClicked(uc_ErrorControl_Yes_Clicked);
                uc_ErrorControl.No_Clicked += new ErrorMessage.NoClicked(uc_ErrorControl_No_Clicked);

                // The container grid hosts the hidden measuring box here, and through
                // grdMainContainer it later hosts the print control.
                Grid mainGrid = (Grid)Template.FindName("grdControlContainer", this);

                //If TextBox is TextEditing mode add handle on changed.
                TextBox txtbox = (TextBox)uc_ToDoList.Template.FindName("txtItem", uc_ToDoList);
                // TextChanged is attached only if the item box exists, although the sizing steps
                // after this read from it anyway.
                if (txtbox != null)
                {
                    txtbox.TextChanged += new TextChangedEventHandler(txtbox_TextChanged);
                }

                //Hidden TextBox Creation Height, Width, TextWrapping
                txtBoxTestText.Height = txtbox.Height;
                txtBoxTestText.Width = txtbox.Width;
                txtBoxTestText.TextWrapping = TextWrapping.Wrap;
                // The hidden box is put into the visual tree and set to Hidden rather than
                // Collapsed, so it is still laid out and its LineCount reflects wrapping at the
                // item box's width.
                mainGrid.Children.Add(txtBoxTestText);
                txtBoxTestText.Visibility = Visibility.Hidden;
                // The same grid as mainGrid, kept in a field for PrintNote and ClosePrintControl.
                grdMainContainer = (Grid)Template.FindName("grdControlContainer", this);
                // This is a static event, so any error OK raised through Common also closes this
                // control's print view.
                BelreRio.CommonControls.Common.HandleOkOnError += new BelreRio.CommonControls.Common.handleOkOnError(Common_HandleOkOnError);
            }
            catch (Exception ex)
            {
                //Append error Log
                ExceptionLogger.AppendToLog(ex);
            }
        }
        void Common_HandleOkOnError(object sender)
        {
            ClosePrintControl();
        }

        /// <summary>
        /// Adds or removes the four print control handlers, and does nothing while no print control
        /// exists. Removal with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        private void SetHandlesForPrintUserControl(bool ToSetHandle)
        {
            if (uc_PrintUserControl != null)
            {
                if (ToSetHandle)
                {
                    uc_PrintUserControl.PreviousButtonClicked += new RoutedEventHandler(uc_PrintUserControl_PreviousButtonClicked);
                    uc_PrintUserControl.ApplicationPrintingCancelled += new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCancelled);
                    uc_PrintUserControl.ApplicationPrintingCompleted += new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCompleted);
                    uc_PrintUserControl.ApplicationLaunchXPSDoc += new RoutedEventHandler(uc_PrintUserControl_ApplicationLaunchXPSDoc);
                }
                else
                {
                    uc_PrintUserControl.PreviousButtonClicked -= new RoutedEventHandler(uc_PrintUserControl_PreviousButtonClicked);
                    uc_PrintUserControl.ApplicationPrintingCancelled -= new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCancelled);
                    uc_PrintUserControl.ApplicationPrintingCompleted -= new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCompleted);
                    uc_PrintUserControl.ApplicationLaunchXPSDoc -= new RoutedEventHandler(uc_PrintUserControl_ApplicationLaunchXPSDoc);
                }
            }
        }

        private void uc_PrintUserControl_ApplicationLaunchXPSDoc(object sender, RoutedEventArgs e)
        {
            // The print control passes the XPS path as the event's OriginalSource. An empty path
            // raises nothing.
            String XPSPath = (String)e.OriginalSource;
            if (XPSPath != string.Empty)
            {
                //Fire Event to launch the Event when same object is Printed.
                if (OpenXPSPrintDoc != null)
                {
                    OpenXPSPrintDoc(XPSPath);
                }
            }
        }

        /// <summary>
        /// Closes the print control and, if it sits in the grid, removes it and drops the
        /// reference. Common.IsPrintControlOpened is cleared in every case, so the key handlers
        /// work again.
        /// </summary>
        public void ClosePrintControl()
        {
            if (uc_PrintUserControl != null)
            {
                uc_PrintUserControl.Close();
                // Removal and reset happen only when the control is in the grid; otherwise the
                // instance stays in the field for the next PrintNote.
                if (grdMainContainer.Children.Contains(uc_PrintUserControl))
                {
                    grdMainContainer.Children.Remove(uc_PrintUserControl);
                    uc_PrintUserControl = null;
                    SetHandlesForPrintUserControl(false);
                    grdMainContainer.UpdateLayout();
                }
            }
            BelreRio.CommonControls.Common.IsPrintControlOpened = false;
        }

        private void uc_PrintUserControl_ApplicationPrintingCompleted(object sender, RoutedEventArgs e)
        {
            ClosePrintControl();
        }

        private void uc_PrintUserControl_ApplicationPrintingCancelled(object sender, RoutedEventArgs e)
        {
            ClosePrintControl();
        }

        private void uc_PrintUserControl_PreviousButtonClicked(object sender, RoutedEventArgs e)
        {
            ClosePrintControl();
        }

        /// <summary>
        /// Splits the list into pages of at most PaperHeight of items, each on a PrintLayout inside
        /// a Viewbox. It hands the pages with Letter and A4 sizes to the print control and shows
        /// it; errors are logged and shown in the message box.
        /// </summary>
        private void PrintStart()
        {
            try
            {
                try
                {
                    // Asks for a single-threaded apartment, which WPF printing requires. The
                    // method runs through the dispatcher on the UI thread, so the apartment is
                    // normally set already.
                    Thread.CurrentThread.TrySetApartmentState(ApartmentState.STA);
                    PrintObject trans = new PrintObject();
                    // The list's item ListBox from the template is the source both of the rendered
                    // height and of the items copied onto the pages.
                    ListBox lstBox = uc_ToDoList.Template.FindName("spnlItems", uc_ToDoList) as ListBox;

                    if (lstBox != null)
                    {
                        // Arranges the list box at the origin before measuring. After the pages
                        // are built it is arranged again at y = -4.
                        lstBox.Arrange(new Rect(0, 0, lstBox.RenderSize.Width, lstBox.RenderSize.Height));
                    }
                    // The paper size from PrintObject sizes each layout and Viewbox. The page
                    // break height is the fixed PaperHeight.
                    Size PaperSize = trans.GetPapaerSize();
                    double PaperHeight = 816;
                    List<Visual> pageVisuals = new List<Visual>();
                    // Page count from the rendered height. For example, 2000 / 816 ≈ 2.45 rounds
                    // up to 3 pages, and any positive height below 816 gives 1 page.
                    int y = (int)Math.Ceiling(lstBox.RenderSize.Height / PaperHeight);
                    //Define page coutner for n pages
                    int pageCounter = 0;

                    // pageCounter holds the index of the first item not yet placed, and each
                    // page's inner loop resumes from it.
                    for (int i = 0; i < y; i++)
                    {
                        //Define background
                        PrintLayout layout = new PrintLayout();
                        // Each page layout is arranged at the paper size before its text fields
                        // are filled.
                        layout.Arrange(new Rect(0, 0, PaperSize.Width, PaperSize.Height));
                        layout.UpdateLayout();
                        String StrUserName = CommonDataFunctions.ModifyString(System.Environment.UserName.ToString());
                        layout.tbUserName.Text = CommonDataFunctions.ModifyStringForPrint(StrUserName);
                        layout.tbDate.Text = DateTime.Now.ToString();
                        // Pages are numbered from 1, and each page shows the user name and the
                        // current time.
                        layout.tbPagination.Text = (i + 1).ToString();
                        
                        // Only the first page shows the heading and the list's creation date;
                        // later pages collapse those fields.
                        if (i == 0)
                        {
                            layout.tbHeading.Visibility = Visibility.Visible;
                            layout.tbDateText.Visibility = Visibility.Visible;
                            layout.brdDatetext.Visibility = Visibility.Visible;

                            layout.tbHeading.Text = this.FindResource("PRINT_List").ToString();
                            layout.tbDateText.Text = this.FindResource("PRINT_Created").ToString() + " "
                                                    + uc_ToDoList.ListObject.ListCreatedDate.ToLongDateString() + ", "
                                                    + uc_ToDoList.ListObject.ListCreatedDate.ToLongTimeString();

                        }
                        else
                        {
                            layout.tbHeading.Visibility = Visibility.Collapsed;
                            layout.tbDateText.Visibility = Visibility.Collapsed;
                            layout.brdDatetext.Visibility = Visibility.Collapsed;

                            layout.tbHeading.Text = "";
                            layout.tbDateText.Text = "";
                        }

                        //Get Copy of the list box
                        double curHeight = 0;
                        // With no items, each page is only the ruled background at full page
                        // height.
                        if (!(lstBox.Items.Count > 0))
                        {
                            ImageBrush ib;
                            ib = new ImageBrush(CommonDataFunctions.GetNoteImageSource(new Uri("pack://application:,,,/Images/todo_list_bg.png")));
                            ib.Stretch = Stretch.Fill;
                            ib.TileMode = TileMode.Tile;
                            ib.ViewportUnits = BrushMappingMode.Absolute;

                            layout.spnlPrintContainer.Width = lstBox.RenderSize.Width;
                            layout.spnlPrintContainer.UpdateLayout();
                            // The background image tiles every 62 units down the page at the
                            // list's width, which gives repeated ruled rows.
                            ib.Viewport = new Rect(0, 0, lstBox.RenderSize.Width, 62);
                            layout.spnlPrintContainer.Background = ib;
                            // The print container is fixed at PaperHeight, so every page has the
                            // same ruled area whatever its items measure.
                            layout.spnlPrintContainer.Height = PaperHeight;
                            Viewbox pagevbox = new Viewbox();
                            pagevbox.Measure(PaperSize);
                            pagevbox.Arrange(new Rect(0, 0, PaperSize.Width, PaperSize.Height));
                            pagevbox.VerticalAlignment = VerticalAlignment.Top;
                            pagevbox.HorizontalAlignment = HorizontalAlignment.Left;
                            pagevbox.UpdateLayout();

                            // The layout becomes the Viewbox child only after the Viewbox has been
                            // arranged at paper size.
                            pagevbox.Child = layout;

                            pageVisuals.Add(pagevbox);
                        }
                        else
                        {
                            // Items are placed starting from the first one not yet printed. The
                            // loop ends at a break or at the last item.
                            for (int j = pageCounter; j < lstBox.Items.Count; j++)
                            {
                                //Get Item
                                ToDoListItem CurItem = new ToDoListItem(lstBox.Items[j] as ToDoListItem);
                                CurItem.UpdateLayout();
                                ImageBrush ib;
                                ib = new ImageBrush(CommonDataFunctions.GetNoteImageSource(new Uri("pack://application:,,,/Images/todo_list_bg.png")));
                                ib.Stretch = Stretch.Fill;
                                ib.TileMode = TileMode.Tile;
                                ib.ViewportUnits = BrushMappingMode.Absolute;

                                //Adding limit
                                layout.spnlPrintContainer.Width = lstBox.RenderSize.Width;
                                //Start adding items to the stack panel
                                layout.spnlPrintContainer.Children.Add(CurItem);

                                //Update layout with accurate measurments
                                layout.spnlPrintContainer.UpdateLayout();

                                //Set item height.
                                CurItem.SetItemHeight();

                                // An item is kept when the page is still empty or the item still
                                // fits. For example, with 700 used, an 80-high item gives 780 ≤
                                // 816 and stays, while a 150-high item gives 850 and starts the
                                // next page. The first item on a page always stays, even if it is
                                // taller than the page.
                                if (curHeight == 0 || curHeight + CurItem.Height <= PaperHeight)
                                {
                                    curHeight += CurItem.Height;
                                    pageCounter = j + 1;
                                }
                                else
                                {
                                    // A rejected item is taken back off this page, and pageCounter
                                    // is set to its index so the next page starts with it.
                                    layout.spnlPrintContainer.Children.Remove(CurItem);
                                    layout.spnlPrintContainer.UpdateLayout();
                                    //Update Page Counter to Start Next Page from Next List item
                                    pageCounter = j;
                                    break;
                                }

                                // Background and height are reapplied after each accepted item.
                                ib.Viewport = new Rect(0, 0, lstBox.RenderSize.Width, 62);
                                layout.spnlPrintContainer.Background = ib;
                                layout.spnlPrintContainer.Height = PaperHeight; 
                            }

                            // Each page is wrapped in its own Viewbox arranged to the paper size
                            // and aligned top-left.
                            Viewbox vbox = new Viewbox();
                            vbox.Measure(PaperSize);
                            vbox.Arrange(new Rect(0, 0, PaperSize.Width, PaperSize.Height));
                            vbox.VerticalAlignment = VerticalAlignment.Top;
                            vbox.HorizontalAlignment = HorizontalAlignment.Left;
                            vbox.UpdateLayout();

                            vbox.Child = layout;

                            pageVisuals.Add(vbox);
                        }
                    }

                    if (lstBox!=null)
                    {
                        // Puts the list box back at y = -4 after printing, which differs from the
                        // origin used for measuring.
                        lstBox.Arrange(new Rect(0, -4, lstBox.RenderSize.Width, lstBox.RenderSize.Height));
                    }
                    lstBox.UpdateLayout();
                    if (uc_PrintUserControl != null)
                    {
                        //Code to handle Portrait/ Landscape orientation
                        List<PageMediaSize> ListPageMediaSizes = new List<PageMediaSize>();
                        // Two page sizes are offered to the print control: Letter and ISO A4, in
                        // WPF device-independent units.
                        ListPageMediaSizes.Add(new PageMediaSize(PageMediaSizeName.NorthAmericaLetter, 816, 1056));
                        ListPageMediaSizes.Add(new PageMediaSize(PageMediaSizeName.ISOA4, 793.7007874015748, 1122.5196850393702));

                        // The print control is shown only after the page visuals are set. If it
                        // was closed meanwhile, the pages are dropped.
                        uc_PrintUserControl.SetPrintContent(pageVisuals, ListPageMediaSizes);
                        uc_PrintUserControl.Show();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.AppendToLog(ex);

                    uc_ErrorControl.Visibility = Visibility.Visible;
                    // The exception message is shown through the shared message box, which is made
                    // visible first.
                    uc_ErrorControl.Open(ex.Message, this, true, false);
                }
            }
            finally
            {
                //Restore the SmartCenter to Normal size
                if (Application.Current.MainWindow.WindowState != WindowState.Normal)
                {
                    // Whether or not printing was set up, the main window is restored to Normal if
                    // it was minimized or maximized.
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }

            }
        }

        /// <summary>
        /// Relays the toolbar e-mail click. false marks a plain click, whereas the confirmation
        /// handlers pass true after a save.
        /// </summary>
        private void uc_PenSettings_onEmailControlClicked()
        {
            try
            {
                if (onPenSetttingEmailClicked != null)
                {
                    onPenSetttingEmailClicked(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Shows or hides the control. The pen-settings e-mail panel is opened only when the
        /// control is being shown and boolShowEmailControl is true.
        /// </summary>
        public void OpenListControl(Visibility Visible, bool boolShowEmailControl)
        {
            this.Visibility = Visible;

            if (Visible == Visibility.Visible)
            {
                if (boolShowEmailControl)
                {
                    //Show the email control
                    uc_PenSettings.SetEmailControlVisible(Visibility.Visible);
                }
            }
        }

        /// <summary>
        /// No on the update prompt: when opened from SmartCenter, mail is still sent, directly if
        /// IsSettingSetForNotes is set, otherwise through onPenSetttingEmailClicked(true).
        /// Elsewhere the attachment is dropped and the editor closes unmailed. No on any other
        /// prompt only hides the box.
        /// </summary>
        public void uc_ErrorControl_No_Clicked()
        {
            try
            {
                uc_ErrorControl.Visibility = Visibility.Hidden;
                if (uc_ErrorControl.CompareString(this.FindResource("ERR_ToDo_Updated").ToString()))
                {
                    if (BelreRio.CommonControls.Common.IsOpenedFromSmartCenter == true)
                    {

                        if (BelreRio.CommonControls.Common.IsSettingSetForNotes == true)
                        {
                            Sendmail();
                        }
                        else
                        {
                            if (onPenSetttingEmailClicked != null)
                            {
                                onPenSetttingEmailClicked(true);
                            }
                        }
                    }
                    else
                    {

                        //Delete Attachment
                        DeleteAttachment();
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void uc_ErrorControl_Yes_Clicked()
        {
            try
            {
                // Yes on the update prompt sends the mail, or asks the host to, as the SmartCenter
                // branch of the No handler does. Yes on any other message is taken as delete
                // confirmation.
                if (uc_ErrorControl.CompareString(this.FindResource("ERR_ToDo_Updated").ToString()))
                {
                    if (BelreRio.CommonControls.Common.IsSettingSetForNotes == true)
                    {
                        Sendmail();
                    }
                    else
                    {
                        if (onPenSetttingEmailClicked != null)
                        {
                            onPenSetttingEmailClicked(true);
                        }
                    }
                }
                else
                {
                    //DeleteCurrentList
                    DeleteCurrentList();

                }
                // The box is hidden after either branch, including after Sendmail has already
                // called Close.
                uc_ErrorControl.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Copies the item box's font into the hidden box, puts strtext back into the item box,
        /// mirrors the trimmed text into the hidden box and applies the two-line limit, so a font
        /// change cannot leave the text longer than two lines.
        /// </summary>
        private void SetTextPerFont()
        {
            try
            {
                TextBox TxtBox = (TextBox)uc_ToDoList.Template.FindName("txtItem", uc_ToDoList);

                int maxLines = 2;

                txtBoxTestText.FontFamily = TxtBox.FontFamily;
                txtBoxTestText.FontSize = TxtBox.FontSize;
                // Writing Text back fires txtbox_TextChanged, which also mirrors and limits the
                // text.
                TxtBox.Text = strtext;
                txtBoxTestText.Text = TxtBox.Text.Trim();
                txtBoxTestText.CaretIndex = 0;
                LimitTextBoxtext(TxtBox, maxLines);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Switches the list to keyboard entry: ink editing is turned off, the item box becomes
        /// focusable and takes focus, the font color is rebuilt, and the toolbar's text button is
        /// checked.
        /// </summary>
        private void SetTextMode()
        {
            try
            {
                if (uc_ToDoList != null)
                {
                    uc_ToDoList.IsKeyBoard = true;
                    uc_ToDoList.EditingMode = InkCanvasEditingMode.None;

                    TextBox TxtBox = (TextBox)uc_ToDoList.Template.FindName("txtItem", uc_ToDoList);
                    TxtBox.Focusable = true;
                    TxtBox.Focus();

                    // Converting the brush's own color string back gives a new SolidColorBrush
                    // with the same color, in place of the existing brush instance.
                    uc_ToDoList.FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(uc_ToDoList.FontColor.ToString()));

                    uc_PenSettings.SetTextChecked();
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Clears MaxLength, where 0 means no limit. If the hidden box wraps past maxLines, the
        /// item box is frozen at its current length with the caret at the end. For example, with
        /// maxLines 2 and a 3-line measurement, MaxLength becomes the text's length; a later edit
        /// that measures 2 lines lifts the cap.
        /// </summary>
        private void LimitTextBoxtext(TextBox txtbox, int maxLines)
        {
            try
            {
                txtbox.MaxLength = 0;

                // The hidden box takes the item box's font before LineCount is read, so wrapping
                // is measured with the same glyph widths.
                txtBoxTestText.FontFamily = txtbox.FontFamily;
                txtBoxTestText.FontSize = txtbox.FontSize;

                if (txtBoxTestText.LineCount > maxLines)
                {
                    //Determine how many extra lines it has
                    int extraLines = txtBoxTestText.LineCount - maxLines;

                    //Determine the number of chars in those extra lines
                    int charIndex = 0;
                    for (int l = 0; l < maxLines; l++)
                    {
                        charIndex += txtBoxTestText.GetLineLength(l);
                    }

                    txtbox.MaxLength = txtbox.Text.Length;
                    txtbox.CaretIndex = txtbox.Text.Length;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Sets the item box's length cap and line height from per-font values supplied by
        /// CommonDataFunctions.
        /// </summary>
        private void BindMaxLength(string font)
        {
            try
            {
                TextBox txtbox = (TextBox)uc_ToDoList.Template.FindName("txtItem", uc_ToDoList);
                txtbox.MaxLength = CommonDataFunctions.GetMaxLengthForTextBox(font);
                TextBlock.SetLineHeight(txtbox, CommonDataFunctions.GetLineHeightForTextBox(font));
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion

        public void OpenListForNewToDo(object obj)
        {
            try
            {
                BelreRio.CommonControls.Common.IsToDoLoistDeleted = false;
                BelreRio.CommonControls.Common.IsRemovedFromSmartCenter = false;

                ToDoList _listObject = (ToDoList)obj;

                // Both edit-mode flags are static on Common. Close clears only IsListInEditMode.
                BelreRio.CommonControls.Common.IsListInEditMode = true;
                BelreRio.CommonControls.Common.IsInEditMode = true;

                uc_ToDoList.ToDoListState = ToDoList.ListState.Active;
                uc_ToDoList = (ToDoList)Template.FindName("uc_ToDoList", this);
                uc_ToDoList.ListObject = _listObject.ListObject;
                // The clone is taken before any edit, so IsListUpdated and Cancel see the state at
                // open.
                _tempListObject = _listObject.ListObject.Clone() as ToDoListObject;

                //Set Font Stuff
                uc_ToDoList.FontType = BelreRio.CommonControls.Common.GetFontResource(UserClass._FontFamily);
                // The new-item resource text is placed into the item box through SetTextPerFont.
                strtext = this.FindResource("Common_NewListItem").ToString();

                SetTextPerFont();

                // Display controls are rebuilt from the object's items below. An empty list leaves
                // this empty and HasItems false.
                uc_ToDoList.ListToDoItem = new List<ToDoListItem>();

                //Set the crumple image path
                uc_ToDoList.CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;

                uc_ToDoList.CompleteItemsCount = 0;

                Label lblheader = (Label)this.Template.FindName("lblHeading", this);
                // An Id of 0 marks an unsaved list: it gets the current user as author, the
                // current time and a random corkboard position. SaveList gives it a real Id later.
                if (_listObject.ListObject.Id == 0)
                {
                    uc_ToDoList.ListObject.Author = CommonDataFunctions.familyID;
                    //Set List date
                    uc_ToDoList.ListObject.ListCreatedDate = DateTime.Now;

                    //Get the random position
                    double posX, posY;
                    CommonDataFunctions.GetRandomPosition(out posX, out posY);

                    //Set List position
                    uc_ToDoList.ListObject.PositionX = posX;
                    uc_ToDoList.ListObject.PositionY = posY;

                    uc_ToDoList.HasItems = false;
                    uc_ToDoList.HasCompleteItems = false;
                    if (lblheader != null)
                        lblheader.Content = this.FindResource("List_lblHeading_Add").ToString();
                }
                else
                {
                    if (lblheader != null)
                        lblheader.Content = this.FindResource("List_lblHeading_Edit").ToString();

                    //Set BIND updateable properties.
                    uc_ToDoList.ListObject.Id = _listObject.ListObject.Id;
                    // The list image is copied onto both the control and its object, so a save
                    // without redrawing still has an image.
                    uc_ToDoList.ListImage = uc_ToDoList.ListObject.ListImage = _listObject.ListObject.ListImage;
                    List<ToDoItemObject> ItemObjects = new List<ToDoItemObject>(); ;
                    ToDoListItem _item = null;


                    // Only items with a positive Id are copied. Each copy gets a display control
                    // and counts toward CompleteItemsCount when complete.
                    foreach (ToDoItemObject objItem in _listObject.ListObject.ItemList)
                    {
                        if (objItem.Id > 0)
                        {
                            ToDoItemObject item = new ToDoItemObject();
                            item.Author = objItem.Author;
                            item.FontType = objItem.FontType;
                            item.Id = objItem.Id;
                            item.IsTrashed = objItem.IsTrashed;
                            item.ItemCompletionStatus = objItem.ItemCompletionStatus;
                            item.Strokes = objItem.Strokes;
                            item.Title = objItem.Title;
                            item.FontColor = objItem.FontColor;
                            item.ItemHeight = objItem.ItemHeight;
                            ItemObjects.Add(item);

                            _item = GetListItemControl(item);
                            if (_item != null)
                            {
                                uc_ToDoList.ListToDoItem.Add(_item);
                            }

                            //Calculate complete items count
                            if (item.ItemCompletionStatus)
                            {
                                uc_ToDoList.CompleteItemsCount++;
                            }
                        }


                        uc_ToDoList.ListObject.ItemList = ItemObjects;
                        uc_ToDoList.HasItems = (uc_ToDoList.ListToDoItem.Count > 0) ? true : false;
                        uc_ToDoList.HasCompleteItems = (uc_ToDoList.CompleteItemsCount > 0) ? true : false;
                    }
                }

                // Done on the toolbar is enabled only when at least one item was loaded.
                uc_PenSettings.DisableDone = !uc_ToDoList.HasItems;

                uc_PenSettings.ShowEmail = true;
                // LoadSettings receives the list Id, so the e-mail panel can read addresses stored
                // for this list. A new list passes 0.
                uc_PenSettings.LoadSettings(EmailControl.EmailForObject.List, _listObject.ListObject.Id, UserClass._FontFamily, false, UserClass._PenColor);

                uc_PenSettings.SetControls();
                uc_PenSettings.UpdateLayout();

                //Play animation
                Visibility = Visibility.Visible;
                Storyboard strbrd = (Storyboard)FindResource("OnOpenWindowClick");
                // The open storyboard runs on the container grid, whose opacity the key handlers
                // test.
                strbrd.Begin((Grid)this.Template.FindName("grdControlContainer", this), true);
                // After the reset the list starts in ink mode rather than keyboard mode.
                uc_ToDoList.ResetControls();
                uc_ToDoList.IsKeyBoard = false;
                uc_ToDoList.EditingMode = InkCanvasEditingMode.Ink;
                // Moves the pointer to a fixed point of this control. PointToScreen converts to
                // screen coordinates, which are rounded for the Forms cursor API.
                System.Windows.Point pt = PointToScreen(new System.Windows.Point(600,550) );
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point(System.Convert.ToInt32(pt.X),System.Convert.ToInt32(pt.Y));
                
                uc_ToDoList.scvMainTS.RefreshToDo();
                uc_ToDoList.UpdateLayout();
                
                // Builds the attachment image from the list as opened. SaveList builds it again
                // when mail with an attachment goes out.
                SetAttachment();
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        //This function does one job, loads on a canvas and prepares an image of the Todo list 
        // for display on smartlet.
        public string ListToBeShown(BelreRio.Objects.ToDoListObject objList)
        {
            string tmpimgsource = string.Empty;
            try
            {
                // The editor's own list box is arranged at the origin here, but the image is made
                // from the separate list built below.
                ListBox lstBox = uc_ToDoList.Template.FindName("spnlItems", uc_ToDoList) as ListBox;

                if (lstBox != null)
                {
                    lstBox.Arrange(new Rect(0, 0, lstBox.RenderSize.Width, lstBox.RenderSize.Height));
                }

                double listHeight = 0;
                double ListWidth = 670;

                int j = 0;

                List<System.Windows.Media.Visual> pageVisuals = new List<System.Windows.Media.Visual>();
                ToDoList list = new ToDoList();
                // All items are loaded, passing objList.ItemList.Count as the item count, rather
                // than the corkboard's DisplayItemCount.
                list.GetToDoListFromListObjectForSmartlet(objList, null, objList.ItemList.Count);

                // The shared height has a floor of 670 before layout. After rendering, it and the
                // width are overwritten with the measured size.
                if (BelreRio.CommonControls.Common.HeightofListItemForSmartlet < 670)
                {
                    BelreRio.CommonControls.Common.HeightofListItemForSmartlet = 670;
                }
                list.Measure(new Size(ListWidth, BelreRio.CommonControls.Common.HeightofListItemForSmartlet));
                list.Arrange(new Rect(0, 0, ListWidth, BelreRio.CommonControls.Common.HeightofListItemForSmartlet));
                list.UpdateLayout();

                // Measured size of the laid-out list. It sets the container's size and the bitmap
                // size written below.
                listHeight = list.RenderSize.Height;
                ListWidth = list.RenderSize.Width;
                ListBox templstBox = list.Template.FindName("spnlItems", list) as ListBox;
                Grid createContainer = new Grid();

                StackPanel container = new StackPanel();

                createContainer.Children.Add(container);


                // Each item is rebuilt from the temporary list box and stacked in the container,
                // and the ruled background is reset each time.
                for (j = 0; j < templstBox.Items.Count; j++)
                {
                    //Get Item
                    ToDoListItem CurItem = new ToDoListItem(templstBox.Items[j] as ToDoListItem);
                    
                    //Update Item
                    CurItem.UpdateLayout();

                    ImageBrush ib;
                    ib = new ImageBrush(CommonDataFunctions.GetNoteImageSource(new Uri("pack://application:,,,/Images/todo_list_bg.png")));
                    ib.Stretch = Stretch.Fill;
                    ib.TileMode = TileMode.Tile;
                    ib.ViewportUnits = BrushMappingMode.Absolute;

                    //Adding limit
                    container.Width = ListWidth;

                    //Start adding items to the stack panel
                    container.Children.Add(CurItem);
                    //Update layout with accurate measurments
                    container.UpdateLayout();

                    templstBox.UpdateLayout();
                    container.Background = ib;
                }

                // The temporary list box and the container are measured and arranged at the list's
                // rendered size, so the bitmap captures the full height.
                templstBox.Measure(new Size(ListWidth, listHeight));
                templstBox.Arrange(new Rect(0, 0, ListWidth, listHeight));
                templstBox.UpdateLayout();

                createContainer.Measure(new Size(ListWidth, listHeight));
                createContainer.Arrange(new Rect(0, 0, ListWidth, listHeight));
                createContainer.UpdateLayout();

                //Apply Transform to the listbox object.
                System.Windows.Media.TransformGroup group = new System.Windows.Media.TransformGroup();
                // Translation 0 and scale 1 give an identity transform, which leaves the captured
                // content unmoved.
                System.Windows.Media.TranslateTransform transform = new System.Windows.Media.TranslateTransform();
                transform.X = 0;
                transform.Y = 0;
                group.Children.Add(transform);
                System.Windows.Media.ScaleTransform stransform = new System.Windows.Media.ScaleTransform();
                stransform.ScaleX = 1;
                stransform.ScaleY = 1;
                group.Children.Add(stransform);
                createContainer.RenderTransform = group;
                createContainer.UpdateLayout();

                pageVisuals.Add(createContainer);

                // The measured size is kept on Common for other smartlet code. Then the image
                // folder is created if missing, and any old file of the same name is deleted
                // before writing.
                BelreRio.CommonControls.Common.HeightofListItemForSmartlet = listHeight;
                BelreRio.CommonControls.Common.WidthofListItemForSmartlet = ListWidth;

                //if the folder is not there create a new directory.
                if (!System.IO.Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetImagePath))
                    System.IO.Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetImagePath);

                //new path
                tmpimgsource = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + objList.Id.ToString() + ".jpg";

                //we cannot create the note image, unless the older image file is deleted.
                if (System.IO.File.Exists(tmpimgsource))
                    System.IO.File.Delete(tmpimgsource);

                // pageVisuals holds only the container, so one bitmap is written to tmpimgsource
                // at ListWidth by listHeight.
                foreach (System.Windows.Media.Visual createimgs in pageVisuals)
                {
                    BelreRio.CommonControls.Common.GetBitMapFromVisualForSmartlet(createimgs, ListWidth, listHeight, tmpimgsource);
                }

            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
            return tmpimgsource;
        }

        public void OpenList(object obj)
        {
            try
            {
                BelreRio.CommonControls.Common.IsToDoLoistDeleted = false;
                ToDoList.IsItemAdded = false;
                ToDoList.IsItemDeleted = false;
                BelreRio.CommonControls.Common.SetFocus(false);

                BelreRio.CommonControls.Common.IsRemovedFromSmartCenter = false;

                ToDoListObject _listObject = (ToDoListObject)obj;

                BelreRio.CommonControls.Common.IsListInEditMode = true;
                BelreRio.CommonControls.Common.IsInEditMode = true;

                uc_ToDoList.ToDoListState = ToDoList.ListState.Active;
                uc_ToDoList = (ToDoList)Template.FindName("uc_ToDoList", this);
                uc_ToDoList.ListObject = _listObject;
                // The clone is taken before any edit, so IsListUpdated and Cancel see the state at
                // open.
                _tempListObject = _listObject.Clone() as ToDoListObject;

                //Set Font Stuff
                uc_ToDoList.FontType = BelreRio.CommonControls.Common.GetFontResource(UserClass._FontFamily);
                strtext = this.FindResource("Common_NewListItem").ToString();

                SetTextPerFont();

                uc_ToDoList.ListToDoItem = new List<ToDoListItem>();

                //Set the crumple image path
                uc_ToDoList.CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;

                uc_ToDoList.CompleteItemsCount = 0;

                Label lblheader = (Label)this.Template.FindName("lblHeading", this);
                // An Id of 0 marks an unsaved list: it gets the current user as author, the
                // current time and a random corkboard position.
                if (_listObject.Id == 0)
                {
                    uc_ToDoList.ListObject.Author = CommonDataFunctions.familyID;
                    //Set List date
                    uc_ToDoList.ListObject.ListCreatedDate = DateTime.Now;

                    //Get the random position
                    double posX, posY;
                    CommonDataFunctions.GetRandomPosition(out posX, out posY);

                    //Set List position
                    uc_ToDoList.ListObject.PositionX = posX;
                    uc_ToDoList.ListObject.PositionY = posY;

                    uc_ToDoList.HasItems = false;
                    uc_ToDoList.HasCompleteItems = false;
                    if (lblheader != null)
                        lblheader.Content = this.FindResource("List_lblHeading_Add").ToString();
                }
                else
                {
                    if (lblheader != null)
                        lblheader.Content = this.FindResource("List_lblHeading_Edit").ToString();

                    //Set BIND updateable properties.
                    uc_ToDoList.ListObject.Id = _listObject.Id;
                    uc_ToDoList.ListImage = uc_ToDoList.ListObject.ListImage = _listObject.ListImage;
                    // The smartlet flag is carried over here. Cancel and SaveList read it when
                    // building the corkboard structure and smartlet files.
                    uc_ToDoList.ListObject.IsSmartLetExists = _listObject.IsSmartLetExists;

                    List<ToDoItemObject> ItemObjects = new List<ToDoItemObject>(); ;
                    ToDoListItem _item = null;


                    // Only items with a positive Id are copied. Each copy gets a display control
                    // and counts toward CompleteItemsCount when complete.
                    foreach (ToDoItemObject objItem in _listObject.ItemList)
                    {
                        if (objItem.Id > 0)
                        {
                            ToDoItemObject item = new ToDoItemObject();
                            item.Author = objItem.Author;
                            item.FontType = objItem.FontType;
                            item.Id = objItem.Id;
                            item.IsTrashed = objItem.IsTrashed;
                            item.ItemCompletionStatus = objItem.ItemCompletionStatus;
                            item.Strokes = objItem.Strokes;
                            item.Title = objItem.Title;
                            item.FontColor = objItem.FontColor;
                            item.ItemHeight = objItem.ItemHeight;
                            ItemObjects.Add(item);

                            _item = GetListItemControl(item);
                            if (_item != null)
                            {
                                uc_ToDoList.ListToDoItem.Add(_item);
                            }

                            //Calculate complete items count
                            if (item.ItemCompletionStatus)
                            {
                                uc_ToDoList.CompleteItemsCount++;
                            }
                        }


                        uc_ToDoList.ListObject.ItemList = ItemObjects;
                        uc_ToDoList.HasItems = (uc_ToDoList.ListToDoItem.Count > 0) ? true : false;
                        uc_ToDoList.HasCompleteItems = (uc_ToDoList.CompleteItemsCount > 0) ? true : false;
                    }
                }

                // Done on the toolbar is enabled only when at least one item was loaded.
                uc_PenSettings.DisableDone = !uc_ToDoList.HasItems;

                uc_PenSettings.ShowEmail = true;
                uc_PenSettings.LoadSettings(EmailControl.EmailForObject.List, _listObject.Id, UserClass._FontFamily, false, UserClass._PenColor);

                uc_PenSettings.SetControls();
                uc_PenSettings.UpdateLayout();

                //Play animation
                Visibility = Visibility.Visible;
                Storyboard strbrd = (Storyboard)FindResource("OnOpenWindowClick");
                strbrd.Begin((Grid)this.Template.FindName("grdControlContainer", this), true);
                uc_ToDoList.ResetControls();
                uc_ToDoList.IsKeyBoard = false;
                uc_ToDoList.EditingMode = InkCanvasEditingMode.Ink;
                // Moves the pointer to a fixed point of this control, converted to screen
                // coordinates and rounded for the Forms cursor API.
                System.Windows.Point pt = PointToScreen( new System.Windows.Point(600,550) );
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point(System.Convert.ToInt32(pt.X),System.Convert.ToInt32(pt.Y));

                uc_ToDoList.scvMainTS.RefreshToDo();
                uc_ToDoList.UpdateLayout();
                SetAttachment();
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        private ToDoListItem GetListItemControl(ToDoItemObject objItem)
        {
            ToDoListItem _item = null;
            try
            {
                if (objItem != null)
                {
                    _item = new ToDoListItem();
                    _item.ItemID = objItem.Id;
                    //Set instance object (Used in updating, removing items)
                    _item.ListItemObject = objItem;

                    //Set item properties
                    _item.ItemText = objItem.Title;
                    _item.ItemStrokes = objItem.Strokes;
                    _item.CompletionStatus = objItem.ItemCompletionStatus;

                    //Set Font for item
                    _item.FontColor = objItem.FontColor == null ? new SolidColorBrush((Color)ColorConverter.ConvertFromString(UserClass._PenColor))
                        : new SolidColorBrush((Color)ColorConverter.ConvertFromString(objItem.FontColor));
                    _item.FontType = BelreRio.CommonControls.Common.GetFontResource(objItem.FontType);
                    _item.ItemHeight = objItem.ItemHeight;
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }

            return _item;
        }

        /// <summary>
        /// Resets the save status and mail fields, clears the list, starts the close storyboard and
        /// raises EditListClosed, with IsListInEditMode cleared last. strAttachmentPath is emptied
        /// without deleting its file, so the callers delete the attachment first.
        /// </summary>
        public void Close()
        {
            try
            {
                objListStatus = BelreRio.Classes.SendMail.ObjectStatus.Update;
                strAttachmentPath = string.Empty;
                strMailToWithAttachment = string.Empty;
                strMailToWithoutAttachment = string.Empty;

                uc_ToDoList.ResetControls();

                // The hidden measuring box is emptied together with strtext, so the next open
                // starts with no line count.
                strtext = txtBoxTestText.Text = "";

                Storyboard strbrd = (Storyboard)FindResource("OnCloseWindowClick");
                strbrd.Begin((Grid)this.Template.FindName("grdControlContainer", this), true);

                if (EditListClosed != null)
                {
                    EditListClosed();
                }
                BelreRio.CommonControls.Common.IsListInEditMode = false;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Prepares the bound object for saving: it is untrashed, zero scales get their defaults,
        /// and the update time and editor are stamped. Each item with Id 0 gets the next
        /// consecutive Id; for example, if GetNewListItemID returns 40 and the items have Ids 12,
        /// 0, 0, they become 12, 40, 41.
        /// </summary>
        private void GetListObject()
        {
            try
            {
                uc_ToDoList.ListObject.IsTrashed = false;
                uc_ToDoList.ListObject.ScaleX = (uc_ToDoList.ListObject.ScaleX == 0) ? ToDoList.DefaultScaleX : uc_ToDoList.ListObject.ScaleX;
                uc_ToDoList.ListObject.ScaleY = (uc_ToDoList.ListObject.ScaleY == 0) ? ToDoList.DefaultScaleY : uc_ToDoList.ListObject.ScaleY;

                uc_ToDoList.ListObject.ListUpdatedDate = DateTime.Now;
                uc_ToDoList.ListObject.ListLastEditedByUser = CommonDataFunctions.familyID;

                int newItemID = objListClass.GetNewListItemID(); 
                if (uc_ToDoList.ListToDoItem != null)
                {
                    int ToDoListItemCount = uc_ToDoList.ListToDoItem.Count;

                    for (int i = 0; i < ToDoListItemCount; i++)
                    {
                        ToDoItemObject item = uc_ToDoList.ListToDoItem[i].ListItemObject;
                        //update item as trahed to CRUD sprocs can read and process it.
                        item.IsTrashed = false;

                        item.Id = (item.Id == 0) ? newItemID++ : item.Id;

                        // Completion status is copied from each display control onto its item
                        // object before saving.
                        item.ItemCompletionStatus = uc_ToDoList.ListToDoItem[i].CompletionStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// check if user has updated the list view ONLY
        /// IF any update is done to any property of list first do changes and then call this method
        /// otherwise you will get stale comparison
        /// </summary>
        private bool IsListUpdated()
        {
            try
            {
                // Compares item by item against the clone, and any difference in item count means
                // changed. At each index with equal Ids, a title change, a color or font change on
                // a non-empty title, or any stroke difference means changed. Pairs with unequal
                // Ids are skipped, and an exception is logged and reported as unchanged.
                if (_tempListObject != null && uc_ToDoList.ListObject!= null)
                {
                    if (_tempListObject.ItemList != null && uc_ToDoList.ListObject.ItemList != null)
                    {
                        if (_tempListObject.ItemList.Count != uc_ToDoList.ListObject.ItemList.Count)
                        {
                            return true;
                        }

                        int objCount = _tempListObject.ItemList.Count;
                        ToDoItemObject item1, item2;
                        for (int i = 0; i < objCount; i++)
                        {
                            item1 = _tempListObject.ItemList[i];
                            {
                                item2 = uc_ToDoList.ListObject.ItemList[i];
                                if (item1.Id == item2.Id)
                                {
                                    //Case 1: if Note was empty and new notes added
                                    if (item1.Title != item2.Title) return true;

                                    //Calculation of Color and Font only valid if text is not empty.
                                    //Else its a Task changed.
                                    if (!string.IsNullOrEmpty(item2.Title))
                                    {
                                        //when font properties are changed by user
                                        if (item1.FontColor != item2.FontColor) return true;
                                        if (item1.FontType != item2.FontType) return true;
                                    }

                                    // Strokes are compared first by count and then pairwise with
                                    // Equals, in order.
                                    if (item1.Strokes.Count != item2.Strokes.Count)
                                        return true;
                                    else
                                    {
                                        for (int j = 0; j < item2.Strokes.Count; j++)
                                        {
                                            bool isEqual = item2.Strokes[j].Equals(item1.Strokes[j]);
                                            if (isEqual == false)
                                                return true;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            return false;
        }

        public void SaveList()
        {
            try
            {
                objListStatus = BelreRio.Classes.SendMail.ObjectStatus.Update;

                if (uc_ToDoList.ListObject.Id == 0)
                {
                    objListStatus = BelreRio.Classes.SendMail.ObjectStatus.Add;
                    uc_ToDoList.ListObject.Id = objListClass.GetNewListID();
                    // New lists are named from their Id; for example, Id 17 gives "List17".
                    uc_ToDoList.ListObject.Name = "List" + uc_ToDoList.ListObject.Id.ToString();
                    BelreRio.CommonControls.Common.IsNoteSaved = true;
                }

                // The duration text is worked out before the object is prepared, and the corkboard
                // tile reads it through GetToDoListFromList.
                uc_ToDoList.ListCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(uc_ToDoList.ListObject);
                
                GetListObject();

                // The current text color becomes the user's stored pen color.
                UserClass._PenColor = uc_ToDoList.FontColor.ToString();

                //if the note is removed from the smartcenter, assing it to false. 
                if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter == true)
                {
                    uc_ToDoList.ListObject.IsSmartLetExists = false;
                }

                objListClass.CurrentList = uc_ToDoList.ListObject;

                string tmpSmartCenterToDoListImage = string.Empty;
                // For a list with a smartlet, Common.IsSmartLetFileDeletedFromApp is raised, the
                // smartlet's XML file is removed and a fresh smartlet image is made. Its path is
                // stored with the list.
                if (objListClass.CurrentList.IsSmartLetExists == true)
                {
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;

                    // With SmartLetListId 0 the files are keyed by the list's own Id. Otherwise
                    // the XML, xres and image files keyed by SmartLetListId are removed, and
                    // IsNewSmartLetFileNeeded asks for a new smartlet later.
                    if (uc_ToDoList.ListObject.SmartLetListId == 0)
                    {
                        string strXmlSmartLetListFileToDelete = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetPath + "\\NoteList_" + uc_ToDoList.ListObject.Id.ToString() + ".xml";

                        if (System.IO.File.Exists(strXmlSmartLetListFileToDelete))
                        {
                            System.IO.File.Delete(strXmlSmartLetListFileToDelete);
                        }

                        //Creating image for smartlet and get the path, this image can just placed within
                        // the smartlet and does not show up any where else.
                        tmpSmartCenterToDoListImage = uc_ToDoList.ToDoItemListForSmartlet(uc_ToDoList.ListObject, uc_ToDoList.ListToDoItem, uc_ToDoList.ListToDoItem.Count);

                    }
                    else
                    {
                        BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded = true;

                        string strXmlSmartLetListFileToDelete = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetPath + "\\NoteList_" + uc_ToDoList.ListObject.SmartLetListId.ToString() + ".xml";
                        string strXmlSmartLetImageFile = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetPath + "\\NoteList_" + uc_ToDoList.ListObject.SmartLetListId.ToString() + ".xres";

                        string strToDoListImageSource = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + uc_ToDoList.ListObject.SmartLetListId.ToString() + ".jpg";

                        try
                        {
                            if (System.IO.File.Exists(strXmlSmartLetListFileToDelete))
                            {
                                System.IO.File.Delete(strXmlSmartLetListFileToDelete);
                            }
                            if (System.IO.File.Exists(strXmlSmartLetImageFile))
                            {
                                System.IO.File.Delete(strXmlSmartLetImageFile);
                            }
                            if (System.IO.File.Exists(strToDoListImageSource))
                            {
                                System.IO.File.Delete(strToDoListImageSource);
                            }
                        }
                        catch
                        {

                        }
                        tmpSmartCenterToDoListImage = uc_ToDoList.ToDoItemListForSmartlet(uc_ToDoList.ListObject, uc_ToDoList.ListToDoItem, uc_ToDoList.ListToDoItem.Count);

                    }

                }

                // Stores the list with the smartlet image path, which is empty when the list has
                // no smartlet. Trashed items are then dropped from the control, and the user's pen
                // and font settings are stored with the pen size formatted en-US, so 2.5 is
                // written as "2.5" and not "2,5".
                objListClass.SaveList(tmpSmartCenterToDoListImage);

                //If there were any "TO DO ITEMS" that were trashed, remove them from our current stroke collection.
                uc_ToDoList.RemoveTrashedItemsAfterSave();//Yes it saves things to the Control, not to the DB.

                //Save User Color Settings
                objUserClass.SaveUserNoteColorSettings(CommonDataFunctions.familyID,
                                                        UserClass._PenColor,
                                                        Convert.ToString(UserClass._PenSize, new System.Globalization.CultureInfo("en-US")),
                                                        UserClass._NoteBackground,
                                                        UserClass._FontFamily);

                ToDoList list = new ToDoList();


                if (RefreshCorkboard != null)
                {
                    //Get list of ToDoList
                    list.GetToDoListFromList(uc_ToDoList, ToDoList.DisplayItemCount);
                    list.ToDoListState = ToDoList.ListState.LoadedOnCorkboard;
                    list.UpdateLayout();

                    //Get the image and update it in database
                    list.ListImage = list.ListObject.ListImage = list.GetImage(false);
                    // The corkboard image is saved to the stored list together with the smartlet
                    // image path.
                    objListClass.SaveListImage(list.ListObject,tmpSmartCenterToDoListImage);

                    ControlImage.ControlStructure ObjControlStructure = GetCorkboardObjectFromList(list);
                    ObjControlStructure.IsTrashed = false;

                    //If the list is removed from SmartCenter, then refresh corkboard with the altered object.
                    if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter == true)
                    {
                        ObjControlStructure.IsSmartLetExists = false;
                    }
                    else
                    {
                        ObjControlStructure.IsSmartLetExists = list.ListObject.IsSmartLetExists;
                    }

                    // CreateNewSmartLet is raised before the corkboard refresh, so the new
                    // smartlet is built from the same structure.
                    if (BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded == true)
                    {
                        if (CreateNewSmartLet != null)
                        {
                            CreateNewSmartLet(ObjControlStructure);
                        }
                    }
                    // SmartLetListId is reset on both objects, so later saves key smartlet files
                    // by the list's own Id.
                    uc_ToDoList.ListObject.SmartLetListId = 0;
                    list.ListObject.SmartLetListId = 0;


                    //Now after we have list images and ControlStructure Ready, refresh CorkBoard with ObjControlStructure 
                    BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded = false;
                    RefreshCorkboard(ObjControlStructure, true);
                    // The removed-from-SmartCenter flag is cleared only inside this branch, after
                    // it has been applied to the structure.
                    BelreRio.CommonControls.Common.IsRemovedFromSmartCenter = false;
                }

                //Get email string from API
                List<BelreRio.Objects.EmailObject> objMails = new List<BelreRio.Objects.EmailObject>();
                // Addresses stored before this save are joined into two semicolon lists by
                // IsSelected. For example, selected a and b with unselected c give "a;b" and "c"
                // once the trailing ';' is removed.
                objMails = objListClass.GetEmailAddresses(uc_ToDoList.ListObject.Id);
                //Start, get the differences from the API version which is pre-unchanged values
                string strMainEmailWithAttachments = string.Empty;
                string strMainMailWithoutAttachments = string.Empty;

                if (objMails != null && objMails.Count > 0)
                {
                    for (int i = 0; i < objMails.Count; i++)
                    {
                        if (objMails[i].IsSelected)
                        {
                            strMainEmailWithAttachments += objMails[i].Content + ";";
                        }
                        else
                        {
                            strMainMailWithoutAttachments += objMails[i].Content + ";";
                        }
                    }
                    if (strMainEmailWithAttachments.Length > 0)
                    {
                        strMainEmailWithAttachments = strMainEmailWithAttachments.Substring(0, strMainEmailWithAttachments.Length - 1);
                    }
                    if (strMainMailWithoutAttachments.Length > 0)
                    {
                        strMainMailWithoutAttachments = strMainMailWithoutAttachments.Substring(0, strMainMailWithoutAttachments.Length - 1);
                    }
                }

                //End get differences from API



                //Start, Get Differences from the Email text box changed string
                //MailWithoutAttachment is lstEmailAddressSelect, its all email addresses without check when the smartlet opens, and isselected is true (if its checked)
                string MailWithoutAttachment = string.Empty;
                //MailWithAttachment is lstEmailAddress, basically whats in the smartlet box listified
                string MailWithAttachment = string.Empty;
                // Current addresses from the pen-settings panel, split the same way and kept in
                // fields for Sendmail.
                List<BelreRio.Objects.EmailObject> lstEmailAddress = uc_PenSettings.GetSelectedEmailAddress(out MailWithoutAttachment, out MailWithAttachment);
                strMailToWithAttachment = MailWithAttachment;
                strMailToWithoutAttachment = MailWithoutAttachment;
                //End Get Differences


                //note specific because you are bulk-updating addresses when the user checks to see if they typed in addresses, but didnt hit the button
                if (lstEmailAddress != null)
                {
                    // The panel's addresses are saved before the comparison, but the comparison
                    // uses the strings read from the store earlier.
                    objListClass.SaveEmailaddress(lstEmailAddress, uc_ToDoList.ListObject.Id);
                }

                //Delete Attachment
                DeleteAttachment();

                //Start, Determine after differences from the API and email box if somebody needs to recieve an email notification
                if (strMailToWithAttachment.Trim() != string.Empty || strMailToWithoutAttachment.Trim() != string.Empty)
                {
                    // The attachment file was just deleted. With no recipients the editor closes.
                    // A new list gets a fresh attachment if needed and is mailed at once. A stored
                    // list prompts only when the recipients changed, or when they are unchanged
                    // and IsListUpdated reports a change; otherwise it closes.
                    if (objListStatus != SendMail.ObjectStatus.Add)
                    {
                        if (strMailToWithAttachment != strMainEmailWithAttachments || strMailToWithoutAttachment != strMainMailWithoutAttachments || (strMailToWithAttachment == strMainEmailWithAttachments && strMailToWithoutAttachment == strMainMailWithoutAttachments && IsListUpdated()))
                        {
                            if (!string.IsNullOrEmpty(strMailToWithAttachment))
                            {
                                SetAttachment();
                            }
                            // The prompt's Yes and No handlers do the mailing. The editor stays
                            // open until one of them runs.
                            uc_ErrorControl.Visibility = Visibility.Visible;
                            uc_ErrorControl.Open(this.FindResource("ERR_ToDo_Updated").ToString(), this.FindResource("ERR_ToDo_Confirmation").ToString(), this, false, true, true);
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strMailToWithAttachment))
                        {
                            SetAttachment();
                        }
                        Sendmail();
                    }
                }
                else
                {
                    Close();
                }
                
                // These flags are reset on every path through SaveList that does not throw,
                // including when the confirmation prompt is left open.
                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                BelreRio.CommonControls.Common.IsListInEditMode = false;

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);

            }
        }

        /// <summary>
        /// Removes the attachment file if one exists. The path is kept, so later calls find no file
        /// and do nothing.
        /// </summary>
        public void DeleteAttachment()
        {
            try
            {
                if (strAttachmentPath != string.Empty)
                {
                    if (File.Exists(strAttachmentPath))
                    {
                        File.Delete(strAttachmentPath);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Renders the list for mail. A list box under 400 high is captured through
        /// Common.GetBitMapForMailAttachment from the whole list, ink scaled to 0.65 in
        /// EmailAttachment state, and then restored. Taller lists are captured from the list box
        /// alone as a JPEG in ImagesPath, named by the current UTC file time. In both cases the
        /// previous attachment file is deleted before the path is replaced.
        /// </summary>
        private void SetAttachment()
        {
            try
            {
                ListBox ToDoList = uc_ToDoList.Template.FindName("spnlItems", uc_ToDoList) as ListBox;
                ToDoList.UpdateLayout();
                if (ToDoList.RenderSize.Height < 400)
                {
                    ToDoList.Arrange(new Rect(0, 0, ToDoList.RenderSize.Width, ToDoList.RenderSize.Height));
                    ToDoList.UpdateLayout();
                    uc_ToDoList.UpdateLayout();
                    // The margin read here is not reapplied later; the margin is reset to zero
                    // after capture.
                    Thickness margin = uc_ToDoList.Margin;// Remebering the original 
                    // Ink is scaled to 0.65 and the list is shifted up-left for the capture, then
                    // scaled back to 1 with a zero margin and returned to Active state.
                    uc_ToDoList.TransformInk(0, 0.65, 0.65);
                    uc_ToDoList.Margin = new Thickness(-20, -50, 0, 0);
                    uc_ToDoList.ToDoListState = BelreRio.Controls.ToDoList.ListState.EmailAttachment;
                    uc_ToDoList.UpdateLayout();

                    //Delete the previous Attachment file, if any.
                    if (strAttachmentPath != string.Empty)
                    {
                        if (File.Exists(strAttachmentPath))
                        {
                            File.Delete(strAttachmentPath);
                        }
                    }
                    // The helper returns the path of the image it wrote, which becomes the new
                    // attachment path.
                    strAttachmentPath = BelreRio.CommonControls.Common.GetBitMapForMailAttachment(uc_ToDoList);
                    uc_ToDoList.ToDoListState = BelreRio.Controls.ToDoList.ListState.Active;
                    uc_ToDoList.TransformInk(0, 1, 1);
                    uc_ToDoList.Margin = new Thickness(0, 0, 0, 0);
                    uc_ToDoList.UpdateLayout();
                }
                else
                {
                    if (ToDoList != null)
                    {
                        ToDoList.Arrange(new Rect(-10, -13, ToDoList.RenderSize.Width, ToDoList.RenderSize.Height));
                    }
                    #region create file stream
                    // The list box is shifted by -10,-13 and a bitmap of width-20 by height-13 is
                    // requested. For example, a 600 by 900 list box gives a 580 by 887 image.
                    RenderTargetBitmap rtb = BelreRio.CommonControls.Common.GetTargetBitmapBySize(ToDoList, Convert.ToInt32(ToDoList.RenderSize.Width - 20), Convert.ToInt32(ToDoList.RenderSize.Height - 13));

                    Image img = new Image();
                    img.Height = ToDoList.RenderSize.Height;
                    img.Width = ToDoList.RenderSize.Width;
                    img.Stretch = Stretch.Fill;
                    img.Source = rtb;
                    img.UpdateLayout();

                    //Delete the previous Attachment file, if any.
                    if (strAttachmentPath != string.Empty)
                    {
                        if (File.Exists(strAttachmentPath))
                        {
                            File.Delete(strAttachmentPath);
                        }
                    }
                    // ToFileTimeUtc changes every 100 ns tick, so successive attachments get
                    // distinct names.
                    strAttachmentPath = CommonDataFunctions.ImagesPath + "\\" + DateTime.Now.ToFileTimeUtc() + ".jpg";

                    JpegBitmapEncoder encode = new JpegBitmapEncoder();
                    encode.Frames.Add(BitmapFrame.Create(img.Source as BitmapSource));
                    using (Stream stm = File.Create(strAttachmentPath))
                    {
                        encode.Save(stm); 
                    }
                    #endregion create file stream

                    //Putting image back to the correct position
                    ToDoList.Arrange(new Rect(0, 0, ToDoList.RenderSize.Width, ToDoList.RenderSize.Height));
                    // The list box goes back to the origin after the capture.
                    ToDoList.UpdateLayout();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Turns the ';' separators into ',' and sends up to two mails, one with the attachment and
        /// one without, each only when its recipient list is non-empty. It closes the editor
        /// afterward unless sending throws.
        /// </summary>
        public void Sendmail()
        {
            try
            {
                strMailToWithAttachment = strMailToWithAttachment.Replace(";", ",");
                strMailToWithoutAttachment = strMailToWithoutAttachment.Replace(";", ",");

                BelreRio.Classes.MailToGoogle objMailToGoogle = new MailToGoogle();
                if (!string.IsNullOrEmpty(strMailToWithAttachment))
                {
                    // Both mails carry objListStatus, so recipients see whether the list was added
                    // or updated.
                    objMailToGoogle.SendEmail(strMailToWithAttachment, uc_ToDoList.ListObject, objListStatus, BelreRio.Classes.SendMail.ObjectType.List, strAttachmentPath);
                }
                if (!string.IsNullOrEmpty(strMailToWithoutAttachment))
                {
                    objMailToGoogle.SendEmail(strMailToWithoutAttachment, uc_ToDoList.ListObject, objListStatus, BelreRio.Classes.SendMail.ObjectType.List, string.Empty);
                }

                Close();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private ControlImage.ControlStructure GetCorkboardObjectFromList(ToDoList list)
        {
            return new ControlImage.ControlStructure()
            {
                ControlImageSource = list.ListImage,
                ObjectInstance = list.ListObject,
                ID = list.ListObject.Id,
                CreatedDurationText = list.ListCreatedDurationText,
                IsToDoList = true
            };
        }

        /// <summary>
        /// Delete current list
        /// </summary>
        public void DeleteCurrentList()
        {
            try
            {
                BelreRio.CommonControls.Common.IsToDoLoistDeleted = true;
                objListClass.CurrentList = uc_ToDoList.ListObject;
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, DeleteList);

                ToDoList list = new ToDoList();
                if (RefreshCorkboard != null)
                {
                    //Remove the note from Corkboard
                    list.ListObject = uc_ToDoList.ListObject;
                    // The bound object itself is marked trashed, so the queued List_DeleteList and
                    // the corkboard both see the flag.
                    list.ListObject.IsTrashed = true;
                    ControlImage.ControlStructure ObjControlStructure = GetCorkboardObjectFromList(list);
                    ObjControlStructure.IsTrashed = list.ListObject.IsTrashed = true;
                    // The trashed structure tells the corkboard to drop the list's tile.
                    RefreshCorkboard(ObjControlStructure, true);
                }

                //Delete Attachment
                DeleteAttachment();
                Close();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
