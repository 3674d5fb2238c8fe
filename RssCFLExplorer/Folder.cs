/*
 * Wraps a feed-store folder (IFeedFolder from Microsoft.Feeds.Interop) as a bindable node for WPF.
 * IsExpanded and IsSelected raise PropertyChanged so bound UI can follow them, while the counts
 * and path read straight through to the wrapped folder. SubFolders, Feeds, AllFeeds and AllItems
 * each build an ObservableCollection on first read and return that same instance afterward, so
 * later changes in the feed store do not appear in them. FeedsInFolder and AllSubFolders walk the
 * hierarchy breadth first, and the recursive collections are built from that walk. The wrapped
 * folder must be set through myFolder, FullPath or a parent's SubFolders before any member that
 * reads it is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Shapes;
using Microsoft.Feeds.Interop;
using System.Collections.ObjectModel;

namespace RssCFLExplorer
{
    public class Folder : INotifyPropertyChanged
    {
        private string _name;
        #region isSelected
        private bool isSelected = false;

        #endregion

        #region isExpanded
        private bool isExpanded = false;
        #endregion




        #region myFolder
        private IFeedFolder _folder;

        public IFeedFolder myFolder
        {
            get { return _folder; }
            set { _folder = value; }
        }
        #endregion

        #region Name

        /// <summary>
        /// Setting Name does not raise PropertyChanged, unlike IsExpanded and IsSelected.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        #endregion

        #region IsExpanded

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        #endregion

        #region IsSelected
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion


        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot leave it null at the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        public long TotalItems
        {
            get { return _folder.TotalItemCount; }
        }

        public long TotalItemsUnread
        {
            get { return _folder.TotalUnreadItemCount; }
        }

        public string FullPath
        {
            get { return _folder.Path; }
            // When no folder is wrapped yet, assigning attaches this instance to the root folder
            // of a new FeedsManager; if a folder is already wrapped, it is left in place.
            set
            {
                string vFullPath = value;
                if (_folder == null)
                {
                    IFeedsManager manager = null;
                    IFeedFolder folder = null;

                    manager = new FeedsManager();
                    folder = (IFeedFolder)manager.RootFolder;
                    _folder = folder;
                }
            }
        }

        /// <summary>
        /// Lazy breadth-first walk: it yields the feeds of the starting folder, then those of each
        /// descendant folder level by level. A folder's subfolders are queued before its own feeds
        /// are yielded.
        /// </summary>
        public IEnumerable<IFeed> FeedsInFolder(IFeedFolder folder)
        {
            Queue<IFeedFolder> feeds = new Queue<IFeedFolder>();
            feeds.Enqueue(folder);
            while (feeds.Count > 0)
            {
                var feed = feeds.Dequeue();
                foreach (IFeedFolder subfolder in (IFeedsEnum)feed.Subfolders)
                    feeds.Enqueue(subfolder);
                foreach (IFeed eachFeed in (IFeedsEnum)feed.Feeds)
                    yield return eachFeed;
            }
        }
        private ObservableCollection<IFeedItem> _allItems;
        public ObservableCollection<IFeedItem> AllItems
        {
            get
            {
                if (_allItems == null)
                {
                    _allItems = new ObservableCollection<IFeedItem>();
                    IFeedItem oldestItem = null;
                    foreach (var feed in FeedsInFolder(_folder))
                    {
                        int feedItemCount = 0;
                        foreach (IFeedItem feedItem in (IFeedsEnum)feed.Items)
                        {
                            if (oldestItem == null)
                            {
                                oldestItem = feedItem;
                                _allItems.Add(feedItem);
                            }
                            else
                            {
                                // Keeps _allItems newest first by insertion: the new item goes
                                // before the first existing item with an earlier PubDate, or at
                                // the end if there is none. With PubDates 9 and 7 present, an item
                                // dated 8 passes 9, stops at 7 (index 1), and the list becomes 9,
                                // 8, 7.
                                int index = _allItems.Count;
                                foreach (IFeedItem existingItem in _allItems)
                                {
                                    DateTime nItem = feedItem.PubDate;
                                    DateTime oldItem = existingItem.PubDate;
                                    if (feedItem.PubDate > existingItem.PubDate)
                                    {
                                        index = _allItems.IndexOf(existingItem);
                                        break;
                                    }
                                }
                                _allItems.Insert(index, feedItem);
                            }

                            // The count is checked after the add, so the loop stops once it
                            // exceeds 50, which takes up to 51 items from each feed.
                            feedItemCount++;
                            //load just 50 items or so per feed for init
                            if (feedItemCount > 50)
                                break;
                        }
                    }
                }
                return _allItems;
            }
        }

        /// <summary>
        /// Holds every feed in this folder and in all of its descendants, unlike Feeds, which holds
        /// only the feeds placed directly in this folder.
        /// </summary>
        private ObservableCollection<mFeed> _allFeeds;
        public ObservableCollection<mFeed> AllFeeds
        {
            get
            {
                if (_allFeeds == null)
                {
                    _allFeeds = new ObservableCollection<mFeed>();
                    foreach (var feed in FeedsInFolder(_folder))
                    {
                        var eachFeed = new mFeed();
                        eachFeed.Feed = feed;
                        eachFeed.Name = feed.Name;
                        var items = eachFeed.Items;
                        _allFeeds.Add(eachFeed);
                    }
                }
                return _allFeeds;
            }
        }

        /// <summary>
        /// Yields every descendant folder, but not the starting folder, in breadth-first order.
        /// Each folder's Subfolders collection is enumerated twice: once to queue the children and
        /// once to yield them.
        /// </summary>
        public IEnumerable<IFeedFolder> AllSubFolders(IFeedFolder folder)
        {
            Queue<IFeedFolder> feeds = new Queue<IFeedFolder>();
            feeds.Enqueue(folder);
            while (feeds.Count > 0)
            {
                var feed = feeds.Dequeue();
                foreach (IFeedFolder subfolder in (IFeedsEnum)feed.Subfolders)
                    feeds.Enqueue(subfolder);
                foreach (IFeedFolder eachFeed in (IFeedsEnum)feed.Subfolders)
                    yield return eachFeed;
            }
        }
        private ObservableCollection<mFeed> _files;
        public ObservableCollection<mFeed> Feeds
        {
            get
            {
                if (_files == null)
                {
                    _files = new ObservableCollection<mFeed>();
                    foreach (IFeed vFeed in (IFeedsEnum)_folder.Feeds)
                    {
                        mFeed bFeed;
                        bFeed = new mFeed();
                        bFeed.Feed = vFeed;
                        bFeed.Name = vFeed.Name;
                        _files.Add(bFeed);
                    }
                }
                return _files;
            }
        }

        private ObservableCollection<Folder> _subFolders;
        public ObservableCollection<Folder> SubFolders
        {
            get
            {

                // Only direct children are wrapped here; each child builds its own SubFolders only
                // when that child is read, so the tree grows one level at a time.
                if (_subFolders == null)
                {
                    _subFolders = new ObservableCollection<Folder>();
                    foreach (IFeedFolder vFolder in (IFeedsEnum)_folder.Subfolders)
                    {
                        // Fields are set directly rather than through the properties, so no
                        // PropertyChanged is raised during construction; every child starts
                        // expanded and unselected.
                        var cFolder = new Folder();
                        cFolder._folder = vFolder;
                        cFolder.Name = vFolder.Name;
                        cFolder.isExpanded = true;
                        cFolder.isSelected = false;

                        _subFolders.Add(cFolder);
                    }
                }
                return _subFolders;
            }
        }

    }
}
