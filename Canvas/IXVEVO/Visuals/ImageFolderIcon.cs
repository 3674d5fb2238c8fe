/*
 * Builds a stack of NUM_IMGS VirtualizableImage previews, each offset diagonally, above a trimmed
 * title line, and fills them from an ImageFolderIconData. The constructor derives that data from
 * the folder path and the file list, and InitializeFromData can later swap in other data.
 * Virtualize and UnVirtualize record the flag and pass the call on to every preview.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// What a folder icon shows: the folder, its name, how many photos it holds and a few of them.
    /// </summary>
    public struct ImageFolderIconData
    {
        public string FullPath, Title;
        public int NumImages;
        public string[] ImagePaths;
    }

    /// <summary>
    /// A folder in the folder strip: a small stack of its first photos over "Title (count)".
    /// </summary>
    public class ImageFolderIcon : UserControl, IVirtualizable
    {
        /// <summary>
        /// Three previews 60 pixels high, each one 8 pixels further right and down than the one
        /// before.
        /// </summary>
        public const int NUM_IMGS = 3, IMG_HEIGHT = 60, IMG_OFFSET = 8;

        private ImageFolderIconData Data;
        private readonly VirtualizableImage[] Previews = new VirtualizableImage[NUM_IMGS];
        private readonly TextBlock TitleText = new TextBlock();
        private bool _virtualized;

        public ImageFolderIcon(string folder, string[] files, bool virtualized)
        {
            _virtualized = virtualized;
            Width = 100;
            Margin = new Thickness(5);

            Grid stack = new Grid();
            // 60 + 8 × 2 = 76, just tall enough for the lowest offset preview.
            stack.Height = IMG_HEIGHT + IMG_OFFSET * (NUM_IMGS - 1);
            // Previews are added in reverse, so Previews[0] at the top-left corner is the last
            // Grid child and draws on top.
            for (int i = NUM_IMGS - 1; i >= 0; i--)
            {
                Previews[i] = new VirtualizableImage(null, IMG_HEIGHT, true);
                Previews[i].HorizontalAlignment = HorizontalAlignment.Left;
                Previews[i].VerticalAlignment = VerticalAlignment.Top;
                Previews[i].Margin = new Thickness(IMG_OFFSET * i, IMG_OFFSET * i, 0, 0);
                stack.Children.Add(Previews[i]);
            }
            TitleText.TextTrimming = TextTrimming.CharacterEllipsis;
            TitleText.HorizontalAlignment = HorizontalAlignment.Center;
            StackPanel root = new StackPanel();
            root.Children.Add(stack);
            root.Children.Add(TitleText);
            Content = root;

            // The title is the text after the last backslash, so "C:\Photos\Trip" gives "Trip",
            // and a path ending in a backslash gives an empty title. NumImages counts every file,
            // but only the first three paths are kept.
            InitializeFromData(new ImageFolderIconData
            {
                FullPath = folder,
                Title = folder.Substring(folder.LastIndexOf('\\') + 1),
                NumImages = files.Length,
                ImagePaths = files.Take(NUM_IMGS).ToArray()
            });
        }

        public string FullPath { get { return Data.FullPath; } }

        public object GenerateData()
        {
            // This returns a copy of the struct, but the copy shares the same ImagePaths array.
            return Data;
        }

        public void InitializeFromData(object data)
        {
            Data = (ImageFolderIconData)data;
            // For example, "Trip (12)".
            TitleText.Text = Data.Title + " (" + Data.NumImages + ")";
            for (int i = 0; i < NUM_IMGS; i++)
            {
                // Slots past the available paths get null. UnVirtualize is called only while the
                // icon itself is not virtualized.
                Previews[i].InitializeFromData(i < Data.ImagePaths.Length ? Data.ImagePaths[i] : null);
                if (!_virtualized)
                    Previews[i].UnVirtualize();
            }
        }

        public void Virtualize()
        {
            _virtualized = true;
            foreach (VirtualizableImage preview in Previews)
                preview.Virtualize();
        }

        public void UnVirtualize()
        {
            _virtualized = false;
            foreach (VirtualizableImage preview in Previews)
                preview.UnVirtualize();
        }

        public bool IsVirtualized()
        {
            return _virtualized;
        }
    }
}
