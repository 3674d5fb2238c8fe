/*
 * Shows the database's tags as a strip of tag icons sorted by name and, for the selected tag, a
 * second strip of that tag's photo thumbnails. Assigning TagFetcher subscribes to its
 * DatabaseChanged event and repopulates. Each change then runs UpdateTags, which reads the tags
 * and their file lists on a background thread and passes them to the dispatcher. There, ShowTag
 * updates or inserts icons in tag order, and icons whose tag is gone are removed. Selecting an
 * icon fills SubSelector from the database; deselecting it or hiding the strip collapses and
 * clears SubSelector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PhotoCanvas.Workers;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// The strip of tags: each tag is an ImageTagIcon, and selecting one lists its photos in the
    /// strip below. It follows the database while its fetcher is set.
    /// </summary>
    public partial class TagSelector : UserControl
    {
        /// <summary>
        /// Side length in pixels of each thumbnail in SubSelector; VirtualizableImage uses it for
        /// both width and height.
        /// </summary>
        private const int IMAGE_HEIGHT = 100;

        private DatabaseUpdateWorker _tagFetcher;

        /// <summary>
        /// Setting the fetcher lists the tags and follows its changes from then on.
        /// </summary>
        public DatabaseUpdateWorker TagFetcher
        {
            get { return _tagFetcher; }
            set
            {
                // Unsubscribes from the previous worker first so its changes stop driving this
                // control; a new delegate over the same method removes the earlier subscription
                // because delegates compare by target and method.
                if (_tagFetcher != null)
                    _tagFetcher.DatabaseChanged -= new RoutedEventHandler(TagFetcher_DatabaseChanged);
                _tagFetcher = value;
                _tagFetcher.DatabaseChanged += new RoutedEventHandler(TagFetcher_DatabaseChanged);
                RePopulate();
            }
        }

        public TagSelector()
        {
            InitializeComponent();
        }

        internal void RePopulate()
        {
            // Clears the icons and the photo strip, then relists the tags; UpdateTags fills the
            // list asynchronously, so it stays empty until the dispatcher runs the queued update.
            MainSelector.ResetItems();
            HideSubSelector();
            UpdateTags();
        }

        /// <summary>
        /// Adds the tag if it is new, and the photo to the tag's count and open strip.
        /// </summary>
        public void AddTaggedPicture(string tag, string file)
        {
            // Starts from the database's list for the tag and appends the file if the database
            // does not hold it yet, so the count includes it; e.g. a tag with 3 files in the
            // database plus a new file gives a count of 4.
            List<string> files = new List<string>(DatabaseUpdateWorker.DBGetFilePathsFromTag(tag));
            if (!files.Contains(file))
                files.Add(file);
            ShowTag(tag, files.ToArray());

            // The open strip gets the photo only when it shows this tag and lacks the file;
            // SubSelector.ItemData holds paths because VirtualizableImage.GenerateData returns its
            // filename.
            ImageTagIcon selected = MainSelector.SelectedItem as ImageTagIcon;
            if (selected != null && selected.TagName == tag && !SubSelector.ItemData.Contains(file))
                SubSelector.AddItem(new VirtualizableImage(file, IMAGE_HEIGHT, true));
        }

        private void TagFetcher_DatabaseChanged(object sender, RoutedEventArgs e)
        {
            UpdateTags();
        }

        /// <summary>
        /// Reads the tags off the UI thread, then brings the icons in line with them.
        /// </summary>
        private void UpdateTags()
        {
            // The queries run off the UI thread so a large database does not block it; results go
            // through Dispatcher.BeginInvoke because MainSelector can only be used on its own
            // thread.
            new Thread(delegate()
            {
                string[] tags = DatabaseUpdateWorker.DBGetAllTags();
                // Every file list is fetched here so the UI thread only compares and updates
                // icons; files[i] belongs to tags[i].
                string[][] files = tags.Select(t => DatabaseUpdateWorker.DBGetFilePathsFromTag(t)).ToArray();
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    for (int i = 0; i < tags.Length; i++)
                        ShowTag(tags[i], files[i]);
                    // Walks backwards so RemoveAt does not shift indexes still to be checked; a
                    // removed tag's icon is deselected first so ItemUnSelected hides the photo
                    // strip.
                    for (int i = MainSelector.Count - 1; i >= 0; i--)
                    {
                        if (!tags.Contains(((ImageTagIconData)MainSelector.ItemData[i]).TagName))
                        {
                            if (MainSelector.SelectedItem == MainSelector.GetVisibleItemFromDataIndex(i))
                                MainSelector.DeselectItem();
                            MainSelector.RemoveAt(i);
                        }
                    }
                }));
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Keeps the icons sorted by tag: updates the icon of a known tag whose count changed, or
        /// inserts a new one.
        /// </summary>
        private void ShowTag(string tag, string[] files)
        {
            // Linear search over the sorted icons: a matching TagName is updated in place, the
            // first TagName sorting after the tag marks the insert position, and if none does the
            // tag goes at the end. E.g. with icons a and c, b is inserted at index 1.
            for (int i = 0; i < MainSelector.Count; i++)
            {
                ImageTagIconData data = (ImageTagIconData)MainSelector.ItemData[i];
                if (data.TagName == tag)
                {
                    if (data.NumImages != files.Length)
                    {
                        // ItemData is written back as well as the element so the two stay in step;
                        // only the first NUM_IMGS paths are kept as previews.
                        data.NumImages = files.Length;
                        data.ImagePaths = files.Take(ImageTagIcon.NUM_IMGS).ToArray();
                        MainSelector.ItemData[i] = data;
                        ImageTagIcon icon = MainSelector.GetVisibleItemFromDataIndex(i) as ImageTagIcon;
                        if (icon != null)
                            icon.InitializeFromData(data);
                    }
                    return;
                }
                if (data.TagName.CompareTo(tag) > 0)
                {
                    MainSelector.InsertItem(i, new ImageTagIcon(tag, files, true));
                    return;
                }
            }
            MainSelector.AddItem(new ImageTagIcon(tag, files, true));
        }

        private void MainSelector_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            SubSelector.ResetItems();
            // The tapped icon arrives as AddedItems[0]; its files are read again from the
            // database, not taken from the icon's preview paths.
            foreach (string file in DatabaseUpdateWorker.DBGetFilePathsFromTag(((ImageTagIcon)e.AddedItems[0]).TagName))
                SubSelector.AddItem(new VirtualizableImage(file, IMAGE_HEIGHT, true));
            SubSelector.Visibility = Visibility.Visible;
        }

        private void MainSelector_ItemReSelected(object sender, SelectionChangedEventArgs e)
        {
            // A second tap on the selected tag closes it: DeselectItem raises ItemUnSelected,
            // which hides the photo strip.
            MainSelector.DeselectItem();
        }

        private void MainSelector_ItemUnSelected(object sender, SelectionChangedEventArgs e)
        {
            HideSubSelector();
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            MainSelector.Visibility = Visibility.Visible;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hiding the tag strip also drops the selection and empties the photo strip, so
            // reopening starts with nothing selected.
            MainSelector.Visibility = Visibility.Collapsed;
            MainSelector.DeselectItem();
            HideSubSelector();
        }

        private void HideSubSelector()
        {
            // ResetItems virtualizes every thumbnail, so their bitmaps are released.
            SubSelector.Visibility = Visibility.Collapsed;
            SubSelector.ResetItems();
        }
    }
}
