/*
 * Shows trashed notes and to-do lists in a list box and lets the user restore them to the
 * corkboard or delete them permanently, with every database change going through the note and list
 * data classes. Template parts are looked up and their handlers attached on Loaded, the handlers
 * are detached on Unloaded, and the first load from the database is queued at background priority.
 * lstTrashItems and the list box items are kept in step: each add, restore or delete touches both,
 * and these paths end by refreshing the buttons. Most of them also raise GetTrashImage. Restores
 * hand a newly built ControlStructure to RefreshCorkboard subscribers, and a 30 minute timer
 * started after the first load refreshes the age labels while the trash is open.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelreRio.Classes;
using BelreRio.Objects;
using ControlImage;
using BelreRio.DAL.Common;
using LorvoVan.Common;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;  
#endregion

namespace BelreRio.Controls
{
    /// <summary>
    /// Interaction logic for Trash
    /// </summary>
    public partial class Trash : UserControl
    {

        #region Events

        /// <summary>
        /// Event To Be Handled In Corkboard For Restoring Objects
        /// </summary>
        public delegate void refreshCorkboard(Object RestoredObject);
        /// <summary>
        /// Raised once per restored entry, from RestoreSelectedNotes and the two smartlet restore
        /// methods, with a newly built ControlStructure whose object already has IsTrashed false
        /// and a random corkboard position; the restore paths only build that control when a
        /// subscriber exists.
        /// </summary>
        public event refreshCorkboard RefreshCorkboard;

        /// <summary>
        /// Delegate for a parameterless notification raised after the trash contents have changed.
        /// </summary>
        public delegate void getTrashImage();

        /// <summary>
        /// Raised after the initial load, after a permanent delete and after each restore, but not
        /// from AddToTrash; subscribers can call HasItems at that point to see whether the bin is
        /// now empty.
        /// </summary>
        public event getTrashImage GetTrashImage;

        public delegate void TrashClosed();

        /// <summary>
        /// Raised by CloseTrash after the control is hidden and IsTrashOpen has been cleared.
        /// </summary>
        public event TrashClosed onTrashClosed;
        public delegate void restoringTrashItemsDone();

        /// <summary>
        /// Event It Is Called When Restoring Items Done
        /// </summary>
        public event restoringTrashItemsDone RestoringTrashItemsDone;
        #endregion
        
        #region Members
        
        /// <summary>
        /// Data access objects created in InitializeControls; every database read and write in this
        /// control goes through them, so public methods need Loaded to have run first.
        /// </summary>
        private NoteClass objNoteClass;
        private ToDoListClass objListClass;
        /// <summary>
        /// Parallel list to the list box entries, pairing each ControlStructure with its updated
        /// date; GetTrashObjects sorts it to fix the display order, and removals find entries in it
        /// by reference to the shown control.
        /// </summary>
        private List<TrashItem> lstTrashItems = new List<TrashItem>();
        /// <summary>
        /// Confirmation dialog taken from the template; its Yes click performs the permanent delete
        /// and its No click only hides it.
        /// </summary>
        public ErrorMessage uc_ErrorControl;
        /// <summary>
        /// Template parts, all null until InitializeControls runs on Loaded; the methods that use
        /// them rely on that having happened.
        /// </summary>
        private ListBox lbTrash;
        private Button btnDone;
        private Button btnSelectAll;
        private Button btnDeselectAll;
        private Button btnDelete;
        private Button btnDeleteSelected;
        private Button btnRestoreSelected;
        private Grid grdControlContainer;
        /// <summary>
        /// Created once with a 30 minute interval and started by GetTrashObjects; each tick may
        /// refresh the age labels.
        /// </summary>
        private DispatcherTimer dt;
        /// <summary>
        /// Set by OpenTrash and cleared by CloseTrash; dt_Tick checks it together with IsVisible so
        /// a closed trash skips the refresh work.
        /// </summary>
        private bool _isTrashOpen = false;
        public bool IsTrashOpen
        {
            get { return _isTrashOpen; }
            set { _isTrashOpen = value; }
        }
        
        #endregion
        
        #region Constructor
        /// <summary>
        /// Lookup of template parts is deferred to Loaded because FindName on Template needs the
        /// template to have been applied.
        /// </summary>
        public Trash()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Trash_Loaded);
            // Unloaded detaches the handlers and Loaded attaches them again, so a control that
            // leaves and re-enters the visual tree does not handle each click twice.
            Unloaded += new RoutedEventHandler(Trash_Unloaded);
        }
        #endregion
        
        #region Events

        /// <summary>
        /// trash_unloaded event
        /// </summary>
        void Trash_Unloaded(object sender, RoutedEventArgs e)
        {
            SetHandles(false);
        }

        /// <summary>
        /// trash_loaded event
        /// </summary>
        void Trash_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeControls();
        }

        /// <summary>
        /// Update The Time Duration Text Every 30 Minutes
        /// </summary>
        private void dt_Tick(object sender, EventArgs e)
        {
            // Both checks are needed: IsVisible is false when an ancestor is hidden, while
            // IsTrashOpen reflects the state set by OpenTrash and CloseTrash.
            if (IsVisible && IsTrashOpen)
            {
                UpdateNotesAge();
            }
        }

        /// <summary>
        /// Handle Click Of No Button Of Close Error Message
        /// </summary>
        public void uc_ErrorControl_No_Clicked()
        {
            // Hides the dialog without touching the selection, so the same items stay selected
            // afterwards.
            uc_ErrorControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handle Click Of Yes Button Of Close Error Message
        /// </summary>
        private void uc_ErrorControl_Yes_Clicked()
        {
            // The delete runs before the dialog is hidden; whatever is selected at this moment is
            // removed for good.
            RemoveSelectedNotes();
            uc_ErrorControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handles Click Of Done Button
        /// </summary>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            CloseTrash();
        }

        /// <summary>
        /// Handles Click Of DeSelect Button
        /// </summary>
        private void btnDeselectAll_Click(object sender, RoutedEventArgs e)
        {
            SelectAllNotes(false);
        }

        /// <summary>
        /// Handles Click Of Select All Button
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            SelectAllNotes(true);
        }

        /// <summary>
        /// Handles Click Of Delete Button
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            uc_ErrorControl.Visibility = Visibility.Visible;
            // Shows the confirmation dialog with the message text from resource
            // ERR_DeleteFromTrashBin; nothing is deleted until its Yes button is clicked.
            uc_ErrorControl.Open(this.FindResource("ERR_DeleteFromTrashBin").ToString(), string.Empty, this, false, true, true);
            // Keyboard focus starts on the No button of the dialog.
            uc_ErrorControl.SetFocusToNoButton();
        }

        /// <summary>
        /// Handle Click Of Restore Selected Buttons
        /// </summary>
        private void btnRestoreSelected_Click(object sender, RoutedEventArgs e)
        {
            RestoreSelectedNotes();
        }

        /// <summary>
        /// Handle Selection Changed Event
        /// </summary>
        private void lbTrash_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes from clicks and from SelectAllNotes arrive here, keeping the
            // button states in step with the selection.
            SetButtons();
        }

        /// <summary>
        /// Marking the feedback handled stops WPF from shifting the whole window when a touch pan
        /// reaches the end of the list.
        /// </summary>
        private void lbTrash_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
        #endregion
        
        #region Methods

        /// <summary>
        /// Update Notes Duration on listbox displayed in trash UI
        /// </summary>
        private void UpdateNotesAge()
        {
            try
            {
                // Queued on the dispatcher at Normal priority, so the labels refresh after the
                // caller returns, for example after OpenTrash has finished its own steps.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
                {
                    if (lbTrash != null)
                    {
                        // Each entry is cast to ListBoxItem, which holds because every add path in
                        // this control wraps its content that way.
                        for (int i = 0; i < lbTrash.Items.Count; i++)
                        {
                            SetItemDurationText((ListBoxItem)lbTrash.Items[i]);
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Initialize Controls In Trash Control Template
        /// Adds event Handlers
        /// </summary>
        private void InitializeControls()
        {
            try
            {
                objNoteClass = new NoteClass();
                objListClass = new ToDoListClass();
                // Each part is looked up by name in this control's template; a missing name yields
                // null through as, and SetHandles then stops at the first null part and logs the
                // exception.
                lbTrash = Template.FindName("lbTrash", this) as ListBox;
                btnDone = Template.FindName("btnDone", this) as Button;
                btnSelectAll = Template.FindName("btnSelectAll", this) as Button;
                btnDeselectAll = Template.FindName("btnDeselectAll", this) as Button;
                btnDelete = Template.FindName("btnDeleteSelected", this) as Button;
                btnRestoreSelected = Template.FindName("btnRestoreSelected", this) as Button;
                btnDeleteSelected = Template.FindName("btnDeleteSelected", this) as Button;
                uc_ErrorControl = Template.FindName("uc_ErrorControl", this) as ErrorMessage;
                grdControlContainer = Template.FindName("grdControlContainer", this) as Grid;
                // Handlers are attached before the first load is queued, so clicks and button
                // updates work as soon as items arrive.
                SetHandles(true);
                // The null guard keeps a single timer and a single Tick subscription even though
                // Loaded can run many times.
                if (dt == null)
                {
                    dt = new DispatcherTimer();
                    dt.Interval = new TimeSpan(0, 30, 0);
                    dt.Tick += new EventHandler(dt_Tick);
                }
                if (lbTrash != null)
                {
                    // Only an empty list triggers a load, so re-entering the tree keeps the
                    // existing entries rather than reading them again.
                    if (lbTrash.Items.Count == 0)
                    {
                        // Background priority lets the UI render before the database read and the
                        // bitmap rendering run.
                        Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(GetTrashObjects));
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Set Event Handles Of Trash Controls
        /// </summary>
        /// <param name="ToSet"></param>
        private void SetHandles(bool ToSet)
        {
            try
            {
                if (ToSet)
                {
                    // These subscriptions pair one for one with the removals in the else branch.
                    btnDone.Click += new RoutedEventHandler(btnDone_Click);
                    btnSelectAll.Click += new RoutedEventHandler(btnSelectAll_Click);
                    btnDeselectAll.Click += new RoutedEventHandler(btnDeselectAll_Click);
                    btnDeleteSelected.Click += new RoutedEventHandler(btnDelete_Click);
                    btnRestoreSelected.Click += new RoutedEventHandler(btnRestoreSelected_Click);
                    lbTrash.SelectionChanged += new SelectionChangedEventHandler(lbTrash_SelectionChanged);
                    lbTrash.ManipulationBoundaryFeedback +=new EventHandler<System.Windows.Input.ManipulationBoundaryFeedbackEventArgs>(lbTrash_ManipulationBoundaryFeedback);
                    uc_ErrorControl.Yes_Clicked += new ErrorMessage.YesClicked(uc_ErrorControl_Yes_Clicked);
                    uc_ErrorControl.No_Clicked += new ErrorMessage.NoClicked(uc_ErrorControl_No_Clicked);

                }
                else
                {
                    // Removing with a new delegate instance works because delegates compare equal
                    // when their target and method match.
                    btnDone.Click -= new RoutedEventHandler(btnDone_Click);
                    btnSelectAll.Click -= new RoutedEventHandler(btnSelectAll_Click);
                    btnDeselectAll.Click -= new RoutedEventHandler(btnDeselectAll_Click);
                    btnDeleteSelected.Click -= new RoutedEventHandler(btnDelete_Click);
                    btnRestoreSelected.Click -= new RoutedEventHandler(btnRestoreSelected_Click);
                    lbTrash.SelectionChanged -= new SelectionChangedEventHandler(lbTrash_SelectionChanged);
                    lbTrash.ManipulationBoundaryFeedback -= new EventHandler<System.Windows.Input.ManipulationBoundaryFeedbackEventArgs>(lbTrash_ManipulationBoundaryFeedback);
                    uc_ErrorControl.Yes_Clicked -= new ErrorMessage.YesClicked(uc_ErrorControl_Yes_Clicked);
                    uc_ErrorControl.No_Clicked -= new ErrorMessage.NoClicked(uc_ErrorControl_No_Clicked);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Returns True If Trash Bin has Items Else Return False
        /// </summary>
        public bool HasItems()
        {
            try
            {
                // Before Loaded lbTrash is null, which counts as empty.
                if (lbTrash != null)
                {
                    if (lbTrash.Items != null)
                    {
                        if (lbTrash.Items.Count > 0)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Get Trashed InkNotes And Lists From Db And Load In LB Trash
        /// </summary>
        public void GetTrashObjects()
        {
            try
            {
                TrashItem trashItem;
                // Notes are read first, then lists; the final order comes from the sort below, not
                // from this sequence.
                List<NoteObject> lstTrashedNotes = objNoteClass.GetAllTrashNotes();
                // Cleared so that a repeated call rebuilds the list instead of appending
                // duplicates.
                lstTrashItems.Clear();
                for (int i = 0; i < lstTrashedNotes.Count; i++)
                {
                    // Each trashed note goes through a temporary InkNote only to obtain its image
                    // and duration text; the list box holds the ControlStructure built from it,
                    // not the InkNote.
                    InkNote inkNote = new InkNote();
                    inkNote.GetInkNoteFromNoteObject(lstTrashedNotes[i]);
                    inkNote.TransformInk(ref inkNote);
                    inkNote.InkNoteState = InkNote.NoteState.LoadedOnCorkBoard;
                    inkNote.UpdateLayout();
                    ControlStructure trashNoteControl = new ControlStructure();
                    trashNoteControl.ObjectInstance = (inkNote.Note);
                    trashNoteControl.CreatedDurationText = inkNote.NoteCreatedDurationText;
                    trashNoteControl.IsTrashed = true;
                    trashNoteControl.ID = inkNote.Note.NoteID;
                    trashNoteControl.ControlImageSource = inkNote.NoteStrokeImage;
                    trashNoteControl.IsSmartLetExists = inkNote.IsSmartLetExists;
                    // When no stored stroke image exists, one is rendered now from the InkNote
                    // scaled to 0.3 and kept on both the InkNote and the trash control.
                    if (inkNote.NoteStrokeImage == null)
                    {
                        if (inkNote.Note.NoteState == NoteObject.NoteType.InkNote)
                        {
                            // This margin is applied only to ink-type notes, shifting the visual
                            // before it is captured.
                            inkNote.Margin = new Thickness(-185, -50, -20, -15);
                        }
                        inkNote.TransformInk(0.0, 0.3, 0.3);
                        inkNote.UpdateLayout();
                        trashNoteControl.ControlImageSource = inkNote.NoteStrokeImage = BelreRio.CommonControls.Common.GetBitMapFromVisual(inkNote);
                    }
                    trashNoteControl.TransformInk();
                    trashNoteControl.RenderTransformOrigin = new System.Windows.Point(0, 0);
                    trashItem = new TrashItem();
                    trashItem.TrashObject = trashNoteControl;
                    trashItem.ItemUpdatedDate = inkNote.Note.NoteUpdatedDate;
                    lstTrashItems.Add(trashItem);
                }
                // A null result here is checked and simply adds no lists.
                List<ToDoListObject> lstTrashedList = objListClass.GetTrashedLists();
                if (lstTrashedList != null)
                {
                    for (int i = 0; i < lstTrashedList.Count; i++)
                    {
                        ToDoList todolist = new ToDoList();
                        todolist.GetToDoListFromListObject(lstTrashedList[i], ToDoList.DisplayItemCount);
                        todolist.RenderTransformOrigin = new System.Windows.Point(0, 0);
                        todolist.UpdateLayout();
                        ControlStructure trashListControl = new ControlStructure();
                        trashListControl.ObjectInstance = (todolist.ListObject);
                        trashListControl.CreatedDurationText = todolist.ListCreatedDurationText;
                        trashListControl.IsTrashed = true;
                        trashListControl.ID = todolist.ListObject.Id;

                        trashListControl.ControlImageSource = todolist.ListImage;
                        trashListControl.IsToDoList = true;
                        trashListControl.IsSmartLetExists = todolist.ListObject.IsSmartLetExists;
                        if (todolist.ListImage == null)
                        {
                            trashListControl.ControlImageSource = todolist.ListImage = todolist.ListObject.ListImage = todolist.GetImage(true);
                        }
                        trashListControl.TransformInk();
                        trashListControl.RenderTransformOrigin = new System.Windows.Point(0, 0);
                        trashListControl.UpdateLayout();
                        trashItem = new TrashItem();
                        trashItem.TrashObject = trashListControl;
                        trashItem.ItemUpdatedDate = todolist.ListObject.ListUpdatedDate;
                        lstTrashItems.Add(trashItem);
                    }
                }
                // Ascending by updated date, oldest first: an item updated at 09:00 is placed
                // before one updated at 10:00. List.Sort is not stable, so items with equal dates
                // may come out in either order.
                lstTrashItems.Sort((item1, item2) =>
                   DateTime.Compare(item1.ItemUpdatedDate, item2.ItemUpdatedDate));
                if (lbTrash != null)
                {
                    // The list box is cleared so its contents match lstTrashItems exactly.
                    lbTrash.Items.Clear();
                }
                foreach (TrashItem item in lstTrashItems)
                {
                    ListBoxItem lbItem = new ListBoxItem();
                    lbItem.Content = item.TrashObject;
                    lbTrash.Items.Add(lbItem);
                    // Layout is forced for each new item so its template exists before
                    // SetItemDurationText looks up the age label.
                    lbTrash.UpdateLayout();
                    SetItemDurationText(lbItem);
                    if (lbItem.Content is InkNote)
                    {
                        ((InkNote)lbItem.Content).IsStrokeImageDisplayed = true;
                    }
                }
                // The age timer starts only after the load has run, so ticks never happen before
                // there are entries to refresh.
                dt.Start();
                if (GetTrashImage != null)
                {
                    GetTrashImage();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Deletes Selected Notes From Db, Refresh List
        /// </summary>
        private void RemoveSelectedNotes()
        {
            try
            {
                // The count is taken up front because each removal shrinks SelectedItems.
                int selectedCount = lbTrash.SelectedItems.Count;
                TrashItem trashItem = new TrashItem();
                // Removing an item from Items also drops it from SelectedItems, so the next
                // selected item is always at index 0; the i-- and selectedCount-- pair keeps i at
                // 0 and counts down. With three selected: i=0 and count 3, then i=0 and count 2,
                // then i=0 and count 1, then count 0 ends the loop.
                for (int i = 0; i < selectedCount; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbTrash.SelectedItems[i];

                    if (item.Content is ControlStructure)
                    {
                        var inkNote = (ControlStructure)item.Content;
                        // The matching data entry is found by reference to the same
                        // ControlStructure the list box shows.
                        trashItem = lstTrashItems.Find(item1 =>
                          item1.TrashObject == inkNote);//Get Corresponding Item For Removing From List
                        if (inkNote.ObjectInstance is NoteObject)
                        {
                            // For notes, the video, image and voice file names are passed together
                            // with the note ID.
                            objNoteClass.DeletedNote(((NoteObject)inkNote.ObjectInstance).VideoFileName,
                                ((NoteObject)inkNote.ObjectInstance).ImageFileName,
                                ((NoteObject)inkNote.ObjectInstance).VoiceFileName,
                                ((NoteObject)inkNote.ObjectInstance).NoteID);
                        }
                        else
                        {
                            // Any entry whose object is not a NoteObject is treated as a to-do
                            // list.
                            objListClass.DeleteList((ToDoListObject)inkNote.ObjectInstance);
                        }
                    }
                    if (trashItem != null)
                    {
                        lstTrashItems.Remove(trashItem);
                    }
                    // The list box item is removed whether or not a matching lstTrashItems entry
                    // was found.
                    lbTrash.Items.Remove(item);//Remove From Trash List
                    i--;
                    selectedCount--;
                }
                // Raised once after the whole batch, not once per item.
                if (GetTrashImage != null)
                {
                    GetTrashImage();
                }
                SetButtons();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Close Trash UI
        /// </summary>
        public void CloseTrash()
        {
            try
            {
                // The control is hidden first; the close storyboard then runs against
                // grdControlContainer.
                Visibility = Visibility.Hidden;
                Storyboard storyBoard = (Storyboard)FindResource("OnCloseWindowClick");
                // Passing true makes the storyboard controllable, so it can later be paused or
                // stopped through the same container.
                storyBoard.Begin(grdControlContainer, true);
                // Clearing the flag stops dt_Tick from refreshing labels while the trash is
                // closed.
                _isTrashOpen = false;
                if (onTrashClosed != null)
                {
                    onTrashClosed();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        
        /// <summary>
        /// Open Trash UI
        /// </summary>
        public void OpenTrash()
        {
            try
            {
                // Made visible before the open storyboard begins so its animation can be seen.
                Visibility = Visibility.Visible;
                Storyboard storyBoard = (Storyboard)FindResource("OnOpenWindowClick");
                storyBoard.Begin(grdControlContainer, true);
                // Buttons and ages are refreshed on each open because the selection and the
                // elapsed time may have changed while closed.
                SetButtons();
                UpdateNotesAge();
                // Set last, so if an earlier step throws, the flag stays false and the exception
                // is only logged.
                _isTrashOpen = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Set Buttons State For Trash UI
        /// </summary>
        private void SetButtons()
        {
            try
            {
                // Everything is enabled first and then disabled by rule: an empty bin disables all
                // four; with items but nothing selected only Select All stays on; with every item
                // selected Select All turns off. Example: 4 items with 4 selected leaves Delete,
                // Restore and Deselect on and Select All off; 4 items with 0 selected leaves only
                // Select All on.
                btnSelectAll.IsEnabled = true;
                btnDeleteSelected.IsEnabled = true;
                btnDeselectAll.IsEnabled = true;
                btnRestoreSelected.IsEnabled = true;
                if (lbTrash.Items.Count == 0)
                {
                    btnSelectAll.IsEnabled = false;
                    btnDeleteSelected.IsEnabled = false;
                    btnDeselectAll.IsEnabled = false;
                    btnRestoreSelected.IsEnabled = false;
                }
                else
                {
                    if (lbTrash.SelectedItems.Count == 0)
                    {
                        btnDeleteSelected.IsEnabled = false;
                        btnRestoreSelected.IsEnabled = false;
                        btnDeselectAll.IsEnabled = false;
                    }
                    if (lbTrash.SelectedItems.Count == lbTrash.Items.Count)
                    {
                        btnSelectAll.IsEnabled = false;
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Restore Selected Notes From Trash Bin To Corkboard
        /// By Changing States
        /// </summary>
        private void RestoreSelectedNotes()
        {
            try
            {
                // Same index 0 scheme as RemoveSelectedNotes: each pass handles SelectedItems[0],
                // and the two counters step down together until none are left.
                int selectedCount = lbTrash.SelectedItems.Count;
                TrashItem trashItem = new TrashItem();
                for (int i = 0; i < selectedCount; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbTrash.SelectedItems[i];

                    if (item.Content is ControlStructure)
                    {
                        var inkNote = (ControlStructure)item.Content;
                        trashItem = lstTrashItems.Find(item1 =>
                           item1.TrashObject == inkNote);
                        // The data entry is removed first, then the database trash flag is
                        // cleared, then the list box item is removed.
                        if (trashItem != null)
                        {
                            lstTrashItems.Remove(trashItem);
                        }
                        if (inkNote.ObjectInstance is NoteObject)
                        {
                            // Only the trash flag changes in the database; the record itself
                            // stays.
                            objNoteClass.ChangeNoteTrashState(((NoteObject)inkNote.ObjectInstance)
                                , false);
                        }
                        else
                        {
                            objListClass.ChangeListTrashState(((ToDoListObject)inkNote.ObjectInstance)
                               , false);
                        }
                        lbTrash.Items.Remove(item);
                        // Without a corkboard subscriber the item still leaves the trash and its
                        // database flag is cleared, but no control is built.
                        if (RefreshCorkboard != null)
                        {
                            // A new ControlStructure is built for the corkboard while the trash's
                            // own control is dropped; the underlying object and image are shared
                            // by reference.
                            ControlStructure restoredNoteControl = new ControlStructure();
                            if (inkNote.ObjectInstance is NoteObject)
                            {
                                NoteObject note = (NoteObject)inkNote.ObjectInstance;
                                note.IsTrashed = false;
                                //Get Random Position
                                double x = 0, y = 0;
                                // Each restored object gets a fresh random corkboard position
                                // written onto it before it is handed on.
                                CommonDataFunctions.GetRandomPosition(out x, out y);
                                note.PositionX = x;
                                note.PositionY = y;
                                //End
                                restoredNoteControl.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(note);
                            }
                            else
                            {
                                ToDoListObject list = (ToDoListObject)inkNote.ObjectInstance;
                                list.IsTrashed = false;
                                //Get Random Position
                                double x = 0, y = 0;
                                CommonDataFunctions.GetRandomPosition(out x, out y);
                                list.PositionX = x;
                                list.PositionY = y;
                                //End
                                restoredNoteControl.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(list);
                                restoredNoteControl.IsToDoList = true;
                            }
                            restoredNoteControl.ObjectInstance = (inkNote.ObjectInstance);
                            restoredNoteControl.ControlImageSource = (inkNote.ControlImageSource);
                            restoredNoteControl.ID = (inkNote.ID);
                            restoredNoteControl.IsTrashed = false;
                            restoredNoteControl.IsSmartLetExists = inkNote.IsSmartLetExists;
                            // Raised inside the loop, so the corkboard receives the restored items
                            // one at a time.
                            RefreshCorkboard(restoredNoteControl);
                        }

                    }
                    i--;
                    selectedCount--;
                }
                if (GetTrashImage != null)
                {
                    GetTrashImage();
                }
                // Raised once after all selected items have been processed, after GetTrashImage.
                if (RestoringTrashItemsDone != null)
                {
                    RestoringTrashItemsDone();
                }
                SetButtons();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
      
        //Changing Note smartlet existance
        public void ChangeSmartletAfterRemovalSelectedNotes(int ID, bool IsToDoList)
        {
            try
            {
                // Linear search for the first entry of the given kind with this ID; IsToDoList is
                // compared as well, so a note and a list sharing an ID number are told apart.
                int TotalCount = lbTrash.Items.Count;
                TrashItem trashItem = new TrashItem();
                for (int i = 0; i < TotalCount; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbTrash.Items[i];
                    if (item.Content is ControlStructure)
                    {
                        var inkNote = (ControlStructure)item.Content;
                        if (inkNote.ID == ID && inkNote.IsToDoList ==IsToDoList)
                        {
                            // Only the trash control's flag is cleared, not the stored object, and
                            // the method returns after the first match.
                            inkNote.IsSmartLetExists = false;
                            inkNote.UpdateLayout();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        //Restore Trash item by passing NoteObject
        public void RestoreSelectedNoteForSmartLet(Object obj)
        {
            try
            {            
                // The argument must be a NoteObject; anything else throws InvalidCastException,
                // which the catch logs, and nothing changes.
                NoteObject NoteObj = (NoteObject)obj;
                int TotalCount = lbTrash.Items.Count;
                bool IsSelected = false;
                TrashItem trashItem = new TrashItem();
                // Scans the entries comparing NoteID with the given note; the match goes through
                // the same steps as RestoreSelectedNotes but is found by ID instead of by
                // selection.
                for (int i = 0; i < TotalCount; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbTrash.Items[i];
                    if (item.Content is ControlStructure)
                    {
                        var inkNote = (ControlStructure)item.Content;
                        trashItem = lstTrashItems.Find(item1 =>
                        item1.TrashObject == inkNote);
                        if (inkNote.ObjectInstance is NoteObject)
                        {
                            // Matching is by NoteID only; what reaches the corkboard is the trash
                            // entry's own object, not the passed one.
                            if ((((NoteObject)inkNote.ObjectInstance).NoteID == NoteObj.NoteID))
                            {
                                objNoteClass.ChangeNoteTrashState(((NoteObject)inkNote.ObjectInstance)
                                    , false);
                                IsSelected = true;
                            }
                        }
                        if (trashItem != null && IsSelected)
                        {
                            lstTrashItems.Remove(trashItem);
                        }
                        if (IsSelected)
                        {
                            lbTrash.Items.Remove(item);
                        }
                        if ((RefreshCorkboard != null) && IsSelected)
                        {
                            ControlStructure restoredNoteControl = new ControlStructure();
                            if (inkNote.ObjectInstance is NoteObject)
                            {
                                NoteObject note = (NoteObject)inkNote.ObjectInstance;
                                // Unlike the regular restore, the object and the new control both
                                // get IsSmartLetExists set to true.
                                note.IsSmartLetExists = true;
                                note.IsTrashed = false;
                                //Get Random Position
                                double x = 0, y = 0;
                                CommonDataFunctions.GetRandomPosition(out x, out y);
                                note.PositionX = x;
                                note.PositionY = y;
                                //End
                                restoredNoteControl.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(note);
                            }
                            else
                            {
                                ToDoListObject list = (ToDoListObject)inkNote.ObjectInstance;
                                list.IsSmartLetExists = true;
                                list.IsTrashed = false;
                                //Get Random Position
                                double x = 0, y = 0;
                                CommonDataFunctions.GetRandomPosition(out x, out y);
                                list.PositionX = x;
                                list.PositionY = y;
                                //End
                                restoredNoteControl.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(list);
                                restoredNoteControl.IsToDoList = true;
                            }
                            restoredNoteControl.ObjectInstance = (inkNote.ObjectInstance);
                            restoredNoteControl.ControlImageSource = (inkNote.ControlImageSource);
                            restoredNoteControl.ID = (inkNote.ID);
                            restoredNoteControl.IsTrashed = false;
                            restoredNoteControl.IsSmartLetExists = true;
                            RefreshCorkboard(restoredNoteControl);
                            // The search ends after the matched entry has been handed to the
                            // corkboard.
                            break;
                        }
                    }
                }
                if (GetTrashImage != null)
                {
                    GetTrashImage();
                }
                if (RestoringTrashItemsDone != null)
                {
                    RestoringTrashItemsDone();
                }
                SetButtons();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        //Restore Trash item by passing ToDoListObject
        public void RestoreSelectedListForSmartLet(Object obj)
        {
            try
            {            
                ToDoListObject ListObj = (ToDoListObject)obj;
                int TotalCount = lbTrash.Items.Count;
                bool IsSelected = false;
                TrashItem trashItem = new TrashItem();
                for (int i = 0; i < TotalCount; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbTrash.Items[i];
                    if (item.Content is ControlStructure)
                    {
                        var inkNote = (ControlStructure)item.Content;
                        trashItem = lstTrashItems.Find(item1 =>
                        item1.TrashObject == inkNote);
                        if (inkNote.ObjectInstance is ToDoListObject)
                        {
                            if ((((ToDoListObject)inkNote.ObjectInstance).Id == ListObj.Id))
                            {
                                objListClass.ChangeListTrashState(((ToDoListObject)inkNote.ObjectInstance)
                                    , false);
                                IsSelected = true;
                            }
                        }
                        if (trashItem != null && IsSelected)
                        {
                            lstTrashItems.Remove(trashItem);
                        }
                        if (IsSelected)
                        {
                            lbTrash.Items.Remove(item);
                        }
                        if ((RefreshCorkboard != null) && IsSelected)
                        {
                            ControlStructure restoredNoteControl = new ControlStructure();
                            if (inkNote.ObjectInstance is NoteObject)
                            {
                                NoteObject note = (NoteObject)inkNote.ObjectInstance;
                                note.IsTrashed = false;
                                //Get Random Position
                                double x = 0, y = 0;
                                CommonDataFunctions.GetRandomPosition(out x, out y);
                                note.PositionX = x;
                                note.PositionY = y;
                                //End
                                restoredNoteControl.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(note);
                            }
                            else
                            {
                                ToDoListObject list = (ToDoListObject)inkNote.ObjectInstance;
                                list.IsTrashed = false;
                                //Get Random Position
                                double x = 0, y = 0;
                                CommonDataFunctions.GetRandomPosition(out x, out y);
                                list.PositionX = x;
                                list.PositionY = y;
                                //End
                                restoredNoteControl.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(list);
                                restoredNoteControl.IsToDoList = true;
                            }
                            restoredNoteControl.ObjectInstance = (inkNote.ObjectInstance);
                            restoredNoteControl.ControlImageSource = (inkNote.ControlImageSource);
                            restoredNoteControl.ID = (inkNote.ID);
                            restoredNoteControl.IsTrashed = false;
                            // Unlike the note variant, IsSmartLetExists is not assigned on the new
                            // control or the list object here.
                            RefreshCorkboard(restoredNoteControl);
                            break;
                        }
                    }
                }
                if (GetTrashImage != null)
                {
                    GetTrashImage();
                }
                if (RestoringTrashItemsDone != null)
                {
                    RestoringTrashItemsDone();
                }
                SetButtons();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Select All Notes In Trash UI
        /// </summary>
        /// <param name="Selected"></param>
        private void SelectAllNotes(bool Selected)
        {
            try
            {
                // Setting IsSelected on each item updates the list box selection, and its
                // SelectionChanged handler then refreshes the buttons.
                foreach (ListBoxItem item in lbTrash.Items)
                {
                    item.IsSelected = Selected;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Update The Duration Text Set On Item
        /// </summary>
        /// <param name="lbItem"></param>
        private void SetItemDurationText(ListBoxItem lbItem)
        {
            try
            {
                // Layout is forced so the item's template is applied before FindName looks up the
                // label.
                lbItem.UpdateLayout();
                Label lblTrashBinDuration = lbItem.Template.FindName("lblTrashBinDuration", lbItem) as Label;
                // If the item template has no label of that name, nothing changes.
                if (lblTrashBinDuration != null)
                {
                    if (lbItem.Content is ControlStructure)
                    {
                        // The trash uses GetObjectCreatedDuration, while the restore paths use
                        // GetObjectCreatedDurationOnCorkboard for the corkboard text.
                        lblTrashBinDuration.Content = DAL.Common.CommonDataFunctions.GetObjectCreatedDuration(((ControlStructure)lbItem.Content).ObjectInstance);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Used To Add Back Note To Trash
        /// </summary>
        /// <param name="CorkboardObject"></param>
        public void AddToTrash(object CorkboardObject, bool IsCreateMagnet)
        {
            try
            {
                // Anything other than a ControlStructure is ignored.
                if (CorkboardObject is ControlStructure)
                {
                    ControlStructure NoteControl = (ControlStructure)CorkboardObject;
                    // The transform origin and ink transform are set the same way GetTrashObjects
                    // sets up loaded entries, and the corkboard selection is cleared.
                    NoteControl.RenderTransformOrigin = new System.Windows.Point(0, 0);
                    NoteControl.TransformInk();
                    NoteControl.IsSelectedOnCorkboard = false;
                    // When requested, the template's magnet label is collapsed; a template without
                    // that label is left as it is.
                    if (IsCreateMagnet)
                    {
                        Label magnet = NoteControl.Template.FindName("CreateCanvasMagnet", NoteControl) as Label;
                        if (magnet != null)
                        {
                            magnet.Visibility = Visibility.Collapsed;
                        }
                    }
                    TrashItem trashItem = new TrashItem();
                    trashItem.TrashObject = NoteControl;
                    if (NoteControl != null)
                    {
                        if (NoteControl.ObjectInstance is NoteObject)
                        {
                            NoteObject noteObj = (NoteObject)NoteControl.ObjectInstance;
                            // The updated date is stamped with the current time before saving, so
                            // the item sorts as the newest when the trash is next loaded.
                            noteObj.NoteUpdatedDate = DateTime.Now;
                            objNoteClass.ChangeNoteTrashState(noteObj, true);
                            trashItem.ItemUpdatedDate = noteObj.NoteUpdatedDate;
                        }
                        else
                        {
                            ToDoListObject toDoListObj = (ToDoListObject)NoteControl.ObjectInstance;
                            toDoListObj.ListUpdatedDate = DateTime.Now;
                            objListClass.ChangeListTrashState(toDoListObj, true);
                            trashItem.ItemUpdatedDate = toDoListObj.ListUpdatedDate;
                        }
                        // Appended at the end of both collections, which matches the oldest-first
                        // order of GetTrashObjects since its date is the current time.
                        lstTrashItems.Add(trashItem);
                        ListBoxItem lbItem = new ListBoxItem();
                        lbItem.Content = trashItem.TrashObject;
                        lbTrash.Items.Add(lbItem);
                        lbTrash.UpdateLayout();
                        SetItemDurationText(lbItem);
                        // Refreshing the buttons here turns Select All on once the first item
                        // arrives in an empty bin.
                        SetButtons();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }


        /// <summary>
        /// Updates The Trash Icons When An Icon Is Dropped
        /// </summary>
        /// <param name="ID">The NoteObject ID</param>
        public void UpdateTrash(int ID)
        {
            try
            {
                NoteObject note = null;
                // Every entry is checked; the loop does not stop at the first match.
                for (int i = 0; i < lbTrash.Items.Count; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbTrash.Items[i];
                    if (item.Content is ControlStructure)
                    {
                        var ctrlStruct = (ControlStructure)item.Content;
                        // Every note entry whose ID matches is re-rendered; lists with the same
                        // ID are skipped.
                        if (ctrlStruct.ID == ID && ctrlStruct.ObjectInstance is NoteObject)
                        {
                            note = ctrlStruct.ObjectInstance as NoteObject;
                            // A fresh InkNote is built from the stored note, with the default
                            // stationery as its background and the Active state.
                            InkNote inkNote = new InkNote(note);
                            inkNote.BGImage = CommonDataFunctions.GetImageSource(CommonDataFunctions.DefaultStationary);
                            inkNote.InkNoteState = InkNote.NoteState.Active;
                            // Measured and arranged at a fixed 598 by 598 size so the off-screen
                            // note has a layout before it is scaled by 0.444 and captured.
                            Size size = new Size(598, 598);
                            inkNote.Measure(size);
                            inkNote.Arrange(new Rect(size));
                            inkNote.UpdateLayout();
                            inkNote.TransformInk(0.0, 0.444, 0.444);
                            inkNote.UpdateLayout();
                            // The capture becomes the entry's image, is saved through
                            // UpdateStationary, and is copied onto the note along with the default
                            // background, so the object in memory matches what was stored.
                            ctrlStruct.ControlImageSource = BelreRio.CommonControls.Common.GetBitMapFromVisual(inkNote);
                            ctrlStruct.TransformInk();
                            ctrlStruct.UpdateLayout();
                            objNoteClass.UpdateStationary(ID, ctrlStruct.ControlImageSource);
                            note.NoteBGColor = CommonDataFunctions.DefaultStationary;
                            note.ImageFromStroke = ctrlStruct.ControlImageSource;
                            ctrlStruct.UpdateLayout();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #endregion
    }
}
