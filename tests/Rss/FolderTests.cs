/*
 * Tests RssCFLExplorer's Folder and mFeed against in-memory implementations of the feed store
 * interfaces. Items wraps any sequence as an IFeedsEnum, and Feed and FeedFolder hold plain lists
 * that their interface members enumerate through it. MakeFeed builds a feed whose items are dated
 * by day offset and titled with the feed name plus that offset. The tests check item order, the
 * folder tree Folder exposes, and how AllItems merges feeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Feeds.Interop;
using RssCFLExplorer;
using Xunit;

namespace Tests.Rss
{
    // Folder and mFeed touch no WPF type; they read the feed store through its interfaces, given
    // here in memory.
    public class FolderTests
    {
        /// <summary>
        /// Enumerates whatever sequence it is given, so one class serves items, feeds and folders
        /// alike.
        /// </summary>
        class Items : IFeedsEnum
        {
            readonly IEnumerable _items;
            public Items(IEnumerable items) { _items = items; }
            public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        }

        /// <summary>
        /// Only Title, PubDate and Parent carry data; Link and Description are always null.
        /// </summary>
        class Item : IFeedItem
        {
            public string Title { get; set; }
            public string Link { get { return null; } }
            public string Description { get { return null; } }
            public DateTime PubDate { get; set; }
            public IFeed Parent { get; set; }
        }

        class Feed : IFeed
        {
            public List<IFeedItem> List = new List<IFeedItem>();
            public string Name { get; set; }
            public string Link { get { return null; } }
            public IFeedsEnum Items { get { return new Items(List); } }
            public void Download() { }
            public void Delete() { }
        }

        class FeedFolder : IFeedFolder
        {
            public List<IFeedFolder> Folders = new List<IFeedFolder>();
            public List<IFeed> FeedList = new List<IFeed>();
            public string Name { get; set; }
            public string Path { get { return Name; } }
            public int TotalItemCount { get { return 0; } }
            public int TotalUnreadItemCount { get { return 0; } }
            public IFeedsEnum Subfolders { get { return new Items(Folders); } }
            public IFeedsEnum Feeds { get { return new Items(FeedList); } }
            /// <summary>
            /// These members return false or null, as the tests only read the tree.
            /// </summary>
            public bool ExistsSubfolder(string folderName) { return false; }
            public IFeedFolder CreateSubfolder(string folderName) { return null; }
            public IFeed CreateFeed(string feedName, string feedUrl) { return null; }
        }

        static Feed MakeFeed(string name, params int[] days)
        {
            Feed feed = new Feed { Name = name };
            foreach (int day in days)
                feed.List.Add(new Item { Title = name + day, PubDate = new DateTime(2020, 1, 1).AddDays(day), Parent = feed });
            return feed;
        }

        [Fact]
        public void FeedItems_AreListedNewestFirst()
        {
            // Days given out of order, 2, 5, 1, 9, 3, must come back as 9, 5, 3, 2, 1.
            mFeed feed = new mFeed { Feed = MakeFeed("a", 2, 5, 1, 9, 3) };

            Assert.Equal(new[] { "a9", "a5", "a3", "a2", "a1" }, feed.Items.Select(i => i.Title));
        }

        [Fact]
        public void Folder_ShowsItsSubfoldersAndItsOwnFeeds()
        {
            FeedFolder sub = new FeedFolder { Name = "News" };
            sub.FeedList.Add(MakeFeed("inner", 1));
            // The root holds one subfolder and one feed of its own, so inner must appear only
            // under the subfolder.
            FeedFolder root = new FeedFolder { Name = "" };
            root.Folders.Add(sub);
            root.FeedList.Add(MakeFeed("outer", 1));
            Folder folder = new Folder { myFolder = root };

            Assert.Equal(new[] { "News" }, folder.SubFolders.Select(f => f.Name));
            // Subfolders are expected to start expanded.
            Assert.True(folder.SubFolders[0].IsExpanded);
            Assert.Equal(new[] { "outer" }, folder.Feeds.Select(f => f.Name));
            Assert.Equal(new[] { "inner" }, folder.SubFolders[0].Feeds.Select(f => f.Name));
        }

        [Fact]
        public void AllItems_MergesTheFeedsOfTheFolderTreeNewestFirst_AtMost51PerFeed()
        {
            FeedFolder sub = new FeedFolder { Name = "News" };
            sub.FeedList.Add(MakeFeed("b", 4, 2));
            FeedFolder root = new FeedFolder { Name = "" };
            root.Folders.Add(sub);
            root.FeedList.Add(MakeFeed("a", 3, 1));
            // Feed c holds 60 items, days 10 through 69; the expected first title c60 means the 51
            // kept are c10 to c60, the first 51 in feed order, not the 51 newest.
            root.FeedList.Add(MakeFeed("c", Enumerable.Range(10, 60).ToArray()));
            Folder folder = new Folder { myFolder = root };

            List<string> titles = folder.AllItems.Select(i => i.Title).ToList();

            // 51 from c plus all four of a and b, which are older than every c item and so come
            // last in date order: b4, a3, b2, a1.
            Assert.Equal(51 + 4, titles.Count);
            Assert.Equal("c60", titles[0]);
            Assert.Equal(new[] { "b4", "a3", "b2", "a1" }, titles.Skip(51));
        }
    }
}
