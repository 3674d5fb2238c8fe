using System;
using System.Windows.Controls;

namespace BelreRio.Controls
{
    /// <summary>
    /// One file in the file browser's file list: its name and location.
    /// </summary>
    public class FileBrowserListBoxItem : ListBoxItem
    {
        public string FileName;
        public Uri FileUri;

        public FileBrowserListBoxItem(string fileName, Uri fileUri)
        {
            FileName = fileName;
            FileUri = fileUri;
        }
    }
}
