using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Threading;
using System.Threading;
using System.Text;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using BelreRio.CommonControls;
using LorvoVan.Common;
using Windows7.DesktopIntegration;
using DirectShowLib;
using DexterLib;
using System.Runtime.InteropServices;
using hp.BRANEREX.UI.Toolkit.Controls;

namespace BelreRio.Controls
{
    public partial class FileBrowser : UserControl
    {
        /// <summary>
        /// Property to get or set the selected path
        /// </summary>
        public string CurrentMappedPath
        {
            // Returns the display path built from tree headers, such as "Desktop\Trips". It is not
            // necessarily an absolute file-system path.
            get { return strCurrentMappedPath; }
            set
            {
                // Every write also refreshes CurrentMappedParent from the new value.
                // ExpandTreeViewItem, tvwDirectory_SelectedItemChanged, LoadFileBrowser and both
                // breadcrumb builders all write here, so the parent always tracks the latest of
                // them.
                strCurrentMappedPath = value;
                // GetParentDirectoryPath returns an empty string for a null or empty value, for a
                // value with no parent, and when Directory.GetParent throws.
                CurrentMappedParent = GetParentDirectoryPath(value);
            }
        }

        /// <summary>
        /// Property to get or set the parent directory
        /// </summary>
        public string CurrentMappedParent
        {
            // Plain accessor. It is also recomputed from the setters of both CurrentMappedPath and
            // CurrentPath.
            get { return strCurrentMappedParent; }
            set { strCurrentMappedParent = value; }
        }

        /// <summary>
        /// Property to get or set the current path parent
        /// </summary>
        public string CurrentPathParent
        {
            // Written only through its own setter; AddSelectedNodeToCurrentPath(string) copies
            // CurrentMappedParent into it.
            get { return strCurrentPathParent; }
            set { strCurrentPathParent = value; }
        }

        /// <summary>
        /// Property to get or set the current path
        /// </summary>
        public string CurrentPath
        {
            // Read-only view of strCurrentPath. The string overload of
            // AddSelectedNodeToCurrentPath fills it from CurrentMappedPath.
            get { return strCurrentPath; }
            set
            {
                // Stores the path without checking it; empty and null are both accepted.
                strCurrentPath = value;
                // This setter writes CurrentMappedParent, not CurrentPathParent. Setting either
                // path property therefore overwrites the same parent field.
                CurrentMappedParent = GetParentDirectoryPath(value);
            }
        }

        /// <summary>
        /// Backing field of CurrentPath; it starts empty, so the getter never returns null before
        /// the first assignment.
        /// </summary>
        private string strCurrentPath = string.Empty;
        /// <summary>
        /// Backing field of CurrentPathParent.
        /// </summary>
        private string strCurrentPathParent = string.Empty;
        /// <summary>
        /// Backing field of CurrentMappedPath. HandleDone, Cancel and ShowCurrentPath all read it.
        /// </summary>
        private string strCurrentMappedPath = string.Empty;
        /// <summary>
        /// Backing field of CurrentMappedParent, kept in step by both path setters.
        /// </summary>
        private string strCurrentMappedParent = string.Empty;

        // Added for drag scroll
        private string strSavedPath = string.Empty;
        /// <summary>
        /// Latest pointer X inside scvTvwDirectory during a drag, set in
        /// scvTvwDirectory_PreviewMouseMove.
        /// </summary>
        private double currentX = 0;
        /// <summary>
        /// Latest pointer Y inside scvTvwDirectory during a drag.
        /// </summary>
        private double currentY = 0;
        /// <summary>
        /// Pointer X at the last horizontal scroll step. It only moves forward after a step of more
        /// than 5 pixels, so small moves accumulate.
        /// </summary>
        private double previousX = 0;
        /// <summary>
        /// Pointer Y at the last vertical scroll step. It follows the same more-than-5-pixel rule
        /// as previousX.
        /// </summary>
        private double previousY = 0;

        /// <summary>
        /// Separator used to join and split the mapped paths. Library and drive code also
        /// hard-codes a backslash in places.
        /// </summary>
        char DirectorySepratorChracter = Path.DirectorySeparatorChar;
        /// <summary>
        /// Set to true only by RemoveNewlyAddedNode after it removes an item from its parent.
        /// </summary>
        bool IsFolderNameMaxLengthExceeded = false;

        /// <summary>
        /// Path handed to LoadFileBrowser. It is read later on the worker thread by
        /// BackgroundWorkerInstance_DoWork, so it must be assigned before RunWorkerAsync.
        /// </summary>
        private string strInitialPath = string.Empty;

        // Handle the Loader
        Loader loader = Loader.getpreloaderinstance();
        /// <summary>
        /// True while a background worker runs with the loader showing. While it is set,
        /// tvwDirectory_LostKeyboardFocus pulls focus back to the tree, and ExpandTreeViewItem
        /// defers loading through the dispatcher.
        /// </summary>
        bool IsLoaderAnimationOn = false;

        /// <summary>
        /// Static, so it is shared by every FileBrowser instance. It stops Loader_onShowPreloader
        /// from adding the single loader element a second time; only Loader_onHidePreloader and
        /// LoadFileBrowser clear it.
        /// </summary>
        private static bool IsloderOn = false;

        /// <summary>
        /// Path to select once the initial tree is bound. CallGetDetailsForTreeViewThread sets it
        /// and BackgroundWorkerInstance_RunWorkerCompleted consumes it.
        /// </summary>
        string strSelectionPath = string.Empty;
        /// <summary>
        /// Current extension filter. When it equals the FB_ext_All resource string, every supported
        /// extension for the mode passes; otherwise it holds an extension or a two-part list.
        /// </summary>
        string LoadedFileExtension = string.Empty;
        /// <summary>
        /// Cleared by LoadFileBrowser and ExpandTreeViewItem; no other use appears here.
        /// </summary>
        string selectedPicturePath = string.Empty;
        /// <summary>
        /// Folder whose contents are being shown. For an item whose MappedPath is "libraries" it
        /// holds that item's Tag; otherwise it is cleared, and LoadFilesForTreeView and
        /// LoadPicsForTreeView then fill it with the item's own path.
        /// </summary>
        string strExpandedPath = string.Empty;
        /// <summary>
        /// Mapped path whose files feed lbxPictures. LoadFilesForTreeView fills it and refreshes
        /// the pictures only when the item being loaded has this mapped path.
        /// </summary>
        string strTemp = string.Empty;
        /// <summary>
        /// Last folder whose files were scanned by LoadPicsForTreeView.
        /// </summary>
        string strPicPath = string.Empty;

        /// <summary>
        /// Gate for ExpandItems and tvwDirectory_SelectedItemChanged. It is reset to true at the
        /// end of each ExpandItems call and whenever the expander toggle is clicked.
        /// </summary>
        bool boolIsNotMouseUp = true;
        /// <summary>
        /// Second gate for ExpandItems and FileBrowserTreeViewItem_Expanded; it is reset to true
        /// the same way.
        /// </summary>
        bool boolIsSelected = true;
        /// <summary>
        /// Written in BindTreeView and ExpandItems.
        /// </summary>
        bool boolIsMouseUp = true;
        /// <summary>
        /// Reset to false at the end of each LoadFileBrowser call and set back to true by every
        /// extension combo change. While it is true, the next LoadFileBrowser does not reset the
        /// two mouse gates.
        /// </summary>
        bool boolIsLoaded = true;
        // Internal boolean to prevent loading the file browser twice
        bool boolHasLoaded = false;
        /// <summary>
        /// Token stamped on every queued thumbnail request. AddPicsForSelectedItem drops a request
        /// whose token no longer matches, so images queued for a folder the user has left never
        /// reach lbxPictures.
        /// </summary>
        string strThreadID = string.Empty;
        /// <summary>
        /// True from LoadFileBrowser until the first ExpandItems run: that first run expands
        /// synchronously, and later ones go through BackgroundWorkerInstance2. SelectTreeviewItem
        /// sets it to true just before expanding each matched node, so the walk loads children
        /// synchronously.
        /// </summary>
        bool boolIsLoadedFromLoadFileBrowser = true;

        #region Delegates

        /// <summary>
        /// Delegate for Closing the File Browser
        /// </summary>
        /// <param name="FilePath"></param>
        public delegate void CloseFileBrowser(string FilePath);

        /// <summary>
        /// Event fires when trying to close the file browser
        /// </summary>
        public static event CloseFileBrowser OnCloseFileBrowser;

        /// <summary>
        /// Delegate for Closing the File Browser of Video Note
        /// </summary>
        /// <param name="FilePath"></param>
        public delegate void CloseFileBrowserVideoNote(string FilePath);

        /// <summary>
        /// Event fires when trying to close the file browser videonote
        /// </summary>
        public static event CloseFileBrowserVideoNote OnCloseFileBrowserVideoNote;

        /// <summary>
        /// Delegate for Closing the File Browser of Audio Note
        /// </summary>
        /// <param name="FilePath"></param>
        public delegate void CloseFileBrowserAudioNote(string FilePath);

        /// <summary>
        /// Event fires when trying to close the file browser Audio Note
        /// </summary>
        public static event CloseFileBrowserAudioNote OnCloseFileBrowserAudioNote;

        /// <summary>
        /// Delegate  for adding a new image
        /// </summary>
        /// <param name="ImageName"></param>
        public delegate void FileAdded(string ImageName);

        /// <summary>
        /// Addes a new image.
        /// </summary>
        public static event FileAdded FileOk_Clicked;

        /// <summary>
        /// Delegate for loading the content of a tree view item
        /// </summary>
        /// <param name="currentTreeViewItem"></param>
        private delegate void LoadContent(FileBrowserTreeViewItem currentTreeViewItem);

        /// <summary>
        /// Delegate for selecting a tree view item by path
        /// </summary>
        /// <param name="Path"></param>
        private delegate void SelectTreeViewItem(string Path);

        #endregion

        /// <summary>
        /// Tree view item details prepared in the background
        /// </summary>
        private struct structTreeViewItem
        {
            /// <summary>
            /// Text shown for the node: a folder, file or library name, or a drive such as "C:".
            /// </summary>
            public string Header;
            /// <summary>
            /// Absolute path of the folder, file or .library-ms file. BindTreeView copies it into
            /// both Tag and AbsolutePath.
            /// </summary>
            public string Tag;
            /// <summary>
            /// Style applied by BindTreeView. It is only set on top-level nodes, where it is also
            /// used as the item container style.
            /// </summary>
            public Style ItemStyle;
            /// <summary>
            /// Display path made of headers joined by the separator, e.g. "Desktop\Trips".
            /// </summary>
            public string MappedPath;
            /// <summary>
            /// Never assigned in the shown code, so it stays null.
            /// </summary>
            public string ParentPath;
            /// <summary>
            /// Marks a .library-ms entry. ExpandTreeViewItem then loads it through
            /// LoadLibraryContent instead of listing a directory.
            /// </summary>
            public bool IsLibrary;
            /// <summary>
            /// Child nodes. The field is null until a loader creates the list, and AddLibraryNode
            /// leaves it null on failure, which makes GetDetailsForTreeView skip that node.
            /// </summary>
            public List<structTreeViewItem> Items;
            /// <summary>
            /// When true, BindTreeView attaches the expand, collapse, unload, focus and mouse-up
            /// handlers to the top-level control.
            /// </summary>
            public bool AttachHandlers;
            /// <summary>
            /// When true, BindTreeView attaches only the GotFocus and LostFocus handlers to the
            /// child control.
            /// </summary>
            public bool AttachSubItemHandlers;
            /// <summary>
            /// Marks a file entry rather than a folder; file entries are skipped by
            /// GenerateCurrentPathTree and by the expansion paths.
            /// </summary>
            public bool IsFile;
        }

        /// <summary>
        /// Builds the initial tree. Its DoWork blocks on an STA thread and its completion binds the
        /// result and selects strSelectionPath.
        /// </summary>
        private BackgroundWorker BackgroundWorkerInstance;
        /// <summary>
        /// Re-filters the realized tree after an audio or video extension change, then reloads the
        /// selected item.
        /// </summary>
        private BackgroundWorker BackgroundWorkerInstance1;
        /// <summary>
        /// Expands objFileBrowserTreeViewItemExpanded after the first user interaction, with the
        /// loader showing.
        /// </summary>
        private BackgroundWorker BackgroundWorkerInstance2;

        /// <summary>
        /// Result list written by GetDetailsForTreeView on its STA thread and returned as the
        /// worker result. A new list is created on every run.
        /// </summary>
        private List<structTreeViewItem> lstTreeViewItems;
        /// <summary>
        /// In first-time mode, LoadFilesForTreeView copies Common.FilePath into strTemp only once
        /// while this flag is false. SelectTreeviewItem clears it again after each walk.
        /// </summary>
        private bool IsAssigned;
        /// <summary>
        /// When true, ExpandItems and ExpandItemsOnExpand reload an item even if its path equals
        /// Common.FilePath. ExpandItemsAfterLoad sets it after a filter pass.
        /// </summary>
        bool IsSelectedNotExpanded;
        /// <summary>
        /// Item handed from ExpandItems to BackgroundWorkerInstance2. DoWork reads it when the
        /// worker starts, and the completion handler reads it again to rebuild the breadcrumb.
        /// </summary>
        FileBrowserTreeViewItem objFileBrowserTreeViewItemExpanded;

        /// <summary>
        /// Editable path box inside the template of tvwCurrenPath; it stays null if the template
        /// lacks the part.
        /// </summary>
        TextBox tbxFileLocation = null;
        /// <summary>
        /// Breadcrumb panel inside the template of tvwCurrenPath; ShowCurrentPath toggles it
        /// against tbxFileLocation.
        /// </summary>
        StackPanel spnlTreeViewHorizontal = null;
        /// <summary>
        /// Scroll viewer of the breadcrumb, scrolled to its right end so the deepest crumb stays
        /// visible.
        /// </summary>
        ScrollViewer scvCurrentPath = null;

        /// <summary>
        /// True between a mouse press and the deferred reset in UpdateTouchScrollStatus; while it
        /// is set, pointer moves scroll the tree.
        /// </summary>
        bool IsMouseDown = false;

        /// <summary>
        /// Horizontal distance of the last pointer move, computed as previous X minus current X.
        /// </summary>
        double offsetLeft;
        /// <summary>
        /// Vertical distance of the last pointer move, computed as previous Y minus current Y.
        /// </summary>
        double offsetTop;

        /// <summary>
        /// Constructor
        /// </summary>
        public FileBrowser()
        {
            // Prevent LoadFileBrowser twice
            if (!boolHasLoaded)
            {
                // Builds the XAML tree before the Loaded and Unloaded handlers are attached; no
                // handler wiring happens until Loaded fires.
                InitializeComponent();
                Loaded += new RoutedEventHandler(FileBrowser_Loaded);
                Unloaded += new RoutedEventHandler(FileBrowser_Unloaded);
                boolHasLoaded = true;
            }
        }

        #region Load/Unload Functionalities

        /// <summary>
        /// Event fires on Loaded of File Browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load starts unfiltered. Template parts are looked up only while still null, so
            // a reload keeps the elements it already found.
            LoadedFileExtension = FindResource("FB_ext_All").ToString();
            // FindName works only once the template of tvwCurrenPath has been applied; if it has
            // not, the field stays null and later code skips it.
            if (tbxFileLocation == null)
                tbxFileLocation = tvwCurrenPath.Template.FindName("tblFileLocation", tvwCurrenPath) as TextBox;
            if (spnlTreeViewHorizontal == null)
                spnlTreeViewHorizontal = tvwCurrenPath.Template.FindName("spnlTreeViewHorizontal", tvwCurrenPath) as StackPanel;
            if (scvCurrentPath == null)
                scvCurrentPath = tvwCurrenPath.Template.FindName("scvCurrentPath", tvwCurrenPath) as ScrollViewer;

            // The workers are recreated on every Loaded, and this must happen before
            // SetHandles(true), which skips any worker that is still null.
            BackgroundWorkerInstance = new BackgroundWorker();
            BackgroundWorkerInstance1 = new BackgroundWorker();
            BackgroundWorkerInstance2 = new BackgroundWorker();
            // Attaches every control, worker, loader and error-box handler for this load.
            SetHandles(true);
        }

        /// <summary>
        /// Event fires on Unloaded of File Browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileBrowser_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches handlers from the workers created on the last Loaded; the next Loaded
            // creates fresh workers and attaches handlers to those.
            SetHandles(false);
            // Prevent LoadFileBrowser twice
            boolHasLoaded = true;
        }

        /// <summary>
        /// Attaches or detaches the event handlers
        /// </summary>
        /// <param name="boolSethandler">True to attach, false to detach</param>
        private void SetHandles(bool boolSethandler)
        {
            // Both branches build new delegate instances. Removal still works because delegates
            // compare equal by target and method.
            if (boolSethandler)
            {
                // The attach branch also subscribes lbxPictures.SelectionChanged and
                // grdMain.PreviewMouseUp, which do not appear in the detach list below.
                btnOK.Click += new RoutedEventHandler(btnOK_Click);
                btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
                txtPath.TextChanged += new TextChangedEventHandler(txtPath_TextChanged);
                txtPath.KeyDown += new KeyEventHandler(txtPath_KeyDown);
                tvwDirectory.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(tvwDirectory_SelectedItemChanged);
                tvwDirectory.KeyDown += new KeyEventHandler(tvwDirectory_KeyDown);
                tvwDirectory.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(tvwDirectory_LostKeyboardFocus);
                // The location-box handlers are wired only when the template part was found in
                // FileBrowser_Loaded.
                if (tbxFileLocation != null)
                {
                    tbxFileLocation.GotFocus += new RoutedEventHandler(tbxFileLocation_GotFocus);
                    tbxFileLocation.LostFocus += new RoutedEventHandler(tbxFileLocation_LostFocus);
                    tbxFileLocation.KeyDown += new KeyEventHandler(tbxFileLocation_KeyDown);
                }
                // Together with btnCancel_LostKeyboardFocus, this makes focus cycle from the
                // buttons back to OK or to the tree.
                btnOK.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(btnOK_LostKeyboardFocus);
                btnCancel.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(btnCancel_LostKeyboardFocus);
                scvTvwDirectory.PreviewMouseMove += new MouseEventHandler(scvTvwDirectory_PreviewMouseMove);
                scvTvwDirectory.PreviewMouseDown += new MouseButtonEventHandler(scvTvwDirectory_PreviewMouseDown);
                scvTvwDirectory.PreviewMouseUp += new MouseButtonEventHandler(scvTvwDirectory_PreviewMouseUp);
                scvTvwDirectory.MouseLeave += new MouseEventHandler(scvTvwDirectory_MouseLeave);
                // Common.HandleOkOnError is a static event, so the control stays referenced by it
                // until the detach branch runs.
                Common.HandleOkOnError += new Common.handleOkOnError(Common_HandleOkOnError);
                if (BackgroundWorkerInstance != null)
                {
                    BackgroundWorkerInstance.DoWork += new DoWorkEventHandler(BackgroundWorkerInstance_DoWork);
                    BackgroundWorkerInstance.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerInstance_RunWorkerCompleted);
                }
                if (BackgroundWorkerInstance1 != null)
                {
                    BackgroundWorkerInstance1.DoWork += new DoWorkEventHandler(BackgroundWorkerInstance1_DoWork);
                    BackgroundWorkerInstance1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerInstance1_RunWorkerCompleted);
                }
                if (BackgroundWorkerInstance2 != null)
                {
                    BackgroundWorkerInstance2.DoWork += new DoWorkEventHandler(BackgroundWorkerInstance2_DoWork);
                    BackgroundWorkerInstance2.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerInstance2_RunWorkerCompleted);
                }
                // Loader events are static, so every attached FileBrowser instance reacts to each
                // show and hide request.
                Loader.onShowPreloader += new Loader.showpreloader(Loader_onShowPreloader);
                Loader.onHidePreloader += new Loader.hidepreloader(Loader_onHidePreloader);
                // The four combo handlers ignore changes made while Common.IsSelectionChange is
                // true, which LoadFileBrowser sets around its own SelectedIndex writes.
                cmbFileExtension.SelectionChanged += cmbFileExtension_SelectionChanged;
                cmbFileExtensionPhoto.SelectionChanged += cmbFileExtensionPhoto_SelectionChanged;
                cmbFileExtensionVideo.SelectionChanged += cmbFileExtensionVideo_SelectionChanged;
                cmbFileExtensionAudio.SelectionChanged += cmbFileExtensionAudio_SelectionChanged;
                // Picture clicks copy the file name into txtPath in photo modes.
                lbxPictures.SelectionChanged += new DirectManipulationListSelector.SelectionChangedEventHandler(lbxPictures_SelectionChanged);
                uc_ErrorMessageControl.Yes_Clicked += new ErrorMessage.YesClicked(uc_ErrorControl_Yes_Clicked);
                uc_ErrorMessageControl.No_Clicked += new ErrorMessage.NoClicked(uc_ErrorControl_No_Clicked);
                grdMain.PreviewMouseUp += new MouseButtonEventHandler(grdMain_PreviewMouseUp);
            }
            else
            {
                // Mirror of the attach branch, using new delegates that compare equal to the ones
                // added earlier.
                btnOK.Click -= new RoutedEventHandler(btnOK_Click);
                btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
                txtPath.TextChanged -= new TextChangedEventHandler(txtPath_TextChanged);
                txtPath.KeyDown -= new KeyEventHandler(txtPath_KeyDown);
                tvwDirectory.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(tvwDirectory_SelectedItemChanged);
                tvwDirectory.KeyDown -= new KeyEventHandler(tvwDirectory_KeyDown);
                tvwDirectory.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(tvwDirectory_LostKeyboardFocus);
                // Guarded by the same null check as the attach branch, so it only runs when the
                // template part exists.
                if (tbxFileLocation != null)
                {
                    tbxFileLocation.GotFocus -= new RoutedEventHandler(tbxFileLocation_GotFocus);
                    tbxFileLocation.LostFocus -= new RoutedEventHandler(tbxFileLocation_LostFocus);
                    tbxFileLocation.KeyDown -= new KeyEventHandler(tbxFileLocation_KeyDown);
                }
                btnOK.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(btnOK_LostKeyboardFocus);
                btnCancel.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(btnCancel_LostKeyboardFocus);
                scvTvwDirectory.PreviewMouseMove -= new MouseEventHandler(scvTvwDirectory_PreviewMouseMove);
                scvTvwDirectory.PreviewMouseDown -= new MouseButtonEventHandler(scvTvwDirectory_PreviewMouseDown);
                scvTvwDirectory.PreviewMouseUp -= new MouseButtonEventHandler(scvTvwDirectory_PreviewMouseUp);
                scvTvwDirectory.MouseLeave -= new MouseEventHandler(scvTvwDirectory_MouseLeave);
                // Unsubscribing from the static event releases this control from Common.
                Common.HandleOkOnError -= new Common.handleOkOnError(Common_HandleOkOnError);
                if (BackgroundWorkerInstance != null)
                {
                    BackgroundWorkerInstance.DoWork -= new DoWorkEventHandler(BackgroundWorkerInstance_DoWork);
                    BackgroundWorkerInstance.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorkerInstance_RunWorkerCompleted);
                }
                if (BackgroundWorkerInstance1 != null)
                {
                    BackgroundWorkerInstance1.DoWork -= new DoWorkEventHandler(BackgroundWorkerInstance1_DoWork);
                    BackgroundWorkerInstance1.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorkerInstance1_RunWorkerCompleted);
                }
                if (BackgroundWorkerInstance2 != null)
                {
                    BackgroundWorkerInstance2.DoWork -= new DoWorkEventHandler(BackgroundWorkerInstance2_DoWork);
                    BackgroundWorkerInstance2.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorkerInstance2_RunWorkerCompleted);
                }
                Loader.onShowPreloader -= new Loader.showpreloader(Loader_onShowPreloader);
                Loader.onHidePreloader -= new Loader.hidepreloader(Loader_onHidePreloader);
                cmbFileExtension.SelectionChanged -= cmbFileExtension_SelectionChanged;
                cmbFileExtensionPhoto.SelectionChanged -= cmbFileExtensionPhoto_SelectionChanged;
                cmbFileExtensionVideo.SelectionChanged -= cmbFileExtensionVideo_SelectionChanged;
                cmbFileExtensionAudio.SelectionChanged -= cmbFileExtensionAudio_SelectionChanged;
                uc_ErrorMessageControl.Yes_Clicked -= new ErrorMessage.YesClicked(uc_ErrorControl_Yes_Clicked);
                uc_ErrorMessageControl.No_Clicked -= new ErrorMessage.NoClicked(uc_ErrorControl_No_Clicked);
            }
        }

        #endregion

        #region Common Functions

        /// <summary>
        /// Event fires when MouseUp event of Grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdMain_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Every mouse-up inside the main grid is forwarded to the picture list's
            // DetachStackPanelContent with true.
            lbxPictures.DetachStackPanelContent(true);
        }

        /// <summary>
        /// Event fires when the expanding of an item has completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorkerInstance2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the queued expansion. It hides the loader and forces a
            // layout pass so the new children are realized before the breadcrumb is rebuilt.
            Loader.hidepreloaderevent();
            this.UpdateLayout();
            IsLoaderAnimationOn = false;
            // Reads objFileBrowserTreeViewItemExpanded again, so the breadcrumb follows the most
            // recently requested item.
            GenerateCurrentPathTree(objFileBrowserTreeViewItemExpanded);
            txtPath.Focus();
        }

        /// <summary>
        /// Expands the selected item in the background
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorkerInstance2_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. The item is only passed along here; all work on it happens on
            // the UI thread.
            object objExpandedItem = objFileBrowserTreeViewItemExpanded;
            // A dedicated STA thread whose only task is to queue ExpandItemsOnExpand on the
            // dispatcher.
            System.Threading.Thread oThread = new System.Threading.Thread(new ParameterizedThreadStart(ExpandItemsOnExpandItem));
            oThread.SetApartmentState(System.Threading.ApartmentState.STA);
            oThread.Start(objExpandedItem);
            // BeginInvoke returns at once, so this loop usually ends within one 100 ms tick.
            while (oThread.IsAlive)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Holds the worker busy for 2 seconds after the expansion has been queued, so
            // RunWorkerCompleted, and with it the loader hide, comes at least that long after the
            // start.
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// Entry point of the STA thread started by BackgroundWorkerInstance2_DoWork.
        /// </summary>
        private void ExpandItemsOnExpandItem(object obj)
        {
            // FileBrowserTreeViewItem is a UI element owned by the dispatcher thread, so the
            // expansion is queued there instead of running on this thread.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParameterizedThreadStart(ExpandItemsOnExpand), obj);
        }

        /// <summary>
        /// Event fires when the filtering of the tree has completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorkerInstance1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after ExpandChildItems has been queued and the 2-second hold has elapsed. The
            // loader is hidden first, and after the layout pass the selected item is reloaded with
            // the new filter.
            Loader.hidepreloaderevent();
            this.UpdateLayout();
            // Reloads the selected folder, reselects it and rebuilds the breadcrumb.
            ExpandItemsAfterLoad();
            IsLoaderAnimationOn = false;
            txtPath.Focus();
        }

        /// <summary>
        /// Filters the tree items in the background
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorkerInstance1_DoWork(object sender, DoWorkEventArgs e)
        {
            // The "TreeView" tag tells ExpandChildItems to treat the object as the root TreeView
            // rather than as an item.
            object[] value = new object[] { tvwDirectory, "TreeView" };
            // Same pattern as BackgroundWorkerInstance2_DoWork: a short-lived STA thread only
            // forwards the call to the dispatcher.
            System.Threading.Thread oThread = new System.Threading.Thread(new ParameterizedThreadStart(Expand));
            oThread.SetApartmentState(System.Threading.ApartmentState.STA);
            oThread.Start(value);
            while (oThread.IsAlive)
            {
                System.Threading.Thread.Sleep(100);
            }
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// Marshals ExpandChildItems onto the UI thread, which owns the tree items.
        /// </summary>
        private void Expand(object obj)
        {
            // The object[] built in BackgroundWorkerInstance1_DoWork is passed through unchanged.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParameterizedThreadStart(ExpandChildItems), obj);
        }

        /// <summary>
        /// Event fires when the Audio Extension ComboBox selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFileExtensionAudio_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // LoadFileBrowser sets Common.IsSelectionChange while it resets SelectedIndex, so
            // programmatic changes skip the reload below.
            if (!Common.IsSelectionChange)
            {
                // Marks the load as in progress before the loader is shown, so ExpandTreeViewItem
                // defers its work and the tree keeps focus.
                IsLoaderAnimationOn = true;
                Loader.showpreloaderevent();

                // Index 0 is the first entry; its content is stored exactly as shown.
                if (cmbFileExtensionAudio.SelectedIndex == 0)
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionAudio.SelectedItem).Content.ToString();
                }
                else if (cmbFileExtensionAudio.SelectedIndex != cmbFileExtensionAudio.Items.Count)
                {
                    // Other entries have their first character removed before the text is stored
                    // as the filter.
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionAudio.SelectedItem).Content.ToString().Substring(1);
                }
                else
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionAudio.SelectedItem).Content.ToString();
                }

                // Lets the next LoadFileBrowser keep the current mouse gates, and ends the
                // first-time mode that LoadFilesForTreeView uses for strTemp.
                boolIsLoaded = true;
                Common.boolIsFileBrowserLoadedFirstTime = false;
                // A change that arrives while worker 1 is still busy starts no new pass; the
                // filter field has already been updated, so later loads use the new value.
                if (!BackgroundWorkerInstance1.IsBusy)
                {
                    BackgroundWorkerInstance1.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Event fires when the Video Extension ComboBox selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFileExtensionVideo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Same flow as the audio handler, but for cmbFileExtensionVideo.
            if (!Common.IsSelectionChange)
            {
                IsLoaderAnimationOn = true;
                Loader.showpreloaderevent();

                // Index 0 keeps its text unchanged; other entries lose their first character.
                if (cmbFileExtensionVideo.SelectedIndex == 0)
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionVideo.SelectedItem).Content.ToString();
                }
                else if (cmbFileExtensionVideo.SelectedIndex != cmbFileExtensionVideo.Items.Count)
                {
                    // The text after the first character becomes the filter that CheckFiles and
                    // LoadFilesForTreeView compare against.
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionVideo.SelectedItem).Content.ToString().Substring(1);
                }
                else
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionVideo.SelectedItem).Content.ToString();
                }

                // Same state changes as in the audio handler, followed by the same background
                // re-filter pass.
                boolIsLoaded = true;
                Common.boolIsFileBrowserLoadedFirstTime = false;
                if (!BackgroundWorkerInstance1.IsBusy)
                {
                    BackgroundWorkerInstance1.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// To exapnd the items after loading from the directory.
        /// </summary>
        private void ExpandItemsAfterLoad()
        {
            // Requires tvwDirectory to have a selected FileBrowserTreeViewItem; with no selection,
            // the MappedPath access below throws and the exception is not caught here.
            FileBrowserTreeViewItem fileBrowserTreeViewItem = tvwDirectory.SelectedItem as FileBrowserTreeViewItem;

            // For the Libraries root, strExpandedPath is set to its folder path; for any other
            // item it is cleared, so the loaders use the item's own path.
            if (fileBrowserTreeViewItem.MappedPath.ToLowerInvariant() == "libraries")
            {
                strExpandedPath = fileBrowserTreeViewItem.Tag.ToString();
            }
            else
            {
                strExpandedPath = string.Empty;
            }
            // Clears and refills the item's children with the current filter and updates
            // Common.FilePath.
            ExpandTreeViewItem(fileBrowserTreeViewItem);

            // If a file item is selected, its parent folder becomes the selection and the
            // breadcrumb target.
            if (fileBrowserTreeViewItem.IsFile)
            {
                fileBrowserTreeViewItem = (FileBrowserTreeViewItem)fileBrowserTreeViewItem.Parent;
            }

            // Setting IsSelected can raise SelectedItemChanged, which may call ExpandItems again
            // through its gates.
            fileBrowserTreeViewItem.IsSelected = true;
            GenerateCurrentPathTree(fileBrowserTreeViewItem);

            // Forces the next ExpandItems run to reload the folder even though Common.FilePath now
            // equals its path.
            IsSelectedNotExpanded = true;
        }

        /// <summary>
        /// To expand child items from teh directory.
        /// </summary>
        /// <param name="objDirectory"></param>
        private void ExpandChildItems(object objDirectory)
        {
            // Walks the realized tree and descends only into items that are expanded or selected.
            // File items get their visibility set from the filter, and folders below the root get
            // HasFiles recomputed. Any exception is logged and stops the rest of the walk.
            try
            {
                // Expects an object[] of the form {node, "TreeView"} or {node,
                // "FileBrowserTreeViewItem"}.
                object[] dupValue = (object[])objDirectory;
                object obj = dupValue[0];
                string objType = (string)dupValue[1];

                // The tag selects how to read Items: as a TreeView at the root, or as a
                // FileBrowserTreeViewItem below it.
                if (objType == "TreeView")
                {
                    TreeView scvDirectory = (TreeView)obj;
                    // Every root entry is cast to FileBrowserTreeViewItem; BindTreeView adds only
                    // that type.
                    for (int childCount = 0; childCount < scvDirectory.Items.Count; childCount++)
                    {
                        FileBrowserTreeViewItem fileBrowserTreeViewItemChild = (FileBrowserTreeViewItem)scvDirectory.Items[childCount];
                        // At the root only file visibility is updated; CheckHasFiles is not called
                        // for root folders.
                        if (fileBrowserTreeViewItemChild.IsFile)
                        {
                            CheckFiles(fileBrowserTreeViewItemChild);
                        }
                        // The walk recurses only into expanded or selected items, so collapsed
                        // branches keep their old visibility and HasFiles values.
                        if (fileBrowserTreeViewItemChild.IsExpanded || fileBrowserTreeViewItemChild.IsSelected)
                        {
                            object[] value = new object[] { fileBrowserTreeViewItemChild, "FileBrowserTreeViewItem" };
                            ExpandChildItems(value);
                        }
                    }
                }
                else
                {
                    // Item branch: every child must also be a FileBrowserTreeViewItem.
                    FileBrowserTreeViewItem scvDirectory = (FileBrowserTreeViewItem)obj;
                    for (int childCount = 0; childCount < scvDirectory.Items.Count; childCount++)
                    {
                        FileBrowserTreeViewItem fileBrowserTreeViewItemChild = (FileBrowserTreeViewItem)scvDirectory.Items[childCount];

                        // For a media file, CheckFiles shows or collapses the item to match the
                        // filter.
                        if (fileBrowserTreeViewItemChild.IsFile)
                        {
                            CheckFiles(fileBrowserTreeViewItemChild);
                        }
                        // For a folder, CheckHasFiles recomputes the expander flag; it only ever
                        // raises the flag, never clears it.
                        if (!fileBrowserTreeViewItemChild.IsFile)
                        {
                            CheckHasFiles(fileBrowserTreeViewItemChild);
                        }
                        // Each recursive call packs the child with the item tag, so the next level
                        // takes the item branch.
                        if (fileBrowserTreeViewItemChild.IsExpanded || fileBrowserTreeViewItemChild.IsSelected)
                        {
                            object[] value = new object[] { fileBrowserTreeViewItemChild, "FileBrowserTreeViewItem" };
                            ExpandChildItems(value);
                        }
                    }
                }

            }
            catch (Exception eFileBrowserLoaded)
            {
                // One failure, such as an invalid cast, ends the whole walk; items not yet visited
                // keep their previous state.
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To check the library files.
        /// </summary>
        /// <param name="selectedFileBrowserTreeViewItem"></param>
        private void CheckLibraryFiles(FileBrowserTreeViewItem selectedFileBrowserTreeViewItem)
        {
            // Loads the shell library whose .library-ms path is in Tag. For each of its folders,
            // the item's Tag and AbsolutePath are pointed at that folder and its subfolders and
            // files are appended, so the children of all folders end up in one list. Tag is left
            // at the last folder.
            FileInfo fileInfoLibrary = new FileInfo(selectedFileBrowserTreeViewItem.Tag.ToString());
            // ShellLibrary.Load reads the .library-ms file; a missing or unreadable file throws,
            // and nothing in this method catches it.
            ShellLibrary library = ShellLibrary.Load(fileInfoLibrary.FullName, false);
            IList<string> lstFolders = library.GetFolders();
            string strLibrarypath = selectedFileBrowserTreeViewItem.Tag.ToString();
            string strHeaderpath = selectedFileBrowserTreeViewItem.MappedPath;

            // Each pass appends to the same item, so a library with folders A and B lists A's
            // children followed by B's.
            foreach (string s in lstFolders)
            {
                selectedFileBrowserTreeViewItem.Tag = s;
                selectedFileBrowserTreeViewItem.MappedPath = strHeaderpath;
                selectedFileBrowserTreeViewItem.AbsolutePath = s;
                selectedFileBrowserTreeViewItem = LoadDirectoriesForTreeView(selectedFileBrowserTreeViewItem, true);
                selectedFileBrowserTreeViewItem = LoadFilesForTreeView(selectedFileBrowserTreeViewItem);
            }

            // HasFiles is raised when at least one child was added; an empty library leaves it
            // unchanged.
            if (selectedFileBrowserTreeViewItem != null && selectedFileBrowserTreeViewItem.Items.Count > 0)
            {
                selectedFileBrowserTreeViewItem.HasFiles = true;
            }
        }

        /// <summary>
        /// Checks the directories has files or not
        /// </summary>
        /// <param name="treeViewItem"></param>
        private void CheckHasFiles(FileBrowserTreeViewItem treeViewItem)
        {
            // Decides whether a folder shows an expander. The flag is raised if it has any
            // subfolder, a visible non-hidden grandchild, or, in audio or video mode, a matching
            // media file in a subfolder or in the folder itself. It is never set back to false.
            try
            {
                // Protected folders throw UnauthorizedAccessException here; that exception is
                // swallowed by the last catch, and the flag stays unchanged.
                string[] directories = Directory.GetDirectories(treeViewItem.AbsolutePath);

                // Checks the raw subfolder list before any filtering.
                if (directories != null && directories.Length > 0)
                {
                    // Any subfolder at all, hidden or system included, raises HasFiles.
                    treeViewItem.HasFiles = true;
                    foreach (string dir in directories)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(dir);

                        // Hidden and system subfolders are not searched further; they only go to
                        // the else branch.
                        if (dirInfo != null && (dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (dirInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                        {
                            try
                            {
                                // Lists the grandchildren; an access error here is swallowed by
                                // the empty catch, and the media checks below still run.
                                string[] innerdirectories = Directory.GetDirectories(dirInfo.ToString());

                                if (innerdirectories != null && innerdirectories.Length > 0)
                                {
                                    foreach (string innerdir in innerdirectories)
                                    {
                                        DirectoryInfo innerdirInfo = new DirectoryInfo(innerdir);

                                        if (innerdirInfo != null && (innerdirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (innerdirInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                                        {
                                            // HasFiles is only raised while the item is visible; a
                                            // collapsed item is left unchanged.
                                            if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                            {
                                                treeViewItem.HasFiles = true;
                                                // A single visible grandchild is enough; returning
                                                // ends the whole method and skips the media scans,
                                                // since the flag is already true.
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            // In audio mode, the files of each visible subfolder are scanned for
                            // .wav or .mp3.
                            if (Common.IsAudioFileLoaded)
                            {
                                try
                                {
                                    // Enumeration errors in this subfolder are swallowed, so other
                                    // subfolders are still checked.
                                    string[] files = Directory.GetFiles(dir.ToString());
                                    for (int innerfilecount = 0; innerfilecount < files.Length; innerfilecount++)
                                    {
                                        FileInfo fileinfo = new FileInfo(files[innerfilecount]);

                                        if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")
                                        {
                                            // A file counts when the filter is the All resource
                                            // string or equals its extension, ignoring case. For
                                            // example, with filter ".mp3", "song.MP3" matches and
                                            // "song.wav" does not.
                                            if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || fileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                            {
                                                if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                {
                                                    treeViewItem.HasFiles = true;
                                                    // Break leaves only the file loop; the outer
                                                    // subfolder loop continues.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // Video mode uses the same scan with .wmv, .mpg, .mpeg, .mp4 and .mov.
                            if (Common.IsVideoFileLoaded)
                            {
                                try
                                {
                                    string[] files = Directory.GetFiles(dir.ToString());
                                    for (int innerfilecount = 0; innerfilecount < files.Length; innerfilecount++)
                                    {
                                        FileInfo fileinfo = new FileInfo(files[innerfilecount]);

                                        if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))
                                        {
                                            // Same filter rule as the audio scan: the All resource
                                            // string or an exact extension match, ignoring case.
                                            if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || fileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                            {
                                                if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                {
                                                    treeViewItem.HasFiles = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            // A hidden or system subfolder raises HasFiles only if the item
                            // already has child controls.
                            if (treeViewItem != null && treeViewItem.Items.Count > 0)
                            {
                                treeViewItem.HasFiles = true;
                            }

                            // Moves straight on to the next subfolder.
                            continue;
                        }
                    }
                }

                // For Audio Files
                if (Common.IsAudioFileLoaded)
                {
                    try
                    {
                        // Audio mode also scans the folder's own files, so a folder holding only
                        // audio files gets an expander.
                        string[] rootfiles = Directory.GetFiles(treeViewItem.AbsolutePath.ToString());
                        for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                        {
                            FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                            if (rootfileinfo.Exists && rootfileinfo.Extension.ToLowerInvariant() == ".wav" || rootfileinfo.Extension.ToLowerInvariant() == ".mp3")
                            {
                                // A root file counts under the same rule: the All filter, or an
                                // exact extension match ignoring case.
                                if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                {
                                    if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                    {
                                        treeViewItem.HasFiles = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // For Video Files
                if (Common.IsVideoFileLoaded)
                {
                    try
                    {
                        // Video mode scans the folder's own files too, with the video extension
                        // list.
                        string[] rootfiles = Directory.GetFiles(treeViewItem.AbsolutePath.ToString());
                        for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                        {
                            FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                            if (rootfileinfo.Exists && (rootfileinfo.Extension.ToLowerInvariant() == ".wmv" || rootfileinfo.Extension.ToLowerInvariant() == ".mpg" || rootfileinfo.Extension.ToLowerInvariant() == ".mpeg" || rootfileinfo.Extension.ToLowerInvariant() == ".mp4" || rootfileinfo.Extension.ToLowerInvariant() == ".mov"))
                            {
                                if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                {
                                    if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                    {
                                        treeViewItem.HasFiles = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception exception)
            {
                // Other failures are logged; the flag keeps whatever value it had reached.
                ExceptionLogger.AppendToLog(exception);
            }
        }

        /// <summary>
        /// To check the files
        /// </summary>
        /// <param name="treeViewItem"></param>
        private void CheckFiles(FileBrowserTreeViewItem treeViewItem)
        {
            // Shows or collapses one file item to match the current filter.
            FileInfo fileInfo = new FileInfo(treeViewItem.AbsolutePath);

            // Only video and audio extensions are handled; image files and other files are left as
            // they are.
            if (fileInfo.Exists && (fileInfo.Extension.ToLowerInvariant() == ".wmv" || fileInfo.Extension.ToLowerInvariant() == ".mpg" || fileInfo.Extension.ToLowerInvariant() == ".mpeg" || fileInfo.Extension.ToLowerInvariant() == ".mp4" || fileInfo.Extension.ToLowerInvariant() == ".mov" || fileInfo.Extension.ToLowerInvariant() == ".wav" || fileInfo.Extension.ToLowerInvariant() == ".mp3"))
            {
                // With the All filter every media file shows. With ".wav", "a.wav" stays visible
                // and "b.mp3" is collapsed.
                if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || fileInfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                {
                    if (treeViewItem != null)
                        treeViewItem.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsing hides the item in the tree; it stays in Items, so a later filter
                    // change can show it again.
                    if (treeViewItem != null)
                        treeViewItem.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Event fires when the Photo Extension ComboBox selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFileExtensionPhoto_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Photo filter change. Unlike the audio and video handlers, it starts no worker or
            // loader and reloads the selected item synchronously on the UI thread.
            if (!Common.IsSelectionChange)
            {
                // Index 0 stores the item's text as it is; other entries lose their first
                // character.
                if (cmbFileExtensionPhoto.SelectedIndex == 0)
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionPhoto.SelectedItem).Content.ToString();
                }
                else if (cmbFileExtensionPhoto.SelectedIndex != cmbFileExtensionPhoto.Items.Count)
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionPhoto.SelectedItem).Content.ToString().Substring(1);
                }
                else
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtensionPhoto.SelectedItem).Content.ToString();
                }

                // Same state changes as the audio and video handlers: the mouse gates are kept and
                // first-time mode ends.
                boolIsLoaded = true;
                Common.boolIsFileBrowserLoadedFirstTime = false;

                // Requires a selected FileBrowserTreeViewItem; the MappedPath access below throws
                // without one, and the exception is not caught here.
                FileBrowserTreeViewItem fileBrowserTreeViewItem = tvwDirectory.SelectedItem as FileBrowserTreeViewItem;
                // For the Libraries root, strExpandedPath is set to its folder; otherwise it is
                // cleared, so the loaders use the item's own path.
                if (fileBrowserTreeViewItem.MappedPath.ToLowerInvariant() == "libraries")
                {
                    strExpandedPath = fileBrowserTreeViewItem.Tag.ToString();
                }
                else
                {
                    strExpandedPath = string.Empty;
                }
                // Reloads the children. LoadFilesForTreeView also refills lbxPictures when the
                // item's mapped path equals strTemp, which holds outside first-time mode.
                ExpandTreeViewItem(fileBrowserTreeViewItem);
                // Reselecting keeps the selection on this folder after its children were replaced.
                fileBrowserTreeViewItem.IsSelected = true;
                GenerateCurrentPathTree(fileBrowserTreeViewItem);
            }
        }

        /// <summary>
        /// Event fires when user click on cancel button from the error message.
        /// </summary>
        void uc_ErrorControl_No_Clicked()
        {
            // No on the error box closes the whole browser, not just the message.
            ErrorTransparentBG.Visibility = Visibility.Hidden;
            uc_ErrorMessageControl.Visibility = Visibility.Hidden;
            Close();
        }

        /// <summary>
        /// Event Fires when user click on Yes  button from the error message.
        /// </summary>
        void uc_ErrorControl_Yes_Clicked()
        {
            // Yes retries the stationary save with overwrite set to true.
            ErrorTransparentBG.Visibility = Visibility.Hidden;
            uc_ErrorMessageControl.Visibility = Visibility.Hidden;
            SaveStationary(true);
        }

        /// <summary>
        /// Event fires when a picture is selected from the pictures list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbxPictures_SelectionChanged(object sender, hp.BRANEREX.UI.Toolkit.Controls.SelectionChangedEventArgs e)
        {
            // Picture clicks matter only in the two photo modes.
            if (Common.IsBackgroundPhotoFileLoaded || Common.IsPhotoFileLoaded)
            {
                // Casts the list's SelectedItem to BitmapImage; any other item type throws, and
                // the exception is not caught here.
                BitmapImage selectedImage = (BitmapImage)((DirectManipulationListSelector)e.OriginalSource).SelectedItem;
                txtPath.Text = Path.GetFileName(selectedImage.UriSource.ToString());
            }
        }

        /// <summary>
        /// Event fires when the Extension ComboBox selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFileExtension_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Background-photo filter change; same flow as the photo handler, using
            // cmbFileExtension.
            if (!Common.IsSelectionChange)
            {
                if (cmbFileExtension.SelectedIndex == 0)
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtension.SelectedItem).Content.ToString();
                }
                else if (cmbFileExtension.SelectedIndex != cmbFileExtension.Items.Count)
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtension.SelectedItem).Content.ToString().Substring(1);
                }
                else
                {
                    LoadedFileExtension = ((ComboBoxItem)cmbFileExtension.SelectedItem).Content.ToString();
                }

                // Ends first-time mode, so strTemp will follow the mapped path of the reloaded
                // item.
                Common.boolIsFileBrowserLoadedFirstTime = false;
                boolIsLoaded = true;

                // Requires a selected item, as in the other synchronous filter handlers.
                FileBrowserTreeViewItem fileBrowserTreeViewItem = tvwDirectory.SelectedItem as FileBrowserTreeViewItem;
                if (fileBrowserTreeViewItem.MappedPath.ToLowerInvariant() == "libraries")
                {
                    strExpandedPath = fileBrowserTreeViewItem.Tag.ToString();
                }
                else
                {
                    strExpandedPath = string.Empty;
                }
                ExpandTreeViewItem(fileBrowserTreeViewItem);
                fileBrowserTreeViewItem.IsSelected = true;
                GenerateCurrentPathTree(fileBrowserTreeViewItem);
            }
        }

        /// <summary>
        /// Event fires when the Tree View loses keyboard focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvwDirectory_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // While a background load runs, keyboard focus returns to the tree whenever it leaves.
            if (IsLoaderAnimationOn)
                tvwDirectory.Focus();
        }

        /// <summary>
        /// Event fires when Loader GUI hides
        /// </summary>
        void Loader_onHidePreloader()
        {
            // Runs for every hide request, whichever instance raised it.
            try
            {
                // Children.Remove does nothing when the loader is not a child, so all three
                // possible hosts can be cleared without checks.
                grdMain.Children.Remove(loader);
                Common.gridAudio.Children.Remove(loader);
                Common.gridVideo.Children.Remove(loader);
                // The animation stops only after the loader has been taken off the screen.
                loader.StopAnim();
                // Clears the static guard so the next show request adds the loader again.
                IsloderOn = false;
                return;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Loader GUI shows
        /// </summary>
        void Loader_onShowPreloader()
        {
            try
            {
                // The static guard stops repeated show requests from stacking or moving the
                // running loader.
                if (!IsloderOn)
                {
                    // Remove existing Loader if exists
                    grdMain.Children.Remove(loader);
                    // A WPF element can have only one logical parent, so the loader is taken out
                    // of every possible host before being added to one.
                    Common.gridAudio.Children.Remove(loader);
                    Common.gridVideo.Children.Remove(loader);

                    // Audio mode hosts the loader in Common.gridAudio; video or photo mode uses
                    // Common.gridVideo; every other mode uses this control's grid.
                    if (Common.IsAudioFileLoaded)
                    {
                        Common.gridAudio.Children.Add(loader);
                    }
                    else if (Common.IsVideoFileLoaded || Common.IsPhotoFileLoaded)
                    {
                        // Photo mode shares the video host grid.
                        Common.gridVideo.Children.Add(loader);
                    }
                    else
                    {
                        // Background-photo mode, or no mode flag at all, falls back to the main
                        // grid.
                        grdMain.Children.Add(loader);
                    }

                    // Start Preloader Animation
                    loader.StartAnim();
                    // Set only after the loader is added and animating; the catch also sets it,
                    // which blocks later shows until a hide clears it.
                    IsloderOn = true;
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
                // After a failure the guard is still set, so further show requests do nothing
                // until Loader_onHidePreloader runs.
                IsloderOn = true;
            }
        }

        /// <summary>
        /// Event fires when the tree view details have been loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorkerInstance_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Runs on the UI thread after DoWork, including its 2-second hold.
                Loader.hidepreloaderevent();
                // Forces a layout pass before the new items are queued.
                this.UpdateLayout();
                // BindTreeView is queued, not run here; e.Result may be null if DoWork failed, and
                // BindTreeView then does nothing.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParameterizedThreadStart(BindTreeView), e.Result);
                // strSelectionPath is left empty only if CallGetDetailsForTreeViewThread threw
                // before reaching its last line.
                if (!string.IsNullOrEmpty(strSelectionPath))
                {
                    // The selection thread uses Dispatcher.Invoke at Normal priority. Since
                    // BindTreeView was queued earlier at the same priority, the tree exists before
                    // the walk starts.
                    CallSelectTreeNodeThread(strSelectionPath);
                }
                // Clears the loading flag, so later ExpandTreeViewItem calls load synchronously
                // again.
                IsLoaderAnimationOn = false;
                txtPath.Focus();
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To bind the tree view.
        /// </summary>
        /// <param name="obj"></param>
        private void BindTreeView(object obj)
        {
            // Turns the struct list from GetDetailsForTreeView into two levels of
            // FileBrowserTreeViewItem controls in tvwDirectory. Deeper levels are created when an
            // item is expanded. In audio or video mode, each new item's HasFiles is raised when
            // its own folder holds matching files.
            try
            {
                // A null result, for example after a failed DoWork, leaves the tree empty.
                if (obj != null)
                {
                    // Expects a List<structTreeViewItem>; root order is Libraries (if present),
                    // then Desktop, then the fixed drives.
                    foreach (structTreeViewItem structTreeViewItemChild in obj as List<structTreeViewItem>)
                    {
                        // A separate control is created for each struct, since the struct list is
                        // built on another thread.
                        FileBrowserTreeViewItem treeParentViewItemChild = new FileBrowserTreeViewItem();
                        treeParentViewItemChild.Header = structTreeViewItemChild.Header;
                        treeParentViewItemChild.Tag = structTreeViewItemChild.Tag;
                        // AbsolutePath mirrors Tag, which is the absolute folder or .library-ms
                        // path.
                        treeParentViewItemChild.AbsolutePath = structTreeViewItemChild.Tag;
                        treeParentViewItemChild.MappedPath = structTreeViewItemChild.MappedPath;
                        // The style is applied only to roots, both as Style and as
                        // ItemContainerStyle, so child containers inherit it.
                        if (structTreeViewItemChild.ItemStyle != null)
                        {
                            treeParentViewItemChild.Style = structTreeViewItemChild.ItemStyle;
                            treeParentViewItemChild.ItemContainerStyle = structTreeViewItemChild.ItemStyle;
                        }

                        // Every root produced by GetDetailsForTreeView has a non-null Items list.
                        if (structTreeViewItemChild.Items.Count > 0)
                        {
                            // Second level only; these controls stay childless until their root is
                            // expanded.
                            foreach (structTreeViewItem structTreeViewItemSubChild in structTreeViewItemChild.Items)
                            {
                                FileBrowserTreeViewItem treeParentViewItemSubChild = new FileBrowserTreeViewItem();
                                treeParentViewItemSubChild.Header = structTreeViewItemSubChild.Header;
                                treeParentViewItemSubChild.Tag = structTreeViewItemSubChild.Tag;
                                treeParentViewItemSubChild.AbsolutePath = structTreeViewItemSubChild.Tag;
                                treeParentViewItemSubChild.IsLibrary = structTreeViewItemSubChild.IsLibrary;
                                treeParentViewItemSubChild.MappedPath = structTreeViewItemSubChild.MappedPath;
                                treeParentViewItemSubChild.IsFile = structTreeViewItemSubChild.IsFile;

                                // Only folder children from LoadDirectoriesForTreeViewList carry
                                // this flag; library and file children get no focus handlers.
                                if (structTreeViewItemSubChild.AttachSubItemHandlers)
                                {
                                    treeParentViewItemSubChild.GotFocus += FileBrowserTreeViewItem_GotFocus;
                                    treeParentViewItemSubChild.LostFocus += FileBrowserTreeViewItem_LostFocus;
                                }
                                // The child joins its parent before HasFiles is set.
                                treeParentViewItemChild.Items.Add(treeParentViewItemSubChild);

                                // A new child has no items yet, so this always takes the else
                                // branch and sets HasFiles to false; only the media scans below
                                // can raise it again.
                                if (treeParentViewItemSubChild.Items.Count > 0)
                                {
                                    if (treeParentViewItemSubChild != null && treeParentViewItemSubChild.Visibility == Visibility.Visible)
                                        treeParentViewItemSubChild.HasFiles = true;
                                }
                                else
                                {
                                    // The expander starts hidden for every second-level item.
                                    if (treeParentViewItemSubChild != null)
                                        treeParentViewItemSubChild.HasFiles = false;
                                }

                                // For Audio Files
                                if (Common.IsAudioFileLoaded)
                                {
                                    // In audio mode, a second-level folder holding audio files
                                    // gets an expander.
                                    try
                                    {
                                        // For a file or library child, AbsolutePath is not a
                                        // directory, so GetFiles throws and the catch leaves
                                        // HasFiles false.
                                        string[] rootfiles = Directory.GetFiles(treeParentViewItemSubChild.AbsolutePath.ToString());
                                        for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                        {
                                            FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                            if (rootfileinfo.Exists && rootfileinfo.Extension.ToLowerInvariant() == ".wav" || rootfileinfo.Extension.ToLowerInvariant() == ".mp3")
                                            {
                                                // Here the extension is compared with
                                                // LoadedFileExtension without lowering the filter
                                                // first.
                                                if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension)
                                                {
                                                    if (treeParentViewItemSubChild != null && treeParentViewItemSubChild.Visibility == Visibility.Visible)
                                                    {
                                                        treeParentViewItemSubChild.HasFiles = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.ToString();
                                    }
                                }

                                // For Video Files
                                if (Common.IsVideoFileLoaded)
                                {
                                    // In video mode, the same scan runs with the video extensions.
                                    try
                                    {
                                        string[] rootfiles = Directory.GetFiles(treeParentViewItemSubChild.AbsolutePath.ToString());
                                        for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                        {
                                            FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                            if (rootfileinfo.Exists && (rootfileinfo.Extension.ToLowerInvariant() == ".wmv" || rootfileinfo.Extension.ToLowerInvariant() == ".mpg" || rootfileinfo.Extension.ToLowerInvariant() == ".mpeg" || rootfileinfo.Extension.ToLowerInvariant() == ".mp4" || rootfileinfo.Extension.ToLowerInvariant() == ".mov"))
                                            {
                                                if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension)
                                                {
                                                    if (treeParentViewItemSubChild != null && treeParentViewItemSubChild.Visibility == Visibility.Visible)
                                                    {
                                                        treeParentViewItemSubChild.HasFiles = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.ToString();
                                    }
                                }
                            }
                        }

                        // Roots get the full handler set; Expanded and Collapsed events from
                        // deeper items bubble up to these handlers.
                        if (structTreeViewItemChild.AttachHandlers)
                        {
                            // Written for every root that gets handlers.
                            boolIsMouseUp = true;
                            treeParentViewItemChild.Expanded += FileBrowserTreeViewItem_Expanded;
                            treeParentViewItemChild.Collapsed += fileBrowserTreeViewItem_Collapsed;
                            treeParentViewItemChild.Unloaded += FileBrowserTreeViewItem_Unloaded;
                            treeParentViewItemChild.GotFocus += FileBrowserTreeViewItem_GotFocus;
                            treeParentViewItemChild.LostFocus += FileBrowserTreeViewItem_LostFocus;
                            treeParentViewItemChild.PreviewMouseUp += fileBrowserTreeViewItem_PreviewMouseUp;
                        }
                        // The root joins the tree before its own HasFiles is decided.
                        tvwDirectory.Items.Add(treeParentViewItemChild);

                        // For roots, Items.Count reflects the second-level children added above.
                        if (treeParentViewItemChild.Items.Count > 0)
                        {
                            if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                treeParentViewItemChild.HasFiles = true;
                        }
                        else
                        {
                            if (treeParentViewItemChild != null)
                                treeParentViewItemChild.HasFiles = false;
                        }

                        // For Audio Files
                        if (Common.IsAudioFileLoaded)
                        {
                            // Root audio scan: any .wav or .mp3 file in the root folder raises
                            // HasFiles, without applying the extension filter.
                            try
                            {
                                string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                {
                                    FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                    if (rootfileinfo.Exists && rootfileinfo.Extension.ToLowerInvariant() == ".wav" || rootfileinfo.Extension.ToLowerInvariant() == ".mp3")
                                    {
                                        if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                        {
                                            treeParentViewItemChild.HasFiles = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ex.ToString();
                            }
                        }

                        // For Video Files
                        if (Common.IsVideoFileLoaded)
                        {
                            // Root video scan with the video extensions; here too the filter is
                            // not applied.
                            try
                            {
                                string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                {
                                    FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                    if (rootfileinfo.Exists && (rootfileinfo.Extension.ToLowerInvariant() == ".wmv" || rootfileinfo.Extension.ToLowerInvariant() == ".mpg" || rootfileinfo.Extension.ToLowerInvariant() == ".mpeg" || rootfileinfo.Extension.ToLowerInvariant() == ".mp4" || rootfileinfo.Extension.ToLowerInvariant() == ".mov"))
                                    {
                                        if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                        {
                                            treeParentViewItemChild.HasFiles = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ex.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when MouseUp event occurs in Tree View Item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        void fileBrowserTreeViewItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A press that turned into a drag scroll is not treated as a click. The scroll viewer
            // clears the flag only later, at Background priority, so it is still set here.
            if (Common.hasFileBrowserTreeViewScrolled)
            {
                return;
            }

            // A click on the expander arrow always reopens the first ExpandItems gate.
            if (e.OriginalSource is ToggleButton)
            {
                boolIsNotMouseUp = true;
            }

            // The handler sits on a root item, so e.Source can be that root or a nested item the
            // mouse-up bubbled from.
            FileBrowserTreeViewItem fileBrowser = e.Source as FileBrowserTreeViewItem;
            // Routes the click into the shared expansion logic, which is guarded by the two mouse
            // gates.
            ExpandItems(fileBrowser);
        }

        /// <summary>
        /// To expand the items from directories
        /// </summary>
        /// <param name="fileBrowserTreeViewItem"></param>
        private void ExpandItems(FileBrowserTreeViewItem fileBrowserTreeViewItem)
        {
            // Shared expansion path for clicks, selection changes and Expanded events. The first
            // call after LoadFileBrowser works synchronously and then clears
            // boolIsLoadedFromLoadFileBrowser; later calls hand the item to
            // BackgroundWorkerInstance2 with the loader showing. Both gates are reset to true at
            // the end.
            try
            {
                // Both gates must be open; after the reset at the end of each call they normally
                // are.
                if (boolIsNotMouseUp && boolIsSelected)
                {
                    // Moving focus off the path box raises its LostFocus handler, which switches
                    // the breadcrumb back on.
                    if (tbxFileLocation.IsFocused)
                        tvwDirectory.Focus();

                    // Every call after the first synchronous one goes through worker 2.
                    if (!boolIsLoadedFromLoadFileBrowser)
                    {
                        // Stored before the worker starts, because DoWork reads this field rather
                        // than taking an argument.
                        objFileBrowserTreeViewItemExpanded = fileBrowserTreeViewItem;
                        IsLoaderAnimationOn = true;
                        Loader.showpreloaderevent();
                        // While worker 2 is busy no new run starts, but the field already holds
                        // the newest item, which the running worker's completion uses for the
                        // breadcrumb.
                        if (!BackgroundWorkerInstance2.IsBusy)
                        {
                            BackgroundWorkerInstance2.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        // Only folders are reloaded; for a file item, only the txtPath updates
                        // below run.
                        if (fileBrowserTreeViewItem != null && !fileBrowserTreeViewItem.IsFile)
                        {
                            // A folder whose path equals Common.FilePath, which ExpandTreeViewItem
                            // stores on each load, is not loaded again unless
                            // IsSelectedNotExpanded forces it.
                            if (fileBrowserTreeViewItem.AbsolutePath.ToString() != Common.FilePath || IsSelectedNotExpanded)
                            {
                                // For the Libraries root, strExpandedPath is set to its folder;
                                // otherwise it is cleared, so the loaders use the item's own path.
                                if (fileBrowserTreeViewItem.MappedPath.ToLowerInvariant() == "libraries")
                                {
                                    strExpandedPath = fileBrowserTreeViewItem.Tag.ToString();
                                }
                                else
                                {
                                    strExpandedPath = string.Empty;
                                }
                                // Clears and refills the children, then updates CurrentMappedPath
                                // and Common.FilePath.
                                ExpandTreeViewItem(fileBrowserTreeViewItem);
                                fileBrowserTreeViewItem.IsSelected = true;
                                GenerateCurrentPathTree(fileBrowserTreeViewItem);

                                // The forced reload applies only once.
                                IsSelectedNotExpanded = false;
                            }
                        }
                        // In audio mode, selecting a non-empty audio file puts its name in
                        // txtPath, which enables OK through TextChanged.
                        if (Common.IsAudioFileLoaded)
                        {
                            fileBrowserTreeViewItem.IsSelected = true;
                            FileInfo fileinfo = new FileInfo(fileBrowserTreeViewItem.AbsolutePath.ToString());
                            if (fileinfo != null)
                            {
                                if (fileinfo.Exists)
                                {
                                    // Zero-byte files never fill the name box.
                                    if (fileinfo.Exists && fileinfo.Length > 0)
                                    {
                                        if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")
                                        {
                                            txtPath.Text = fileinfo.Name.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        // Video mode: a non-empty file with a video extension puts its name in
                        // txtPath.
                        if (Common.IsVideoFileLoaded)
                        {
                            fileBrowserTreeViewItem.IsSelected = true;
                            FileInfo fileinfo = new FileInfo(fileBrowserTreeViewItem.AbsolutePath.ToString());
                            if (fileinfo != null)
                            {
                                if (fileinfo.Exists)
                                {
                                    if (fileinfo.Exists && fileinfo.Length > 0)
                                    {
                                        if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))
                                        {
                                            txtPath.Text = fileinfo.Name.ToString();
                                        }
                                    }
                                }
                            }
                        }

                        // From here on, expansions go through BackgroundWorkerInstance2 until the
                        // next LoadFileBrowser.
                        boolIsLoadedFromLoadFileBrowser = false;
                    }
                }

                // The gates are reset whether or not anything was expanded.
                boolIsMouseUp = false;
                boolIsNotMouseUp = true;
                boolIsSelected = true;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To expand items on folder expand
        /// </summary>
        /// <param name="obj"></param>
        private void ExpandItemsOnExpand(object obj)
        {
            // Worker-2 version of ExpandItems, run on the UI thread. It reloads the folder, then
            // clears txtPath and disables OK before possibly refilling the name for a media file.
            // The breadcrumb is left to BackgroundWorkerInstance2_RunWorkerCompleted.
            try
            {
                // A null item skips the folder branch, but the mode checks below would then throw
                // into the catch.
                FileBrowserTreeViewItem fileBrowserTreeViewItem = (FileBrowserTreeViewItem)obj;
                if (fileBrowserTreeViewItem != null && !fileBrowserTreeViewItem.IsFile)
                {
                    // Same rule as in ExpandItems: the folder already held in Common.FilePath is
                    // skipped unless a reload is forced.
                    if (fileBrowserTreeViewItem.AbsolutePath.ToString() != Common.FilePath || IsSelectedNotExpanded)
                    {
                        if (fileBrowserTreeViewItem.MappedPath.ToLowerInvariant() == "libraries")
                        {
                            strExpandedPath = fileBrowserTreeViewItem.Tag.ToString();
                        }
                        else
                        {
                            strExpandedPath = string.Empty;
                        }
                        // Reloads the folder and records it in Common.FilePath.
                        ExpandTreeViewItem(fileBrowserTreeViewItem);
                        fileBrowserTreeViewItem.IsSelected = true;
                        IsSelectedNotExpanded = false;
                    }
                }
                // Clearing the text raises TextChanged, which disables OK as well.
                txtPath.Text = string.Empty;
                btnOK.IsEnabled = false;

                // In audio mode, a selected non-empty audio file refills txtPath, which enables OK
                // again.
                if (Common.IsAudioFileLoaded)
                {
                    fileBrowserTreeViewItem.IsSelected = true;
                    FileInfo fileinfo = new FileInfo(fileBrowserTreeViewItem.AbsolutePath.ToString());
                    if (fileinfo != null)
                    {
                        if (fileinfo.Exists)
                        {
                            if (fileinfo.Exists && fileinfo.Length > 0)
                            {
                                if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")
                                {
                                    txtPath.Text = fileinfo.Name.ToString();
                                }
                            }
                        }
                    }
                }
                // In video mode, a selected non-empty video file refills txtPath.
                if (Common.IsVideoFileLoaded)
                {
                    fileBrowserTreeViewItem.IsSelected = true;
                    FileInfo fileinfo = new FileInfo(fileBrowserTreeViewItem.AbsolutePath.ToString());
                    if (fileinfo != null)
                    {
                        if (fileinfo.Exists)
                        {
                            if (fileinfo.Exists && fileinfo.Length > 0)
                            {
                                if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))
                                {
                                    txtPath.Text = fileinfo.Name.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To do background work
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorkerInstance_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread and blocks until the STA tree-building thread finishes.
            try
            {
                // strInitialPath was set by LoadFileBrowser before RunWorkerAsync and ends up in
                // strSelectionPath.
                CallGetDetailsForTreeViewThread(strInitialPath);
                // Passes the freshly built list to the completion handler, which queues
                // BindTreeView with it.
                e.Result = lstTreeViewItems;
                // Holds the worker for 2 seconds, so the loader shows for at least that long.
                System.Threading.Thread.Sleep(2000);
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To handle OK on Error
        /// </summary>
        /// <param name="sender"></param>
        void Common_HandleOkOnError(object sender)
        {
            // Runs for every instance subscribed to the static Common event, not only for the one
            // showing an error.
            try
            {
                if (uc_ErrorMessageControl.Visibility == Visibility.Visible)
                {
                    uc_ErrorMessageControl.Visibility = Visibility.Hidden;
                    ErrorTransparentBG.Visibility = Visibility.Hidden;
                }
                // Clearing the name raises TextChanged, and OK is disabled explicitly as well.
                txtPath.Text = string.Empty;
                btnOK.IsEnabled = false;
                btnCancel.Focus();
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Mouse Button is up in ScrollViewer of Tree View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scvTvwDirectory_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The reset is queued at Background priority, so mouse-up handlers on the tree items
            // still see the scroll flag during this input event.
            try
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(UpdateTouchScrollStatus));
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Mouse Leaves ScrollViewer of Tree View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scvTvwDirectory_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Leaving the scroll viewer ends a drag in the same deferred way as releasing the
                // button.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(UpdateTouchScrollStatus));
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Sets the boolean to stop touch event of Tree View
        /// </summary>
        void UpdateTouchScrollStatus()
        {
            // Ends drag scrolling; PreviewMouseMove ignores moves until the next press.
            IsMouseDown = false;
            // Allows the next tree-item mouse-up to count as a click again.
            Common.hasFileBrowserTreeViewScrolled = false;
        }

        /// <summary>
        /// Event fires when Mouse Button is down on ScrollViewer of Tree View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scvTvwDirectory_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Drag state starts here; PreviewMouseMove does nothing until this is set.
                IsMouseDown = true;

                // The press position is the starting point for measuring scroll steps.
                previousX = Mouse.GetPosition(scvTvwDirectory).X;
                previousY = Mouse.GetPosition(scvTvwDirectory).Y;

                // Offsets start at zero for each press.
                offsetTop = 0;
                offsetLeft = 0;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Mouse moves on ScrollViewer of Tree View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scvTvwDirectory_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (IsMouseDown)
                {
                    // Any move while pressed marks the gesture as a scroll, even one below the
                    // 5-pixel step, so the item's mouse-up is ignored.
                    Common.hasFileBrowserTreeViewScrolled = true;
                    // Positions are taken relative to the scroll viewer.
                    currentX = Mouse.GetPosition(scvTvwDirectory).X;
                    currentY = Mouse.GetPosition(scvTvwDirectory).Y;

                    // Offset is previous minus current. Dragging the pointer up by 12 pixels gives
                    // +12, which scrolls the content down by 12.
                    offsetLeft = previousX - currentX;
                    offsetTop = previousY - currentY;

                    // Scrolls only on a step of more than 5 pixels. From previousY 100, a pointer
                    // at 93 scrolls by 7 and moves previousY to 93; a pointer at 97 does nothing
                    // and keeps 100.
                    if (Math.Abs(previousY - currentY) > 5)
                    {
                        scvTvwDirectory.ScrollToVerticalOffset(scvTvwDirectory.VerticalOffset + offsetTop);
                        // Resets the baseline only after a scroll, so small moves add up until one
                        // passes the threshold.
                        previousY = currentY;
                    }
                    // Horizontal scrolling uses the same threshold and baseline rule.
                    if (Math.Abs(previousX - currentX) > 5)
                    {
                        scvTvwDirectory.ScrollToHorizontalOffset(scvTvwDirectory.HorizontalOffset + offsetLeft);
                        previousX = currentX;
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when OK button lost Focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus leaving OK always goes back to the tree.
            tvwDirectory.Focus();
        }

        /// <summary>
        /// Event fires when Cancel button lost Focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus leaving Cancel goes to OK when it is enabled, and to the tree otherwise.
            if (btnOK.IsEnabled)
                btnOK.Focus();
            else
                tvwDirectory.Focus();
        }

        /// <summary>
        /// Shows the Current Path
        /// </summary>
        /// <param name="showCurrentPath"></param>
        private void ShowCurrentPath(bool showCurrentPath)
        {
            // Switches the path bar between the breadcrumb panel (true) and the editable location
            // box (false), which shows the current mapped path.
            try
            {
                // Breadcrumb mode shows the panel and empties the text box.
                if (showCurrentPath)
                {
                    if (spnlTreeViewHorizontal != null)
                        spnlTreeViewHorizontal.Visibility = Visibility.Visible;

                    if (tbxFileLocation != null)
                        tbxFileLocation.Text = string.Empty;
                }
                else
                {
                    // Edit mode hides the breadcrumb and fills tbxFileLocation with a path the
                    // user can change and confirm with Return.
                    if (spnlTreeViewHorizontal != null)
                        spnlTreeViewHorizontal.Visibility = Visibility.Collapsed;

                    if (tbxFileLocation != null)
                    {
                        // A mapped path with an extension is taken to be a file, so the box shows
                        // the mapped path of the selected item's parent instead.
                        if (Path.HasExtension(CurrentMappedPath))
                        {
                            // With no selected item the box keeps its previous text.
                            if (tvwDirectory.SelectedItem != null)
                                tbxFileLocation.Text = (((FileBrowserTreeViewItem)tvwDirectory.SelectedItem).Parent as FileBrowserTreeViewItem).MappedPath;
                        }
                        else
                        {
                            // For a folder path such as "Desktop\Trips", the box shows it
                            // unchanged.
                            tbxFileLocation.Text = CurrentMappedPath;
                        }
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when KeyDown event occurs in File Path TextBox of Current Path
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Key Event Arguments</param>
        private void tbxFileLocation_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Return acts; any other key is typed normally.
                if (e.Key == Key.Return)
                {
                    if (tbxFileLocation != null)
                    {
                        // An empty box selects nothing. Typed text must match tree headers level
                        // by level; for example "C:\Media" matches the "C:" drive root and then
                        // its "Media" child.
                        if (tbxFileLocation.Text.Length > 0)
                        {
                            // Reload the tree for the typed path
                            CallSelectTreeNodeThread(tbxFileLocation.Text);
                        }
                    }
                    // Moving focus to the breadcrumb raises tbxFileLocation_LostFocus, which
                    // switches back to breadcrumb mode.
                    tvwCurrenPath.Focus();
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Lost Focus event occurs in File Path TextBox of Current Path
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void tbxFileLocation_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box always goes back to the breadcrumb, whether or not anything was
            // entered.
            ShowCurrentPath(true);
        }

        /// <summary>
        /// Event fires when Got Focus event occurs in File Path TextBox of Current Path
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void tbxFileLocation_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the box closes any open crumb popup and switches to edit mode.
            try
            {
                // The popup is closed before the breadcrumb panel is hidden.
                CloseSelectedItemPopup();
                // Fills the box from CurrentMappedPath.
                ShowCurrentPath(false);
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Open File Browser with given path
        /// </summary>
        /// <param name="path"></param>
        public void LoadFileBrowser(string path)
        {
            // Public entry point. Callers set exactly one of Common's IsVideoFileLoaded,
            // IsPhotoFileLoaded, IsAudioFileLoaded or IsBackgroundPhotoFileLoaded before calling;
            // they are tested in that order and the first true one wins. The method resets the UI
            // for that mode, clears both trees and starts the background build of the tree.
            try
            {
                // Shared flag telling the rest of the program that a browser is open; HandleDone
                // and Cancel clear it.
                Common.IsFileBrowserOpened = true;
                // Resets the static loader guard in case an earlier session left it set.
                IsloderOn = false;
                // Makes the first expansion after this load run synchronously.
                boolIsLoadedFromLoadFileBrowser = true;
                // Suppresses the combo SelectionChanged handlers while SelectedIndex is reset
                // below; the flag is cleared at the end of the try.
                Common.IsSelectionChange = true;
                // Each session starts with the All filter.
                LoadedFileExtension = FindResource("FB_ext_All").ToString();

                // The mouse gates are reset only if no filter change has happened since the last
                // load.
                if (boolIsLoaded == false)
                {
                    boolIsNotMouseUp = true;
                    boolIsSelected = true;
                }

                // Video mode shows only the video combo and hides the picture list.
                if (Common.IsVideoFileLoaded)
                {
                    cmbFileExtensionVideo.SelectedIndex = 0;
                    cmbFileExtensionVideo.Visibility = Visibility.Visible;
                    cmbFileExtensionPhoto.Visibility = Visibility.Collapsed;
                    cmbFileExtension.Visibility = Visibility.Collapsed;
                    cmbFileExtensionAudio.Visibility = Visibility.Collapsed;
                    brdImagesOuterContainer.Visibility = Visibility.Collapsed;
                    lblSelectLocation.Content = FindResource("FB_SelectLocationVideoHeading").ToString();
                    tblListHeader.Text = FindResource("FB_Videos").ToString();
                }
                else if (Common.IsPhotoFileLoaded)
                {
                    // Photo mode shows the photo combo and the picture list.
                    cmbFileExtensionPhoto.SelectedIndex = 0;
                    cmbFileExtensionVideo.Visibility = Visibility.Collapsed;
                    cmbFileExtensionPhoto.Visibility = Visibility.Visible;
                    cmbFileExtension.Visibility = Visibility.Collapsed;
                    cmbFileExtensionAudio.Visibility = Visibility.Collapsed;
                    brdImagesOuterContainer.Visibility = Visibility.Visible;
                    lblSelectLocation.Content = FindResource("FB_SelectLocationPhotoHeading").ToString();
                    tblListHeader.Text = FindResource("FB_Pictures").ToString();
                }
                else if (Common.IsAudioFileLoaded)
                {
                    // Audio mode shows the audio combo and hides the picture list; tblListHeader
                    // is left unchanged.
                    cmbFileExtensionAudio.SelectedIndex = 0;
                    cmbFileExtensionVideo.Visibility = Visibility.Collapsed;
                    cmbFileExtensionPhoto.Visibility = Visibility.Collapsed;
                    cmbFileExtension.Visibility = Visibility.Collapsed;
                    cmbFileExtensionAudio.Visibility = Visibility.Visible;
                    brdImagesOuterContainer.Visibility = Visibility.Collapsed;
                    lblSelectLocation.Content = FindResource("FB_SelectLocationAudioHeading").ToString();
                }
                else if (Common.IsBackgroundPhotoFileLoaded)
                {
                    // Background-photo mode uses cmbFileExtension and the picture list.
                    cmbFileExtension.SelectedIndex = 0;
                    cmbFileExtensionVideo.Visibility = Visibility.Collapsed;
                    cmbFileExtensionPhoto.Visibility = Visibility.Collapsed;
                    cmbFileExtension.Visibility = Visibility.Visible;
                    cmbFileExtensionAudio.Visibility = Visibility.Collapsed;
                    brdImagesOuterContainer.Visibility = Visibility.Visible;
                    lblSelectLocation.Content = FindResource("FB_SelectLocationHeading").ToString();
                    tblListHeader.Text = FindResource("FB_Pictures").ToString();
                }

                // Focus starts on the tree, so keyboard navigation works at once.
                tvwDirectory.Focus();
                // Cleared here; any combo change sets it again.
                boolIsLoaded = false;
                txtPath.Text = string.Empty;
                // Read later by BackgroundWorkerInstance_DoWork on the worker thread.
                strInitialPath = path;
                // Resets the remembered picture path, matching the cleared picture list below.
                selectedPicturePath = string.Empty;
                var dir = new DirectoryInfo(path);
                // For "C:\Media\clip.wmv", the directory part "C:\Media" becomes
                // CurrentMappedPath.
                var parentDirectory = Path.GetDirectoryName(path);
                string currentFolder = string.Empty;
                // The setter also recomputes CurrentMappedParent.
                CurrentMappedPath = parentDirectory;
                var parentFolder = Path.GetDirectoryName(Common.FilePath);
                // currentFolder is the last segment: "clip.wmv" in the example, or "Media" for
                // "C:\Media".
                currentFolder = Path.GetFileName(path);

                // Only a last segment with an extension counts as a file name to pre-fill.
                string fileextension = Path.GetExtension(path);

                // "C:\Media\clip.wmv" puts "clip.wmv" in txtPath; "C:\Media" leaves the box empty.
                if (!string.IsNullOrEmpty(currentFolder) &&
                    !string.IsNullOrEmpty(fileextension))
                {
                    txtPath.Text = currentFolder;
                }

                // Only cmbFileExtension, the background-photo combo, is matched against the
                // extension.
                if (Path.GetExtension(path) != string.Empty)
                {
                    // Picks the first item whose text contains the extension, e.g. ".png"; the
                    // handler stays quiet because IsSelectionChange is still true.
                    for (int i = 0; i < cmbFileExtension.Items.Count; i++)
                    {
                        // Uses a substring match, so an extension can match an item that lists
                        // several extensions.
                        if (((ComboBoxItem)cmbFileExtension.Items[i]).Content.ToString().Contains(Path.GetExtension(path)))
                        {
                            ((ComboBoxItem)cmbFileExtension.Items[i]).IsSelected = true;
                            // The whole item text becomes the filter, not just the extension.
                            LoadedFileExtension = ((ComboBoxItem)cmbFileExtension.Items[i]).Content.ToString();
                            break;
                        }
                    }
                }

                // Empties the thumbnails from the previous session.
                lbxPictures.Items.Clear();
                lbxPictures.SelectedIndex = -1;
                lbxPictures.SelectedItem = string.Empty;
                // Sets OK for whatever name was pre-filled.
                EnableDisableDoneButton();

                // Set before the loader appears, so focus stays on the tree and expansions are
                // deferred until the worker completes.
                IsLoaderAnimationOn = true;
                // Queued at Send priority, so the loader shows as soon as this handler returns and
                // before normal-priority work.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(Loader.showpreloaderevent));
                // Both trees are emptied before the worker repopulates them.
                tvwDirectory.Items.Clear();
                tvwCurrenPath.Items.Clear();
                // A build already in progress is not restarted; that run keeps the strInitialPath
                // it read when it started.
                if (!BackgroundWorkerInstance.IsBusy)
                {
                    BackgroundWorkerInstance.RunWorkerAsync();
                }

                // Re-enables the combo handlers, since all programmatic selections are finished.
                Common.IsSelectionChange = false;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Get Details for Tree View
        /// </summary>
        private void CallGetDetailsForTreeViewThread(string path)
        {
            // Runs on the worker's pool thread and blocks it until GetDetailsForTreeView finishes
            // on its own STA thread.
            try
            {
                DirectoryInfo dir;

                // The Libraries known-folder lookup only happens when Common.IsHPTSDigitizerInUse
                // is false; its result is discarded and errors are swallowed.
                if (!Common.IsHPTSDigitizerInUse)
                {
                    try
                    {
                        dir = new DirectoryInfo(Microsoft.SDK.Samples.VistaBridge.Library.KnownFolders.KnownFolders.Libraries);
                    }
                    catch
                    {

                    }
                }

                // WPF controls can only be constructed on an STA thread, and GetDetailsForTreeView
                // creates one, so a pool thread, which is MTA, cannot run it directly.
                System.Threading.Thread oThread = new System.Threading.Thread(GetDetailsForTreeView);
                // The apartment state must be set before Start.
                oThread.SetApartmentState(System.Threading.ApartmentState.STA);
                oThread.Start();
                // Polls every 100 ms; this blocks only the worker thread, not the UI.
                while (oThread.IsAlive)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // Set after the tree details exist, so the completion handler selects this path
                // once binding is queued.
                strSelectionPath = path;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To call the select item thread.
        /// </summary>
        /// <param name="path"></param>
        private void CallSelectTreeNodeThread(string path)
        {
            try
            {
                // Fire-and-forget: the caller returns at once, and the selection runs later on the
                // UI thread.
                System.Threading.Thread oThread = new System.Threading.Thread(CallSelectTreeNodeDespatcher);
                oThread.SetApartmentState(System.Threading.ApartmentState.STA);
                // The path travels as the thread's start argument.
                oThread.Start(path);
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To call the select item thread.
        /// </summary>
        /// <param name="path"></param>
        private void CallSelectTreeNodeDespatcher(object path)
        {
            try
            {
                // Invoke blocks this helper thread until SelectTreeviewItem has finished on the UI
                // thread.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SelectTreeViewItem(SelectTreeviewItem), path);
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Gets the parent directory of the given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>Parent directory path or empty</returns>
        private string GetParentDirectoryPath(string path)
        {
            // Returns the parent folder's path, or an empty string for a null or empty path, a
            // path with no parent, or a failure.
            try
            {
                // An empty path skips the file-system call.
                if (!string.IsNullOrEmpty(path))
                {
                    // Directory.GetParent returns null for a root such as "C:\", which gives the
                    // empty result.
                    DirectoryInfo parentDirectory = Directory.GetParent(path);
                    if (parentDirectory != null)
                    {
                        return parentDirectory.ToString();
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            // Reached for empty input, for a root, and after a logged exception.
            return string.Empty;
        }

        /// <summary>
        /// Event fires when the text of the File Name TextBox changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Every edit is sanitized; typing "a:b.jpg" leaves "ab.jpg".
                if (txtPath.Text.Length > 0)
                {
                    // The text is written back only in sanitized form.
                    txtPath.Text = RemoveUnwantedChracters(txtPath.Text);
                }
                // Re-evaluates OK after every change, including programmatic ones such as txtPath
                // being cleared.
                EnableDisableDoneButton();
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when a key is pressed in the File Name TextBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPath_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // True only for Shift alone; Shift combined with Ctrl or Alt does not count.
                bool isShiftPressed = e.KeyboardDevice.Modifiers == ModifierKeys.Shift;
                // On a US keyboard layout this blocks / and \ in any case and, with Shift, ? " < >
                // | : and *; pasted text is still cleaned by RemoveUnwantedChracters.
                if ((isShiftPressed && (e.Key == Key.Oem2 || e.Key == Key.Oem7 || e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.Oem5 || e.Key == Key.Oem1 || e.Key == Key.D8)) || e.Key == Key.Oem2 || e.Key == Key.Oem5)
                {
                    // Marking the key handled stops the character from being typed.
                    e.Handled = true;
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Removes the characters which are not allowed in a file name
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns>Cleaned file name</returns>
        private string RemoveUnwantedChracters(string FileName)
        {
            // Removes the nine characters Windows forbids in file names, then turns a few
            // percent-escapes back into characters and '+' into a space. For example,
            // "My+Trip%26Co.jpg" becomes "My Trip&Co.jpg".
            StringBuilder stbFileName = new StringBuilder();
            try
            {
                stbFileName.Append(FileName);
                if (stbFileName.Length > 0)
                {
                    // The forbidden characters are removed before any decoding, so a '"' produced
                    // from "%22" below survives.
                    stbFileName = stbFileName.Replace("\\", "");
                    stbFileName = stbFileName.Replace("/", "");
                    stbFileName = stbFileName.Replace(":", "");
                    stbFileName = stbFileName.Replace("*", "");
                    stbFileName = stbFileName.Replace("?", "");
                    stbFileName = stbFileName.Replace("\"", "");
                    stbFileName = stbFileName.Replace("<", "");
                    stbFileName = stbFileName.Replace(">", "");
                    stbFileName = stbFileName.Replace("|", "");
                    // Percent-escapes are decoded in order, with "%25" last; "%2523" therefore
                    // becomes "%23", not "#".
                    stbFileName = stbFileName.Replace("%23", "#");
                    stbFileName = stbFileName.Replace("%22", "\"");
                    // Every plus sign becomes a space, including one typed on purpose.
                    stbFileName = stbFileName.Replace("+", " ");
                    stbFileName = stbFileName.Replace("%27", "'");
                    stbFileName = stbFileName.Replace("%26", "&");
                    // Decoding "%25" last keeps a literal percent from starting another escape in
                    // this pass.
                    stbFileName = stbFileName.Replace("%25", "%");
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            // On an exception, whatever the builder holds at that point is returned.
            return stbFileName.ToString();
        }

        /// <summary>
        /// Enables the Done button when a supported file name is entered
        /// </summary>
        private void EnableDisableDoneButton()
        {
            try
            {
                // Both the name and the extension are trimmed, so " .jpg" has an empty name and
                // "a.jpg " still has extension ".jpg".
                string fileName = Path.GetFileNameWithoutExtension(txtPath.Text).Trim();
                // The extension is lowered, so "clip.MP4" is accepted.
                string extension = Path.GetExtension(txtPath.Text).Trim().ToLowerInvariant();

                // Audio and video modes accept the combined audio and video extension list.
                if (Common.IsAudioFileLoaded || Common.IsVideoFileLoaded)
                {
                    // OK is enabled only when both the name and the extension pass: "clip.wmv"
                    // enables it, "clip.txt" does not.
                    if (fileName.Length > 0 && (extension == ".wav" || extension == ".mp3" || extension == ".wmv" || extension == ".mpg" || extension == ".mpeg" || extension == ".mp4" || extension == ".mov"))
                        btnOK.IsEnabled = true;
                    else
                        btnOK.IsEnabled = false;
                }
                else
                {
                    // Photo and background-photo modes accept the listed image extensions.
                    if (fileName.Length > 0 && (extension == ".jpg" || extension == ".jpeg" || extension == ".gif" || extension == ".bmp" || extension == ".png" || extension == ".tiff" || extension == ".tif"))
                        btnOK.IsEnabled = true;
                    else
                        btnOK.IsEnabled = false;
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when the selected item of the Tree View changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvwDirectory_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Fires for keyboard and programmatic selections as well as clicks.
                if (tvwDirectory.SelectedItem != null)
                {
                    FileBrowserTreeViewItem fileBrowserTreeViewItem = tvwDirectory.SelectedItem as FileBrowserTreeViewItem;
                    // Selecting a file changes nothing here; only folders update the mapped path.
                    if (fileBrowserTreeViewItem != null && !fileBrowserTreeViewItem.IsFile)
                    {
                        // The first gate must be open before the expansion runs.
                        if (boolIsNotMouseUp)
                        {
                            ExpandItems(fileBrowserTreeViewItem);
                        }
                        // The breadcrumb's mapped path follows the selected folder even when no
                        // expansion ran.
                        CurrentMappedPath = fileBrowserTreeViewItem.MappedPath;
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when a key is pressed in the Tree View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvwDirectory_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Return is handled separately; every other key goes through the same file-name
                // key filter as txtPath_KeyDown.
                if (e.Key != Key.Return)
                {
                    bool isShiftPressed = e.KeyboardDevice.Modifiers == ModifierKeys.Shift;
                    // Same US-layout key set as txtPath_KeyDown: / and \ are always blocked, the
                    // rest only with Shift alone.
                    if ((isShiftPressed && (e.Key == Key.Oem2 || e.Key == Key.Oem7 || e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.Oem5 || e.Key == Key.Oem1 || e.Key == Key.D8)) || e.Key == Key.Oem2 || e.Key == Key.Oem5)
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    // e.Source is the item that raised the key event.
                    FileBrowserTreeViewItem fileBrowserTreeViewItem = e.Source as FileBrowserTreeViewItem;
                    // Return on an item flagged IsNewlyAddedNode selects it.
                    if (fileBrowserTreeViewItem != null && fileBrowserTreeViewItem.IsNewlyAddedNode)
                    {
                        fileBrowserTreeViewItem.IsSelected = true;
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Select Tree View Item based on File Path
        /// </summary>
        /// <param name="dirPath">string type File Path</param>
        private void SelectTreeviewItem(string dirPath)
        {
            // Walks tvwDirectory one path segment at a time, matching each segment with the first
            // item whose Header equals it, and expands every match so the next level exists. The
            // last segment is selected. An unmatched segment with an extension is taken as the
            // file name; any other unmatched segment ends the walk, with an error unless the path
            // equals Common.FilePath.
            try
            {
                // "Desktop\Trips" splits into "Desktop" and "Trips"; "C:\Media" into "C:" and
                // "Media". Empty segments are skipped but still count in the array length.
                string[] seperatedList = dirPath.Split(DirectorySepratorChracter);
                // The search starts at the root items.
                ItemCollection parentTreeViewItems = tvwDirectory.Items;
                FileBrowserTreeViewItem previousselectedItem = null;
                int itemCount = 0;
                // Captured before the walk, because expansions during the walk overwrite
                // Common.FilePath.
                string tempPath = Common.FilePath;
                // Each match replaces parentTreeViewItems, so the search moves down one level per
                // segment.
                foreach (var item in seperatedList)
                {
                    string strtreeViewSelectedPath = item;

                    // Blank segments, for example from a leading separator, are skipped without
                    // advancing itemCount.
                    if (!string.IsNullOrEmpty(strtreeViewSelectedPath))
                    {
                        // Headers are compared exactly, including case; "c:" does not match the
                        // "C:" root.
                        var selectedTreeItems = from childs in parentTreeViewItems.Cast<FileBrowserTreeViewItem>()
                                                where ((string)childs.Header == strtreeViewSelectedPath)
                                                select childs;

                        // FirstOrDefault picks the first match, so with duplicate headers the
                        // first item wins.
                        FileBrowserTreeViewItem selectedItem = selectedTreeItems.FirstOrDefault();

                        if (selectedItem != null)
                        {
                            previousselectedItem = selectedItem;
                            // The flag is false while IsSelected is set, so a selection-driven
                            // ExpandItems call goes through worker 2.
                            boolIsLoadedFromLoadFileBrowser = false;
                            // Selects only when itemCount reaches the last array index. For
                            // "Desktop\Trips", "Trips" is matched at count 1 = 2 - 1.
                            if (itemCount == seperatedList.Length - 1)
                            {
                                // Selects the final segment's item.
                                selectedItem.IsSelected = true;
                                selectedItem.BringIntoView();
                                // The breadcrumb is rebuilt from scratch for the selected item.
                                tvwCurrenPath.Items.Clear();
                                GenerateCurrentPathTree(previousselectedItem);
                            }
                            // True again before IsExpanded is set, so the Expanded handler loads
                            // the children synchronously and selectedItem.Items holds the next
                            // level before the walk continues.
                            boolIsLoadedFromLoadFileBrowser = true;
                            // Expanding raises Expanded, which bubbles to the root's handler and
                            // on to ExpandItems.
                            selectedItem.IsExpanded = true;
                            // The next segment is searched among this item's freshly loaded
                            // children.
                            parentTreeViewItems = selectedItem.Items;

                            itemCount++;
                        }
                        else
                        {
                            // An unmatched segment with an extension is treated as the file name
                            // for the last matched folder.
                            if (Path.HasExtension(strtreeViewSelectedPath))
                            {
                                // Filling txtPath also re-evaluates OK.
                                txtPath.Text = strtreeViewSelectedPath;
                                if (previousselectedItem != null)
                                {
                                    tvwCurrenPath.Items.Clear();
                                    GenerateCurrentPathTree(previousselectedItem);
                                }
                            }
                            else
                            {
                                // An unmatched folder segment is accepted only when the whole path
                                // equals the folder last recorded in Common.FilePath.
                                if (dirPath == tempPath)
                                {
                                    if (previousselectedItem != null)
                                    {
                                        previousselectedItem.IsExpanded = true;
                                        tvwCurrenPath.Items.Clear();
                                        GenerateCurrentPathTree(previousselectedItem);
                                    }
                                }
                                else
                                {
                                    // Any other unmatched folder shows the FB_FilePathNotExists
                                    // error over a dimmed background, with focus on OK.
                                    ErrorTransparentBG.Visibility = Visibility.Visible;
                                    uc_ErrorMessageControl.Open(FindResource("FB_FilePathNotExists").ToString(), this, true, false);
                                    uc_ErrorMessageControl.Visibility = Visibility.Visible;
                                    uc_ErrorMessageControl.SetFocusToOkButton();
                                }
                                // Stops at the first unmatched folder segment, whether or not an
                                // error was shown.
                                break;
                            }
                        }
                    }
                }

                // Any completed walk ends first-time mode.
                Common.boolIsFileBrowserLoadedFirstTime = false;
                // Allows the next first-time load to capture Common.FilePath into strTemp again.
                IsAssigned = false;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }

        }

        /// <summary>
        /// Runs on the STA thread from CallGetDetailsForTreeViewThread. It builds the root list:
        /// the Libraries node (when the digitizer flag is clear and the known folder resolves), the
        /// Desktop, then every fixed drive, each with one level of children. Removable, network and
        /// optical drives are left out.
        /// </summary>
        private void GetDetailsForTreeView()
        {
            try
            {
                // Structs are built here and turned into controls later by BindTreeView on the UI
                // thread.
                structTreeViewItem structTreeViewItem;
                FileBrowserTreeViewItem treeParentViewItemChild = new FileBrowserTreeViewItem();
                structTreeViewItem structTreeViewItemChild;
                structTreeViewItemChild = new structTreeViewItem();
                // FindResource is called from this worker thread; a null style just leaves
                // ItemStyle unset.
                Style parentItemStyleHorizontal = FindResource("TreeViewItemStyleVertical") as Style;

                DriveInfo driveInfo;
                // Every logical drive string has a trailing backslash, e.g. "C:\".
                string[] paths = Directory.GetLogicalDrives();
                lstTreeViewItems = new List<structTreeViewItem>();

                // When Common.IsHPTSDigitizerInUse is true, the Libraries node is left out.
                if (!Common.IsHPTSDigitizerInUse)
                {
                    // AddLibraryNode returns a struct with null Items when the known folder cannot
                    // be resolved.
                    structTreeViewItemChild = AddLibraryNode();
                    // A null Items list means the library node failed, so it is not added.
                    if (structTreeViewItemChild.Items != null)
                        lstTreeViewItems.Add(structTreeViewItemChild);
                }

                // The Desktop node is always added, even if its listing failed.
                structTreeViewItemChild = AddDesktopNode();
                lstTreeViewItems.Add(structTreeViewItemChild);

                // The drives follow the Desktop in the order the system reports them.
                for (int pathCount = 0; pathCount < paths.Length; pathCount++)
                {
                    // Cuts from the last backslash: "C:\" becomes "C:", which is used as both
                    // Header and MappedPath.
                    int index = paths[pathCount].LastIndexOf('\\');
                    string path = paths[pathCount].Remove(index, paths[pathCount].Length - index);
                    structTreeViewItem = new structTreeViewItem();

                    if (parentItemStyleHorizontal != null)
                        structTreeViewItem.ItemStyle = parentItemStyleHorizontal;

                    structTreeViewItem.Header = path;
                    // Tag keeps the trailing backslash, so directory listing works on the drive
                    // root.
                    structTreeViewItem.Tag = paths[pathCount];
                    structTreeViewItem.MappedPath = path;
                    // DriveInfo accepts "C:" as a drive name.
                    driveInfo = new DriveInfo(path);
                    DriveType type = driveInfo.DriveType;
                    // Comparing the enum name with "fixed" is the same as testing for
                    // DriveType.Fixed.
                    if ((type).ToString().ToLowerInvariant() == "fixed")
                    {
                        // Only fixed drives are listed; the value passes through both loaders
                        // because the struct is copied.
                        structTreeViewItem = LoadDirectoriesForTreeViewList(structTreeViewItem);
                        structTreeViewItem = LoadFilesForTreeViewList(structTreeViewItem);
                        // Drive roots get the full set of event handlers in BindTreeView.
                        structTreeViewItem.AttachHandlers = true;
                        lstTreeViewItems.Add(structTreeViewItem);
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Collapsed event occurs in Tree View Item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void fileBrowserTreeViewItem_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collapse events from nested items bubble to the root's handler, so e.Source can
                // be any folder.
                FileBrowserTreeViewItem fileBrowserTreeViewItem = e.Source as FileBrowserTreeViewItem;
                if (fileBrowserTreeViewItem != null && !fileBrowserTreeViewItem.IsFile)
                {
                    // Collapsing a folder other than the one recorded in Common.FilePath reloads,
                    // reselects and re-breadcrumbs it.
                    if (fileBrowserTreeViewItem.AbsolutePath.ToString() != Common.FilePath)
                    {
                        if (fileBrowserTreeViewItem.MappedPath.ToLowerInvariant() == "libraries")
                        {
                            strExpandedPath = fileBrowserTreeViewItem.Tag.ToString();
                        }
                        else
                        {
                            strExpandedPath = string.Empty;
                        }
                        // Reloading replaces the children, so the next expansion shows fresh
                        // contents.
                        ExpandTreeViewItem(fileBrowserTreeViewItem);
                        fileBrowserTreeViewItem.IsSelected = true;
                        GenerateCurrentPathTree(fileBrowserTreeViewItem);
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            // Marked handled whether or not a reload happened, so ancestors do not process the
            // same collapse.
            e.Handled = true;
        }

        /// <summary>
        /// Preparing Library Node
        /// </summary>
        private structTreeViewItem AddLibraryNode()
        {
            // Builds the Libraries root with one child per .library-ms file in the Libraries known
            // folder. If the folder cannot be resolved, Items stays null and GetDetailsForTreeView
            // leaves the node out.
            structTreeViewItem structTreeViewItem;
            structTreeViewItem = new structTreeViewItem();
            try
            {
                // The style is applied when the resource exists, even if the folder lookup then
                // fails.
                Style parentItemStyleHorizontal = FindResource("TreeViewItemStyleVertical") as Style;
                if (parentItemStyleHorizontal != null)
                    structTreeViewItem.ItemStyle = parentItemStyleHorizontal;
                DirectoryInfo dir;
                // Resolving the known folder can throw; in that case the node is returned with
                // Items null.
                try
                {
                    dir = new DirectoryInfo(Microsoft.SDK.Samples.VistaBridge.Library.KnownFolders.KnownFolders.Libraries);
                }
                catch
                {
                    // Returns early with Items null, the signal GetDetailsForTreeView checks for.
                    return structTreeViewItem;
                }
                // Header and MappedPath are the folder name, e.g. "Libraries". ExpandItems and the
                // filter handlers compare MappedPath against "libraries".
                structTreeViewItem.Header = dir.Name;
                structTreeViewItem.Tag = dir.ToString();
                structTreeViewItem.MappedPath = dir.Name;
                // The list is created only after the folder resolved, so a non-null Items means
                // success.
                structTreeViewItem.Items = new List<structTreeViewItem>();
                structTreeViewItem structTreeViewItemLibrary;

                #region Library Added

                // GetFiles is outside the inner try; if it throws, the outer catch logs the error
                // and returns the node with an empty list.
                foreach (FileInfo f in dir.GetFiles())
                {
                    if (Path.HasExtension(f.ToString()))
                    {
                        if (f.Extension.ToLowerInvariant() == ".library-ms")
                        {
                            structTreeViewItemLibrary = new structTreeViewItem();

                            // Each library file is opened to read its display name and full name.
                            ShellLibrary library = ShellLibrary.Load(f.FullName, false);

                            // Nothing is added for a library that loads as null.
                            if (library != null)
                            {
                                structTreeViewItemLibrary.Header = library.Name;
                                structTreeViewItemLibrary.Tag = library.FullName;
                                structTreeViewItemLibrary.IsLibrary = true;
                                // A child's mapped path is the root name plus the library name,
                                // e.g. "Libraries\Music".
                                structTreeViewItemLibrary.MappedPath = structTreeViewItem.MappedPath + DirectorySepratorChracter + library.Name;
                                structTreeViewItem.Items.Add(structTreeViewItemLibrary);
                            }
                        }
                    }
                }

                #endregion

                // Set only when the listing completed without an exception.
                structTreeViewItem.AttachHandlers = true;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            // Also returned after a logged exception; Items may then be partly filled.
            return structTreeViewItem;
        }

        /// <summary>
        /// Preparing Desktop Node
        /// </summary>
        private structTreeViewItem AddDesktopNode()
        {
            // Builds the Desktop root with its visible subfolders and library files, one level
            // deep.
            structTreeViewItem structTreeViewItem;
            structTreeViewItem = new structTreeViewItem();
            try
            {
                Style parentItemStyleHorizontal = FindResource("TreeViewItemStyleVertical") as Style;
                if (parentItemStyleHorizontal != null)
                    structTreeViewItem.ItemStyle = parentItemStyleHorizontal;
                // Tag holds the absolute Desktop path from the special-folder lookup.
                structTreeViewItem.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                DirectoryInfo dir = new DirectoryInfo(structTreeViewItem.Tag.ToString());
                structTreeViewItem.Header = dir.Name;
                structTreeViewItem.MappedPath = dir.Name;
                // The struct is passed by value, so the returned copy must be kept.
                structTreeViewItem = LoadDirectoriesForTreeViewList(structTreeViewItem);
                structTreeViewItem = LoadFilesForTreeViewList(structTreeViewItem);
                // Desktop gets the full root handler set in BindTreeView.
                structTreeViewItem.AttachHandlers = true;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            return structTreeViewItem;
        }

        /// <summary>
        /// Event fires when Lost Focus event occurs in Tree View Item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void FileBrowserTreeViewItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // e.Source is the item losing focus.
                FileBrowserTreeViewItem fileBrowserTreeViewItem = e.Source as FileBrowserTreeViewItem;
                if (fileBrowserTreeViewItem != null && fileBrowserTreeViewItem.IsNewlyAddedNode)
                {
                    fileBrowserTreeViewItem.IsSelected = true;
                }
                // Marked handled, so ancestors do not run their own focus logic.
                e.Handled = true;

            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To remove the newly added node.
        /// </summary>
        /// <param name="newFileBrowserTreeViewItem"></param>
        private void RemoveNewlyAddedNode(FileBrowserTreeViewItem newFileBrowserTreeViewItem)
        {
            // Removes an item from its parent item, selects the parent and sets
            // IsFolderNameMaxLengthExceeded.
            try
            {
                // A root item's parent is the TreeView, not a FileBrowserTreeViewItem, so roots
                // cannot be removed here.
                FileBrowserTreeViewItem fileBrowserTreeViewItem = newFileBrowserTreeViewItem.Parent as FileBrowserTreeViewItem;
                if (fileBrowserTreeViewItem != null)
                {
                    // The removed item's own children go with it.
                    fileBrowserTreeViewItem.Items.Remove(newFileBrowserTreeViewItem);
                    fileBrowserTreeViewItem.IsSelected = true;
                    // The flag is only ever set, never reset, in this class.
                    IsFolderNameMaxLengthExceeded = true;

                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Got Focus event occurs in Tree View Item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void FileBrowserTreeViewItem_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when Expanded event occurs in Tree View Item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void FileBrowserTreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clicking the expander arrow opens both gates, so arrow clicks always reach
                // ExpandItems.
                if (e.OriginalSource is ToggleButton)
                {
                    boolIsNotMouseUp = true;
                    boolIsSelected = true;
                }
                // Other Expanded events, such as those from setting IsExpanded in
                // SelectTreeviewItem, pass only if both gates are open.
                if (boolIsNotMouseUp && boolIsSelected)
                {
                    FileBrowserTreeViewItem fileBrowserTreeViewItem = e.Source as FileBrowserTreeViewItem;
                    ExpandItems(fileBrowserTreeViewItem);
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            // Marked handled, so the Expanded event does not keep bubbling to outer handlers.
            e.Handled = true;
        }

        /// <summary>
        /// Generating Current Path
        /// </summary>
        /// <param name="selectedFileBrowserTreeViewItem">FileBrowserTreeViewItem type selected Tree View Item</param>
        private void GenerateCurrentPathTree(FileBrowserTreeViewItem selectedFileBrowserTreeViewItem)
        {
            // Collects the selected item and its ancestor folders as clones, leaf first, and
            // passes them to AddSelectedNodeToCurrentPath, which reverses them into root-first
            // crumbs.
            try
            {
                List<FileBrowserTreeViewItem> lstSelectedNodePath = new List<FileBrowserTreeViewItem>();
                // The walk stops at a root, whose Parent is the TreeView and so casts to null.
                while (selectedFileBrowserTreeViewItem != null)
                {
                    // File items are skipped, so selecting a file shows its folder chain.
                    if (!selectedFileBrowserTreeViewItem.IsFile)
                    {
                        // Each entry is a Clone of the item; for Desktop\Trips the list is [Trips,
                        // Desktop].
                        lstSelectedNodePath.Add(selectedFileBrowserTreeViewItem.Clone() as FileBrowserTreeViewItem);
                    }
                    // Moves one level up the logical tree.
                    selectedFileBrowserTreeViewItem = selectedFileBrowserTreeViewItem.Parent as FileBrowserTreeViewItem;
                }
                // The list is still leaf-first; the overload reverses it.
                AddSelectedNodeToCurrentPath(lstSelectedNodePath);
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To Load the Library Content.
        /// </summary>
        /// <param name="selectedFileBrowserTreeViewItem"></param>
        /// <returns></returns>
        private FileBrowserTreeViewItem LoadLibraryContent(FileBrowserTreeViewItem selectedFileBrowserTreeViewItem)
        {
            // Merges the children of every folder in a shell library into the item. Each folder is
            // temporarily set as Tag and AbsolutePath and then listed; afterwards Tag goes back to
            // the .library-ms path, while AbsolutePath keeps the last folder. The item is marked
            // as a library.
            try
            {
                #region Library Added

                // Tag must still hold the .library-ms path on entry.
                FileInfo fileInfoLibrary = new FileInfo(selectedFileBrowserTreeViewItem.Tag.ToString());
                ShellLibrary library = ShellLibrary.Load(fileInfoLibrary.FullName, false);
                IList<string> lstFolders = library.GetFolders();
                string strLibrarypath = selectedFileBrowserTreeViewItem.Tag.ToString();
                string strHeaderpath = selectedFileBrowserTreeViewItem.MappedPath;

                // Folders A and B give A's subfolders and files, then B's, all appended to the
                // same item.
                foreach (string s in lstFolders)
                {
                    // The loaders read Tag, so it is pointed at the current folder before each
                    // pass.
                    selectedFileBrowserTreeViewItem.Tag = s;
                    selectedFileBrowserTreeViewItem.MappedPath = strHeaderpath;
                    selectedFileBrowserTreeViewItem.AbsolutePath = s;
                    // Appends subfolders together with their next-level details.
                    selectedFileBrowserTreeViewItem = LoadDirectoriesForTreeView(selectedFileBrowserTreeViewItem, true);
                    selectedFileBrowserTreeViewItem = LoadFilesForTreeView(selectedFileBrowserTreeViewItem);
                }
                // Restoring Tag lets the next load and HandleDone find the library file again.
                // AbsolutePath keeps the last folder, and ExpandTreeViewItem copies it into
                // Common.FilePath.
                selectedFileBrowserTreeViewItem.Tag = strLibrarypath;
                if (selectedFileBrowserTreeViewItem != null && selectedFileBrowserTreeViewItem.Items.Count > 0)
                {
                    selectedFileBrowserTreeViewItem.HasFiles = true;
                }
                // Library status is kept even when no folder was listed.
                selectedFileBrowserTreeViewItem.IsLibrary = true;
                #endregion
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            // The same instance is returned, also after a logged failure.
            return selectedFileBrowserTreeViewItem;
        }

        /// <summary>
        /// Add selected node to current path
        /// </summary>
        /// <param name="strSelectedPath"></param>
        private void AddSelectedNodeToCurrentPath(string strSelectedPath)
        {
            // Rebuilds the breadcrumb from a separator-delimited path, one crumb per non-empty
            // segment, then records the path in CurrentMappedPath and CurrentPath.
            try
            {
                FileBrowserTreeViewItem treeViewItem;
                Style ItemStyleHorizontal = FindResource("TreeViewItemStyleHorizontal") as Style;
                tvwCurrenPath.Items.Clear();

                // "C:\Media" splits into "C:" and "Media".
                string[] splittedPath = strSelectedPath.Split(DirectorySepratorChracter);
                StringBuilder stbPathString = new StringBuilder();
                stbPathString.Append("");
                // Segments accumulate in stbPathString, so each crumb's Tag is the full path up to
                // that segment.
                foreach (string path in splittedPath)
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        treeViewItem = new FileBrowserTreeViewItem();
                        if (ItemStyleHorizontal != null)
                        {
                            treeViewItem.Style = ItemStyleHorizontal;
                            treeViewItem.ItemContainerStyle = ItemStyleHorizontal;
                        }
                        // Crumb clicks re-select through
                        // FileBrowserTreeViewItem_MouseLeftButtonUp.
                        treeViewItem.MouseLeftButtonUp += FileBrowserTreeViewItem_MouseLeftButtonUp;
                        treeViewItem.Header = path;
                        // For "C:\Media", the first crumb's Tag is GetFullPath("C:\") = "C:\" and
                        // the second's is "C:\Media\".
                        treeViewItem.Tag = Path.GetFullPath(stbPathString.ToString() + path + DirectorySepratorChracter);
                        // Lists the crumb's subfolders without next-level details.
                        treeViewItem = LoadDirectoriesForTreeView(treeViewItem, false);
                        tvwCurrenPath.Items.Add(treeViewItem);
                        // Cuts Tag back to the last separator: "C:\Media\" gives "C:\Media".
                        string hasFilePath = treeViewItem.Tag.ToString().Substring(0,
                            treeViewItem.Tag.ToString().LastIndexOf(DirectorySepratorChracter));
                        if (!string.IsNullOrEmpty(hasFilePath) && hasFilePath.Length > 0)
                        {

                            if (Directory.GetDirectories(treeViewItem.AbsolutePath.ToString()).Length > 0)
                            {
                                if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                    treeViewItem.HasFiles = true;
                            }
                            else
                            {
                                if (treeViewItem != null)
                                    treeViewItem.HasFiles = false;
                            }
                        }
                        stbPathString.Append(path + DirectorySepratorChracter);
                    }
                }
                // The whole path becomes CurrentMappedPath, whose setter also updates
                // CurrentMappedParent.
                CurrentMappedPath = strSelectedPath;
                CurrentPath = CurrentMappedPath;
                CurrentPathParent = CurrentMappedParent;
                // Scrolled to the right end so the deepest crumb is visible.
                if (scvCurrentPath != null)
                    scvCurrentPath.ScrollToRightEnd();

            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }


        /// <summary>
        /// Add selected node to current path
        /// </summary>
        /// <param name="SelectedNodePathList"></param>
        private void AddSelectedNodeToCurrentPath(List<FileBrowserTreeViewItem> SelectedNodePathList)
        {
            // Builds breadcrumb crumbs from the root-first list of cloned tree items, styles them,
            // and decides for each whether it shows a drop-down arrow. The arrow appears for the
            // Libraries root or a library with children, or for a folder with a visible
            // non-hidden, non-system subfolder.
            try
            {
                if (SelectedNodePathList != null)
                {
                    if (SelectedNodePathList.Count > 0)
                    {
                        // Crumbs use a horizontal style; their children use a popup style when
                        // that resource exists.
                        Style ItemStyleHorizontal = FindResource("TreeViewItemStyleHorizontal") as Style;
                        Style ItemStyleHorizontalPopUp = FindResource("TreeViewItemStyleHorizontalPopUp") as Style;
                        tvwCurrenPath.Items.Clear();
                        // GenerateCurrentPathTree builds the list leaf first; reversing puts the
                        // root crumb first.
                        SelectedNodePathList.Reverse();

                        FileBrowserTreeViewItem treeViewItem = null;

                        // Runs once per ancestor; a crumb is added only when the style resource
                        // and the clone are both present.
                        for (int i = 0; i < SelectedNodePathList.Count; i++)
                        {
                            // The list already holds clones, and each crumb is cloned once more.
                            treeViewItem = SelectedNodePathList[i].Clone() as FileBrowserTreeViewItem;
                            if ((ItemStyleHorizontal != null) && (treeViewItem != null))
                            {
                                treeViewItem.Style = ItemStyleHorizontal;
                                if (ItemStyleHorizontalPopUp != null)
                                {
                                    treeViewItem.ItemContainerStyle = ItemStyleHorizontalPopUp;
                                }
                                // Left-button clicks on a crumb go to
                                // FileBrowserTreeViewItem_MouseLeftButtonUp.
                                treeViewItem.MouseLeftButtonUp += new MouseButtonEventHandler(FileBrowserTreeViewItem_MouseLeftButtonUp);
                                tvwCurrenPath.Items.Add(treeViewItem);
                                // AbsolutePath must contain a backslash; "C:\Media" gives "C:".
                                string hasFilePath = treeViewItem.AbsolutePath.ToString().Substring(0, treeViewItem.AbsolutePath.ToString().LastIndexOf("\\"));

                                if (!string.IsNullOrEmpty(hasFilePath) && hasFilePath.Length > 0)
                                {

                                    string[] dirs;
                                    // For a library, the folder that holds the library file is
                                    // listed instead of the library path itself.
                                    if (treeViewItem.Tag.ToString().Contains(".library-ms"))
                                    {
                                        // Lists the directory part of AbsolutePath.
                                        dirs = Directory.GetDirectories(treeViewItem.AbsolutePath.Substring(0, treeViewItem.AbsolutePath.ToString().LastIndexOf("\\")));
                                    }
                                    else
                                    {
                                        dirs = Directory.GetDirectories(treeViewItem.AbsolutePath.ToString());
                                    }

                                    // The Libraries root keeps its arrow when it has children.
                                    if (treeViewItem.MappedPath.ToLowerInvariant() == "libraries" && treeViewItem.Items.Count > 0)
                                    {
                                        if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                            treeViewItem.HasFiles = true;
                                    }
                                    else if (treeViewItem.Tag.ToString().Contains(".library-ms") && treeViewItem.Items.Count > 0)
                                    {
                                        if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                            treeViewItem.HasFiles = true;
                                    }
                                    else if ((dirs != null) && (dirs.Length > 0))
                                    {
                                        // Any non-hidden, non-system subfolder raises the arrow;
                                        // the loop does not break early.
                                        foreach (string dir in dirs)
                                        {
                                            DirectoryInfo dirInfo = new DirectoryInfo(dir);

                                            // Same hidden and system filter as the tree loaders.
                                            if (dirInfo != null && (dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (dirInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                                            {
                                                if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                    treeViewItem.HasFiles = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No subfolders clears the arrow.
                                        if (treeViewItem != null)
                                            treeViewItem.HasFiles = false;
                                    }
                                }
                            }
                            // Scrolled after every crumb, so the view ends at the deepest one.
                            if (scvCurrentPath != null)
                                scvCurrentPath.ScrollToRightEnd();
                        }
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Event fires when MouseLeftButtonUp event occurs in Tree View Item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void FileBrowserTreeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // e.Source is the crumb or popup item that was clicked.
                FileBrowserTreeViewItem treeViewItem = e.Source as FileBrowserTreeViewItem;
                if (treeViewItem != null)
                {
                    // Only items without children and with a parent trigger navigation.
                    if (!treeViewItem.HasItems && treeViewItem.Parent != null)
                    {
                        // Navigates by mapped path, e.g. "Desktop\Trips", through the same walk
                        // the location box uses.
                        CallSelectTreeNodeThread(treeViewItem.MappedPath);
                    }
                }

            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Expands Tree View Item based on File Path of Selected Item
        /// </summary>
        /// <param name="currentTreeViewItem">FileBrowserTreeViewItem type Tree View Item</param>
        private void ExpandTreeViewItem(FileBrowserTreeViewItem currentTreeViewItem)
        {
            // Reloads one item. It clears the picture list and txtPath, drops the item's children
            // and restyles it, then fills it from the library or from its folder, and finally
            // records its paths in CurrentMappedPath and Common.FilePath. While the loader is on,
            // the folder loading is deferred through the dispatcher.
            try
            {
                // Vertical style for tree items; a null resource leaves the current style.
                Style ParentItemStyleHorizontal = FindResource("TreeViewItemStyleVertical") as Style;
                // Old thumbnails go first; LoadFilesForTreeView may queue new ones.
                lbxPictures.Items.Clear();
                lbxPictures.SelectedIndex = -1;
                lbxPictures.SelectedItem = string.Empty;
                lbxPictures.ScrollToTop();
                selectedPicturePath = string.Empty;
                // Clearing txtPath also disables OK through TextChanged.
                txtPath.Text = string.Empty;

                // Drops all old children, so the loaders can append a fresh list.
                currentTreeViewItem.Items.Clear();

                // Applied to the item and to its child containers.
                if (ParentItemStyleHorizontal != null)
                {
                    currentTreeViewItem.Style = ParentItemStyleHorizontal;
                    currentTreeViewItem.ItemContainerStyle = ParentItemStyleHorizontal;
                }

                // If the selected tree view item is a library, load the library content,
                // else load the directories and files of the item.
                #region Library Content

                if (currentTreeViewItem.IsLibrary)
                    currentTreeViewItem = LoadLibraryContent(currentTreeViewItem);
                else
                {
                    // During a background load, the folder listing is queued at Send priority;
                    // CurrentMappedPath and Common.FilePath below are then set before the children
                    // exist.
                    if (IsLoaderAnimationOn)
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new LoadContent(LoadContentForTreeviewItem), currentTreeViewItem);
                    else
                    {
                        // Runs synchronously: subfolders with next-level details, then files.
                        currentTreeViewItem = LoadDirectoriesForTreeView(currentTreeViewItem, true);
                        currentTreeViewItem = LoadFilesForTreeView(currentTreeViewItem);
                    }
                }

                #endregion

                // The setter also updates CurrentMappedParent.
                CurrentMappedPath = currentTreeViewItem.MappedPath;

                // ExpandItems and ExpandItemsOnExpand compare against this value to skip reloading
                // the same folder; for a library it is the last folder listed.
                Common.FilePath = currentTreeViewItem.AbsolutePath;
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To Call the Load Method for Tree View Item
        /// </summary>
        /// <param name="currentTreeViewItem"></param>
        private void LoadContentForTreeviewItem(FileBrowserTreeViewItem currentTreeViewItem)
        {
            // Deferred form of the synchronous branch in ExpandTreeViewItem, run on the
            // dispatcher.
            try
            {
                currentTreeViewItem = LoadDirectoriesForTreeView(currentTreeViewItem, true);
                currentTreeViewItem = LoadFilesForTreeView(currentTreeViewItem);
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Get Directories List for Tree View
        /// </summary>
        /// <param name="treeViewItem">FileBrowserTreeViewItem type Tree View Item</param>
        /// <param name="IsNextLevelDetailsRequired">True if Next Level Details is required</param>
        /// <returns>FileBrowserTreeViewItem type Tree View Item</returns>
        private FileBrowserTreeViewItem LoadDirectoriesForTreeView(FileBrowserTreeViewItem treeViewItem, bool IsNextLevelDetailsRequired)
        {
            // Appends one child per non-hidden, non-system subfolder of the item's Tag and does
            // not clear existing children, which LoadLibraryContent relies on. With
            // IsNextLevelDetailsRequired, each child also gets its own visible subfolders as
            // grandchildren, and in audio or video mode its files are checked. HasFiles is set on
            // each child from visible subfolders and matching media files.
            try
            {
                // Tag is the folder to list; for a library, LoadLibraryContent points it at one
                // folder at a time.
                string path = treeViewItem.Tag.ToString();
                FileBrowserTreeViewItem treeParentViewItemChild;
                // An access error ends the whole listing through the outer catch; children already
                // added stay.
                string[] directories = Directory.GetDirectories(path);

                if (directories != null && directories.Length > 0)
                {
                    foreach (string dir in directories)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(dir);

                        // Hidden and system folders get no child.
                        if (dirInfo != null && (dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (dirInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                        {
                            treeParentViewItemChild = new FileBrowserTreeViewItem();
                            treeParentViewItemChild.Header = dirInfo.Name;
                            treeParentViewItemChild.Tag = dir;
                            // Parent "Desktop" and folder "Trips" give MappedPath "Desktop\Trips".
                            treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + dirInfo.Name;
                            // A folder child's AbsolutePath equals its Tag, the absolute folder
                            // path.
                            treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString();
                            treeParentViewItemChild.ParentPath = new PathEx(dir, treeParentViewItemChild.MappedPath);
                            try
                            {
                                // Without next-level details (breadcrumb use), only the child
                                // itself is added.
                                if (IsNextLevelDetailsRequired)
                                {
                                    // Lists grandchildren; an exception anywhere in this block
                                    // skips adding this child at all.
                                    string[] innerdirectories = Directory.GetDirectories(dirInfo.ToString());

                                    if (innerdirectories != null && innerdirectories.Length > 0)
                                    {
                                        foreach (string innerdir in innerdirectories)
                                        {
                                            DirectoryInfo innerDirInfo = new DirectoryInfo(innerdir);

                                            // Only visible grandchildren become items; the others
                                            // are skipped by continue.
                                            if (innerDirInfo != null && (innerDirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (innerDirInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                                            {
                                                FileBrowserTreeViewItem treeParentViewItemSubChild = new FileBrowserTreeViewItem();
                                                treeParentViewItemSubChild.Header = innerDirInfo.Name;
                                                // A grandchild's Tag is its parent's folder. For
                                                // child C:\Media and grandchild Clips: Tag
                                                // "C:\Media", AbsolutePath "C:\Media\Clips".
                                                treeParentViewItemSubChild.Tag = dir;
                                                treeParentViewItemSubChild.ParentPath = new PathEx(dir, dir);
                                                treeParentViewItemSubChild.MappedPath = treeParentViewItemChild.MappedPath + DirectorySepratorChracter + treeParentViewItemSubChild.Header;
                                                // The grandchild's absolute path is built by joining
                                                // the parent's path and the grandchild's header.
                                                treeParentViewItemSubChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemSubChild.Header;
                                                // Grandchildren get the focus handlers directly.
                                                treeParentViewItemSubChild.GotFocus += FileBrowserTreeViewItem_GotFocus;
                                                treeParentViewItemSubChild.LostFocus += FileBrowserTreeViewItem_LostFocus;
                                                treeParentViewItemChild.Items.Add(treeParentViewItemSubChild);

                                                // A grandchild gets an expander if it has a visible
                                                // subfolder.
                                                string[] subDirectories = Directory.GetDirectories(treeParentViewItemSubChild.AbsolutePath.ToString());

                                                if (subDirectories != null && subDirectories.Length > 0)
                                                {
                                                    foreach (string subDir in subDirectories)
                                                    {
                                                        DirectoryInfo dirSubInfo = new DirectoryInfo(subDir);

                                                        // Only visible subfolders count, and only while the
                                                        // grandchild is visible.
                                                        if (dirSubInfo != null && (dirSubInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (dirSubInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                                                        {
                                                            if (treeParentViewItemSubChild != null && treeParentViewItemSubChild.Visibility == Visibility.Visible)
                                                                treeParentViewItemSubChild.HasFiles = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // No subfolders clears the grandchild's expander.
                                                    if (treeParentViewItemSubChild != null)
                                                        treeParentViewItemSubChild.HasFiles = false;
                                                }
                                            }
                                            else
                                            {
                                                // Skips hidden or system grandchildren.
                                                continue;
                                            }
                                        }
                                    }

                                    // For Audio Files
                                    if (Common.IsAudioFileLoaded)
                                    {
                                        // In audio mode, the child's own files are scanned for
                                        // audio matching the filter.
                                        try
                                        {
                                            string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                            for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                            {
                                                FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                if (rootfileinfo.Exists && rootfileinfo.Extension.ToLowerInvariant() == ".wav" || rootfileinfo.Extension.ToLowerInvariant() == ".mp3")
                                                {
                                                    // Matches when the filter is All or equals the
                                                    // extension, ignoring case.
                                                    if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                                    {
                                                        if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                                        {
                                                            treeParentViewItemChild.HasFiles = true;
                                                            // Stops at the first match.
                                                            break;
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

                                    // For Video Files
                                    if (Common.IsVideoFileLoaded)
                                    {
                                        try
                                        {
                                            string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                            for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                            {
                                                FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                if (rootfileinfo.Exists && (rootfileinfo.Extension.ToLowerInvariant() == ".wmv" || rootfileinfo.Extension.ToLowerInvariant() == ".mpg" || rootfileinfo.Extension.ToLowerInvariant() == ".mpeg" || rootfileinfo.Extension.ToLowerInvariant() == ".mp4" || rootfileinfo.Extension.ToLowerInvariant() == ".mov"))
                                                {
                                                    if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                                    {
                                                        if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                                        {
                                                            treeParentViewItemChild.HasFiles = true;
                                                            break;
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
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while building the details drops this child and
                                // moves on to the next folder.
                                ex.ToString();
                                // The child is never added to the tree in this case.
                                continue;
                            }
                            // Handlers are attached only to children that survived the detail
                            // block.
                            treeParentViewItemChild.GotFocus += FileBrowserTreeViewItem_GotFocus;
                            treeParentViewItemChild.LostFocus += FileBrowserTreeViewItem_LostFocus;
                            // The child joins the item before its expander is decided.
                            treeViewItem.Items.Add(treeParentViewItemChild);

                            // This listing is outside the inner try; an exception here ends the
                            // whole method through the outer catch.
                            string[] subDirectory = Directory.GetDirectories(treeParentViewItemChild.Tag.ToString());
                            if (subDirectory != null && subDirectory.Length > 0)
                            {
                                foreach (string subDir in subDirectory)
                                {
                                    DirectoryInfo dirSubInfo = new DirectoryInfo(subDir);

                                    // Any visible subfolder raises the child's expander while the
                                    // child is visible.
                                    if (dirSubInfo != null && (dirSubInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (dirSubInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                            treeParentViewItemChild.HasFiles = true;
                                    }
                                }
                            }
                            else
                            {
                                // No subfolders clears the expander; the media scans below can
                                // raise it again.
                                if (treeParentViewItemChild != null)
                                    treeParentViewItemChild.HasFiles = false;
                            }

                            // For Audio Files
                            if (Common.IsAudioFileLoaded)
                            {
                                try
                                {
                                    string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                    for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                    {
                                        FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                        if (rootfileinfo.Exists && rootfileinfo.Extension.ToLowerInvariant() == ".wav" || rootfileinfo.Extension.ToLowerInvariant() == ".mp3")
                                        {
                                            if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                            {
                                                if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                                {
                                                    treeParentViewItemChild.HasFiles = true;
                                                    break;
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

                            // For Video Files
                            if (Common.IsVideoFileLoaded)
                            {
                                try
                                {
                                    string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                    for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                    {
                                        FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                        if (rootfileinfo.Exists && (rootfileinfo.Extension.ToLowerInvariant() == ".wmv" || rootfileinfo.Extension.ToLowerInvariant() == ".mpg" || rootfileinfo.Extension.ToLowerInvariant() == ".mpeg" || rootfileinfo.Extension.ToLowerInvariant() == ".mp4" || rootfileinfo.Extension.ToLowerInvariant() == ".mov"))
                                        {
                                            if ((LoadedFileExtension == FindResource("FB_ext_All").ToString()) || rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                            {
                                                if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                                {
                                                    treeParentViewItemChild.HasFiles = true;
                                                    break;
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
                        }
                        else
                        {
                            // Hidden or system folders are skipped.
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged; the partly filled item is still returned.
                ExceptionLogger.AppendToLog(ex);
            }
            // Returns the same instance it was given.
            return treeViewItem;
        }

        /// <summary>
        /// Get Directories List for Tree View
        /// </summary>
        /// <param name="treeViewItem">structTreeViewItem type Tree View Item</param>
        /// <returns>structTreeViewItem type Tree View Item</returns>
        private structTreeViewItem LoadDirectoriesForTreeViewList(structTreeViewItem treeViewItem)
        {
            // Struct version used on the STA build thread. It lists visible subfolders of Tag into
            // Items, flags them for sub-item handlers, and returns the modified copy, which the
            // caller must keep because the struct is passed by value.
            try
            {
                string path = treeViewItem.Tag.ToString();
                structTreeViewItem structTreeViewItemChild;
                // An access error leaves Items as it was, possibly null, through the catch.
                string[] directories = Directory.GetDirectories(path);

                if (directories != null && directories.Length > 0)
                {
                    // Items is created only when at least one subfolder exists, and any earlier
                    // list is replaced.
                    treeViewItem.Items = new List<structTreeViewItem>();
                    foreach (string dir in directories)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(dir);

                        // Hidden and system folders are skipped.
                        if (dirInfo != null && (dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && (dirInfo.Attributes & FileAttributes.System) != FileAttributes.System)
                        {
                            structTreeViewItemChild = new structTreeViewItem();
                            structTreeViewItemChild.Header = dirInfo.Name;
                            structTreeViewItemChild.Tag = dir;
                            // MappedPath extends the parent's, e.g. "Desktop" + "Trips".
                            structTreeViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + dirInfo.Name;
                            // BindTreeView attaches focus handlers to these children.
                            structTreeViewItemChild.AttachSubItemHandlers = true;
                            treeViewItem.Items.Add(structTreeViewItemChild);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            // The caller must assign this return value; the argument itself is a copy.
            return treeViewItem;
        }

        /// <summary>
        /// Unloading Tree View Item Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Route Event Arguments</param>
        private void FileBrowserTreeViewItem_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fires when a root leaves the visual tree, for example when LoadFileBrowser
                // clears tvwDirectory.
                FileBrowserTreeViewItem fileBrowserTreeViewItem = sender as FileBrowserTreeViewItem;
                if (fileBrowserTreeViewItem != null)
                {
                    // Removes Expanded and the two focus handlers; Collapsed, PreviewMouseUp and
                    // Unloaded stay attached.
                    fileBrowserTreeViewItem.Expanded -= FileBrowserTreeViewItem_Expanded;
                    fileBrowserTreeViewItem.GotFocus -= FileBrowserTreeViewItem_GotFocus;
                    fileBrowserTreeViewItem.LostFocus -= FileBrowserTreeViewItem_LostFocus;
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To add picture with the view item.
        /// </summary>
        /// <param name="obj"></param>
        private void AddPicsForSelectedItem(object obj)
        {
            // Runs on the dispatcher at Background priority for each qualifying file queued by
            // LoadPicsForTreeView. A request whose token differs from the current strThreadID is
            // dropped.
            try
            {
                // Expects an object[] of the form {FileInfo, token}.
                object[] dupValue = (object[])obj;
                string threadID = (string)dupValue[1];

                // Requests queued before the latest refresh carry an old token and do nothing.
                if (threadID == strThreadID)
                {
                    // The FileInfo was captured when the folder was scanned.
                    FileInfo fileinfo = (FileInfo)dupValue[0];
                    // The list item keeps the file name and an absolute URI of the file.
                    FileBrowserListBoxItem Item = new FileBrowserListBoxItem(fileinfo.Name.ToString(), new Uri(fileinfo.FullName.ToString()));

                    // Video mode shows the file name as text instead of a thumbnail.
                    if (Common.IsVideoFileLoaded)
                    {
                        // The text after the last separator: "C:\Media\clip.wmv" gives "clip.wmv".
                        Item.Content = fileinfo.FullName.Substring(fileinfo.FullName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                    }
                    else
                    {
                        // Other modes show a decoded bitmap thumbnail.
                        Item.Content = convertUriToImage(fileinfo.FullName.ToString());
                    }

                    // Tag holds the file name.
                    Item.Tag = fileinfo.Name.ToString();

                    // Items appear in the order the dispatcher runs the queued requests.
                    lbxPictures.Items.Add(Item);
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Loading Content for Tree View
        /// </summary>
        /// <param name="obj">FileBrowserTreeViewItem type Tree View Item</param>
        private void LoadPicsForTreeView(Object obj)
        {
            // Queues a thumbnail request for every file child of the item that passes the mode and
            // the filter, each stamped with the current strThreadID. The actual list items are
            // created later by AddPicsForSelectedItem.
            try
            {
                FileBrowserTreeViewItem treeViewItem = (FileBrowserTreeViewItem)obj;
                // Throws for a null AbsolutePath; the catch then ends the scan.
                string mainPath = treeViewItem.AbsolutePath.ToString();
                // strExpandedPath is filled with this folder only if it was empty.
                if (string.IsNullOrEmpty(strExpandedPath))
                {
                    strExpandedPath = mainPath;
                }
                // Records the folder being scanned.
                strPicPath = mainPath;
                // Collapsed file items are still in Items, so photo files hidden in the tree are
                // still found here.
                foreach (FileBrowserTreeViewItem item in treeViewItem.Items)
                {
                    // Folders and libraries are ignored.
                    if (item.IsFile)
                    {
                        string path = item.AbsolutePath.ToString();
                        FileInfo fileinfo = new FileInfo(path);

                        // The token is captured at queue time, so a refresh before dispatch
                        // invalidates this request.
                        object[] objInfo = new object[] { fileinfo, strThreadID };

                        if (fileinfo != null)
                        {
                            // With the All filter, only the mode's own extension list applies.
                            if (LoadedFileExtension == FindResource("FB_ext_All").ToString())
                            {
                                // Zero-byte files are never queued.
                                if (fileinfo.Length > 0)
                                {
                                    // Video File
                                    if (Common.IsVideoFileLoaded)
                                    {
                                        if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))
                                        {
                                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ParameterizedThreadStart(AddPicsForSelectedItem), objInfo);
                                        }
                                    }
                                    // Audio File
                                    else if (Common.IsAudioFileLoaded)
                                    {
                                        if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")
                                        {
                                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ParameterizedThreadStart(AddPicsForSelectedItem), objInfo);
                                        }
                                    }
                                    // Other File
                                    else
                                    {
                                        if (Common.IsBackgroundPhotoFileLoaded || Common.IsPhotoFileLoaded)
                                        {
                                            if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".jpg" || fileinfo.Extension.ToLowerInvariant() == ".jpeg" || fileinfo.Extension.ToLowerInvariant() == ".gif" || fileinfo.Extension.ToLowerInvariant() == ".png" || fileinfo.Extension.ToLowerInvariant() == ".bmp" || fileinfo.Extension.ToLowerInvariant() == ".tiff" || fileinfo.Extension.ToLowerInvariant() == ".tif"))
                                            {
                                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ParameterizedThreadStart(AddPicsForSelectedItem), objInfo);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                #region Selected File extension in File Browser ComboBox

                                // A filter longer than 5 characters is treated as a two-part list
                                // separated by ',' or '、'.
                                if (LoadedFileExtension.Length > 5)
                                {
                                    string[] strFilterExt = new string[2];
                                    // ',' is tried before '、'.
                                    if (LoadedFileExtension.Contains(','))
                                    {
                                        strFilterExt = LoadedFileExtension.Split(',');
                                    }

                                    else if (LoadedFileExtension.Contains('、'))
                                    {
                                        strFilterExt = LoadedFileExtension.Split('、');
                                    }

                                    // The second part loses its first character. A filter ".jpg,
                                    // .jpeg" gives ".jpg" and " .jpeg", then ".jpeg".
                                    strFilterExt[1] = strFilterExt[1].Substring(1);

                                    // The parts are concatenated, e.g. ".jpg.jpeg", and matched
                                    // with Contains.
                                    string extFilter = strFilterExt[0] + strFilterExt[1];

                                    // A file matches when its lowered extension is a substring of
                                    // the combined filter.
                                    if (fileinfo.Exists && (extFilter.ToLowerInvariant().Contains(fileinfo.Extension.ToLowerInvariant())))
                                    {
                                        if (fileinfo.Length > 0)
                                        {
                                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ParameterizedThreadStart(AddPicsForSelectedItem), objInfo);
                                        }
                                    }
                                }
                                else
                                {
                                    // A short filter must equal the extension, ignoring case.
                                    if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                    {
                                        if (fileinfo.Length > 0)
                                        {
                                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ParameterizedThreadStart(AddPicsForSelectedItem), objInfo);
                                        }
                                    }
                                }

                                #endregion
                            }

                        }
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// To load the files for Tree View Item.
        /// </summary>
        /// <param name="treeViewItem"></param>
        /// <returns></returns>
        private FileBrowserTreeViewItem LoadFilesForTreeView(FileBrowserTreeViewItem treeViewItem)
        {
            // Appends file and library children for the folder in Tag, filtered by mode and
            // extension, and updates the folder's HasFiles. When the item's mapped path equals
            // strTemp and the mode is neither audio nor video, it also starts a fresh thumbnail
            // pass. Photo files are added collapsed, so the tree shows folders while the picture
            // list shows images.
            try
            {
                // Tag is the folder to list; for a library, LoadLibraryContent sets it to one
                // folder at a time.
                string path = treeViewItem.Tag.ToString();
                // The mapped path is compared with strTemp at the end to decide whether pictures
                // load.
                string treeViewItemPath = treeViewItem.MappedPath.ToString();
                // strExpandedPath defaults to this folder.
                if (string.IsNullOrEmpty(strExpandedPath))
                {
                    strExpandedPath = path;
                }
                FileBrowserTreeViewItem treeParentViewItemChild = null;

                // In first-time mode, strTemp takes Common.FilePath once per walk, guarded by
                // IsAssigned.
                if (Common.boolIsFileBrowserLoadedFirstTime)
                {
                    // Later calls in the same first-time walk keep the captured value.
                    if (!IsAssigned)
                    {
                        // The previously used folder decides which folder's pictures load first.
                        strTemp = Common.FilePath;
                        IsAssigned = true;
                    }
                }
                else
                {
                    // Outside first-time mode every loaded folder matches strTemp, so its pictures
                    // always refresh.
                    strTemp = treeViewItemPath;
                }

                // An access error ends the method through the catch; children already added stay.
                foreach (string file in Directory.GetFiles(path))
                {
                    FileInfo fileinfo;
                    // A file whose FileInfo cannot be built is skipped.
                    try
                    {
                        fileinfo = new FileInfo(file);
                    }
                    catch
                    {
                        // Moves on to the next file.
                        continue;
                    }

                    if (fileinfo != null)
                    {
                        // The All filter lists every supported file of the mode.
                        if (LoadedFileExtension == FindResource("FB_ext_All").ToString())
                        {
                            if (fileinfo.Exists)
                            {
                                // For Library Files
                                if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".library-ms")
                                {
                                    // Library files become library children even inside ordinary
                                    // folders such as the Desktop.
                                    treeParentViewItemChild = new FileBrowserTreeViewItem();
                                    treeParentViewItemChild.Tag = file;
                                    if (Path.GetExtension(file).ToLowerInvariant() == ".library-ms")
                                    {
                                        #region Library Added

                                        // The header drops ".library-ms", so "Music.library-ms"
                                        // shows as "Music".
                                        treeParentViewItemChild.Header = System.IO.Path.GetFileNameWithoutExtension(fileinfo.Name);
                                        treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                        // Initial AbsolutePath is the library file's folder plus
                                        // the header, e.g. "C:\X\Music"; LoadLibraryContent then
                                        // replaces it with its last folder.
                                        treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString().Substring(0, treeParentViewItemChild.Tag.ToString().LastIndexOf("\\") + 1) + treeParentViewItemChild.Header;
                                        treeParentViewItemChild.IsLibrary = true;
                                        // Fills the library child with the contents of all its
                                        // folders.
                                        treeParentViewItemChild = LoadLibraryContent(treeParentViewItemChild);
                                        #endregion
                                    }

                                    // The library child is added after its content has been
                                    // loaded.
                                    treeViewItem.Items.Add(treeParentViewItemChild);
                                    if (treeParentViewItemChild != null && treeParentViewItemChild.HasItems)
                                    {
                                        if (treeParentViewItemChild.Visibility == Visibility.Visible)
                                            treeParentViewItemChild.HasFiles = true;
                                    }

                                    // For Audio Files
                                    if (Common.IsAudioFileLoaded)
                                    {
                                        try
                                        {
                                            string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                            for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                            {
                                                FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                if (rootfileinfo.Exists && rootfileinfo.Extension.ToLowerInvariant() == ".wav" || rootfileinfo.Extension.ToLowerInvariant() == ".mp3")
                                                {
                                                    if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                                    {
                                                        treeParentViewItemChild.HasFiles = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionLogger.AppendToLog(ex);
                                        }
                                    }

                                    // For Video Files
                                    if (Common.IsVideoFileLoaded)
                                    {
                                        try
                                        {
                                            string[] rootfiles = Directory.GetFiles(treeParentViewItemChild.AbsolutePath.ToString());
                                            for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                            {
                                                FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                if (rootfileinfo.Exists && (rootfileinfo.Extension.ToLowerInvariant() == ".wmv" || rootfileinfo.Extension.ToLowerInvariant() == ".mpg" || rootfileinfo.Extension.ToLowerInvariant() == ".mpeg" || rootfileinfo.Extension.ToLowerInvariant() == ".mp4" || rootfileinfo.Extension.ToLowerInvariant() == ".mov"))
                                                {
                                                    if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                                    {
                                                        treeParentViewItemChild.HasFiles = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionLogger.AppendToLog(ex);
                                        }
                                    }

                                    #region Library Folders

                                    // Opens the library file once more to get its folder list.
                                    FileInfo f = new FileInfo(treeParentViewItemChild.Tag.ToString());
                                    ShellLibrary library = ShellLibrary.Load(f.FullName, false);
                                    IList<string> lstFolders = library.GetFolders();

                                    // HasFiles is raised for each folder while the child has
                                    // items; the loop adds nothing.
                                    foreach (string s in lstFolders)
                                    {
                                        if (treeParentViewItemChild != null)
                                        {
                                            if (treeParentViewItemChild.Items.Count > 0)
                                            {
                                                if (treeParentViewItemChild.Visibility == Visibility.Visible)
                                                    treeParentViewItemChild.HasFiles = true;

                                                continue;
                                            }
                                        }

                                    }
                                    #endregion
                                }

                                // For Audio and Video File and Other Files
                                else
                                {
                                    // Only non-empty files are considered.
                                    if (fileinfo.Exists && fileinfo.Length > 0)
                                    {
                                        // Video mode: the first video extension match adds a file
                                        // child.
                                        if (Common.IsVideoFileLoaded)
                                        {
                                            if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))
                                            {
                                                treeParentViewItemChild = new FileBrowserTreeViewItem();
                                                // A file child's Tag is the folder. For folder
                                                // C:\Media and file clip.wmv: Tag "C:\Media",
                                                // AbsolutePath "C:\Media\clip.wmv".
                                                treeParentViewItemChild.Tag = path;
                                                treeParentViewItemChild.Header = fileinfo.Name;
                                                treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                                // The absolute path joins the folder and the file
                                                // name.
                                                treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                                treeParentViewItemChild.IsFile = true;

                                                treeViewItem.Items.Add(treeParentViewItemChild);
                                                // The folder's expander is set first from its
                                                // subfolders and then raised by any video file in
                                                // it.
                                                if (Directory.GetDirectories(treeViewItem.Tag.ToString()).Length > 0)
                                                {
                                                    if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                        treeViewItem.HasFiles = true;
                                                }
                                                else
                                                {
                                                    if (treeViewItem != null)
                                                        treeViewItem.HasFiles = false;
                                                }
                                                // Scans the folder's own files for video extensions.
                                                try
                                                {
                                                    string[] rootfiles = Directory.GetFiles(treeViewItem.AbsolutePath.ToString());
                                                    for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                                    {
                                                        FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                        if (rootfileinfo.Exists && (rootfileinfo.Extension.ToLowerInvariant() == ".wmv" || rootfileinfo.Extension.ToLowerInvariant() == ".mpg" || rootfileinfo.Extension.ToLowerInvariant() == ".mpeg" || rootfileinfo.Extension.ToLowerInvariant() == ".mp4" || rootfileinfo.Extension.ToLowerInvariant() == ".mov"))
                                                        {
                                                            if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                            {
                                                                treeViewItem.HasFiles = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    ExceptionLogger.AppendToLog(ex);
                                                }
                                            }
                                        }
                                        else if (Common.IsAudioFileLoaded)
                                        {
                                            if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")
                                            {
                                                treeParentViewItemChild = new FileBrowserTreeViewItem();
                                                treeParentViewItemChild.Tag = path;
                                                treeParentViewItemChild.Header = fileinfo.Name;
                                                treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                                treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                                treeParentViewItemChild.IsFile = true;

                                                treeViewItem.Items.Add(treeParentViewItemChild);
                                                if (Directory.GetDirectories(treeViewItem.Tag.ToString()).Length > 0)
                                                {
                                                    if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                        treeViewItem.HasFiles = true;
                                                }
                                                else
                                                {
                                                    if (treeViewItem != null)
                                                        treeViewItem.HasFiles = false;
                                                }
                                                try
                                                {
                                                    string[] rootfiles = Directory.GetFiles(treeViewItem.AbsolutePath.ToString());
                                                    for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                                    {
                                                        FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                        if (rootfileinfo.Exists && rootfileinfo.Extension.ToLowerInvariant() == ".wav" || rootfileinfo.Extension.ToLowerInvariant() == ".mp3")
                                                        {
                                                            if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                            {
                                                                treeViewItem.HasFiles = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    ExceptionLogger.AppendToLog(ex);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (Common.IsBackgroundPhotoFileLoaded || Common.IsPhotoFileLoaded)
                                            {
                                                if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".jpg" || fileinfo.Extension.ToLowerInvariant() == ".jpeg" || fileinfo.Extension.ToLowerInvariant() == ".gif" || fileinfo.Extension.ToLowerInvariant() == ".png" || fileinfo.Extension.ToLowerInvariant() == ".bmp" || fileinfo.Extension.ToLowerInvariant() == ".tiff" || fileinfo.Extension.ToLowerInvariant() == ".tif"))
                                                {
                                                    treeParentViewItemChild = new FileBrowserTreeViewItem();
                                                    treeParentViewItemChild.Tag = path;
                                                    treeParentViewItemChild.Header = fileinfo.Name;
                                                    treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                                    treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                                    treeParentViewItemChild.IsFile = true;

                                                    treeViewItem.Items.Add(treeParentViewItemChild);
                                                    // Photo file children stay in Items but are
                                                    // collapsed; LoadPicsForTreeView reads them from
                                                    // there.
                                                    treeParentViewItemChild.Visibility = Visibility.Collapsed;

                                                    if (Directory.GetDirectories(treeParentViewItemChild.Tag.ToString()).Length > 0)
                                                    {
                                                        if (treeParentViewItemChild != null && treeParentViewItemChild.Visibility == Visibility.Visible)
                                                            treeParentViewItemChild.HasFiles = true;
                                                    }
                                                    else
                                                    {
                                                        if (treeParentViewItemChild != null)
                                                            treeParentViewItemChild.HasFiles = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            #region Library

                            // With a specific filter, library files are still listed.
                            if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".library-ms")
                            {
                                treeParentViewItemChild = new FileBrowserTreeViewItem();
                                treeParentViewItemChild.Tag = file;
                                if (Path.GetExtension(file).ToLowerInvariant() == ".library-ms")
                                {
                                    #region Library Added

                                    treeParentViewItemChild.Header = System.IO.Path.GetFileNameWithoutExtension(fileinfo.Name);
                                    treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                    treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString().Substring(0, treeParentViewItemChild.Tag.ToString().LastIndexOf("\\") + 1) + treeParentViewItemChild.Header;
                                    treeParentViewItemChild.IsLibrary = true;
                                    treeParentViewItemChild = LoadLibraryContent(treeParentViewItemChild);
                                    #endregion
                                }

                                // Added even when LoadLibraryContent failed, since it returns the
                                // same instance.
                                treeViewItem.Items.Add(treeParentViewItemChild);

                                if (treeParentViewItemChild != null && treeParentViewItemChild.HasItems)
                                {
                                    if (treeParentViewItemChild.Visibility == Visibility.Visible)
                                        treeParentViewItemChild.HasFiles = true;
                                }
                            }

                            #endregion

                            #region Selected File extension in File Browser ComboBox

                            // Filters longer than 5 characters are split and combined exactly as
                            // in LoadPicsForTreeView.
                            if (LoadedFileExtension.Length > 5)
                            {
                                string[] strFilterExt = new string[2];
                                if (LoadedFileExtension.Contains(','))
                                {
                                    strFilterExt = LoadedFileExtension.Split(',');
                                }

                                else if (LoadedFileExtension.Contains('、'))
                                {
                                    strFilterExt = LoadedFileExtension.Split('、');
                                }

                                strFilterExt[1] = strFilterExt[1].Substring(1);

                                string extFilter = strFilterExt[0] + strFilterExt[1];


                                // Photo modes add matching files collapsed.
                                if (Common.IsPhotoFileLoaded || Common.IsBackgroundPhotoFileLoaded)
                                {
                                    if (fileinfo.Exists && (extFilter.ToLowerInvariant().Contains(fileinfo.Extension.ToLowerInvariant())))
                                    {
                                        treeParentViewItemChild = new FileBrowserTreeViewItem();
                                        treeParentViewItemChild.Tag = path;
                                        treeParentViewItemChild.Header = fileinfo.Name;
                                        treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                        treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                        treeParentViewItemChild.IsFile = true;

                                        treeViewItem.Items.Add(treeParentViewItemChild);
                                        // Collapsed, so the image shows only in lbxPictures.
                                        treeParentViewItemChild.Visibility = Visibility.Collapsed;

                                        if (Directory.GetDirectories(treeViewItem.Tag.ToString()).Length > 0)
                                        {
                                            if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                treeViewItem.HasFiles = true;
                                        }
                                        else
                                        {
                                            if (treeViewItem != null)
                                                treeViewItem.HasFiles = false;
                                        }

                                        if (Common.IsAudioFileLoaded || Common.IsVideoFileLoaded)
                                        {
                                            try
                                            {
                                                string[] rootfiles = Directory.GetFiles(treeViewItem.Tag.ToString());
                                                for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                                {
                                                    FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                    if (rootfileinfo.Exists)
                                                    {
                                                        if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                        {
                                                            treeViewItem.HasFiles = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ExceptionLogger.AppendToLog(ex);
                                            }
                                        }
                                    }
                                }
                                else if (fileinfo.Exists &&
                                         ((Common.IsAudioFileLoaded && (fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")) ||
                                        (Common.IsVideoFileLoaded && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))))
                                {
                                    // Any media file of the mode is added; the filter only decides
                                    // its visibility.
                                    treeParentViewItemChild = new FileBrowserTreeViewItem();
                                    treeParentViewItemChild.Tag = path;
                                    treeParentViewItemChild.Header = fileinfo.Name;
                                    treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                    treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                    treeParentViewItemChild.IsFile = true;
                                    // Visible when the combined filter contains the extension,
                                    // collapsed otherwise; CheckFiles may change this later.
                                    if (extFilter.ToLowerInvariant().Contains(fileinfo.Extension.ToLowerInvariant()))
                                    {
                                        treeParentViewItemChild.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        treeParentViewItemChild.Visibility = Visibility.Collapsed;
                                    }

                                    // Added regardless of visibility, so a later filter change can
                                    // show it.
                                    treeViewItem.Items.Add(treeParentViewItemChild);
                                    if (Directory.GetDirectories(treeViewItem.Tag.ToString()).Length > 0)
                                    {
                                        if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                            treeViewItem.HasFiles = true;
                                    }
                                    else
                                    {
                                        if (treeViewItem != null)
                                            treeViewItem.HasFiles = false;
                                    }
                                    if (Common.IsAudioFileLoaded || Common.IsVideoFileLoaded)
                                    {
                                        try
                                        {
                                            string[] rootfiles = Directory.GetFiles(treeViewItem.Tag.ToString());
                                            for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                            {
                                                FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                if (rootfileinfo.Exists)
                                                {
                                                    if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                                    {
                                                        treeViewItem.HasFiles = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionLogger.AppendToLog(ex);
                                        }
                                    }
                                }
                            }
                            else
                            {

                                // With a short filter, photo files must match the extension
                                // exactly and are added collapsed.
                                if (Common.IsPhotoFileLoaded || Common.IsBackgroundPhotoFileLoaded)
                                {
                                    if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                    {
                                        treeParentViewItemChild = new FileBrowserTreeViewItem();
                                        treeParentViewItemChild.Tag = path;
                                        treeParentViewItemChild.Header = fileinfo.Name;
                                        treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                        treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                        treeParentViewItemChild.IsFile = true;

                                        treeViewItem.Items.Add(treeParentViewItemChild);
                                        // The picture list, not the tree, shows these files.
                                        treeParentViewItemChild.Visibility = Visibility.Collapsed;
                                        // For Picture, No Need to Check for Files
                                    }
                                }
                                else if (fileinfo.Exists &&
                                         ((Common.IsAudioFileLoaded && (fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")) ||
                                         (Common.IsVideoFileLoaded && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))))
                                {
                                    treeParentViewItemChild = new FileBrowserTreeViewItem();
                                    treeParentViewItemChild.Tag = path;
                                    treeParentViewItemChild.Header = fileinfo.Name;
                                    treeParentViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                    treeParentViewItemChild.AbsolutePath = treeParentViewItemChild.Tag.ToString() + DirectorySepratorChracter + treeParentViewItemChild.Header;
                                    treeParentViewItemChild.IsFile = true;
                                    // Visible only on an exact match, ignoring case; other media
                                    // files are collapsed.
                                    if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                    {
                                        treeParentViewItemChild.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        treeParentViewItemChild.Visibility = Visibility.Collapsed;
                                    }

                                    treeViewItem.Items.Add(treeParentViewItemChild);
                                    if (Directory.GetDirectories(treeViewItem.Tag.ToString()).Length > 0)
                                    {
                                        if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible)
                                            treeViewItem.HasFiles = true;
                                    }
                                    else
                                    {
                                        if (treeViewItem != null)
                                            treeViewItem.HasFiles = false;
                                    }
                                    if (Common.IsAudioFileLoaded || Common.IsVideoFileLoaded)
                                    {
                                        try
                                        {
                                            string[] rootfiles = Directory.GetFiles(treeViewItem.Tag.ToString());
                                            for (int filecount = 0; filecount < rootfiles.Length; filecount++)
                                            {
                                                FileInfo rootfileinfo = new FileInfo(rootfiles[filecount]);

                                                if (rootfileinfo.Exists)
                                                {
                                                    // Here HasFiles is raised only by a file whose
                                                    // extension equals the filter.
                                                    if (treeViewItem != null && treeViewItem.Visibility == Visibility.Visible && rootfileinfo.Extension.ToLowerInvariant() == LoadedFileExtension.ToLowerInvariant())
                                                    {
                                                        treeViewItem.HasFiles = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionLogger.AppendToLog(ex);
                                        }
                                    }
                                }
                            }

                            #endregion
                        }
                    }
                }

                // This branch runs only when the item itself is a file and both the audio and
                // video flags are set.
                if (treeViewItem.IsFile)
                {
                    if (Common.IsAudioFileLoaded && Common.IsVideoFileLoaded)
                    {
                        ExpandTreeViewItem(treeViewItem);
                        treeViewItem.IsSelected = true;
                        GenerateCurrentPathTree(treeViewItem);
                    }
                }

                // Pictures refresh only for the folder matching strTemp, and never in audio or
                // video mode.
                if (treeViewItemPath == strTemp && !Common.IsAudioFileLoaded && !Common.IsVideoFileLoaded)
                {
                    lbxPictures.Items.Clear();
                    lbxPictures.SelectedIndex = -1;
                    lbxPictures.SelectedItem = string.Empty;
                    // A new millisecond timestamp token makes thumbnail requests still queued for
                    // an earlier folder do nothing.
                    strThreadID = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    // Queues one request per qualifying file child added above.
                    LoadPicsForTreeView(treeViewItem);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            // Returns the same instance, also after a logged exception.
            return treeViewItem;
        }

        /// <summary>
        /// To open the video stream
        /// </summary>
        /// <param name="videoFile"></param>
        /// <param name="mediaDet"></param>
        /// <param name="aMMediaType"></param>
        /// <returns></returns>
        private static bool openVideoStream(string videoFile, out MediaDetClass mediaDet, out AMMediaType aMMediaType)
        {
            // Opens the file with the DirectShow editing MediaDet object. With at least one output
            // stream, it selects stream 0 and returns true with a new AMMediaType whose majorType
            // is Video; the type is not read from the file. With no streams, it releases the
            // object, returns null and an empty type, and returns false. On true, the caller owns
            // mediaDet. The method has no try, so COM errors propagate.
            mediaDet = new MediaDetClass();
            mediaDet.Filename = videoFile;
            // The stream count comes from the file just assigned.
            int nStreams = mediaDet.OutputStreams;
            // The loop returns on its first pass, so only stream 0 is ever selected.
            for (int i = 0; i < nStreams; i++)
            {
                // Selects the first stream on the detector.
                mediaDet.CurrentStream = i;
                AMMediaType aMType = new AMMediaType();
                // The major type is set to video without checking the stream.
                aMType.majorType = MediaType.Video;
                aMMediaType = aMType;
                return true;
            }
            // Reached only with zero streams; the COM object is released before its reference is
            // cleared.
            Marshal.ReleaseComObject(mediaDet);
            mediaDet = null;
            // The out parameters must be assigned before returning, so an empty media type is
            // returned.
            aMMediaType = new AMMediaType();
            return false;
        }

        /// <summary>
        /// to Convert Uri to image
        /// </summary>
        /// <param name="FullName"></param>
        /// <returns></returns>
        public object convertUriToImage(string FullName)
        {
            // Builds a thumbnail decoded at 120 by 100 pixels. CacheOption OnLoad reads the whole
            // file at EndInit, so the file is not kept open, and IgnoreImageCache forces a fresh
            // read each time.
            BitmapImage myBitmapImage = new BitmapImage();

            // Begin initialize.
            myBitmapImage.BeginInit();

            // OnLoad loads the image at EndInit instead of on first render.
            myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            // Skips the shared image cache, so an edited file shows its new content.
            myBitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            // The source is set only in photo modes.
            if (Common.IsBackgroundPhotoFileLoaded || Common.IsPhotoFileLoaded)
            {
                myBitmapImage.UriSource = new Uri(FullName, UriKind.Absolute);
            }
            // Setting both decode width and height scales to exactly 120 by 100, whatever the
            // aspect ratio.
            myBitmapImage.DecodePixelWidth = 120;
            myBitmapImage.DecodePixelHeight = 100;
            // End initialize to apply changes.
            myBitmapImage.EndInit();
            // Returned as object for use as list item content.
            return myBitmapImage;
        }


        /// <summary>
        /// Get Files List for Tree View
        /// </summary>
        /// <param name="treeViewItem">structTreeViewItem type Tree View Item</param>
        /// <returns>structTreeViewItem type Tree View Item</returns>
        private structTreeViewItem LoadFilesForTreeViewList(structTreeViewItem treeViewItem)
        {
            // Struct version used on the STA build thread. It ensures Items is non-null, which
            // BindTreeView relies on when it reads Items.Count, and adds a library child for every
            // .library-ms file. The modified copy is returned.
            try
            {
                string path = treeViewItem.Tag.ToString();
                // Desktop and drive nodes without subfolders get an empty list here.
                if (treeViewItem.Items == null)
                {
                    treeViewItem.Items = new List<structTreeViewItem>();
                }

                // An access error on the folder is logged and leaves the list as it stands.
                foreach (string file in Directory.GetFiles(path))
                {
                    structTreeViewItem structTreeViewItemChild;
                    FileInfo fileinfo = new FileInfo(file);
                    if (fileinfo != null)
                    {
                        if (fileinfo.Exists)
                        {
                            // Library files become children flagged IsLibrary, with the header
                            // taken without the extension.
                            if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".library-ms")
                            {
                                structTreeViewItemChild = new structTreeViewItem();
                                structTreeViewItemChild.Tag = file;
                                structTreeViewItemChild.Header = System.IO.Path.GetFileNameWithoutExtension(fileinfo.Name);
                                structTreeViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + structTreeViewItemChild.Header;
                                structTreeViewItemChild.IsLibrary = true;
                                treeViewItem.Items.Add(structTreeViewItemChild);
                            }
                            else
                            {
                                // Zero-byte files are skipped.
                                if (fileinfo.Length > 0)
                                {
                                    if (Common.IsVideoFileLoaded)
                                    {
                                        if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".wmv" || fileinfo.Extension.ToLowerInvariant() == ".mpg" || fileinfo.Extension.ToLowerInvariant() == ".mpeg" || fileinfo.Extension.ToLowerInvariant() == ".mp4" || fileinfo.Extension.ToLowerInvariant() == ".mov"))
                                        {
                                            structTreeViewItemChild = new structTreeViewItem();
                                            structTreeViewItemChild.Tag = file;
                                            structTreeViewItemChild.Header = fileinfo.Name;
                                            structTreeViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + structTreeViewItemChild.Header;
                                            structTreeViewItemChild.IsFile = true;
                                        }
                                    }
                                    else if (Common.IsAudioFileLoaded)
                                    {
                                        if (fileinfo.Exists && fileinfo.Extension.ToLowerInvariant() == ".wav" || fileinfo.Extension.ToLowerInvariant() == ".mp3")
                                        {
                                            structTreeViewItemChild = new structTreeViewItem();
                                            structTreeViewItemChild.Tag = file;
                                            structTreeViewItemChild.Header = fileinfo.Name;
                                            structTreeViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + structTreeViewItemChild.Header;
                                            structTreeViewItemChild.IsFile = true;
                                        }
                                    }
                                    else
                                    {
                                        if (Common.IsBackgroundPhotoFileLoaded || Common.IsPhotoFileLoaded)
                                        {
                                            if (fileinfo.Exists && (fileinfo.Extension.ToLowerInvariant() == ".jpg" || fileinfo.Extension.ToLowerInvariant() == ".jpeg" || fileinfo.Extension.ToLowerInvariant() == ".gif" || fileinfo.Extension.ToLowerInvariant() == ".png" || fileinfo.Extension.ToLowerInvariant() == ".bmp" || fileinfo.Extension.ToLowerInvariant() == ".tiff" || fileinfo.Extension.ToLowerInvariant() == ".tif"))
                                            {
                                                structTreeViewItemChild = new structTreeViewItem();
                                                structTreeViewItemChild.Tag = file;
                                                structTreeViewItemChild.Header = fileinfo.Name;
                                                structTreeViewItemChild.MappedPath = treeViewItem.MappedPath + DirectorySepratorChracter + structTreeViewItemChild.Header;
                                                structTreeViewItemChild.IsFile = true;
                                            }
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
            return treeViewItem;
        }
        #endregion

        #region Common save and close Functions

        /// <summary>
        /// Closes the File Browser
        /// </summary>
        public void Close()
        {
            // Hides the browser and clears the name and pictures without raising any close event.
            txtPath.Text = "";
            lbxPictures.Items.Clear();
            // The control is hidden, not unloaded, so its handlers stay attached.
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Saves the selected image as a stationary
        /// </summary>
        /// <param name="boolOverwrite">True to overwrite an existing stationary</param>
        public void SaveStationary(bool boolOverwrite)
        {
            // Adds the image in Common.strImagePath as a stationary through NoteClass.
            // PathNotFound and ImageNotSupported show an error; any other result raises
            // FileOk_Clicked with the path under the stationary folder and closes the browser. An
            // empty image path does nothing; an exception shows ERR_BigFileName.
            try
            {
                // A new NoteClass is created for each save.
                BelreRio.Classes.NoteClass noteClass = new BelreRio.Classes.NoteClass();
                // Without an image path, nothing is saved and the browser stays open.
                if (!string.IsNullOrEmpty(Common.strImagePath))
                {
                    // The boolean is passed through unchanged; the Yes button on the error box
                    // calls this with true.
                    BelreRio.Classes.NoteClass.AddStationaryImageOutput output = noteClass.AddNewStationary(Common.strImagePath, boolOverwrite);
                    // Both error results leave the browser open with the message over a dimmed
                    // background.
                    if (output == BelreRio.Classes.NoteClass.AddStationaryImageOutput.PathNotFound)
                    {
                        ErrorTransparentBG.Visibility = Visibility.Visible;
                        uc_ErrorMessageControl.Open(FindResource("ERR_PathNotFound").ToString(), this, true, false);
                        uc_ErrorMessageControl.Visibility = Visibility.Visible;
                        uc_ErrorMessageControl.SetFocusToOkButton();
                    }
                    else if (output == BelreRio.Classes.NoteClass.AddStationaryImageOutput.ImageNotSupported)
                    {
                        ErrorTransparentBG.Visibility = Visibility.Visible;
                        uc_ErrorMessageControl.Open(FindResource("ERR_ImageNotSupported").ToString(), this, true, false);
                        uc_ErrorMessageControl.Visibility = Visibility.Visible;
                        uc_ErrorMessageControl.SetFocusToOkButton();
                    }
                    else
                    {
                        // The event is raised only when someone subscribed, but the browser still
                        // closes.
                        if (FileOk_Clicked != null)
                        {
                            if (Common.strImagePath.Trim() != string.Empty)
                            {
                                string strFileName = string.Empty;
                                // When the image already exists, the new name gets a "_hhmmss"
                                // suffix from noteClass.currentdate.
                                if (output == BelreRio.Classes.NoteClass.AddStationaryImageOutput.ImageAlreadyExists)
                                {
                                    System.Diagnostics.Trace.WriteLine(DateTime.Now);
                                    // With "hh" as the 12-hour clock, "sky.png" at 14:05:09
                                    // becomes "sky_020509.png".
                                    strFileName = Path.GetFileNameWithoutExtension(Common.strImagePath) + "_" + noteClass.currentdate.ToString("hhmmss") + Path.GetExtension(Common.strImagePath).ToString();
                                }
                                else
                                {
                                    // Otherwise the original file name is kept.
                                    strFileName = Path.GetFileName(Common.strImagePath);
                                }
                                // The full path is the stationary folder, a backslash and the
                                // final name.
                                FileOk_Clicked(BelreRio.DAL.Common.CommonDataFunctions.StationaryImagesPath + "\\" + strFileName);
                            }
                        }
                        // Closes only after the event has been handled.
                        Close();
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                // Any exception is logged and reported with the ERR_BigFileName message.
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
                ErrorTransparentBG.Visibility = Visibility.Visible;
                // The error box opens with focus on its OK button.
                uc_ErrorMessageControl.Open(FindResource("ERR_BigFileName").ToString(), this, true, false);
                uc_ErrorMessageControl.Visibility = Visibility.Visible;
                uc_ErrorMessageControl.SetFocusToOkButton();
            }
        }

        /// <summary>
        /// Shows the given error message
        /// </summary>
        /// <param name="Mesage"></param>
        public void ShowError(string Mesage)
        {
            // Shows an arbitrary message in the same overlay used by the save errors.
            ErrorTransparentBG.Visibility = Visibility.Visible;
            uc_ErrorMessageControl.Open(Mesage.ToString(), this, true, false);
            uc_ErrorMessageControl.Visibility = Visibility.Visible;
            uc_ErrorMessageControl.SetFocusToOkButton();
        }

        /// <summary>
        /// Event fires when OK button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions thrown inside HandleDone are logged here.
                HandleDone();
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Returns the selected file path to the caller
        /// </summary>
        private void HandleDone()
        {
            // Builds the absolute target path from the selected tree item plus the name in
            // txtPath, stores the current mapped path for the mode, and raises the mode's close
            // event with the path. A library item uses its default save folder, a file item uses
            // its parent folder, and a folder uses its own Tag.
            Common.IsFileBrowserOpened = false;
            string strFilePath = string.Empty;
            string strMappedFilePath = string.Empty;
            // Any open crumb popup is closed before the browser reports.
            CloseSelectedItemPopup();

            // The path is built only when at least one of the three close events has a subscriber.
            if (OnCloseFileBrowser != null || OnCloseFileBrowserAudioNote != null || OnCloseFileBrowserVideoNote != null)
            {
                // Without a selected item, strFilePath stays empty and the event still fires with
                // it.
                FileBrowserTreeViewItem selectedItem = tvwDirectory.SelectedItem as FileBrowserTreeViewItem;
                if (selectedItem != null)
                {
                    // Libraries have no single folder, so the file goes to the library's default
                    // save folder.
                    if (selectedItem.IsLibrary)
                    {
                        // This may add the Documents folder to the library when no default is set.
                        strFilePath = GetDefaultSaveLocationFromLibrary(selectedItem.Tag.ToString());
                        // If no save folder is found, the method returns before any event or
                        // Common.FilePath update.
                        if (string.IsNullOrEmpty(strFilePath))
                        {
                            return;
                        }
                        // Joining the name without extension and the extension gives the file-name
                        // part of txtPath, e.g. "clip.wmv" under "C:\Users\me\Videos".
                        strFilePath = strFilePath + DirectorySepratorChracter + Path.GetFileNameWithoutExtension(txtPath.Text) + Path.GetExtension(txtPath.Text);
                    }
                    else if (selectedItem.IsFile)
                    {
                        // For a selected file, the target is its folder with the typed name.
                        FileBrowserTreeViewItem parentItem = selectedItem.Parent as FileBrowserTreeViewItem;
                        if (parentItem != null)
                        {
                            // A file inside a library uses the library's save folder.
                            if (parentItem.IsLibrary)
                            {
                                strFilePath = GetDefaultSaveLocationFromLibrary(parentItem.Tag.ToString());
                                strFilePath = strFilePath + DirectorySepratorChracter + Path.GetFileNameWithoutExtension(txtPath.Text) + Path.GetExtension(txtPath.Text);
                            }
                            else
                            {
                                // Otherwise the parent's Tag folder is used: "C:\Media" + "\" +
                                // "clip.wmv".
                                strFilePath = parentItem.Tag.ToString() + DirectorySepratorChracter + Path.GetFileNameWithoutExtension(txtPath.Text) + Path.GetExtension(txtPath.Text);
                            }
                        }
                    }
                    else
                    {
                        // For a selected folder, the file goes directly into it.
                        strFilePath = selectedItem.Tag.ToString() + DirectorySepratorChracter + Path.GetFileNameWithoutExtension(txtPath.Text) + Path.GetExtension(txtPath.Text);
                    }
                }

                // Cancel later restores Common.FilePath from this value.
                strSavedPath = CurrentMappedPath;
                // The mapped path is also stored under the mode's own Common field for the next
                // session.
                if (Common.IsVideoFileLoaded)
                {
                    Common.VideoFilePath = CurrentMappedPath;
                }
                else if (Common.IsAudioFileLoaded)
                {
                    Common.AudioFilePath = CurrentMappedPath;
                }
                else if (Common.IsPhotoFileLoaded)
                {
                    Common.PhotoFilePath = CurrentMappedPath;
                }
                else if (Common.IsBackgroundPhotoFileLoaded)
                {
                    Common.BackgroundFilePath = CurrentMappedPath;
                }

                if (Path.HasExtension(CurrentMappedPath))
                {
                    strMappedFilePath = (selectedItem.Parent as FileBrowserTreeViewItem).MappedPath + DirectorySepratorChracter + Path.GetFileNameWithoutExtension(txtPath.Text) + Path.GetExtension(txtPath.Text);
                }
                else
                {
                    strMappedFilePath = CurrentMappedPath + DirectorySepratorChracter + Path.GetFileNameWithoutExtension(txtPath.Text) + Path.GetExtension(txtPath.Text);
                }

                // Audio mode raises OnCloseFileBrowserAudioNote, video and photo modes raise
                // OnCloseFileBrowserVideoNote, and background-photo mode raises
                // OnCloseFileBrowser.
                if (Common.IsAudioFileLoaded)
                {
                    OnCloseFileBrowserAudioNote(strFilePath);
                }
                else if (Common.IsVideoFileLoaded || Common.IsPhotoFileLoaded)
                {
                    // Video and photo share the video-note event.
                    OnCloseFileBrowserVideoNote(strFilePath);
                }
                else if (Common.IsBackgroundPhotoFileLoaded)
                {
                    // Background-photo mode uses the plain close event.
                    OnCloseFileBrowser(strFilePath);
                }
            }
            // The expansion code compares against this to skip reloading the same folder next
            // time.
            Common.FilePath = CurrentMappedPath;
        }

        /// <summary>
        /// Event fires when Cancel button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions thrown inside Cancel are logged here.
                Cancel();
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Cancels the File Browser without selecting a file
        /// </summary>
        public void Cancel()
        {
            // Closes without a selection. It restores Common.FilePath to the path saved at the
            // last Done, raises the mode's close event with an empty string, hides the browser and
            // clears all four mode flags; LoadFileBrowser then needs a flag set again.
            Common.IsFileBrowserOpened = false;
            // strSavedPath is empty when Done has never completed.
            Common.FilePath = strSavedPath;
            // Any open crumb popup is closed before the browser hides.
            CloseSelectedItemPopup();

            // Background photo is tested first here; with a single mode flag set, the result
            // matches HandleDone.
            if (Common.IsBackgroundPhotoFileLoaded)
            {
                if (OnCloseFileBrowser != null)
                    OnCloseFileBrowser(string.Empty);
            }
            else if (Common.IsVideoFileLoaded || Common.IsPhotoFileLoaded)
            {
                if (OnCloseFileBrowserVideoNote != null)
                    OnCloseFileBrowserVideoNote(string.Empty);
            }
            else if (Common.IsAudioFileLoaded)
            {
                if (OnCloseFileBrowserAudioNote != null)
                    OnCloseFileBrowserAudioNote(string.Empty);
            }

            // An open error box is collapsed as well.
            if (uc_ErrorMessageControl.Visibility == Visibility.Visible)
            {
                uc_ErrorMessageControl.Visibility = Visibility.Collapsed;
                // When Common.IsOpenedFromSmartCenter is set, the overlay is hidden and Close
                // runs, which also clears the name and pictures.
                if (Common.IsOpenedFromSmartCenter)
                {
                    ErrorTransparentBG.Visibility = Visibility.Hidden;
                    uc_ErrorMessageControl.Visibility = Visibility.Hidden;
                    Close();
                }
            }

            // Hidden, not unloaded, so the handlers stay attached.
            this.Visibility = Visibility.Hidden;
            // Clears every mode flag, so no later handler sees a stale mode.
            Common.IsVideoFileLoaded = false;
            Common.IsPhotoFileLoaded = false;
            Common.IsAudioFileLoaded = false;
            Common.IsBackgroundPhotoFileLoaded = false;
        }

        /// <summary>
        /// Closes the popup of the selected item in the Current Path
        /// </summary>
        private void CloseSelectedItemPopup()
        {
            try
            {
                // Only the selected crumb's popup is closed.
                if (tvwCurrenPath.SelectedItem != null)
                {
                    // A selected crumb that is not a FileBrowserTreeViewItem makes the next line
                    // throw into the catch.
                    FileBrowserTreeViewItem selectedItem = tvwCurrenPath.SelectedItem as FileBrowserTreeViewItem;
                    // The popup is closed only when it exists.
                    if (selectedItem.TreeViewItemPopup != null)
                    {
                        selectedItem.TreeViewItemPopup.IsOpen = false;
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
        }

        /// <summary>
        /// Get the library default save location.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string GetDefaultSaveLocationFromLibrary(string path)
        {
            // Returns the default save folder of the library at the given .library-ms path. If
            // none is set, it ensures the Documents folder exists, adds it to the library and
            // reads the default again. It returns an empty string on empty input or failure.
            string defaultSaveLocation = string.Empty;
            try
            {
                // An empty path skips everything and returns an empty string.
                if (!string.IsNullOrEmpty(path))
                {
                    // Opens the library file itself.
                    ShellLibrary library = ShellLibrary.Load(path, true);
                    if (library != null)
                    {
                        // The library's default folder is the preferred target.
                        defaultSaveLocation = library.DefaultSaveFolder;
                        // Without a default, the Documents folder is added to the library and the
                        // default is read again.
                        if (string.IsNullOrEmpty(defaultSaveLocation))
                        {
                            // SpecialFolder.Personal is the user's Documents folder.
                            string myDocPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            if (!Directory.Exists(myDocPath))
                            {
                                // The folder is created if it is missing.
                                Directory.CreateDirectory(myDocPath);
                            }
                            // Adding the folder changes the user's library on disk.
                            library.AddFolder(myDocPath);
                            defaultSaveLocation = library.DefaultSaveFolder;
                        }
                    }
                }
            }
            catch (Exception eFileBrowserLoaded)
            {
                ExceptionLogger.AppendToLog(eFileBrowserLoaded);
            }
            // An empty result makes HandleDone return early for a library item.
            return defaultSaveLocation;
        }

        #endregion

    }
}
