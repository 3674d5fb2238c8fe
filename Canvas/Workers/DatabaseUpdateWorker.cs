using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using IXVEVO.Helpers;

namespace PhotoCanvas.Workers
{
    /// <summary>
    /// The picture database: every JPEG under the user's Pictures folder with the tags written in
    /// it. A worker builds it on a background thread, watches the folder and rescans after a
    /// change; when a rescan finds added, removed or changed files it raises DatabaseChanged
    /// (from its own thread). The lookups are static and may be called from any thread.
    /// </summary>
    public class DatabaseUpdateWorker
    {
        /// <summary>
        /// Quiet time after the last file change before the folder is scanned again.
        /// </summary>
        private const int RESCAN_DELAY = 2000;

        private class ImageRecord
        {
            public string[] Tags;
            public DateTime LastWrite;
        }

        private static readonly object DBLock = new object();
        private static Dictionary<string, ImageRecord> Images = new Dictionary<string, ImageRecord>(StringComparer.OrdinalIgnoreCase);
        private static HashSet<string> ChangedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static HashSet<string> ChangedFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Random Rnd = new Random();

        public event RoutedEventHandler DatabaseChanged;

        private readonly string Root;
        /// <summary>
        /// One watcher serves every worker, so a worker made later (after a session switch) adds
        /// a scan of its own but no second watcher; rescans raise the first worker's event.
        /// </summary>
        private static FileSystemWatcher Watcher;
        private static Timer RescanTimer;
        private static readonly object ScanLock = new object();

        public DatabaseUpdateWorker()
        {
            Root = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            new Thread(Scan) { IsBackground = true }.Start();
            if (Watcher != null)
                return;
            RescanTimer = new Timer(delegate { Scan(); });
            try
            {
                Watcher = new FileSystemWatcher(Root);
                Watcher.IncludeSubdirectories = true;
                FileSystemEventHandler changed = delegate { RescanTimer.Change(RESCAN_DELAY, Timeout.Infinite); };
                Watcher.Created += changed;
                Watcher.Changed += changed;
                Watcher.Deleted += changed;
                Watcher.Renamed += delegate { RescanTimer.Change(RESCAN_DELAY, Timeout.Infinite); };
                Watcher.EnableRaisingEvents = true;
            }
            catch
            {
                // No Pictures folder to watch: the database stays as the first scan left it.
            }
        }

        /// <summary>
        /// Brings the records up to date with the disk. Files are added as they are found, so the
        /// first scan already answers lookups while it runs.
        /// </summary>
        private void Scan()
        {
            HashSet<string> changedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            lock (ScanLock)
            {
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string file in FindJpegs(Root))
                {
                    seen.Add(file);
                    DateTime lastWrite;
                    try { lastWrite = File.GetLastWriteTimeUtc(file); }
                    catch { continue; }
                    ImageRecord record;
                    lock (DBLock)
                        Images.TryGetValue(file, out record);
                    if (record == null || record.LastWrite != lastWrite)
                    {
                        ImageRecord fresh = new ImageRecord { Tags = ImageTagging.GetTags(file), LastWrite = lastWrite };
                        lock (DBLock)
                            Images[file] = fresh;
                        changedFiles.Add(file);
                    }
                }
                lock (DBLock)
                {
                    foreach (string gone in Images.Keys.Where(f => !seen.Contains(f)).ToList())
                    {
                        Images.Remove(gone);
                        changedFiles.Add(gone);
                    }
                    ChangedFiles = changedFiles;
                    ChangedFolders = new HashSet<string>(changedFiles.Select(f => Path.GetDirectoryName(f)), StringComparer.OrdinalIgnoreCase);
                }
            }
            if (changedFiles.Count > 0 && DatabaseChanged != null)
                DatabaseChanged(this, new RoutedEventArgs());
        }

        private static IEnumerable<string> FindJpegs(string folder)
        {
            Stack<string> folders = new Stack<string>();
            folders.Push(folder);
            while (folders.Count > 0)
            {
                string current = folders.Pop();
                string[] files, subfolders;
                try
                {
                    files = Directory.GetFiles(current);
                    subfolders = Directory.GetDirectories(current);
                }
                catch
                {
                    continue;
                }
                foreach (string sub in subfolders)
                    folders.Push(sub);
                foreach (string file in files)
                    if (ImageCreation.IsJpegImage(file))
                        yield return file;
            }
        }

        public static string[] DBGetRandomFilePaths(int count)
        {
            lock (DBLock)
                return Images.Keys.OrderBy(f => Rnd.Next()).Take(count).ToArray();
        }

        public static string[] DBGetFilePathsFromDirectory(string folder)
        {
            lock (DBLock)
                return Images.Keys.Where(f => string.Equals(Path.GetDirectoryName(f), folder, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public static string[] DBGetFilePathsFromTag(string tag)
        {
            lock (DBLock)
                return Images.Where(i => i.Value.Tags.Contains(tag)).Select(i => i.Key)
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public static string[] DBGetAllTags()
        {
            lock (DBLock)
                return Images.Values.SelectMany(i => i.Tags).Distinct().OrderBy(t => t).ToArray();
        }

        public static string[] DBGetAllFolders()
        {
            lock (DBLock)
                return Images.Keys.Select(f => Path.GetDirectoryName(f)).Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public static string[] DBGetAssociatedTags(string file)
        {
            lock (DBLock)
            {
                ImageRecord record;
                return Images.TryGetValue(file, out record) ? (string[])record.Tags.Clone() : new string[0];
            }
        }

        public static bool DBImageExists(string file)
        {
            lock (DBLock)
                return Images.ContainsKey(file);
        }

        /// <summary>
        /// True when the last scan found the file new, rewritten or removed.
        /// </summary>
        public static bool DBFileHasRecentlyChanged(string file)
        {
            lock (DBLock)
                return ChangedFiles.Contains(file);
        }

        public static bool DBFolderHasRecentlyChanged(string folder)
        {
            lock (DBLock)
                return ChangedFolders.Contains(folder);
        }
    }
}
