namespace BelreRio.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using BelreRio.CommonControls;
    using LorvoVan.Common;
    using System.Windows.Input;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// A file browser node that shows its subfolders in a popup, hides its expander when empty, and
    /// can copy itself with only its folder children.
    /// </summary>
    public class FileBrowserTreeViewItem : System.Windows.Controls.TreeViewItem, ICloneable
    {
        /// <summary>
        /// This path is used to map the item when the item has been expanded.
        /// </summary>
        private string mappedPath;

        /// <summary>
        /// This path is used to store the full path of the item
        /// </summary>
        private string absolutePath;

        /// <summary>
        /// This indicates, the current item has any subfolder/files inside it.
        /// If no files/folders are available within an item, hide the
        /// expanderbutton.
        /// </summary>
        private bool hasFiles;

        /// <summary>
        /// This stores the sequential treepath of nodes - ( the hierarchy of tree).
        /// </summary>
        private List<FileBrowserTreeViewItem> currentNodePathList;

        /// <summary>
        /// This Popup contains the sub directories of the particular
        /// folders within to the popups [Last folder].
        /// </summary>
        public System.Windows.Controls.Primitives.Popup TreeViewItemPopup;

        /// <summary>
        /// The list is stored as given and not copied, so callers share it.
        /// </summary>
        public List<FileBrowserTreeViewItem> CurrentNodePathList
        {
            get { return currentNodePathList; }
            set { currentNodePathList = value; }
        }

        public static readonly DependencyProperty IsNewlyAddedNodeProperty =
            DependencyProperty.Register(
                    "IsNewlyAddedNode",
                    typeof(bool),
                    typeof(FileBrowserTreeViewItem));

        public static readonly DependencyProperty IsFileProperty =
          DependencyProperty.Register(
                  "IsFile",
                  typeof(bool),
                  typeof(FileBrowserTreeViewItem));

        public static readonly DependencyProperty IsLastItemProperty =
            DependencyProperty.Register(
                    "IsLastItem",
                    typeof(bool),
                    typeof(FileBrowserTreeViewItem));

        public static readonly DependencyProperty IsLibraryProperty =
            DependencyProperty.Register(
                    "IsLibrary",
                    typeof(bool),
                    typeof(FileBrowserTreeViewItem));

        public static readonly DependencyProperty IsShowPopupProperty =
            DependencyProperty.Register(
                    "IsShowPopup",
                    typeof(bool),
                    typeof(FileBrowserTreeViewItem));

        /// <summary>
        /// This indicates, the current item is a file and does not have any
        /// subfolders inside it to be expanded.
        /// </summary>
        public bool IsFile
        {
            get
            {
                return (bool)GetValue(IsFileProperty);
            }

            set
            {
                SetValue(IsFileProperty, value);
            }
        }

        public bool IsLibrary
        {
            get
            {
                return (bool)GetValue(IsLibraryProperty);
            }

            set
            {
                SetValue(IsLibraryProperty, value);
            }
        }

        public bool IsNewlyAddedNode
        {
            get
            {
                return (bool)GetValue(IsNewlyAddedNodeProperty);
            }

            set
            {
                SetValue(IsNewlyAddedNodeProperty, value);
            }
        }

        public bool IsShowPopup
        {
            get
            {
                return (bool)GetValue(IsShowPopupProperty);
            }

            set
            {
                SetValue(IsShowPopupProperty, value);
            }
        }

        /// <summary>
        /// This path is used to map the item when the item has been expanded.
        /// </summary>
        public string MappedPath
        {
            get
            {
                return mappedPath;
            }

            set
            {
                mappedPath = value;
            }
        }

        /// <summary>
        /// This path is used to store the full path of the item
        /// </summary>
        public string AbsolutePath
        {
            get
            {
                return absolutePath;
            }

            set
            {
                absolutePath = value;
            }
        }

        /// <summary>
        /// If there are no sub folders/files inside the item, hide the
        /// expander in the tree item header and close the popup.
        /// </summary>
        public bool HasFiles
        {
            get
            {
                return hasFiles;
            }

            set
            {
                hasFiles = value;
                // Setting true also opens the popup, and setting false closes it. The setter has
                // side effects even when the value is unchanged. Before Loaded, only the flag is
                // stored.
                if (!hasFiles)
                {
                    if (this.Expander != null)
                    {
                        // Hidden rather than Collapsed keeps the expander's space, so header text
                        // stays aligned with its siblings.
                        this.Expander.Visibility = Visibility.Hidden;
                    }

                    if (this.TreeViewItemPopup != null)
                    {
                        this.TreeViewItemPopup.IsOpen = false;
                    }
                }
                else
                {
                    if (this.Expander != null)
                    {
                        this.Expander.Visibility = Visibility.Visible;
                    }

                    if (this.TreeViewItemPopup != null)
                    {
                        this.TreeViewItemPopup.IsOpen = true;
                    }
                }
            }
        }

        /// <summary>
        /// This is used to store the  ToggleButton in the header
        /// of each tree item to hide it when there are no sub folders/
        /// files inside the item.
        /// </summary>
        public ToggleButton Expander;

        /// <summary>
        /// This is used to store the parent folder path.
        /// </summary>
        public PathEx ParentPath;

        /// <summary>
        /// Set by the popup's Closed handler and read by the next PreviewMouseUp. The release that
        /// belongs to the gesture which closed the popup is swallowed, so it does not toggle the
        /// popup straight back open. PreviewMouseDown clears it, so only a close that happens after
        /// the press began suppresses that release.
        /// </summary>
        bool isClosedFromOutSide = false;

        public FileBrowserTreeViewItem()
        {
            PreviewMouseUp += CustomizedTreeViewItem_PreviewMouseUp;
            LostFocus += FileBrowserTreeViewItem_LostFocus;
            Loaded += FileBrowserTreeViewItem_Loaded;
            PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(FileBrowserTreeViewItem_PreviewMouseDown);
        }

        void FileBrowserTreeViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            isClosedFromOutSide = false;
        }
        /// <summary>
        /// This event is called when this Tree Item is loaded. Some important events
        /// which need to be initialsied when the Tree Item control is loaded is taken
        /// care using this event.
        /// </summary>
        /// <param name="sender">Tree Item control</param>
        /// <param name="e">Routed event argument</param>
        private void FileBrowserTreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.TreeViewItemPopup == null)
                {
                    // The template parts exist only once the template is applied, so they are
                    // looked up at Loaded. The null check means Closed is subscribed only once,
                    // even though Loaded can fire again when the item re-enters the visual tree.
                    this.TreeViewItemPopup = (Popup)this.Template.FindName("TreeViewItemPopup", this);

                    if (this.TreeViewItemPopup != null)
                    {
                        this.TreeViewItemPopup.Closed += TreeViewItemPopup_Closed;
                    }
                }

                if (this.Expander == null)
                {
                    this.Expander = (ToggleButton)this.Template.FindName("Expander", this);
                }

                if (this.Expander != null)
                {
                    // HasFiles may have been set before the template was applied, while Expander
                    // was still null. This brings the expander's visibility in line with the
                    // stored value.
                    this.Expander.Visibility = this.HasFiles ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// This event is triggered when the tree item popup is closed to mark
        /// the tree  item tab as not selected and deselect the item.
        /// </summary>
        /// <param name="sender">TreeItemPopup control</param>
        /// <param name="e">Return parameter</param>
        private void TreeViewItemPopup_Closed(object sender, EventArgs e)
        {
            try
            {
                if (this.IsSelected)
                {
                    // Only a selected item is marked as closed from outside, so closing the popup
                    // of an unselected item suppresses no later tap.
                    this.IsSelected = false;
                    isClosedFromOutSide = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void FileBrowserTreeViewItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // Any loss of focus deselects the item, whether or not its popup is open.
            IsSelected = false;
        }

        /// <summary>
        /// This event oepns the popup when the Tree Item is  selected.
        /// </summary>
        /// <param name="sender">Tree Item control</param>
        /// <param name="e">Mouse event argument</param>
        private void CustomizedTreeViewItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A release that ends a scroll of the file browser, or that follows a popup close,
                // must not toggle the popup. The close flag is used up here, so only one release
                // is ignored per close.
                if (Common.hasFileBrowserTreeViewScrolled || isClosedFromOutSide)
                {
                    if (isClosedFromOutSide)
                    {
                        isClosedFromOutSide = false;
                    }
                    return;
                }

                // The popup only toggles for items that have children; a tap on an item with none
                // does nothing here.
                if ((e.Source as FileBrowserTreeViewItem).HasItems)
                {
                    // Presses on scroll bar parts inside the popup still reach this item through
                    // its preview events. Thumb and RepeatButton sources are excluded so that
                    // dragging or stepping a scroll bar does not open or close the popup.
                    if (!(e.OriginalSource is System.Windows.Controls.Primitives.Thumb) &&
                    !(e.OriginalSource is System.Windows.Controls.Primitives.RepeatButton))
                    {
                        if (this.TreeViewItemPopup != null)
                        {
                            // Each qualifying tap flips the popup. Opening it also selects the
                            // item; closing it goes through TreeViewItemPopup_Closed, which clears
                            // the selection.
                            this.TreeViewItemPopup.IsOpen = !this.TreeViewItemPopup.IsOpen;
                            if (!this.IsSelected)
                            {
                                this.IsSelected = true;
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

        public FileBrowserTreeViewItem(string Header)
            : this()
        {
            this.Header = Header;
        }

        // This clone method copies only the folder children and skips files.

        public object Clone()
        {
            FileBrowserTreeViewItem item = new FileBrowserTreeViewItem();
            item.Header = this.Header;
            item.Tag = this.Tag;
            item.AbsolutePath = this.AbsolutePath;
            // Writes the field directly, which has the same effect as the MappedPath setter.
            item.mappedPath = this.MappedPath;

            item.IsFile = this.IsFile;
            item.IsLibrary = this.IsLibrary;
            item.IsNewlyAddedNode = this.IsNewlyAddedNode;

            // Every entry in Items must be a FileBrowserTreeViewItem, or the cast in this loop
            // throws.
            foreach (FileBrowserTreeViewItem child in this.Items)
            {
                if (!child.IsFile)
                {
                    // Children are copied one level deep. For a folder A holding folder B, which
                    // holds folder C, the copy of A contains a copy of B with no children.
                    item.Items.Add(child.CloneItem());
                }
            }
            return item;
        }

        /// <summary>
        /// Copies a single node with no children, for use as a leaf in Clone.
        /// </summary>
        public object CloneItem()
        {
            FileBrowserTreeViewItem item = new FileBrowserTreeViewItem();
            item.Header = this.Header;
            item.Tag = this.Tag;
            item.AbsolutePath = this.AbsolutePath;
            item.mappedPath = this.MappedPath;

            item.IsFile = this.IsFile;
            item.IsLibrary = this.IsLibrary;
            item.IsNewlyAddedNode = this.IsNewlyAddedNode;

            item.Items.Clear();

            return item;
        }
    }
}
