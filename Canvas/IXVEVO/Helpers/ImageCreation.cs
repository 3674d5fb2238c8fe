using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace IXVEVO.Helpers
{
    /// <summary>
    /// Builds decoded, frozen bitmaps that any thread may hand to the UI thread.
    /// </summary>
    public static class ImageCreation
    {
        public static BitmapImage GetFrozenImageSource(string file)
        {
            return GetFrozenImageSource(file, 0);
        }

        /// <summary>
        /// The file is read into memory, so it is not locked and can still be tagged. The stream
        /// stays as StreamSource for the callers that dispose it with the image.
        /// </summary>
        public static BitmapImage GetFrozenImageSource(string file, int decodePixelWidth)
        {
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(file));
            BitmapImage bmi = new BitmapImage();
            bmi.BeginInit();
            bmi.CacheOption = BitmapCacheOption.OnLoad;
            if (decodePixelWidth > 0)
                bmi.DecodePixelWidth = decodePixelWidth;
            bmi.StreamSource = stream;
            bmi.EndInit();
            bmi.Freeze();
            return bmi;
        }

        public static bool IsJpegImage(string file)
        {
            string ext = Path.GetExtension(file);
            return ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".jpeg", StringComparison.OrdinalIgnoreCase);
        }
    }
}
