/*
 * Shows a collapsible strip of image folders read from the database and, when a folder is picked,
 * a second strip filled with that folder's images. Folders and images are loaded on background
 * threads that marshal each insert to the UI dispatcher and pause between items. The main strip's
 * scrolling stays off until a pass ends. A database change runs a sync pass that inserts or
 * refreshes folders in title order and drops folders no longer listed. ItemAdder and DBUpdater
 * each hold one running thread, and starting a new one aborts the old one.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PhotoCanvas.Workers;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// Interaction logic for FolderSelector.xaml
    /// </summary>
    public partial class FolderSelector : UserControl
    {
        /// <summary>
        /// Seconds used by both the opacity and width animations of the main strip.
        /// </summary>
        public const double MAINSELECTOR_ANIM_TIME = .3;

        /// <summary>
        /// Target width for the main strip's show animation, recomputed by UpdateWidthResource
        /// before each show.
        /// </summary>
        private double WidthToAnimateTo;
        public DatabaseUpdateWorker FolderFetcher
        {
            get
            {
                return _folderFetcher;
            }
            // Assigning a fetcher starts PopulateFolders at once, so the control's named parts
            // must already exist when this is set.
            set
            {
                _folderFetcher = value;
                // We get a valid Folder Fetcher after we load this control,
                // so now is when we populate the folders
                PopulateFolders();
            }
        }
        private DatabaseUpdateWorker _folderFetcher;
        /// <summary>
        /// Height passed to each VirtualizableImage built for the sub strip.
        /// </summary>
        private const int IMAGE_HEIGHT = 100;
        /// <summary>
        /// Milliseconds the folder threads sleep after each dispatched insert, update or removal
        /// check, spacing out the heavy work on MainSelector.
        /// </summary>
        private const int INSERT_SLEEP_TIME = 200;

        /// <summary>
        /// Thread filling the sub strip for the current folder; it is aborted when another folder
        /// is chosen or the sub strip hides.
        /// </summary>
        private Thread ItemAdder;
        /// <summary>
        /// Thread running either the full folder load or the change sync; each new run aborts the
        /// one still alive.
        /// </summary>
        private Thread DBUpdater;
        
        public FolderSelector()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Width comes from the first item's ActualWidth, which is only measured once the control
        /// has loaded; before that UpdateWidthResource falls back to 110.
        /// </summary>
        private void FolderSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Calculate our width now that our items are initialized.
            UpdateWidthResource();
        }

        private void MainSelector_ItemSelected(object sender, SelectionChangedEventArgs e)
        {   
            // Abort our item adding thread if we're still running
            if ((ItemAdder != null) && ItemAdder.IsAlive)
                ItemAdder.Abort();
            
            // Get rid of anything currently displaying
            SubSelector.ResetItems();
            
            // Only the first newly selected item is used, and it must be an ImageFolderIcon
            // because its FullPath names the directory to list. Its position relative to this
            // control, minus 7, becomes the sub strip's left margin.
            FrameworkElement selectedItem = e.AddedItems[0] as FrameworkElement;

            // Animate our scroller under the selected item
            SubSelector.Margin = new Thickness(selectedItem.TranslatePoint(new Point(0,0), this).X - 7, SubSelector.Margin.Top, SubSelector.Margin.Right, SubSelector.Margin.Bottom);

            // launch our item filling thread
            ItemAdder = new Thread(delegate()
            {
                // We want to use a filepath, not a folder path from the ImageFolderIcon
                string[] imgFnames = DatabaseUpdateWorker.DBGetFilePathsFromDirectory((selectedItem as ImageFolderIcon).FullPath);
                // Each path is added in its own Invoke, which blocks until the UI thread runs it,
                // so i is read before the loop advances it.
                for (int i = 0; i < imgFnames.Length; i++)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate()
                        {
                            // ShowSubSelector reruns after every addition, so the sub strip's
                            // target width grows with SubSelector.Count.
                            VirtualizableImage image = new VirtualizableImage(imgFnames[i], IMAGE_HEIGHT, true);
                            this.SubSelector.AddItem(image);
                            // Make our subselector appear
                            ShowSubSelector();
                        }));
                    Thread.Sleep(50);
                }
            });
            ItemAdder.Start();
        }

        private void MainSelector_ItemReSelected(object sender, SelectionChangedEventArgs e)
        {
            // Deselect to allow pressing again to reload
            MainSelector.DeselectItem();            
        }

        private void MainSelector_ItemUnSelected(object sender, SelectionChangedEventArgs e)
        {
            // Abort our item adding thread if we're still running
            HideSubSelector();
            // Clearing comes after HideSubSelector, which aborts the filling thread first.
            SubSelector.ResetItems();
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ShowMainSelector();
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the toggle collapses both strips.
            HideMainSelector();
            HideSubSelector();
        }

        internal void RePopulate()
        {
            // Clears both strips and reloads from the database; PopulateFolders aborts any folder
            // thread still running.
            MainSelector.ResetItems();
            SubSelector.ResetItems();
            HideSubSelector();
            PopulateFolders();
        }
        
        /// <summary>
        /// This method is extremely heavy on MainSelector, so run it on a background
        /// thread and try to be careful about when things get kicked off.  
        /// We need to freeze the mainselector after every passthrough to allow it to complete.
        /// </summary>
        public void PopulateFolders()
        {
            // Make sure we kill the old thread
            if (DBUpdater != null && DBUpdater.IsAlive)
                DBUpdater.Abort();

            // Scrolling stays off while folders are inserted one at a time. The final Invoke below
            // turns it back on, and so does an insert that throws.
            MainSelector.Scrollable = false;
            // Get our directiories and add them first
            DBUpdater = new Thread(()=>
                {
                    // Each run subscribes updater_DatabaseChanged, which replaces this thread with
                    // a sync pass when the database changes.
                    FolderFetcher.DatabaseChanged += updater_DatabaseChanged;
                    string[] folders = DatabaseUpdateWorker.DBGetAllFolders();

                    ThreadStart a = null;
                    for (int j = 0; j < folders.Length; j++)
                    {
                        // Folders the database lists but that are missing on disk are skipped,
                        // with no pause.
                        if (Directory.Exists(folders[j]))
                        {
                            // The delegate is built once and cached in a. It reads j when it runs,
                            // and Invoke blocks until it finishes, so each call sees the current
                            // folder.
                            Dispatcher.Invoke(a ?? (a = () =>
                                {
                                    try
                                    {
                                        InsertOrUpdateFolder(folders[j]);
                                    }
                                    catch
                                    {
                                        // A failed insert only restores scrolling, and the loop
                                        // goes on to the next folder.
                                        MainSelector.Scrollable = true;
                                    }
                                }));
                            Thread.Sleep(INSERT_SLEEP_TIME);
                        }
                    }
                    this.Dispatcher.Invoke(new ThreadStart(() =>
                        {                            
                            MainSelector.Scrollable = true;
                        }));
                });    
            DBUpdater.Start();
        }

        private void FolderFetcher_DatabaseRepopulated(object sender, RoutedEventArgs e)
        {
            // Clears the main strip on the UI thread and reloads every folder.
            this.Dispatcher.Invoke(new ThreadStart(delegate()
                {
                    MainSelector.ResetItems();
                    PopulateFolders();
                }));
        }

        private void updater_DatabaseChanged(object sender, RoutedEventArgs e)
        {
            if (DBUpdater != null && DBUpdater.IsAlive)
                DBUpdater.Abort();

            DBUpdater = new Thread(() =>
            {
                // Unlike PopulateFolders, this pass inserts every listed folder without checking
                // Directory.Exists.
                string[] folders = DatabaseUpdateWorker.DBGetAllFolders();
                ImageFolderIconData data;
                bool found;
                // First add new folders, then check for removed ones
                ThreadStart a = null;
                for (int j = 0; j < folders.Length; j++)
                {
                    
                    this.Dispatcher.Invoke(a ?? (a = () => InsertOrUpdateFolder(folders[j])));
                    Thread.Sleep(INSERT_SLEEP_TIME);
                }

                // Now remove any folders in the selector that aren't there any more
                ThreadStart b = null;
                // Each index is checked on the UI thread. A missing folder is removed and j is
                // stepped back, so the loop's j++ revisits the same index. Example: entries A, B,
                // C with B gone; at j=1, B is removed, j returns to 1, and C, now at index 1, is
                // checked next.
                for (int j = 0; j < MainSelector.Count; j++)
                {
                    this.Dispatcher.Invoke(b ?? (b = () =>
                    {
                        data = (ImageFolderIconData)MainSelector.ItemData[j];
                        found = false;
                        for (int i = 0; i < folders.Length; i++)
                        {
                            if (data.FullPath == folders[i])
                            {
                                found = true;
                                break;
                            }
                        }
                        // We didn't find it, remove it from the selector
                        if (!found)
                        {
                            // A removed folder that is currently selected is deselected first, so
                            // the selection never points at a removed item.
                            if (MainSelector.SelectedItem != null && ((ImageFolderIcon)MainSelector.SelectedItem).FullPath == data.FullPath)
                                MainSelector.DeselectItem();
                            MainSelector.RemoveAt(j);
                            j--;
                        }
                    }));
                    Thread.Sleep(INSERT_SLEEP_TIME);
                }

                // Restores scrolling. Only while the toggle is checked does it recompute the width
                // and replay the show animation.
                this.Dispatcher.Invoke(new ThreadStart(() =>
                    {
                        // If we're collapsed, these will get handled when we expand this guy
                        MainSelector.Scrollable = true;
                        if (ToggleButton.IsChecked.Value)
                        {
                            UpdateWidthResource();
                            ShowMainSelector();
                        }
                    }));

            });

            DBUpdater.Start();
        }

        // Inserts Folders at correct place
        // Updates Folders where necessary
        private int InsertOrUpdateFolder(string folder)
        {
            // Works on a snapshot of ItemData. A FullPath match is updated in place. Otherwise the
            // folder is inserted before the first entry whose Title sorts after the folder's last
            // path segment, or appended. Example: titles Beach and Zoo with C:\Pics\Mountain give
            // segment Mountain, so it is inserted at index 1. Returns the index used.
            ImageFolderIconData[] currFolders = (ImageFolderIconData[])MainSelector.ItemData.ToArray(typeof(ImageFolderIconData));
            for (int i = 0; i < currFolders.Length; i++)
            {
                if (currFolders[i].FullPath == folder)
                {
                    // Refreshes the image count and paths in the snapshot entry that is then
                    // handed to the icon.
                    UpdateFolder(folder, ref currFolders[i]);

                    // If it's visible and recently changed, update its UI
                    ImageFolderIcon icon = (ImageFolderIcon)MainSelector.GetVisibleItemFromDataIndex(i);
                    // Only realized icons are redrawn, and only when the database reports a recent
                    // change to this folder.
                    if (icon != null && DatabaseUpdateWorker.DBFolderHasRecentlyChanged(folder))
                    {
                        icon.InitializeFromData(currFolders[i]);
                    }                    
                    return i;
                }

                else if (currFolders[i].Title.CompareTo(folder.Substring(folder.LastIndexOf('\\') + 1)) > 0)
                {
                    // After an insert the strip is reanimated when expanded. When collapsed, only
                    // the target width is recomputed for the next show.
                    MainSelector.InsertItem(i, CreateImageFolder(folder));
                    if (ToggleButton.IsChecked.Value)
                        ShowMainSelector();
                    else
                        UpdateWidthResource();
                    return i;
                }
            }
            MainSelector.AddItem(CreateImageFolder(folder));
            if (ToggleButton.IsChecked.Value)
                ShowMainSelector();
            else
                UpdateWidthResource();
            return MainSelector.Count - 1;
        }

        /// <summary>
        /// Returns null as soon as it passes the point where the folder would be, which relies on
        /// ItemData being ordered by Title, as InsertOrUpdateFolder keeps it.
        /// </summary>
        public ImageFolderIcon FindImageFolder(string folder)
        {
            ImageFolderIconData[] currFolders = (ImageFolderIconData[])MainSelector.ItemData.ToArray(typeof(ImageFolderIconData));
            for (int i = 0; i < currFolders.Length; i++)
            {
                if (currFolders[i].FullPath == folder)
                {
                    // The data index is also used as the index into GetItems().
                    return MainSelector.GetItems()[i] as ImageFolderIcon;
                }
                else if (currFolders[i].Title.CompareTo(folder.Substring(folder.LastIndexOf('\\') + 1)) > 0)
                    return null;
            }
            return null;
        }        

        /// <summary>
        /// Builds an icon from the folder path and the file paths the database lists for it.
        /// </summary>
        private static ImageFolderIcon CreateImageFolder(string folder)
        {
            string[] n_fnames = DatabaseUpdateWorker.DBGetFilePathsFromDirectory(folder);
            return new ImageFolderIcon(folder, n_fnames, true);
        }

        private static void UpdateFolder(string folder, ref ImageFolderIconData data)
        {
            // Keeps ImagePaths at a fixed length. Each stored path no longer in the new listing is
            // replaced by the first new path not yet stored, or by an empty string if none is
            // left. Example: stored {a, b} and new {a, c} give {a, c}; new {a} gives {a, ""}.
            string[] n_fnames = DatabaseUpdateWorker.DBGetFilePathsFromDirectory(folder);
            data.NumImages = n_fnames.Length;
            for (int i = 0; i < data.ImagePaths.Length; i++)
            {
                int index = FindStringInArray(n_fnames, data.ImagePaths[i]);
                // String not in new array, replace it
                if (index == -1)
                {
                    for (int j = 0; j < n_fnames.Length; j++)
                    {
                        // we haven't added this one yet, go ahed
                        if (FindStringInArray(data.ImagePaths, n_fnames[j]) == -1)
                        {
                            data.ImagePaths[i] = n_fnames[j];
                            break;
                        }

                        if (j == n_fnames.Length - 1)
                        {
                            data.ImagePaths[i] = string.Empty;
                            break;
                        }
                    }
                }
            }
        }

        private static int FindStringInArray(string[] array, string search)
        {
            // Linear search comparing with string ==; returns the first matching index, or -1.
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == search)
                    return i;
            }
            // Not in array
            return -1;
        }

        // Call this when we add or remove items
        protected void UpdateWidthResource()
        {
            double widthToUse;

            try
            {
                // Uses the first item's ActualWidth as the per-item width. A zero width, or any
                // exception such as an empty panel, falls back to 110.
                widthToUse = (((MainSelector.ItemsPanel.Children[0] as FrameworkElement).ActualWidth));
                if (widthToUse == 0) widthToUse = 110;
            }
            catch
            {
                widthToUse = 110;
            }
            
            // Item width times count (at least one slot), plus a third of an item, capped at
            // MaxWidth. Example: 4 items of 110 give 440 + 36.7 = 476.7; an empty strip gives
            // 146.7.
            WidthToAnimateTo = Math.Min(Math.Max(1, MainSelector.Count) * widthToUse + widthToUse/3, MainSelector.MaxWidth);
            
        }

        protected void UpdateWidthResource(int width)
        {
            // Sets the target width directly, skipping the measurement.
            WidthToAnimateTo = width;
        }

        public void ShowMainSelector()
        {
            // Calculate our width each time we come out
            UpdateWidthResource();
            // When collapsed, checking the toggle raises its Checked event and this call returns;
            // the animation runs on the call made while the toggle is already checked.
            if (!ToggleButton.IsChecked.Value)
            {
                ToggleButton.IsChecked = true;
                return;
            }
            // Both animations target MainSelector by name and start together; Begin(this) resolves
            // that name within this control.
            DoubleAnimation OpacityAnimation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(MAINSELECTOR_ANIM_TIME)));
            OpacityAnimation.BeginTime = TimeSpan.FromSeconds(0);
            Storyboard.SetTargetName(OpacityAnimation, MainSelector.Name);
            Storyboard.SetTargetProperty(OpacityAnimation, new PropertyPath(OpacityProperty));

            // Create our width animation
            DoubleAnimation WidthAnimation = new DoubleAnimation(WidthToAnimateTo, new Duration(TimeSpan.FromSeconds(MAINSELECTOR_ANIM_TIME)));
            WidthAnimation.BeginTime = TimeSpan.FromSeconds(0);
            Storyboard.SetTargetName(WidthAnimation, MainSelector.Name);
            Storyboard.SetTargetProperty(WidthAnimation, new PropertyPath(WidthProperty));

            // assemble the storyboard
            Storyboard toPlay = new Storyboard()
            {
                Children = { WidthAnimation, OpacityAnimation }
            };
            toPlay.Begin(this);
        }

        public void HideMainSelector()
        {
            // Unchecking keeps the toggle's state in step with the strip as its opacity and width
            // animate to 0.
            ToggleButton.IsChecked = false;
            DoubleAnimation OpacityAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(MAINSELECTOR_ANIM_TIME)));
            OpacityAnimation.BeginTime = TimeSpan.FromSeconds(0);
            Storyboard.SetTargetName(OpacityAnimation, MainSelector.Name);
            Storyboard.SetTargetProperty(OpacityAnimation, new PropertyPath(OpacityProperty));

            // Create our width animation
            DoubleAnimation WidthAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(MAINSELECTOR_ANIM_TIME)));
            WidthAnimation.BeginTime = TimeSpan.FromSeconds(0);
            Storyboard.SetTargetName(WidthAnimation, MainSelector.Name);
            Storyboard.SetTargetProperty(WidthAnimation, new PropertyPath(WidthProperty));

            // assemble the storyboard
            Storyboard toPlay = new Storyboard()
            {
                Children = { WidthAnimation, OpacityAnimation }
            };
            toPlay.Begin(this);
        }

        public void ShowSubSelector()
        {
            // Each image is given 80 units, capped at 575. Example: 5 images give 400, and 8 give
            // 575 rather than 640.
            double widthToUse = Math.Min(SubSelector.Count * 80, 575);
            // The storyboard's third child must be a DoubleAnimation; its To is overwritten with
            // the computed width before each Begin.
            Storyboard storyboard = (Storyboard)TryFindResource("ShowSubSelector");
            (storyboard.Children[2] as DoubleAnimation).To = widthToUse;
            storyboard.Begin(this);
            
        }

        public void HideSubSelector()
        {
            // Abort our item adding thread if we're still running            
            if ((ItemAdder != null) && ItemAdder.IsAlive)
                ItemAdder.Abort();

            Storyboard storyboard = (Storyboard)TryFindResource("ShowSubSelector");
            // The show storyboard is stopped before the hide storyboard begins, so the two never
            // run on the sub strip together.
            storyboard.Stop(this);


            storyboard = (Storyboard)TryFindResource("HideSubSelector");
            storyboard.Begin(this);       
            
        }
    }
}
