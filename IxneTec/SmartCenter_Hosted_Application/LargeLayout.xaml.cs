/*
 * Runs the corkboard screen. It wires the corkboard, note and list editors, audio and video
 * recorders, trash, settings and email controls to one another through event handlers, and
 * switches between a free canvas view and a grid view filtered by note type. Handlers are attached
 * by SetHandles(true) on the Loaded path (WindowMain_Loaded, then InitializeControls) and detached
 * on Unloaded. Edits, restores and trashing come back into the corkboard through RefreshObject or
 * a grid reload, and then raise LargeLayoutUpdated, sometimes deferred on the dispatcher. Smartlet
 * requests enter through LaunchNotesFromSmartlet and ChangeAppAfterSmartletDeletion, which first
 * close any open dialogs and then open an item or reload the view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelreRio;
using BelreRio.Classes;
using BelreRio.CommonControls;
using BelreRio.Controls;
using BelreRio.DAL.Common;
using BelreRio.DAL.ToDoList;
using BelreRio.Objects;
using LorvoVan;
using LorvoVan.Common;
using System.Windows.Media;
using System.Windows.Threading;

namespace SmartCenter_Hosted_Application
{
    /// <summary>
    /// Interaction logic for LargeLayout.xaml
    /// </summary>
    public partial class LargeLayout : UserControl
    {
        #region Variable & Controls

        /// <summary>
        /// CLR wrapper over ImageSourceProperty. There is no backing field, so the value lives in
        /// the WPF property system and can be set by binding or style as well as by this setter.
        /// </summary>
        public ImageSource ImageSourceString
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        /// <summary>
        /// The registered name "ImageSourceString" matches the wrapper property, which bindings
        /// that resolve by name need. No metadata is given, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSourceString", typeof(ImageSource), typeof(LargeLayout));
        /// <summary>
        /// Static, so every LargeLayout instance shares it. It is set false whenever an editor,
        /// recorder, the trash or the settings screen opens from here, and set back to true by the
        /// matching close, done or cancel handlers.
        /// </summary>
        public static bool IsCorkboardOnFocus = true;
        /// <summary>
        /// True while the settings screen is open on behalf of the note editor's pen-settings email
        /// button. The settings Done and Cancel handlers read it and then clear it.
        /// </summary>
        private bool _boolSettingLoadedFromNote = false;
        /// <summary>
        /// Same role as _boolSettingLoadedFromNote, but for the list editor. It is set in
        /// uc_EditList_onPenSetttingEmailClicked.
        /// </summary>
        private bool _boolSettingLoadedFromToDo = false;
        /// <summary>
        /// Carries the editor's request to send mail across the trip to the settings screen. Done
        /// either sends the mail or drops the attachment, depending on it, and both Done and Cancel
        /// reset it to false.
        /// </summary>
        private bool _boolMailBeSendOnSettingDone = false;
        /// <summary>
        /// Static guard for rdbAllNotes_Checked. Callers that are about to load the grid themselves
        /// set it to true before checking rdbAllNotes, so the Checked handler skips its own
        /// ShowGridView. LoadGridView resets it to false.
        /// </summary>
        private static bool IsAlreadyLoaded = false;

        /// <summary>
        /// The grid item last reported through uc_Corkboard_OpenInEditMode. Edit, Share, Print and
        /// the email-close handler all act on it, and it is null until the first item is selected.
        /// </summary>
        private object objCorkbordObject;
        private CommonDataFunctions objCommondataFunctions = CommonDataFunctions.Instance;
        /// <summary>
        /// Used by the smartlet entry points to look up a note by id and to change a note after its
        /// smartlet is removed.
        /// </summary>
        private NoteClass objNoteClass = new NoteClass();
        /// <summary>
        /// The list counterpart of objNoteClass. It fetches a to-do list by smartlet id and changes
        /// it after smartlet removal.
        /// </summary>
        ToDoInteraction objToDoInteraction = new ToDoInteraction();
        /// <summary>
        /// Created once by InitializeControls on the first Loaded, and null before that. The email
        /// methods dereference it directly, so calling them earlier ends in their catch blocks and
        /// is only logged.
        /// </summary>
        public EmailControl uc_Email;
        private string NoteType = string.Empty;

        public delegate void LargeLayoutUpdatedHandler();
        /// <summary>
        /// Raised after saved edits, restores, trashing and stationery updates. Some paths raise it
        /// inline and others queue it on the dispatcher at Background priority, so subscribers must
        /// not assume it runs synchronously.
        /// </summary>
        public event LargeLayoutUpdatedHandler LargeLayoutUpdated;

        #endregion

        #region Construction
        /// <summary>
        /// The constructor only builds the visual tree and hooks Loaded and Unloaded. Child-control
        /// wiring happens on Loaded, when the named parts exist and are laid out. An exception here
        /// is both shown through Common.HandleError and logged.
        /// </summary>
        public LargeLayout()
        {
            try
            {
                InitializeComponent();
                // Loaded can fire again when the control re-enters the tree. The Unloaded handler
                // removes most subscriptions so that the next Loaded does not stack duplicates on
                // them.
                this.Loaded += new RoutedEventHandler(WindowMain_Loaded);
                this.Unloaded += new RoutedEventHandler(LargeLayout_Unloaded);
            }
            catch (Exception ex)
            {
                Common.HandleError(ex, this);
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void uc_Corkboard_OpenEditControl(object CorkboardObject)
        {
            try
            {
                if (CorkboardObject is ControlImage.ControlStructure)
                {
                    Common.IsOpenedFromSmartCenter = false;
                    ControlImage.ControlStructure Control = (ControlImage.ControlStructure)CorkboardObject;
                    if (Control.ObjectInstance is NoteObject && uc_EditNote != null)
                    {
                        uc_EditNote.Open((NoteObject)Control.ObjectInstance);
                    }
                    else if (Control.ObjectInstance is ToDoListObject && uc_EditList != null)
                    {
                        uc_EditList.OpenList((ToDoListObject)Control.ObjectInstance);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// One routed Click handler serves all four template radio buttons, and it switches on the
        /// Name of the button that was clicked. While a crumple animation is running, it unchecks
        /// all four buttons and opens nothing, so a click during the animation only resets the
        /// navigation.
        /// </summary>
        private void MainNavigationButtons_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs before either branch, so even a click that is ignored during a crumple
                // still goes through Common.SetFocus(false).
                Common.SetFocus(false);
                Common.IsOpenedFromSmartCenter = false;
                // Template.FindName returns null if the template has not been applied. The casts
                // below would then throw, and the outer catch would report the error.
                if (BelreRio.Controls.Corkboard.IsCrumpleStarted)
                {
                    ((RadioButton)MainNavigationButtons.Template.FindName("Notes", MainNavigationButtons)).IsChecked = false;
                    ((RadioButton)MainNavigationButtons.Template.FindName("Audio", MainNavigationButtons)).IsChecked = false;
                    ((RadioButton)MainNavigationButtons.Template.FindName("Video", MainNavigationButtons)).IsChecked = false;
                    ((RadioButton)MainNavigationButtons.Template.FindName("ToDo", MainNavigationButtons)).IsChecked = false;
                }
                else
                {
                    // OriginalSource is the innermost element that raised Click. Clicks that
                    // originate from anything other than a RadioButton are ignored.
                    if (e.OriginalSource is RadioButton)
                    {
                        RadioButton ButtonClicked = (RadioButton)e.OriginalSource;
                        switch (ButtonClicked.Name)
                        {
                            case "Notes":
                                #region "Notes"
                                if (uc_EditNote != null)
                                {
                                    IsCorkboardOnFocus = false;
                                    // A brand-new NoteObject with NoteState set to Ink gives the
                                    // editor a blank ink note. Other note kinds start in their own
                                    // recorders.
                                    NoteObject Note = new NoteObject();
                                    Note.NoteState = NoteObject.NoteType.Ink;
                                    uc_EditNote.Open(Note);
                                    NoteType = "Notes";
                                }
                                #endregion
                                break;
                            case "Audio":
                                #region "Audio"
                                if (uc_AudioNote != null)
                                {
                                    IsCorkboardOnFocus = false;
                                    uc_AudioNote.Open();
                                }
                                NoteType = "Audio";
                                #endregion
                                break;
                            case "Video":
                                #region "Video"
                                if (uc_VideoNote != null)
                                {
                                    IsCorkboardOnFocus = false;
                                    uc_VideoNote.Open();
                                }
                                NoteType = "Video";
                                #endregion
                                break;
                            case "ToDo":
                                #region "ToDo"
                                if (uc_EditList != null)
                                {
                                    IsCorkboardOnFocus = false;
                                    uc_EditList.OpenListForNewToDo(new ToDoList());
                                }
                                NoteType = "ToDo";
                                #endregion
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.HandleError(ex, this);
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Detaches the handlers so that static Common events do not keep this control alive or
        /// call into it after it leaves the tree.
        /// </summary>
        private void LargeLayout_Unloaded(object sender, RoutedEventArgs e)
        {
            SetHandles(false);
        }
        /// <summary>
        /// CreateMagnet is set to Hidden rather than Collapsed when smartlets are not supported, so
        /// it keeps its layout slot. InitializeControls then does the one-time setup and attaches
        /// the handlers.
        /// </summary>
        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Common.IsSmartletCapable)
                {
                    CreateMagnet.Visibility = Visibility.Visible;
                }
                else
                {
                    CreateMagnet.Visibility = Visibility.Hidden;
                }

                InitializeControls();
            }
            catch (Exception ex)
            {
                Common.HandleError(ex, this);
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Canvas view: the edited item is redrawn in place, and the magnet labels are re-evaluated
        /// when magnets are on. Grid view: the filter tab that matches the item is reloaded.
        /// LargeLayoutUpdated is raised inline, and only for a save, so a cancelled edit does not
        /// notify.
        /// </summary>
        private void uc_EditNote_RefreshCorkboard(ControlImage.ControlStructure Instance, bool IsSaved)
        {
            try
            {
                if (!ShowCanvasGrid.IsChecked.Value)
                {
                    uc_Corkboard.RefreshObject(Instance, IsSaved);

                    if (CreateMagnet.IsChecked.Value)
                    {
                        CheckForNotesMagnet();
                    }
                }
                else
                {
                    RefreshGridView(Instance);
                }

                if (LargeLayoutUpdated != null && IsSaved)
                {
                    LargeLayoutUpdated();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Reloads the grid on the filter tab that fits the changed item. If that tab is already
        /// checked, setting IsChecked again raises no Checked event, so ShowGridView is called
        /// directly. If it is not checked, setting IsChecked to true fires its Checked handler,
        /// which loads the grid. An instance that is not a ControlStructure causes no reload.
        /// </summary>
        private void RefreshGridView(object Instance)
        {
            if (Instance is ControlImage.ControlStructure)
            {
                ControlImage.ControlStructure Control = (ControlImage.ControlStructure)Instance;
                // The All tab takes precedence. With All checked, any kind of item reloads the
                // full grid and the type-specific branches are skipped.
                if (rdbAllNotes.IsChecked.Value)
                {
                    if (rdbAllNotes.IsChecked.Value)
                    {
                        ShowGridView(NoteClass.NoteType.All);
                    }
                    rdbAllNotes.IsChecked = true;
                }
                else if (Control.IsToDoList == false)
                {
                    NoteObject note = Control.ObjectInstance as NoteObject;
                    // Example: an audio note is saved while the Video tab is showing. rdbAudio is
                    // unchecked, so the direct call is skipped, and setting it to true raises
                    // rdbAudio_Checked. The grid then switches to the Audio tab and loads it.
                    if (note.NoteState == NoteObject.NoteType.Ink)
                    {
                        if (rdbStationery.IsChecked.Value)
                        {
                            ShowGridView(NoteClass.NoteType.Ink);
                        }
                        rdbStationery.IsChecked = true;
                    }
                    else if (note.NoteState == NoteObject.NoteType.Audio)
                    {
                        if (rdbAudio.IsChecked.Value)
                        {
                            ShowGridView(NoteClass.NoteType.Audio);
                        }
                        rdbAudio.IsChecked = true;
                    }
                    else if (note.NoteState == NoteObject.NoteType.Photo)
                    {
                        if (rdbtnPhoto.IsChecked.Value)
                        {
                            ShowGridView(NoteClass.NoteType.Photo);
                        }
                        rdbtnPhoto.IsChecked = true;
                    }
                    else if (note.NoteState == NoteObject.NoteType.Video)
                    {
                        if (rdbVideo.IsChecked.Value)
                        {
                            ShowGridView(NoteClass.NoteType.Video);
                        }
                        rdbVideo.IsChecked = true;
                    }
                }
                else if (Control.IsToDoList == true)
                {
                    if (rdbToDo.IsChecked.Value)
                    {
                        ShowGridView(NoteClass.NoteType.ToDoList);
                    }
                    rdbToDo.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Reloads whichever filter tab is checked, testing them in this fixed order. If no tab is
        /// checked, nothing is reloaded. This is used after the trash closes in grid view.
        /// </summary>
        private void RefreshGridView()
        {
            if (rdbAllNotes.IsChecked.Value)
            {
                ShowGridView(NoteClass.NoteType.All);
            }
            else if (rdbStationery.IsChecked.Value)
            {
                ShowGridView(NoteClass.NoteType.Ink);
            }
            else if (rdbAudio.IsChecked.Value)
            {
                ShowGridView(NoteClass.NoteType.Audio);
            }
            else if (rdbtnPhoto.IsChecked.Value)
            {
                ShowGridView(NoteClass.NoteType.Photo);
            }
            else if (rdbVideo.IsChecked.Value)
            {
                ShowGridView(NoteClass.NoteType.Video);
            }
            else if (rdbToDo.IsChecked.Value)
            {
                ShowGridView(NoteClass.NoteType.ToDoList);
            }
        }

        /// <summary>
        /// The audio recorder hands its finished note to the note editor. The Audio button is
        /// checked in code, which does not raise Click, so MainNavigationButtons_Click is not run a
        /// second time.
        /// </summary>
        private void uc_AudioNote_OpenEditNote(NoteObject Note)
        {
            Common.IsOpenedFromSmartCenter = false;
            uc_EditNote.Open(Note);
            ((RadioButton)MainNavigationButtons.Template.FindName("Audio", MainNavigationButtons)).IsChecked = true;
        }
        /// <summary>
        /// Subscribed to the static Common.RaiseError. The sender is passed into the error control
        /// so that Common_HandleOkOnError can return focus to it when OK is pressed.
        /// </summary>
        private void CommonDataFunctions_RaiseError(Exception ex, object sender)
        {
            uc_ErrorControl.Focus();
            uc_ErrorControl.Open(ex.Message, sender);
            uc_ErrorControl.SetFocusToOkButton();
        }

        /// <summary>
        /// On OK, focus goes back to the control that raised the error, if it is a Control. For a
        /// VideoNote, the Video navigation button is also unchecked, since the recorder did not
        /// stay open.
        /// </summary>
        private void Common_HandleOkOnError(object sender)
        {
            try
            {
                if (sender is Control)
                {
                    ((Control)sender).Focus();
                    if (sender is VideoNote)
                    {
                        ((RadioButton)MainNavigationButtons.Template.FindName("Video", MainNavigationButtons)).IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }


        /// <summary>
        /// Unlike the audio path, the video note is wrapped in an InkNote and opened through
        /// OpenNote, which takes that wrapper rather than a NoteObject.
        /// </summary>
        private void uc_VideoNote_OpenEditNote(NoteObject VideoNote)
        {
            InkNote objNote = new InkNote();
            objNote.Note = VideoNote;
            uc_EditNote.OpenNote(objNote);
            ((RadioButton)MainNavigationButtons.Template.FindName("Video", MainNavigationButtons)).IsChecked = true;
        }

        /// <summary>
        /// The grid's wrap-panel content is detached with true before the send. The view argument
        /// follows ShowCanvasGrid, where checked means grid view, and the magnet state is passed
        /// through.
        /// </summary>
        private void Trash_Drop(object sender, DragEventArgs e)
        {
            uc_Corkboard.lstGridDisplay.DetachWrapPanelContent(true);

            if (ShowCanvasGrid.IsChecked.Value)
            {
                uc_Corkboard.SendToTrash(Corkboard.CorkBoardView.GridView, CreateMagnet.IsChecked.Value);
            }
            else
            {
                uc_Corkboard.SendToTrash(Corkboard.CorkBoardView.CanvasView, CreateMagnet.IsChecked.Value);
            }

        }

        /// <summary>
        /// When the crumple animation finishes, the item is refreshed out of the current view,
        /// added to the trash, and then the trash icon is updated. GetTrashImage comes after
        /// AddToTrash so that HasItems already counts the new item.
        /// </summary>
        private void uc_Corkboard_CrumpleComplete(object CorkboardObject)
        {
            try
            {
                if (!ShowCanvasGrid.IsChecked.Value)
                {
                    uc_Corkboard.RefreshObject(CorkboardObject, true);
                }
                else
                {
                    uc_Corkboard.RefreshGridView(CorkboardObject, true, false);
                }

                uc_Trash.AddToTrash(CorkboardObject, CreateMagnet.IsChecked.Value);

                GetTrashImage();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }


        /// <summary>
        /// Enables navigation and the trash button, which InitializeControls disables while
        /// Common.IfControlsLoaded is set. GC.Collect then forces a full garbage collection once
        /// the board has loaded.
        /// </summary>
        private void uc_Corkboard_CorkboardLoaded()
        {
            MainNavigationButtons.IsEnabled = true;
            btnTrash.IsEnabled = true;
            GC.Collect();
        }

        /// <summary>
        /// Marks the corkboard inactive and makes the toolbar and filter controls unfocusable
        /// before opening the trash, so keyboard focus cannot move to them while it is open.
        /// uc_Trash_onTrashClosed turns the same controls back on.
        /// </summary>
        private void btnTrash_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IsCorkboardOnFocus = false;
                uc_Corkboard.IsCorkBoardActive = false;
                ShowCanvasGrid.Focusable = false;
                CreateMagnet.Focusable = false;
                btnTrash.Focusable = false;
                rdbAllNotes.Focusable = false;
                rdbAudio.Focusable = false;
                rdbStationery.Focusable = false;
                rdbtnPhoto.Focusable = false;
                rdbVideo.Focusable = false;
                rdbToDo.Focusable = false;
                uc_Trash.OpenTrash();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void uc_Trash_GetTrashImage()
        {
            GetTrashImage();
        }

        /// <summary>
        /// Puts an item restored from the trash back into the current view. In grid view,
        /// RefreshGridView gets true as its third argument, whereas the crumple and list paths pass
        /// false.
        /// </summary>
        private void uc_Trash_RefreshCorkboard(object RestoredObject)
        {
            try
            {
                if (!ShowCanvasGrid.IsChecked.Value)
                {
                    uc_Corkboard.RefreshObject(RestoredObject, true);
                    if (CreateMagnet.IsChecked.Value)
                    {
                        CheckForNotesMagnet();
                    }
                }
                else
                {
                    uc_Corkboard.RefreshGridView(RestoredObject, true, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        

        /// <summary>
        /// DragOver fires repeatedly while a drag moves over the trash button, so the note
        /// animation is stopped as soon as the pointer reaches it.
        /// </summary>
        private void btnTrash_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                uc_Corkboard.StopNoteAnimation();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Resets the Audio navigation button when the recorder closes, so the same button can be
        /// clicked again to reopen it.
        /// </summary>
        private void uc_AudioNote_AudioClosed()
        {
            ((RadioButton)MainNavigationButtons.Template.FindName("Audio", MainNavigationButtons)).IsChecked = false;
            IsCorkboardOnFocus = true;
        }

        private void uc_EditNote_EditNoteClosed()
        {
            ((RadioButton)MainNavigationButtons.Template.FindName("Notes", MainNavigationButtons)).IsChecked = false;
            ((RadioButton)MainNavigationButtons.Template.FindName("Audio", MainNavigationButtons)).IsChecked = false;
            ((RadioButton)MainNavigationButtons.Template.FindName("Video", MainNavigationButtons)).IsChecked = false;
            this.Focus();
            IsCorkboardOnFocus = true;
        }

        /// <summary>
        /// Public entry point that loads the canvas view with all note types and then fills the
        /// trash from storage. It does not touch ShowCanvasGrid, so it shows the canvas even if the
        /// grid toggle is checked.
        /// </summary>
        public void LoadCorkboard()
        {
            try
            {
                uc_Corkboard.LoadCorkboard(Corkboard.CorkBoardView.CanvasView, NoteClass.NoteType.All, CreateMagnet.IsChecked.Value);
                uc_Trash.GetTrashObjects();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public void UpdateNotesAge()
        {
            try
            {
                uc_Corkboard.UpdateNotesAge();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// true attaches and false detaches. Removal with a newly built delegate works because
        /// delegates compare equal by target and method. Calling this with true twice in a row
        /// would subscribe twice. An exception partway through leaves only part of the list wired
        /// and is just logged.
        /// </summary>
        private void SetHandles(bool ToSet)
        {
            try
            {
                if (ToSet)
                {
                    // Common's events are static, so while these subscriptions remain they keep
                    // this control reachable and invoke it. This is why the Unloaded path removes
                    // them.
                    Common.RaiseError += new Common.raiseError(CommonDataFunctions_RaiseError);
                    Common.HandleOkOnError += new Common.handleOkOnError(Common_HandleOkOnError);

                    MainNavigationButtons.Click += new RoutedEventHandler(MainNavigationButtons_Click);
                    uc_Corkboard.OpenEditControl += new Corkboard.openEdit(uc_Corkboard_OpenEditControl);
                    uc_Corkboard.getListForSmartlet += new Corkboard.GetListForSmartlet(uc_Corkboard_getListForSmartlet);
                    uc_Corkboard.OpenInEditMode += new Corkboard.openInEditMode(uc_Corkboard_OpenInEditMode);
                    uc_EditNote.RefreshCorkboard += new Note.refreshCorkboard(uc_EditNote_RefreshCorkboard);
                    uc_AudioNote.OpenEditNote += new AudioNote.openEditNote(uc_AudioNote_OpenEditNote);
                    uc_Corkboard.CrumpleComplete += new Corkboard.crumpleComplete(uc_Corkboard_CrumpleComplete);
                    uc_EditNote.EditNoteClosed += new Note.editNoteClosed(uc_EditNote_EditNoteClosed);
                    uc_AudioNote.AudioClosed += new AudioNote.audioClosed(uc_AudioNote_AudioClosed);
                    btnTrash.Drop += new DragEventHandler(Trash_Drop);

                    btnTrash.DragOver += new DragEventHandler(btnTrash_DragOver);

                    btnTrash.Click += new RoutedEventHandler(btnTrash_Click);
                    uc_Trash.GetTrashImage += new Trash.getTrashImage(uc_Trash_GetTrashImage);
                    uc_Trash.RefreshCorkboard += new Trash.refreshCorkboard(uc_Trash_RefreshCorkboard);

                    uc_Corkboard.CorkboardLoaded += new Corkboard.corkboardLoaded(uc_Corkboard_CorkboardLoaded);

                    uc_Trash.onTrashClosed += new Trash.TrashClosed(uc_Trash_onTrashClosed);

                    rdbSetting.Click += new RoutedEventHandler(rdbSetting_Click);
                    uc_Setting.SettingCancel_Clicked += new NotesSetting.SettingCancel(uc_Setting_SettingCancel_Clicked);
                    uc_Setting.SettingDone_Clicked += new NotesSetting.SettingDone(uc_Setting_SettingDone_Clicked);

                    uc_EditNote.onPenSetttingEmailClicked += new Note.PenSetttingEmailClicked(uc_EditNote_onPenSetttingEmailClicked);
                    uc_EditList.EditListClosed += new List.editListClosed(uc_EditList_EditListClosed);

                    uc_VideoNote.OpenEditNote += new VideoNote.openEdit(uc_VideoNote_OpenEditNote);
                    uc_VideoNote.VideoClosed += new VideoNote.videoClosed(uc_VideoNote_VideoClosed);
                    uc_EditList.RefreshCorkboard1 += new List.refreshCorkboard1(uc_EditList_RefreshCorkboard1);
                    uc_EditList.onPenSetttingEmailClicked += new List.PenSetttingEmailClicked(uc_EditList_onPenSetttingEmailClicked);

                    uc_EditList.RefreshCorkboard += new List.refreshCorkboard(uc_EditList_RefreshCorkboard);

                    uc_EditNote.refreshStationary += new Note.RefreshStationary(uc_EditNote_refreshStationary);


                    // PreviewMouseUp tunnels from the root down, so this handler sees every
                    // mouse-up inside the container before child controls can mark it handled.
                    grdMainContainer.PreviewMouseUp += new MouseButtonEventHandler(grdMainContainer_PreviewMouseUp);

                    uc_Corkboard.TrashingComplete += new Corkboard.trashingComplete(uc_Corkboard_TrashingComplete);

                    uc_Trash.RestoringTrashItemsDone += new Trash.restoringTrashItemsDone(uc_Trash_RestoringTrashItemsDone);

                    rdbAllNotes.Checked += new RoutedEventHandler(rdbAllNotes_Checked);
                    rdbAudio.Checked += new RoutedEventHandler(rdbAudio_Checked);
                    rdbVideo.Checked += new RoutedEventHandler(rdbVideo_Checked);
                    rdbToDo.Checked += new RoutedEventHandler(rdbToDo_Checked);
                    rdbtnPhoto.Checked += new RoutedEventHandler(rdbtnPhoto_Checked);
                    rdbStationery.Checked += new RoutedEventHandler(rdbStationery_Checked);

                    CreateMagnet.Checked += new RoutedEventHandler(CreateMagnet_Checked);
                    CreateMagnet.Unchecked += new RoutedEventHandler(CreateMagnet_Unchecked);

                    ShowCanvasGrid.Click += new RoutedEventHandler(ShowCanvasGrid_Click);

                    grdMainGridContainer.Drop += new DragEventHandler(grdMainGridContainer_Drop);
                    // This handler, LayoutRoot_PreviewMouseUp and the grid Drop handler all end a
                    // pending corkboard drop through RemoveObjectOnDrop, whichever element the
                    // pointer is released over.
                    grdContainer.PreviewMouseUp += new MouseButtonEventHandler(grdContainer_PreviewMouseUp);
                    LayoutRoot.PreviewMouseUp += new MouseButtonEventHandler(LayoutRoot_PreviewMouseUp);
                    Common.OnSetFocus += new Common.setFocus(Common_OnSetFocus);

                    uc_EditNote.CreateNewSmartLet += new Note.createNewSmartLet(uc_EditNote_CreateNewSmartLet);
                    uc_EditList.CreateNewSmartLet += new List.createNewSmartLet(uc_EditList_CreateNewSmartLet);
                }
                else
                {

                    Common.RaiseError -= new Common.raiseError(CommonDataFunctions_RaiseError);
                    Common.HandleOkOnError -= new Common.handleOkOnError(Common_HandleOkOnError);

                    MainNavigationButtons.Click -= new RoutedEventHandler(MainNavigationButtons_Click);
                    uc_Corkboard.OpenEditControl -= new Corkboard.openEdit(uc_Corkboard_OpenEditControl);
                    uc_Corkboard.OpenInEditMode -= new Corkboard.openInEditMode(uc_Corkboard_OpenInEditMode);
                    uc_EditNote.RefreshCorkboard -= new Note.refreshCorkboard(uc_EditNote_RefreshCorkboard);
                    uc_AudioNote.OpenEditNote -= new AudioNote.openEditNote(uc_AudioNote_OpenEditNote);
                    uc_Corkboard.CrumpleComplete -= new Corkboard.crumpleComplete(uc_Corkboard_CrumpleComplete);
                    uc_EditNote.EditNoteClosed -= new Note.editNoteClosed(uc_EditNote_EditNoteClosed);
                    uc_AudioNote.AudioClosed -= new AudioNote.audioClosed(uc_AudioNote_AudioClosed);
                    btnTrash.Drop -= new DragEventHandler(Trash_Drop);

                    btnTrash.DragOver -= new DragEventHandler(btnTrash_DragOver);

                    btnTrash.Click -= new RoutedEventHandler(btnTrash_Click);
                    uc_Trash.GetTrashImage -= new Trash.getTrashImage(uc_Trash_GetTrashImage);
                    uc_Trash.RefreshCorkboard -= new Trash.refreshCorkboard(uc_Trash_RefreshCorkboard);

                    uc_Corkboard.CorkboardLoaded -= new Corkboard.corkboardLoaded(uc_Corkboard_CorkboardLoaded);

                    uc_Trash.onTrashClosed -= new Trash.TrashClosed(uc_Trash_onTrashClosed);

                    rdbSetting.Click -= new RoutedEventHandler(rdbSetting_Click);
                    uc_Setting.SettingCancel_Clicked -= new NotesSetting.SettingCancel(uc_Setting_SettingCancel_Clicked);
                    uc_Setting.SettingDone_Clicked -= new NotesSetting.SettingDone(uc_Setting_SettingDone_Clicked);

                    uc_EditNote.onPenSetttingEmailClicked -= new Note.PenSetttingEmailClicked(uc_EditNote_onPenSetttingEmailClicked);
                    uc_EditList.EditListClosed -= new List.editListClosed(uc_EditList_EditListClosed);

                    uc_VideoNote.OpenEditNote -= new VideoNote.openEdit(uc_VideoNote_OpenEditNote);
                    uc_VideoNote.VideoClosed -= new VideoNote.videoClosed(uc_VideoNote_VideoClosed);

                    uc_EditList.RefreshCorkboard -= new List.refreshCorkboard(uc_EditList_RefreshCorkboard);
                    uc_EditList.onPenSetttingEmailClicked -= new List.PenSetttingEmailClicked(uc_EditList_onPenSetttingEmailClicked);

                    uc_EditNote.refreshStationary -= new Note.RefreshStationary(uc_EditNote_refreshStationary);

                    grdMainContainer.PreviewMouseUp -= new MouseButtonEventHandler(grdMainContainer_PreviewMouseUp);

                    uc_Trash.RestoringTrashItemsDone -= new Trash.restoringTrashItemsDone(uc_Trash_RestoringTrashItemsDone);


                    rdbAllNotes.Checked -= new RoutedEventHandler(rdbAllNotes_Checked);
                    rdbAudio.Checked -= new RoutedEventHandler(rdbAudio_Checked);
                    rdbVideo.Checked -= new RoutedEventHandler(rdbVideo_Checked);
                    rdbToDo.Checked -= new RoutedEventHandler(rdbToDo_Checked);
                    rdbtnPhoto.Checked -= new RoutedEventHandler(rdbtnPhoto_Checked);
                    rdbStationery.Checked -= new RoutedEventHandler(rdbStationery_Checked);


                    CreateMagnet.Checked -= new RoutedEventHandler(CreateMagnet_Checked);
                    CreateMagnet.Unchecked -= new RoutedEventHandler(CreateMagnet_Unchecked);

                    ShowCanvasGrid.Click -= new RoutedEventHandler(ShowCanvasGrid_Click);

                    grdMainGridContainer.Drop -= new DragEventHandler(grdMainGridContainer_Drop);
                    grdContainer.PreviewMouseUp -= new MouseButtonEventHandler(grdContainer_PreviewMouseUp);
                    LayoutRoot.PreviewMouseUp -= new MouseButtonEventHandler(LayoutRoot_PreviewMouseUp);

                    Common.OnSetFocus -= new Common.setFocus(Common_OnSetFocus);
                    uc_EditNote.CreateNewSmartLet -= new Note.createNewSmartLet(uc_EditNote_CreateNewSmartLet);
                    uc_EditList.CreateNewSmartLet -= new List.createNewSmartLet(uc_EditList_CreateNewSmartLet);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// The list editor's request goes straight to CreateNewSmartLet without its own try block,
        /// so an exception there surfaces to the list editor.
        /// </summary>
        void uc_EditList_CreateNewSmartLet(ControlImage.ControlStructure Instance)
        {
            CreateNewSmartLet(Instance);
        }
        void uc_EditNote_CreateNewSmartLet(ControlImage.ControlStructure Instance)
        {
            try
            {
                CreateNewSmartLet(Instance);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Decides which view the new smartlet belongs to from what is currently populated. If the
        /// grid list has any items, GridView wins. Otherwise the default CanvasView is kept.
        /// Example: 3 grid items and 5 canvas children gives GridView, and both empty gives
        /// CanvasView.
        /// </summary>
        void CreateNewSmartLet(ControlImage.ControlStructure Instance)
        {
            Corkboard.CorkBoardView View = Corkboard.CorkBoardView.CanvasView;
            if (uc_Corkboard.lstGridDisplay.Items.Count > 0)
            {
                View = Corkboard.CorkBoardView.GridView;
            }
            else if (uc_Corkboard.cnvDisplay.Children.Count > 0)
            {
                View = Corkboard.CorkBoardView.CanvasView;
            }
            uc_Corkboard.CreateSmartlet(Instance, View, CreateMagnet.IsChecked.Value, uc_Corkboard.CurrentListBoxItem);
        }
        /// <summary>
        /// Toggles focusability for the four template navigation buttons, their host and the
        /// toolbar filters. Unlike SetTab, it leaves btnTrash alone, and SetTab in turn leaves the
        /// navigation buttons alone.
        /// </summary>
        void Common_OnSetFocus(bool SetFocus)
        {
            if (SetFocus)
            {
                ((RadioButton)MainNavigationButtons.Template.FindName("Notes", MainNavigationButtons)).Focusable = true;
                ((RadioButton)MainNavigationButtons.Template.FindName("Audio", MainNavigationButtons)).Focusable = true;
                ((RadioButton)MainNavigationButtons.Template.FindName("Video", MainNavigationButtons)).Focusable = true;
                ((RadioButton)MainNavigationButtons.Template.FindName("ToDo", MainNavigationButtons)).Focusable = true;
                MainNavigationButtons.Focusable = true;
                ShowCanvasGrid.Focusable = true;
                CreateMagnet.Focusable = true;
                rdbAllNotes.Focusable = true;
                rdbAudio.Focusable = true;
                rdbStationery.Focusable = true;
                rdbtnPhoto.Focusable = true;
                rdbVideo.Focusable = true;
                rdbToDo.Focusable = true;
            }
            else
            {
                ((RadioButton)MainNavigationButtons.Template.FindName("Notes", MainNavigationButtons)).Focusable = false;
                ((RadioButton)MainNavigationButtons.Template.FindName("Audio", MainNavigationButtons)).Focusable = false;
                ((RadioButton)MainNavigationButtons.Template.FindName("Video", MainNavigationButtons)).Focusable = false;
                ((RadioButton)MainNavigationButtons.Template.FindName("ToDo", MainNavigationButtons)).Focusable = false;
                MainNavigationButtons.Focusable = false;
                ShowCanvasGrid.Focusable = false;
                CreateMagnet.Focusable = false;
                rdbAllNotes.Focusable = false;
                rdbAudio.Focusable = false;
                rdbStationery.Focusable = false;
                rdbtnPhoto.Focusable = false;
                rdbVideo.Focusable = false;
                rdbToDo.Focusable = false;
            }
        }

        /// <summary>
        /// Mouse-up anywhere under the root ends a corkboard drag that was not dropped on a target.
        /// </summary>
        void LayoutRoot_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            uc_Corkboard.RemoveObjectOnDrop();
        }

        void grdContainer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            uc_Corkboard.RemoveObjectOnDrop();
        }

        void grdMainGridContainer_Drop(object sender, DragEventArgs e)
        {
            uc_Corkboard.RemoveObjectOnDrop();
        }

        /// <summary>
        /// Setting IsChecked to true inside its own Checked handler changes nothing, because the
        /// value is already true, so no second event is raised. ShowGridView loads the Ink items,
        /// and LoadGridView then resets the selection and edit state.
        /// </summary>
        void rdbStationery_Checked(object sender, RoutedEventArgs e)
        {
            rdbStationery.IsChecked = true;
            ShowGridView(NoteClass.NoteType.Ink);
            LoadGridView();
        }

        void rdbtnPhoto_Checked(object sender, RoutedEventArgs e)
        {
            rdbtnPhoto.IsChecked = true;
            ShowGridView(NoteClass.NoteType.Photo);
            LoadGridView();
        }

        void rdbToDo_Checked(object sender, RoutedEventArgs e)
        {
            rdbToDo.IsChecked = true;
            ShowGridView(NoteClass.NoteType.ToDoList);
            LoadGridView();
        }

        void rdbVideo_Checked(object sender, RoutedEventArgs e)
        {
            rdbVideo.IsChecked = true;
            ShowGridView(NoteClass.NoteType.Video);
            LoadGridView();
        }

        void rdbAudio_Checked(object sender, RoutedEventArgs e)
        {
            rdbAudio.IsChecked = true;
            ShowGridView(NoteClass.NoteType.Audio);
            LoadGridView();
        }

        /// <summary>
        /// The All tab's load is skipped when a caller has set IsAlreadyLoaded. Example:
        /// ShowCanvasGrid_Click sets the flag and checks this tab, so this handler skips the load
        /// and LoadGridView clears the flag. The caller then runs ShowGridView(All), so the grid
        /// loads once. If the tab was already checked, this handler does not run and the flag stays
        /// true.
        /// </summary>
        void rdbAllNotes_Checked(object sender, RoutedEventArgs e)
        {
            rdbAllNotes.IsChecked = true;
            if (!IsAlreadyLoaded)
            {
                ShowGridView(NoteClass.NoteType.All);
            }
            LoadGridView();
        }
        
        /// <summary>
        /// Runs after each filter change. The wrap-panel content is detached with false, edit mode
        /// is cleared, and the selection is set to -1, which overrides the index 0 that
        /// ShowGridView sets before loading.
        /// </summary>
        private void LoadGridView()
        {
            uc_Corkboard.lstGridDisplay.DetachWrapPanelContent(false);
            Common.IsInEditMode = false;
            uc_Corkboard.lstGridDisplay.SelectedIndex = -1;
            IsAlreadyLoaded = false;
        }
        /// <summary>
        /// Canvas view collapses the "CreateCanvasMagnet" label in the template of each
        /// ControlStructure child. Grid view returns each item to the plain ItemsStyle.
        /// Common.IsMagnetChecked is cleared first, so it is updated even if the loop fails.
        /// </summary>
        void CreateMagnet_Unchecked(object sender, RoutedEventArgs e)
        {
            Common.IsMagnetChecked = false;
            try
            {
                if (!ShowCanvasGrid.IsChecked.Value)
                {

                    for (int i = 0; i < uc_Corkboard.cnvDisplay.Children.Count; i++)
                    {
                        if (uc_Corkboard.cnvDisplay.Children[i] is ControlImage.ControlStructure)
                        {
                            ControlImage.ControlStructure Control = (ControlImage.ControlStructure)uc_Corkboard.cnvDisplay.Children[i];
                            Label CreateToDoListLbl = Control.Template.FindName("CreateCanvasMagnet", Control) as Label;

                            if (CreateToDoListLbl != null)
                            {
                                CreateToDoListLbl.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < uc_Corkboard.lstGridDisplay.Items.Count; i++)
                    {
                        ListBoxItem Lst = uc_Corkboard.lstGridDisplay.Items[i] as ListBoxItem;
                        if (Lst.DataContext is ControlImage.ControlStructure)
                        {
                            Lst.Style = uc_Corkboard.ItemsStyle;

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        void CreateMagnet_Checked(object sender, RoutedEventArgs e)
        {
            Common.IsMagnetChecked = true;
            CheckForNotesMagnet();
        }
        /// <summary>
        /// Applies the magnet state to every item in the visible view. Canvas: with magnets on, the
        /// label is shown, and disabled when the item already has a smartlet. With magnets off, it
        /// is collapsed. Grid: magnets on gives MagnetItemsStyle, magnets off gives ItemsStyle.
        /// Items that are not ControlStructures are skipped.
        /// </summary>
        private void CheckForNotesMagnet()
        {
            try
            {
                if (!ShowCanvasGrid.IsChecked.Value)
                {
                    for (int i = 0; i < uc_Corkboard.cnvDisplay.Children.Count; i++)
                    {
                        if (uc_Corkboard.cnvDisplay.Children[i] is ControlImage.ControlStructure)
                        {
                            ControlImage.ControlStructure Control = (ControlImage.ControlStructure)uc_Corkboard.cnvDisplay.Children[i];
                            Label CreateToDOListLbl = Control.Template.FindName("CreateCanvasMagnet", Control) as Label;

                            if (CreateToDOListLbl != null)
                            {
                                if (CreateMagnet.IsChecked.Value)
                                {
                                    if (Control.IsSmartLetExists)
                                    {
                                        CreateToDOListLbl.Visibility = Visibility.Visible;
                                        CreateToDOListLbl.IsEnabled = false;
                                    }
                                    else
                                    {
                                        CreateToDOListLbl.Visibility = Visibility.Visible;
                                        CreateToDOListLbl.IsEnabled = true;
                                    }
                                }
                                else
                                {
                                    CreateToDOListLbl.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < uc_Corkboard.lstGridDisplay.Items.Count; i++)
                    {
                        ListBoxItem Lst = uc_Corkboard.lstGridDisplay.Items[i] as ListBoxItem;
                        if (Lst.DataContext is ControlImage.ControlStructure)
                        {
                            if (CreateMagnet.IsChecked.Value)
                            {
                                ControlImage.ControlStructure Control = (ControlImage.ControlStructure)Lst.DataContext;
                                if (!Control.IsSmartLetExists)
                                {
                                    Lst.Style = uc_Corkboard.MagnetItemsStyle;
                                }
                                else
                                {
                                    // The new style brings a new template, and FindName finds
                                    // nothing until that template is applied. UpdateLayout forces
                                    // it so that the "CreateIndividualMagnet" label exists before
                                    // it is disabled.
                                    Lst.Style = uc_Corkboard.MagnetItemsStyle;
                                    Lst.UpdateLayout();
                                    Label CreateToDOListLbl = Lst.Template.FindName("CreateIndividualMagnet", Lst) as Label;

                                    CreateToDOListLbl.IsEnabled = false;
                                }
                            }
                            else
                            {
                                Lst.Style = uc_Corkboard.ItemsStyle;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// A checked ShowCanvasGrid means grid view. Going to the grid shows the filter bar and
        /// loads All, with IsAlreadyLoaded preventing a second load from the rdbAllNotes Checked
        /// handler. Going back to the canvas detaches the wrap-panel content, hides both navigation
        /// bars and reloads the canvas with all types.
        /// </summary>
        void ShowCanvasGrid_Click(object sender, RoutedEventArgs e)
        {
            Common.IsInEditMode = false;
            if (ShowCanvasGrid.IsChecked.Value) // Grid view
            {
                IsAlreadyLoaded = true;
                rdbAllNotes.IsChecked = true;
                UpperNavigation.Visibility = Visibility.Visible;
                uc_Corkboard.cnvDisplay.Visibility = Visibility.Collapsed;
                uc_Corkboard.lstGridDisplay.Visibility = Visibility.Visible;
                ShowGridView(NoteClass.NoteType.All);
            }
            else
            {
                uc_Corkboard.lstGridDisplay.DetachWrapPanelContent(false);

                UpperNavigation.Visibility = Visibility.Collapsed;
                LowerNavigation.Visibility = Visibility.Collapsed;
                uc_Corkboard.cnvDisplay.Visibility = Visibility.Visible;
                uc_Corkboard.lstGridDisplay.Visibility = Visibility.Collapsed;
                uc_Corkboard.LoadCorkboard(Corkboard.CorkBoardView.CanvasView, NoteClass.NoteType.All, CreateMagnet.IsChecked.Value);
            }
        }

        /// <summary>
        /// Acts only on a selected note; a selected list is ignored. InkNote is built from the same
        /// NoteObject and handed to the editor's print control.
        /// </summary>
        private void PrintNote_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (objCorkbordObject != null)
                {
                    if (objCorkbordObject is ControlImage.ControlStructure)
                    {
                        Common.IsOpenedFromSmartCenter = false;
                        ControlImage.ControlStructure Control = (ControlImage.ControlStructure)objCorkbordObject;
                        if (Control.ObjectInstance is NoteObject && uc_EditNote != null)
                        {
                            // Printing lays out the editor's note, so the selected note is opened in it first.
                            uc_EditNote.Open((NoteObject)Control.ObjectInstance);
                            InkNote objInkNote = new InkNote(Control.ObjectInstance as NoteObject);
                            uc_EditNote.ShowPrintControl(objInkNote);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// When the email picker closes with a selection, it is hidden, its to-do view is
        /// refreshed, and the chosen addresses are saved onto the selected note. Nothing is saved
        /// when the selection is a list or when nothing is selected.
        /// </summary>
        private void uc_Email_EmailClosed()
        {
            try
            {
                SetEmailControlVisible(Visibility.Hidden);
                uc_Email.scvMainTS.RefreshToDo();
                // code to set emal ids to its respective note object
                if (objCorkbordObject != null)
                {
                    if (objCorkbordObject is ControlImage.ControlStructure)
                    {
                        Common.IsOpenedFromSmartCenter = false;
                        ControlImage.ControlStructure Control = (ControlImage.ControlStructure)objCorkbordObject;
                        if (Control.ObjectInstance is NoteObject && uc_EditNote != null)
                        {
                            NoteObject objNote = Control.ObjectInstance as NoteObject;
                            SetEmailText(objNote);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Cancel only hides the picker. No addresses are written, unlike uc_Email_EmailClosed.
        /// </summary>
        private void uc_Email_EmailCanceled()
        {
            try
            {
                SetEmailControlVisible(Visibility.Hidden);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// GetSelectedAddresses returns the selected list and reports the added and removed friend
        /// names through out parameters. These are passed with the list to the editor's SaveEmails.
        /// Both names start as empty strings in case the call fails before assigning them.
        /// </summary>
        private void SetEmailText(NoteObject objNote)
        {
            string FriendName = string.Empty;
            string RemovedFriendName = string.Empty;
            try
            {
                List<EmailObject> SelctedList = uc_Email.GetSelectedAddresses(out FriendName, out RemovedFriendName);
                uc_EditNote.SaveEmails(objNote, SelctedList, FriendName, RemovedFriendName);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Prepares email settings from the editor that matches the selected item and then shows
        /// the picker. A note is opened in the note editor first. A list's settings are loaded
        /// without opening the list. The picker is shown for any ControlStructure selection,
        /// including one that is neither.
        /// </summary>
        private void ShareNote_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (objCorkbordObject != null)
                {
                    if (objCorkbordObject is ControlImage.ControlStructure)
                    {
                        Common.IsOpenedFromSmartCenter = false;
                        ControlImage.ControlStructure Control = (ControlImage.ControlStructure)objCorkbordObject;
                        if (Control.ObjectInstance is NoteObject && uc_EditNote != null)
                        {
                            // The mail is built from the editor's note, so the selected note is opened in it first.
                            uc_EditNote.Open((NoteObject)Control.ObjectInstance);
                            uc_EditNote.uc_PenSettings.LoadEmailSettings(true);
                        }
                        else if (Control.ObjectInstance is ToDoListObject && uc_EditList != null)
                        {
                            uc_EditList.uc_PenSettings.LoadEmailSettings(true);

                        }
                        SetEmailControlVisible(Visibility.Visible);

                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Visible first seeds the picker from the existing list, and then shows it. Any value
        /// other than Hidden, including Collapsed, also refreshes counts, defaults and the to-do
        /// view. Example: Hidden calls only SetVisible.
        /// </summary>
        public void SetEmailControlVisible(Visibility Visible)
        {
            try
            {
                if (Visible == Visibility.Visible)
                {
                    uc_Email.SetsValuesToExistingList();
                }
                uc_Email.SetVisible(Visible);
                if (Visible != Visibility.Hidden)
                {
                    uc_Email.UpdateSelectionCount();
                    uc_Email.SetEmailControlLoadDefaults();
                    uc_Email.scvMainTS.RefreshToDo();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Opens the selected grid item in its editor and then clears the grid selection. The
        /// selection is cleared even when nothing was selected.
        /// </summary>
        private void EditNote_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (objCorkbordObject != null)
                {
                    if (objCorkbordObject is ControlImage.ControlStructure)
                    {
                        Common.IsOpenedFromSmartCenter = false;
                        ControlImage.ControlStructure Control = (ControlImage.ControlStructure)objCorkbordObject;
                        if (Control.ObjectInstance is NoteObject && uc_EditNote != null)
                        {
                            uc_EditNote.Open((NoteObject)Control.ObjectInstance);
                        }
                        else if (Control.ObjectInstance is ToDoListObject && uc_EditList != null)
                        {
                            uc_EditList.OpenList((ToDoListObject)Control.ObjectInstance);
                        }
                    }
                }
                uc_Corkboard.lstGridDisplay.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Stores the grid item that the Edit, Share and Print buttons act on, and shows them.
        /// </summary>
        void uc_Corkboard_OpenInEditMode(object Control)
        {
            objCorkbordObject = Control;
            // The lower navigation bar stays visible until the view switches back to the canvas,
            // whether through ShowCanvasGrid_Click or the canvas branch of
            // ChangeAppAfterSmartletDeletion.
            LowerNavigation.IsEnabled = true;
            LowerNavigation.Visibility = Visibility.Visible;
        }

        #endregion

        #region Grid related functions.
        /// <summary>
        /// The selection is reset to index 0 before the corkboard reloads in grid view for the
        /// given type, with the current magnet state. Errors are logged and do not propagate to the
        /// filter handlers.
        /// </summary>
        private void ShowGridView(NoteClass.NoteType noteType)
        {
            try
            {
                uc_Corkboard.lstGridDisplay.SelectedIndex = 0;
                uc_Corkboard.LoadCorkboard(Corkboard.CorkBoardView.GridView, noteType, CreateMagnet.IsChecked.Value);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #endregion

        void uc_Corkboard_getListForSmartlet(ToDoListObject toDoListObject)
        {
            try
            {
                uc_EditList.ListToBeShown(toDoListObject);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        void uc_EditList_RefreshCorkboard(ControlImage.ControlStructure List, bool IsSaved)
        {
            RefreshList(List, IsSaved);
        }

        /// <summary>
        /// Canvas view redraws the list and re-applies magnet labels. Grid view refreshes the
        /// list's grid entry and then reloads the matching filter tab, unless
        /// Common.IsToDoLoistDeleted is set. LargeLayoutUpdated is raised inline and only on a
        /// save.
        /// </summary>
        private void RefreshList(ControlImage.ControlStructure List, bool IsSaved)
        {
            if (!ShowCanvasGrid.IsChecked.Value)
            {
                uc_Corkboard.RefreshObject(List, IsSaved);
                if (CreateMagnet.IsChecked.Value)
                {
                    CheckForNotesMagnet();
                }
            }
            else
            {
                uc_Corkboard.RefreshGridView(List, IsSaved, false);

                if (!Common.IsToDoLoistDeleted)
                {
                    RefreshGridView(List);
                }
            }
            if (LargeLayoutUpdated != null && IsSaved)
            {
                LargeLayoutUpdated();
            }
        }

        void uc_Trash_RestoringTrashItemsDone()
        {
            if (null != LargeLayoutUpdated)
            {
                // Queued at Background priority, so subscribers run after work waiting at higher
                // priorities, such as layout and rendering, rather than in the middle of the
                // restore.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, LargeLayoutUpdated);
            }
        }

        void uc_Corkboard_TrashingComplete()
        {
            if (null != LargeLayoutUpdated)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, LargeLayoutUpdated);
            }
        }

        /// <summary>
        /// e.Source is the element that reported the mouse-up. When that is not the corkboard
        /// itself, the corkboard is told the pointer left it.
        /// </summary>
        void grdMainContainer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!(e.Source is Corkboard))
            {
                if (uc_Corkboard != null)
                {
                    uc_Corkboard.OnMouseOutFromCorkboard();
                }
            }
        }

        /// <summary>
        /// Each entry is an id with a flag. A false Value updates the item on the corkboard, and a
        /// true Value updates it in the trash. LargeLayoutUpdated is raised once after the loop,
        /// and not at all for a null or empty list.
        /// </summary>
        void uc_EditNote_refreshStationary(List<BelreRio.Objects.NotesGenericType<int, bool>> _lstUpated)
        {
            try
            {
                if (_lstUpated != null && _lstUpated.Count > 0)
                {
                    for (int i = 0; i < _lstUpated.Count; i++)
                    {
                        if (_lstUpated[i].Value == false)
                        {
                            uc_Corkboard.UpdateCorkbord(_lstUpated[i].Id);
                        }
                        else
                        {
                            uc_Trash.UpdateTrash(_lstUpated[i].Id);
                        }
                    }
                    if (LargeLayoutUpdated != null)
                    {
                        LargeLayoutUpdated();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Reverses btnTrash_Click by making the toolbar and filters focusable again and
        /// reactivating the corkboard. In grid view, the current filter tab is reloaded, since the
        /// trash may have restored items into it.
        /// </summary>
        void uc_Trash_onTrashClosed()
        {
            if (null != uc_Corkboard)
            {
                ShowCanvasGrid.Focusable = true;
                CreateMagnet.Focusable = true;
                btnTrash.Focusable = true;
                rdbAllNotes.Focusable = true;
                rdbAudio.Focusable = true;
                rdbStationery.Focusable = true;
                rdbtnPhoto.Focusable = true;
                rdbVideo.Focusable = true;
                rdbToDo.Focusable = true;
                uc_Corkboard.IsCorkBoardActive = true;
                IsCorkboardOnFocus = true;
                if (ShowCanvasGrid.IsChecked.Value)
                {
                    RefreshGridView();
                }
            }
        }

        private void InitializeControls()
        {
            try
            {
                // The email control is built once and kept across later Loaded events. It spans
                // rows 0 and 1 of the main grid with 20-unit top and bottom margins, and starts
                // hidden.
                if (uc_Email == null)
                {
                    uc_Email = new EmailControl();
                    uc_Email.Margin = new Thickness(0, 20, 0, 20);
                    grdMainContainer.Children.Add(uc_Email);
                    Grid.SetRow(uc_Email, 0);
                    Grid.SetRowSpan(uc_Email, 2);
                    uc_Email.Visibility = Visibility.Hidden;
                    uc_Email.EmailClosed += new EmailControl.closeEmailControl(uc_Email_EmailClosed);
                    uc_Email.EmailCanceled += new EmailControl.cancelEmailControl(uc_Email_EmailCanceled);
                }

                // FindResource throws when a key is missing. This line runs before SetHandles, so
                // such a failure skips the handler wiring below and goes to the catch.
                tblCopyright.Text = this.FindResource("SC_Version").ToString() + " " + CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "; " + this.FindResource("SC_tblCopyright").ToString();

                SetHandles(true);

                // Navigation and trash start disabled while Common.IfControlsLoaded is set.
                // uc_Corkboard_CorkboardLoaded enables them once the board has loaded.
                if (Common.IfControlsLoaded)
                {
                    btnTrash.IsEnabled = false;
                    MainNavigationButtons.IsEnabled = false;
                }

                GetTrashImage();
            }
            catch (Exception ex)
            {
                Common.HandleError(ex, this);
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public void SetSettingsButtonMargin()
        {
            rdbSetting.Margin = new Thickness(0, 0, 0, 0);
        }
        /// <summary>
        /// Chooses the full or empty trash style from HasItems. It is called after every change
        /// that can alter the trash contents.
        /// </summary>
        private void GetTrashImage()
        {
            if (uc_Trash.HasItems())
            {
                btnTrash.Style = (Style)this.FindResource("TrashFull");
            }
            else
            {
                btnTrash.Style = (Style)this.FindResource("TrashEmpty");
            }
        }
        /// <summary>
        /// The settings radio is unchecked straight away, so it behaves like a button. The settings
        /// screen is filled and shown, and the toolbar is made unfocusable until Done or Cancel
        /// calls SetTab(true).
        /// </summary>
        private void rdbSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IsCorkboardOnFocus = false;
                rdbSetting.IsChecked = false;
                LoadSettingScreen();
                SetTab(false);
                ShowCanvasGrid.Focusable = false;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Sets focusability for the toolbar, the filter tabs and the trash button together. It
        /// does not touch the template navigation buttons, which Common_OnSetFocus handles.
        /// </summary>
        private void SetTab(bool IsFocusable)
        {
            ShowCanvasGrid.Focusable = IsFocusable;
            CreateMagnet.Focusable = IsFocusable;
            rdbAllNotes.Focusable = IsFocusable;
            rdbAudio.Focusable = IsFocusable;
            rdbStationery.Focusable = IsFocusable;
            rdbtnPhoto.Focusable = IsFocusable;
            rdbToDo.Focusable = IsFocusable;
            rdbVideo.Focusable = IsFocusable;
            btnTrash.Focusable = IsFocusable;
        }

        /// <summary>
        /// The note editor is hidden while settings are open. The two flags record who asked and
        /// whether mail should go out, for the Done and Cancel handlers to read.
        /// </summary>
        void uc_EditNote_onPenSetttingEmailClicked(bool boolMailBeSend)
        {
            try
            {
                uc_EditNote.Visibility = Visibility.Hidden;
                _boolMailBeSendOnSettingDone = boolMailBeSend;
                _boolSettingLoadedFromNote = true;
                LoadSettingScreen();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Decision for Done. From the note editor with mail pending: if
        /// Common.IsSettingSetForNotes is true, the note is mailed; otherwise the attachment is
        /// deleted and the editor closes. With no mail pending, the editor reopens, and its second
        /// argument is IsSettingSetForNotes. The list block applies the same rules to the list
        /// editor.
        /// </summary>
        void uc_Setting_SettingDone_Clicked()
        {
            try
            {
                // Save setting done and uc_EditNote is loaded from setting screen
                if (_boolSettingLoadedFromNote)
                {
                    if (_boolMailBeSendOnSettingDone)
                    {
                        if (Common.IsSettingSetForNotes)
                        {
                            this.uc_EditNote.Sendmail();
                            IsCorkboardOnFocus = true;
                        }
                        else
                        {
                            this.uc_EditNote.DeleteAttachment();
                            this.uc_EditNote.Close();
                            IsCorkboardOnFocus = true;
                        }
                    }
                    else
                    {
                        if (Common.IsSettingSetForNotes)
                        {
                            this.uc_EditNote.OpenNoteControl(Visibility.Visible, true);

                        }
                        else
                        {
                            this.uc_EditNote.OpenNoteControl(Visibility.Visible, false);
                        }
                    }
                    _boolSettingLoadedFromNote = false;
                }
                if (_boolSettingLoadedFromToDo)  //Save setting Done for TO do List
                {
                    if (_boolMailBeSendOnSettingDone)
                    {
                        if (Common.IsSettingSetForNotes)
                        {
                            this.uc_EditList.Sendmail();
                            IsCorkboardOnFocus = true;
                        }
                        else
                        {
                            this.uc_EditList.DeleteAttachment();
                            this.uc_EditList.Close();
                            IsCorkboardOnFocus = true;
                        }
                    }
                    else
                    {
                        if (Common.IsSettingSetForNotes)
                        {
                            this.uc_EditList.OpenListControl(Visibility.Visible, true);

                        }
                        else
                        {
                            this.uc_EditList.OpenListControl(Visibility.Visible, false);
                        }
                    }
                    _boolSettingLoadedFromToDo = false;
                }
                // Reset whichever editor opened the screen, so the next trip to settings starts
                // clean. Focus and tab stops come back after both blocks.
                _boolMailBeSendOnSettingDone = false;
                IsCorkboardOnFocus = true;
                SetTab(true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// For Cancel with no mail pending, the editor reopens visible. With mail pending, the
        /// attachment made for the mail is deleted and the editor is returned hidden. The flags are
        /// then cleared and the toolbar tab stops restored, as in Done.
        /// </summary>
        void uc_Setting_SettingCancel_Clicked()
        {
            try
            {
                // Cancel of setting is done and uc_EditNote is loaded from setting screen
                if (_boolSettingLoadedFromNote)
                {
                    if (!_boolMailBeSendOnSettingDone)
                    {
                        this.uc_EditNote.OpenNoteControl(Visibility.Visible, false);
                    }
                    else
                    {
                        this.uc_EditNote.DeleteAttachment();
                        this.uc_EditNote.OpenNoteControl(Visibility.Hidden, false);
                    }
                    _boolSettingLoadedFromNote = false;
                }
                if (_boolSettingLoadedFromToDo) //Cancel Setting Done for TO Do List
                {
                    if (!_boolMailBeSendOnSettingDone)
                    {
                        this.uc_EditList.OpenListControl(Visibility.Visible, false);
                    }
                    else
                    {
                        this.uc_EditList.DeleteAttachment();
                        this.uc_EditList.OpenListControl(Visibility.Hidden, false);
                    }
                    _boolSettingLoadedFromToDo = false;
                }
                _boolMailBeSendOnSettingDone = false;
                IsCorkboardOnFocus = true;
                SetTab(true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// FillDetails runs before the screen is made visible, so it appears with current values.
        /// </summary>
        private void LoadSettingScreen()
        {
            try
            {
                uc_Setting.FillDetails();
                uc_Setting.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Refreshes the settings screen only while it is hidden, so values the user is currently
        /// editing are not overwritten.
        /// </summary>
        public void RefreshSettingsScreen()
        {
            try
            {
                if (uc_Setting != null)
                {
                    if (uc_Setting.Visibility != Visibility.Visible)
                    {
                        uc_Setting.RefreshSettingScreen();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// obj must be an object[] whose first three entries are strings: the id, the item type and
        /// a header type. A wrong shape throws an exception that is caught and logged. An empty id
        /// skips everything except deleting the launch file. A non-numeric id makes Convert.ToInt32
        /// throw, so the file is not deleted.
        /// </summary>
        public void LaunchNotesFromSmartlet(object obj)
        {
            try
            {
                object[] o = (object[])obj;
                string id = (string)o[0];
                string noteType = (string)o[1];
                string headerType = (string)o[2];


                if (!string.IsNullOrEmpty(id))
                {
                    Common.IsPrintControlOpened = false;
                    Common.IsOpenedFromSmartCenter = true;
                    int SmartletId = Convert.ToInt32(id);

                    // Open screens are closed before the requested item opens. Each close goes
                    // through Dispatcher.Invoke, which returns only after the call has run on this
                    // control's dispatcher, so the closes finish in the written order.
                    if (Common.IsVideoScreenOpened)
                    {
                        if (uc_VideoNote != null)
                        {
                            if (Common.IsFileBrowserOpened)
                            {
                                if (uc_VideoNote.uc_FileBrowser != null)
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_VideoNote.uc_FileBrowser.Cancel));
                                }
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_VideoNote.CloseVideo));
                            }

                            // The shared timer on WindowMain is stopped along with the video
                            // recorder, and then the video-screen flag is cleared.
                            if (WindowMain._timerWatch.IsEnabled)
                            {
                                WindowMain._timerWatch.Stop();
                            }
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_VideoNote.Close));
                            Common.IsVideoScreenOpened = false;
                        }
                    }
                    if (Common.IsAudioScreenOpened)
                    {
                        if (uc_AudioNote != null)
                        {
                            if (Common.IsFileBrowserOpened)
                            {
                                if (uc_AudioNote != null && uc_AudioNote.uc_FileBrowser != null)
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_AudioNote.uc_FileBrowser.Cancel));
                                }
                            }
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_AudioNote.Close));
                        }
                    }
                    // A list being edited is closed first. Its pen settings are closed, and the
                    // list is saved if Done is enabled or cancelled if not. The color picker,
                    // email, error and print overlays are then dismissed if they are showing.
                    if (uc_EditList != null)
                    {
                        if (Common.IsListInEditMode)
                        {
                            if (uc_EditList.uc_PenSettings != null)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditList.uc_PenSettings.Close));
                            }

                            if (Common.IsListDoneEnable)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditList.SaveList));
                            }
                            else
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditList.Cancel));
                            }
                        }
                        if (uc_EditList.uc_PenSettings != null && uc_EditList.uc_PenSettings.uc_ColorPicker != null)
                        {
                            if (uc_EditList.uc_PenSettings.uc_ColorPicker.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditList.uc_PenSettings.uc_ColorPicker.Cancel));
                            }
                        }
                        if (uc_EditList.uc_PenSettings != null && uc_EditList.uc_PenSettings.uc_Email != null)
                        {
                            if (uc_EditList.uc_PenSettings.uc_Email.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditList.uc_PenSettings.uc_Email.Cancel));
                            }
                        }

                        if (uc_EditList.uc_ErrorControl != null)
                        {
                            if (uc_EditList.uc_ErrorControl.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditList.uc_ErrorControl_No_Clicked));
                            }
                        }

                        if (uc_EditList.uc_PrintUserControl != null)
                        {
                            if (uc_EditList.uc_PrintUserControl.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditList.ClosePrintControl));
                            }
                        }
                    }

                    if (uc_EditNote != null)
                    {
                        // A note being edited is saved rather than discarded. A pending file
                        // browse is cancelled first, with the text box re-enabled, and the pen
                        // settings are closed so the save sees final values.
                        if (Common.IsNoteInEditMode)
                        {
                            if (Common.IsFileBrowserOpened)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.EnableTextBox));
                                if (uc_EditNote.uc_FileBrowser != null)
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.uc_FileBrowser.Cancel));
                                }
                            }

                            if (uc_EditNote.uc_PenSettings != null)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.uc_PenSettings.Close));
                            }

                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.SaveNote));
                        }
                        // The email and error checks sit inside this color-picker test, so they
                        // run only when the pen settings have a color picker.
                        if (uc_EditNote.uc_PenSettings != null && uc_EditNote.uc_PenSettings.uc_ColorPicker != null)
                        {
                            if (uc_EditNote.uc_PenSettings.uc_ColorPicker.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.uc_PenSettings.uc_ColorPicker.Cancel));
                            }


                            if (uc_EditNote.uc_PenSettings != null && uc_EditNote.uc_PenSettings.uc_Email != null)
                            {
                                if (uc_EditNote.uc_PenSettings.uc_Email.Visibility == Visibility.Visible)
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.uc_PenSettings.uc_Email.Cancel));
                                }
                            }

                            if (uc_EditNote.uc_ErrorControl != null)
                            {

                                if (uc_EditNote.uc_ErrorControl != null)
                                {
                                    if (uc_EditNote.uc_ErrorControl.Visibility == Visibility.Visible)
                                    {
                                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.uc_ErrorControl_No_Clicked));
                                    }
                                }
                            }
                        }
                        if (uc_EditNote.uc_PrintUserControl != null)
                        {
                            if (uc_EditNote.uc_PrintUserControl.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_EditNote.ClosePrintControl));
                            }
                        }

                    }
                    if (uc_VideoNote != null)
                    {
                        if (uc_VideoNote.uc_ErrorMessage != null)
                        {
                            if (uc_VideoNote.uc_ErrorMessage.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_VideoNote.CloseErrorMessage));
                            }
                        }
                    }
                    if (uc_Trash != null)
                    {
                        if (uc_Trash.Visibility == Visibility.Visible)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_Trash.CloseTrash));
                        }
                        if (uc_Trash.uc_ErrorControl != null)
                        {
                            if (uc_Trash.uc_ErrorControl.Visibility == Visibility.Visible)
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_Trash.uc_ErrorControl_No_Clicked));
                            }
                        }
                    }
                    if (uc_Setting != null)
                    {
                        if (uc_Setting.Visibility == Visibility.Visible)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_Setting.CloseSettingsScreen));
                        }
                    }
                    if (uc_ErrorControl != null)
                    {
                        if (uc_ErrorControl.Visibility == Visibility.Visible)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_ErrorControl.Close));
                        }
                    }
                    // Type strings are compared in lower case. Example: "StationeryNote" matches
                    // here. A known note is opened, and it is first restored from the trash if it
                    // is trashed. Both queued calls share Background priority, so the restore runs
                    // before the open. IsTrashed is cleared on the local object straight away.
                    if (noteType.ToLowerInvariant() == "stationerynote")
                    {
                        NoteObject objNote = objNoteClass.GetNoteByID(SmartletId);
                        if (objNote != null)
                        {
                            if (objNote.IsTrashed)
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ParameterizedThreadStart(uc_Trash.RestoreSelectedNoteForSmartLet), objNote);
                                objNote.IsTrashed = false;
                            }

                            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ParameterizedThreadStart(uc_EditNote.Open), objNote);
                        }
                        else
                        {
                            // No note exists for this id yet. A non-zero id links the new note to
                            // the smartlet and is also stored in Common.NewSmartLetNoteID.
                            // Example: header "Audio" opens the audio recorder synchronously, and
                            // an empty header opens a blank ink note. Any other header opens
                            // nothing.
                            objNote = new NoteObject();

                            if (SmartletId != 0)
                            {
                                objNote.SmartLetNoteID = SmartletId;
                                Common.NewSmartLetNoteID = SmartletId;
                                objNote.IsSmartLetExists = true;
                            }

                            if (string.IsNullOrEmpty(headerType))
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ParameterizedThreadStart(uc_EditNote.Open), objNote);
                            else
                            {
                                Common.IsNewNoteOpenedFromSmartCenter = true;
                                if (headerType.ToLowerInvariant() == "ink")
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ParameterizedThreadStart(uc_EditNote.Open), objNote);
                                else if (headerType.ToLowerInvariant() == "snap" || headerType.ToLowerInvariant() == "video")
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_VideoNote.Open));
                                }
                                else if (headerType.ToLowerInvariant() == "audio")
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_AudioNote.Open));
                                }
                            }
                        }
                    }
                    else if (noteType.ToLowerInvariant() == "list")
                    {
                        // Fetches the list by smartlet id, with -1 as the second argument. A
                        // trashed list is restored and then opened, in the same order as notes,
                        // and an unknown id opens a new list bound to the smartlet.
                        ToDoListObject objToDo = objToDoInteraction.GetToDoList(SmartletId, -1);
                        if (objToDo != null)
                        {
                            if (objToDo.IsTrashed)
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ParameterizedThreadStart(uc_Trash.RestoreSelectedListForSmartLet), objToDo);
                                objToDo.IsTrashed = false;
                            }

                            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ParameterizedThreadStart(uc_EditList.OpenList), objToDo);
                        }
                        else
                        {
                            ToDoList objNewToDo = new ToDoList();

                            if (SmartletId != 0)
                            {
                                objNewToDo.ListObject.SmartLetListId = SmartletId;
                                objNewToDo.ListObject.IsSmartLetExists = true;
                            }
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ParameterizedThreadStart(uc_EditList.OpenListForNewToDo), objNewToDo);
                        }
                    }
                    else if (noteType.ToLowerInvariant() == "videonote" || noteType.ToLowerInvariant() == "photonote")
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_VideoNote.Open));
                    }
                    else if (noteType.ToLowerInvariant() == "audionote")
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(uc_AudioNote.Open));

                    }
                }
                // The launch file is deleted once the request has been handled, including when the
                // id was empty. The exists check avoids an error for a file that is already gone.
                if (!string.IsNullOrEmpty(Common.FilePathofToLaunchFromSmartCenter))
                {
                    if (File.Exists(Common.FilePathofToLaunchFromSmartCenter))
                    {
                        File.Delete(Common.FilePathofToLaunchFromSmartCenter);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);

            }
        }
        /// <summary>
        /// Called when a smartlet is removed. obj is the same object[] shape, with the id first and
        /// the type second. An id that does not parse returns without logging. "note" and "list"
        /// change the matching item, and any other type skips that step. The trash still updates
        /// its copy, with IsToDo left false.
        /// </summary>
        public void ChangeAppAfterSmartletDeletion(object obj)
        {
            try
            {
                object[] o = (object[])obj;
                string id = (string)o[0];
                string noteType = (string)o[1];
                int SmartLetId;
                try
                {
                    SmartLetId = Convert.ToInt32(id);
                }
                catch
                {
                    return;
                }
                bool IsToDo = false;
                Common.IsRemovedFromSmartCenter = true;
                if (noteType.ToLowerInvariant() == "note")
                {
                    objNoteClass.ChangeNoteByID(SmartLetId);
                    IsToDo = false;
                }
                else if (noteType.ToLowerInvariant() == "list")
                {
                    objToDoInteraction.ChangeToDoListByID(SmartLetId);
                    IsToDo = true;
                }

                uc_Trash.ChangeSmartletAfterRemovalSelectedNotes(SmartLetId, IsToDo);

                if (ShowCanvasGrid.IsChecked.Value)
                {
                    NoteClass.NoteType activeType = NoteClass.NoteType.All;
                    IsAlreadyLoaded = true;
                    if (rdbAllNotes.IsChecked.Value)
                    {
                        activeType = NoteClass.NoteType.All;
                    }
                    else if (rdbAudio.IsChecked.Value)
                    {
                        activeType = NoteClass.NoteType.Audio;
                    }
                    else if (rdbVideo.IsChecked.Value)
                    {
                        activeType = NoteClass.NoteType.Video;
                    }
                    else if (rdbtnPhoto.IsChecked.Value)
                    {
                        activeType = NoteClass.NoteType.Photo;
                    }
                    else if (rdbStationery.IsChecked.Value)
                    {
                        activeType = NoteClass.NoteType.Ink;
                    }
                    else if (rdbToDo.IsChecked.Value)
                    {
                        activeType = NoteClass.NoteType.ToDoList;
                    }
                    UpperNavigation.Visibility = System.Windows.Visibility.Visible;
                    uc_Corkboard.cnvDisplay.Visibility = System.Windows.Visibility.Collapsed;
                    uc_Corkboard.lstGridDisplay.Visibility = System.Windows.Visibility.Visible;
                    ShowGridView(activeType);
                }
                else
                {
                    UpperNavigation.Visibility = System.Windows.Visibility.Collapsed;
                    LowerNavigation.Visibility = System.Windows.Visibility.Collapsed;
                    uc_Corkboard.cnvDisplay.Visibility = System.Windows.Visibility.Visible;
                    uc_Corkboard.lstGridDisplay.Visibility = System.Windows.Visibility.Collapsed;
                    uc_Corkboard.LoadCorkboard(Corkboard.CorkBoardView.CanvasView, NoteClass.NoteType.All, CreateMagnet.IsChecked.Value);
                }
                // Removes the smartlet's cached image. Example: id 7 gives "Image_7.jpg" under
                // strSmartLetImagePath. Any I/O error here is swallowed, so it cannot undo the
                // reload above.
                try
                {
                    if (File.Exists(CommonDataFunctions.strSmartLetImagePath + "\\Image_" + SmartLetId + ".jpg"))
                    {
                        File.Delete(CommonDataFunctions.strSmartLetImagePath + "\\Image_" + SmartLetId + ".jpg");
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #region Drag and Drop operation

        void uc_EditNote_RefreshCorkboard(InkNote note, bool IsSaved)
        {
            RefreshNote(note, IsSaved);
        }

        /// <summary>
        /// The InkNote version of the editor refresh. Canvas view redraws the note and re-applies
        /// magnets, and grid view reloads the matching tab. LargeLayoutUpdated is queued at
        /// Background priority only on a save, and a full garbage collection is then forced.
        /// </summary>
        private void RefreshNote(InkNote note, bool IsSaved)
        {
            if (!ShowCanvasGrid.IsChecked.Value)  // Canvas view
            {
                uc_Corkboard.RefreshObject(note, IsSaved);

                if (CreateMagnet.IsChecked.Value)
                {
                    CheckForNotesMagnet();
                }
            }
            else
            {
                RefreshGridView(note);

            }

            if (LargeLayoutUpdated != null && IsSaved)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, LargeLayoutUpdated);
            }
            GC.Collect();
        }

        private void uc_EditList_RefreshCorkboard1(ToDoList List, bool IsSaved)
        {
            if (!ShowCanvasGrid.IsChecked.Value)
            {
                uc_Corkboard.RefreshObject(List, IsSaved);
                if (CreateMagnet.IsChecked.Value)
                {
                    CheckForNotesMagnet();
                }
            }
            else
            {
                RefreshGridView(List);
            }
        }

        /// <summary>
        /// When a preview closes, the "created ago" text on the note or list is recomputed from its
        /// stored object, so the age shown on the corkboard is current. Other object types are
        /// ignored.
        /// </summary>
        private void uc_PreviewScreen_CloseThisPreview(object CorkboardObject)
        {
            if (CorkboardObject is InkNote)
            {
                InkNote SelectedControl = (InkNote)CorkboardObject;

                SelectedControl.NoteCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(SelectedControl.Note);
            }
            else if (CorkboardObject is ToDoList)
            {
                ToDoList SelectedControl = (ToDoList)CorkboardObject;
                SelectedControl.ListCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(SelectedControl.ListObject);
            }
        }
        #endregion

        void uc_VideoNote_VideoClosed()
        {
            ((RadioButton)MainNavigationButtons.Template.FindName("Video", MainNavigationButtons)).IsChecked = false;
            IsCorkboardOnFocus = true;
        }

        void uc_EditList_EditListClosed()
        {
            ((RadioButton)MainNavigationButtons.Template.FindName("ToDo", MainNavigationButtons)).IsChecked = false;
            IsCorkboardOnFocus = true;
        }

        /// <summary>
        /// The list editor's version of the pen-settings email hand-off. The list is hidden, and
        /// the mail request and source flag are recorded for the settings Done and Cancel handlers.
        /// </summary>
        void uc_EditList_onPenSetttingEmailClicked(bool _boolMailBeSend)
        {
            uc_EditList.Visibility = Visibility.Hidden;
            _boolMailBeSendOnSettingDone = _boolMailBeSend;
            _boolSettingLoadedFromToDo = true;
            LoadSettingScreen();
        }

        /// <summary>
        /// Both recorders are asked to hide their video window, and each reports a bool. The shared
        /// timer stops only when a recorder that reported true is the one named in NoteType.
        /// Example: NoteType is "Audio", video returns true and audio false, so the timer keeps
        /// running.
        /// </summary>
        public void HideVideoWindow()
        {
            try
            {
                bool boolVideo = false;
                bool boolAudio = false;
                if (uc_VideoNote != null)
                {
                    boolVideo = this.uc_VideoNote.HideVideoWindow();
                }
                if (uc_AudioNote != null)
                {
                    boolAudio = this.uc_AudioNote.HideVideoWindow();
                }
                if ((boolVideo && NoteType == "Video") || (boolAudio && NoteType == "Audio"))
                {
                    if (WindowMain._timerWatch.IsEnabled)
                    {
                        WindowMain._timerWatch.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Cancels the video recorder with arguments (true, false). CancelOnPowerChange uses
        /// (false, false) and also stops audio and notifies the note editor.
        /// </summary>
        public void CancelRecording()
        {
            if (uc_VideoNote != null)
            {
                uc_VideoNote.Cancel(true, false);
            }
        }

        /// <summary>
        /// Run on a power-state change. Video is cancelled, audio recording is cancelled, and the
        /// note editor is told, each only if that control exists.
        /// </summary>
        public void CancelOnPowerChange()
        {
            if (uc_VideoNote != null)
            {
                uc_VideoNote.Cancel(false,false);
            }
            if (uc_AudioNote != null)
            {
                uc_AudioNote.CancelRecording();
            }
            if (uc_EditNote != null)
            {
                uc_EditNote.SetPowerChange();
            }
        }


        /// <summary>
        /// Stops the print animation on the list and note editors, checking each editor and its
        /// print control for null first.
        /// </summary>
        internal void CloseSpinner()
        {
            if (uc_EditList != null)
                if (uc_EditList.uc_PrintUserControl != null)
                    uc_EditList.uc_PrintUserControl.CloseAnimation();
            if (uc_EditNote != null)
                if (uc_EditNote.uc_PrintUserControl != null)
                    uc_EditNote.uc_PrintUserControl.CloseAnimation();

        }
    }
}
