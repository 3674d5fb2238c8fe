/*
 * A WPF window that browses a feed store through FeedsManager inside a frame, and jumps to one
 * feed when a message file appears in a watched folder. The constructor loads the string
 * dictionaries and builds the SmartCenter object with its touch and layout handlers. It then opens
 * the feed store, shows the folder page, derives the message folder from the smartlet path and
 * starts a watcher for created files. Each created file, marshalled to the UI thread, calls
 * GoToTSMsgFeed, which reads a feed URL from the XML files in that folder and deletes them. If the
 * store holds a feed with that URL, it selects the feed and shows or refreshes the feed page.
 * Value converters and two plain data classes support the bound pages; one class lists a feed's
 * items newest first.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using Microsoft.Feeds.Interop;
using hp.SmartCenter.Lib;
using SmartCenter = IXVEVO.PelnoRex.Library;
using IXVEVO.PelnoRex.Library.SCHelpers;
using hp.BRANEREX.UI.Toolkit.Controls;
using System.Xml;
using Hp.PelnoRex.SmartletShared;
namespace RssCFLExplorer
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>

    public partial class Window1 : Window
    {
        //
        //Smart Center
        //
        public SmartCenter.SmartCenter TheSmartCenter;

        //
        // Feeds
        //
        public FeedsManager _feedmgr = null;
        /// <summary>
        /// Root folder of the feed store, set once by InitCFL.
        /// </summary>
        public IFeedFolder _rootFolder = null;

        //
        // Items UI
        //
        public Frame TheLargeViewFrame;

        //
        // Feed Selection
        //
        public IFeed FeedSelected = null;
        public int  FeedIndexSelected = 0;

        //
        // Item Selection
        //
        public IFeedItem ItemSelected = null;
        public int ItemIndex = 0;

        //
        // Detail Visibility
        //
        public bool HideDetail = true;

        /// <summary>
        /// Message folder computed in the constructor and scanned by GoToTSMsgFeed; it stays empty
        /// until the constructor has set it.
        /// </summary>
        private string _TSMsgPath = string.Empty;

        /// <summary>
        /// Held in a field so that the watcher stays reachable from the window after the
        /// constructor returns.
        /// </summary>
        private FileSystemWatcher _RssMsgWatcher = null;

        //
        // Constructor
        //
        public Window1()
        {
            // The dictionaries are loaded before the markup is built, with Unicode off and
            // reversed plurals on.
            bool unicode = false; bool reversePlurals = true;
            StringResourceLoader.LoadStringDictionaries(unicode, reversePlurals);
            InitializeComponent();

            //
            // SmartCenter
            //
            // Init the Smart Center
            //
            TheSmartCenter = new SmartCenter.SmartCenter(this, SmartCenter.SmartCenter.ResourceEvents.Theme | SmartCenter.SmartCenter.ResourceEvents.Layout | SmartCenter.SmartCenter.ResourceEvents.Dictionary);
            // The touch handler drives the Multitouch resources below; the layout handler has an
            // empty body.
            TheSmartCenter.TouchEvent += new EventHandler<TouchEventArgs>(TheSmartCenter_TouchEvent);
            TheSmartCenter.LayoutChanged += new EventHandler<LayoutChangedArgs>(SmartCenter_LayoutUpdated);
            //
            // CFL
            //
            InitCFL();

            //
            // Frame Controls
            //
            TheLargeViewFrame   = LargeViewFrame;

            // A fixed folder name that is appended to the message path.
            string msgSmartletId = "9b4b2163-01f2-4a94-9a7a-f1ca09bc2d7c";
            string TSMsgPath = TsUtility.SmarletPath();
            // Replace changes every case-sensitive occurrence of "Smartlets" in the path, so a
            // path ending in "\Smartlets" becomes one ending in "\Messages", and the fixed name is
            // then appended.
            TSMsgPath = TSMsgPath.Replace("Smartlets", "Messages");
            TSMsgPath = TSMsgPath +"\\"+ msgSmartletId;

            // Created first because FileSystemWatcher throws ArgumentException for a directory
            // that does not exist.
            if (Directory.Exists(TSMsgPath) == false)
            {
                Directory.CreateDirectory(TSMsgPath);
            }

            // Only creations are watched. Subdirectories are included, but GetRssSmartletFeedName
            // reads only the folder's top level.
            FileSystemWatcher RssMsgWatcher = new FileSystemWatcher(TSMsgPath);
            RssMsgWatcher.Created += new FileSystemEventHandler(RssMsgWatcher_Changed);
            RssMsgWatcher.EnableRaisingEvents = true;
            RssMsgWatcher.IncludeSubdirectories = true;
            _RssMsgWatcher = RssMsgWatcher;

            _TSMsgPath = TSMsgPath;

            //
            // Force a Multitouch window
            //
            this.Resources["Multitouch"] = string.Empty;
            // The resources start with the touch readout hidden and the backup image shown;
            // TheSmartCenter_TouchEvent later changes the readout text and its visibility.
            this.Resources["MultitouchVisibility"] = System.Windows.Visibility.Collapsed;
            this.Resources["ImageVisibility"] = System.Windows.Visibility.Collapsed;
            this.Resources["BackupImageVisibility"] = System.Windows.Visibility.Visible;

            // Handles any message files that were already waiting before the watcher started.
            GoToTSMsgFeed();

        }

        /// <summary>
        /// Opens the feed store and shows its folders. Setting Source makes it readable at once,
        /// before the navigation completes.
        /// </summary>
        private void InitCFL()
        {
            _feedmgr = new FeedsManager();
            _rootFolder = _feedmgr.RootFolder;
            LargeViewFrame.Source = new Uri("FolderPage.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Watcher events arrive off the UI thread. Dispatcher.Invoke blocks until OnRssMsgChanged
        /// has run on the UI thread, where the frame and the selection fields can be touched.
        /// </summary>
        private void RssMsgWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new EventHandler<FileSystemEventArgs>(OnRssMsgChanged),
                                sender, new object[] { e });
        }

        private void OnRssMsgChanged(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                GoToTSMsgFeed();             
            }
        }

        /// <summary>
        /// Returns quietly when no Context value was found or the store has no feed with that URL.
        /// </summary>
        private void GoToTSMsgFeed()
        {
            string FeedURL = GetRssSmartletFeedName(_TSMsgPath);
            if (FeedURL != string.Empty)
            {
                //
                //Check if feed exists in RssCFL
                //
                IFeed _Feed = null;
                // The URL comes from the Context attribute of a message file, so the match depends
                // on that text equalling a subscribed feed's URL.
                _Feed = _feedmgr.GetFeedByUrl(FeedURL);
                if (_Feed != null)
                {

                    //
                    //Select Feed
                    //
                    FeedSelected = _Feed;
                    // The feed is stored and the item selection cleared before the page is shown
                    // or reloaded.
                    ItemSelected = null;
                    Uri LVF = this.TheLargeViewFrame.Source;
                    string s1 = LVF.OriginalString;
                    // This is an exact string compare with the relative URI set elsewhere in this
                    // class. A match reloads the page that is already shown; anything else
                    // navigates to it.
                    if (s1 == ("RssFeedPage.xaml"))
                    {
                        this.TheLargeViewFrame.Refresh();
                    }
                    else
                    {
                        this.TheLargeViewFrame.Navigate(new Uri("RssFeedPage.xaml", UriKind.Relative));
                    }    

                }
            }
        }

        /// <summary>
        /// Reads every top-level file whose extension, lowercased, is ".xml". It takes the Context
        /// attribute of the root element and then deletes the file. If several files are read, the
        /// last one processed decides the result; a missing attribute gives an empty string, and an
        /// empty folder gives string.Empty.
        /// </summary>
        private string GetRssSmartletFeedName(string TSMsgPath)
        {
            string FeedName = string.Empty;

            if (Directory.Exists(TSMsgPath) == true)
            {
                DirectoryInfo _messagePathInfo = new DirectoryInfo(TSMsgPath);

                FileInfo[] xmlFileInfos = _messagePathInfo.GetFiles();
                foreach (FileInfo xmlFileInfo in xmlFileInfos)
                {
                    string extension = xmlFileInfo.Extension;
                    extension = extension.ToLower();
                    if (extension == ".xml")
                    {
                        string sourceXmlFile = xmlFileInfo.FullName;
                        try
                        {
                            XmlTextReader reader = new XmlTextReader(sourceXmlFile);
                            // With no resolver, external resources referenced by the file are not
                            // fetched while it loads.
                            reader.XmlResolver = null;

                            XmlDocument xmldoc = new XmlDocument();
                            xmldoc.Load(reader);
                            XmlElement rootsmartletmessage = xmldoc.DocumentElement;
                            if (rootsmartletmessage != null)
                            {
                                FeedName = rootsmartletmessage.GetAttribute("Context");
                            }
                            reader.Close();
                            // The file is deleted only after a successful load and close, so a
                            // file that fails to parse stays in the folder.
                            File.Delete(sourceXmlFile);
                        }

                        catch (Exception ex)
                        {
                            // On an IOException, which includes sharing violations, the method
                            // waits one second and tries the same file once more. Any other
                            // exception, or a second failure, is swallowed and the loop moves on
                            // to the next file.
                            if (ex is IOException)
                            {
                                System.Threading.Thread.Sleep(1000);
                                try
                                {
                                    XmlTextReader reader = new XmlTextReader(sourceXmlFile);
                                    reader.XmlResolver = null;

                                    XmlDocument xmldoc = new XmlDocument();
                                    xmldoc.Load(reader);
                                    XmlElement rootsmartletmessage = xmldoc.DocumentElement;
                                    if (rootsmartletmessage != null)
                                    {
                                        FeedName = rootsmartletmessage.GetAttribute("Context");
                                    }
                                    reader.Close();
                                    File.Delete(sourceXmlFile);
                                }

                                catch
                                { }
                            }

                        }

                    }
                }
            }
            return FeedName;
        }

        private void FeedItemCountChangedEvent(string path, int itemCountType)
        {
        }
        
        //
        //SmartCenter Touch Event
        //
        private void TheSmartCenter_TouchEvent(object sender, TouchEventArgs e)
        {
            // Shows the touch state name, the first point and the second point, joined by ": ".
            this.Resources["Multitouch"] = e.Touch.State.ToString() + ": " + e.Touch.FirstPoint.ToString() + ": " + e.Touch.SecondPoint.ToString();
            // The readout is hidden on an Up state and shown for every other state.
            if (e.Touch.State == TouchState.Up)
            {
                this.Resources["MultitouchVisibility"] = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.Resources["MultitouchVisibility"] = System.Windows.Visibility.Visible;
            }
        }
        //
        //Layout updated - update settings
        //
        private void SmartCenter_LayoutUpdated(object sender, LayoutChangedArgs e)
        {
        }
    }
    
    /// <summary>
    /// Removes leading and trailing white space, since a null trim array means white space: "
    /// Title\n" becomes "Title". A null or non-string value throws inside the try, so it returns
    /// null.
    /// </summary>
    public class RssTitleCleanupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string lrssTitle = value as string;
                //Trim
                string t1 = lrssTitle.TrimStart(null);
                string t2 = t1.TrimEnd(null);
                return t2;

            }
            catch
            { }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Parses the bound string with the binding's culture, then formats it as the long date, a
    /// comma and the long time, both in the current culture. Text that cannot be parsed, or a
    /// non-string value, returns null.
    /// </summary>
    public class RssLocalTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string lrssDate = value as string;

                DateTime ldrssDate = DateTime.Parse(lrssDate, culture);
                string mdrssDate = ldrssDate.ToLongDateString() + ", " + ldrssDate.ToLongTimeString();
                return mdrssDate;

            }
            catch
            { }
            return null;
        }
    
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Returns the Link of a bound feed; any value that is not an IFeed fails the cast and returns
    /// null.
    /// </summary>
    public class RssAAAAConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string alink = ((IFeed)value).Link;
                return alink;

            }
            catch
            { }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// A plain holder of three strings with no logic of its own.
    /// </summary>
    public class mItem
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _FrmFeed;
        public string FromFeed
        {
            get { return _FrmFeed; }
            set { _FrmFeed = value; }
        }

        private string _url;
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
    }

    /// <summary>
    /// Pairs a name with a feed and builds that feed's item list lazily.
    /// </summary>
    public class mFeed
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private IFeed _feed;
        public IFeed Feed
        {
            get { return _feed; }
            set { _feed = value; }
        }

        private ObservableCollection<IFeedItem> _items;
        public ObservableCollection<IFeedItem> Items
        {
            // The list is built on the first read and cached, so items added to the feed later do
            // not appear; if Feed is still null at that first read, the loop throws.
            get
            {
                IFeedItem itmp = null;

                if (_items == null)
                {
                    //Create Items
                    _items = new ObservableCollection<IFeedItem>();

                    // Builds a newest-first list by insertion. Each item goes before the first
                    // existing item with an earlier PubDate, or at the end if there is none. Feed
                    // dates 3, 5, 1 give [3], then [5,3], then [5,3,1]; items with equal dates
                    // keep their feed order.
                    foreach (IFeedItem itm in (IFeedsEnum)_feed.Items)
                    {
                        //
                        //Insert sorted by Date Descending
                        //
                        if (itmp != null)
                        {
                            // Starting at Count means that an item no newer than any existing one
                            // is appended.
                            int itmpn = _items.Count;
                            foreach (var itmOC in _items)
                            {
                                IFeedItem itmOCp = itmOC;
                                DateTime itmfd = itm.PubDate;
                                DateTime itmOCpd = itmOCp.PubDate;
                                if (itm.PubDate > itmOCp.PubDate)
                                {
                                    itmpn = _items.IndexOf(itmOCp);
                                    break;
                                }
                            }

         
                            _items.Insert(itmpn, itm);
                        }
                        else //first node
                        {
                            // The first item only needs adding; itmp then serves as the flag that
                            // later items need a position search.
                            itmp = itm;
                            _items.Add(itm);
                        }
           
                    }
                }

                return _items;
            }

        }
      
    }

}
