/*
 * Loads every tag name from the database on a background thread and shows each as a TagIcon in
 * Selector, kept in ascending string order. Setting TagFetcher starts PopulateTags, which reads
 * all tags through the static DBGetAllTags call and subscribes to the fetcher's DatabaseChanged
 * event. It then inserts each tag on the UI thread through Dispatcher.Invoke and finally disables
 * the visible icons. InsertOrFindTag keeps the sorted order that FindImageTag relies on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using PhotoCanvas.Workers;
using System.Windows.Threading;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// Interaction logic for TagAdder.xaml
    /// </summary>
    public partial class TagAdder : UserControl
    {
        private DatabaseUpdateWorker _tagFetcher;

        public DatabaseUpdateWorker TagFetcher
        {
            get { return _tagFetcher; }
            // Assigning a fetcher immediately starts a background load of all tags, so this setter
            // is what begins population.
            set { _tagFetcher = value; PopulateTags(); }
        }

        public TagAdder()
        {
            this.InitializeComponent();
        }

        public void DisableTagging()
        {
            foreach(TagIcon t in Selector.VisibleItems)
            {
                t.Disable();
            }
        }

        public void EnableTagging()
        {
            foreach(TagIcon t in Selector.VisibleItems)
            {
                t.Enable();
            }
        }

        private void NewTagTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            // Marks the Oem1 key as handled unless either Shift key is held, so that unshifted key
            // never reaches the new-tag textbox.
            if (e.Key == Key.Oem1 && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                e.Handled = true;
        }

        internal void RePopulate()
        {
            // Clearing first means the reload starts empty and every tag is inserted again.
            Selector.ResetItems();
            PopulateTags();
        }

        public void PopulateTags()
        {
            Thread t = new Thread(() =>
                {
                    string[] tags = DatabaseUpdateWorker.DBGetAllTags();

                    // TagFetcher must already be set here, because the lambda reads it on the
                    // worker thread.
                    TagFetcher.DatabaseChanged += new RoutedEventHandler(updater_DatabaseChanged);
                    foreach (var tag in tags)
                    {
                        // Selector belongs to the UI thread, so each insert runs there
                        // synchronously, with a 50 ms pause between tags.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            InsertOrFindTag(tag);
                        }));

                        Thread.Sleep(50);
                    }

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        // Icons end up disabled after loading; EnableTagging turns them back on,
                        // and only for VisibleItems.
                        DisableTagging();
                    }));
                });

            t.Start();
        }

        private int InsertOrFindTag(string tag)
        {
            // Example: with ["apple","pear"], "banana" stops at i=1 because "pear" sorts after it,
            // so it is inserted at 1. "zoo" finds no later entry, so it is appended and 2 is
            // returned. An existing name returns its index with no insert.
            string[] tags = (string[])Selector.ItemData.ToArray(typeof(string));

            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i] == tag)
                    return i;
                else if (tags[i].CompareTo(tag) > 0)
                {
                    Selector.InsertItem(i, new TagIcon(tag));
                    return i;
                }
            }

            Selector.AddItem(new TagIcon(tag));
            return Selector.Count - 1;
        }

        /// <summary>
        /// Uses the same ordering on TagName, but inserts the caller's icon; if the name exists,
        /// the passed icon is not added.
        /// </summary>
        private int InsertOrFindTag(TagIcon tag)
        {
            string[] tags = (string[])Selector.ItemData.ToArray(typeof(string));

            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i] == tag.TagName)
                    return i;
                else if (tags[i].CompareTo(tag.TagName) > 0)
                {
                    Selector.InsertItem(i, tag);
                    return i;
                }
            }

            Selector.AddItem(tag);
            return Selector.Count - 1;
        }

        /// <summary>
        /// Search for a tag, and return it if found.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public TagIcon FindImageTag(string tag)
        {
            string[] tags = (string[])Selector.ItemData.ToArray(typeof(string));

            for (int i = 0; i < tags.Length; i++)
            {
                // Because names are ascending, reaching a later name proves the tag is absent, so
                // the search stops with null.
                if (tags[i] == tag)
                    return (TagIcon)Selector.GetItems()[i];
                else if (tags[i].CompareTo(tag) > 0)
                    return null;
            }

            return null;
        }

        public void AddTagIcon(string tag)
        {
            InsertOrFindTag(tag);
        }

        public void AddTagIcon(TagIcon tag)
        {
            InsertOrFindTag(tag);
        }

        void updater_DatabaseChanged(object sender, RoutedEventArgs e)
        {
            // Re-reads the full list on each change; names already present are only found, so just
            // new tags get added.
            string[] tags = DatabaseUpdateWorker.DBGetAllTags();

            for (int i = 0; i < tags.Length; i++)
            {
                this.Dispatcher.Invoke(new ThreadStart(delegate
                {
                    InsertOrFindTag(tags[i]);
                }));
                Thread.Sleep(50);
            }
        }
    }
}
