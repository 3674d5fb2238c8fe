/*
 * Shows one photo as a fixed-size square thumbnail that holds a bitmap only while realized.
 * LoadImage decodes on a thread-pool thread and assigns the result on the dispatcher. It assigns
 * the result only if the control is still realized and still names the same file, so a decode
 * finishing after Virtualize or InitializeFromData is dropped. The scroller drives realization
 * through the IVirtualizable members and keeps GenerateData's file path as the item's data.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXVEVO.Helpers;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// A square thumbnail of one photo. While virtualized it holds no bitmap; the bitmap is
    /// decoded on a worker thread when it is realized.
    /// </summary>
    public class VirtualizableImage : UserControl, IVirtualizable
    {
        private readonly Image TheImage = new Image();
        private string _filename;
        private bool _virtualized;

        public VirtualizableImage(string file, int height, bool virtualized)
        {
            _filename = file;
            Width = height;
            Height = height;
            Padding = new Thickness(2);
            TheImage.Stretch = Stretch.Uniform;
            Content = TheImage;
            _virtualized = virtualized;
            if (!virtualized)
                LoadImage();
        }

        public string Filename { get { return _filename; } }

        private void LoadImage()
        {
            string file = _filename;
            // Decodes at twice the display width, e.g. 200 pixels for a 100-pixel thumbnail; file
            // and width are read here on the UI thread for use by the worker.
            int decodeWidth = (int)Width * 2;
            if (string.IsNullOrEmpty(file))
                return;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    BitmapImage bmi = ImageCreation.GetFrozenImageSource(file, decodeWidth);
                    Dispatcher.BeginInvoke(new Action(delegate
                    {
                        if (!_virtualized && file == _filename)
                        {
                            // Any bitmap already shown is released first so its stream is disposed
                            // before the new one replaces it.
                            ReleaseImage();
                            TheImage.Source = bmi;
                        }
                    }));
                }
                catch
                {
                    // An unreadable file leaves the thumbnail empty.
                }
            });
        }

        private void ReleaseImage()
        {
            // Only a BitmapImage with a StreamSource has a stream to dispose; other sources are
            // simply dropped.
            BitmapImage bmi = TheImage.Source as BitmapImage;
            if (bmi != null && bmi.StreamSource != null)
                bmi.StreamSource.Dispose();
            TheImage.Source = null;
        }

        public object GenerateData()
        {
            return _filename;
        }

        public void InitializeFromData(object data)
        {
            // A new path releases the old bitmap at once and reloads only when realized; a
            // virtualized item loads on UnVirtualize.
            _filename = (string)data;
            ReleaseImage();
            if (!_virtualized)
                LoadImage();
        }

        public void Virtualize()
        {
            _virtualized = true;
            ReleaseImage();
        }

        public void UnVirtualize()
        {
            // The guard keeps a repeated UnVirtualize from queuing a second decode.
            if (_virtualized)
            {
                _virtualized = false;
                LoadImage();
            }
        }

        public bool IsVirtualized()
        {
            return _virtualized;
        }
    }
}
