using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;

namespace IXVEVO.Helpers
{
    /// <summary>
    /// Tags live in the JPEG's own keyword list (the Windows "Tags" field). Writing throws on
    /// failure, so callers can retry while another process holds the file.
    /// </summary>
    public static class ImageTagging
    {
        private const uint PADDING = 4096;

        public static void AddTag(string file, string tag)
        {
            List<string> tags = new List<string>(GetTags(file));
            if (tags.Contains(tag))
                return;
            tags.Add(tag);
            WriteTags(file, tags);
        }

        public static void RemoveTag(string file, string tag)
        {
            List<string> tags = new List<string>(GetTags(file));
            if (tags.RemoveAll(t => t == tag) > 0)
                WriteTags(file, tags);
        }

        /// <summary>
        /// The keywords of a JPEG, or none when the file has no metadata or cannot be read.
        /// </summary>
        public static string[] GetTags(string file)
        {
            try
            {
                using (Stream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                    BitmapMetadata metadata = decoder.Frames[0].Metadata as BitmapMetadata;
                    if (metadata != null && metadata.Keywords != null)
                        return new List<string>(metadata.Keywords).ToArray();
                }
            }
            catch
            {
            }
            return new string[0];
        }

        private static void WriteTags(string file, List<string> tags)
        {
            if (!ImageCreation.IsJpegImage(file))
                throw new NotSupportedException("Only JPEG images can be tagged.");

            // First try to write into the metadata padding the file already has.
            using (Stream stream = File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.None);
                InPlaceBitmapMetadataWriter writer = decoder.Frames[0].CreateInPlaceBitmapMetadataWriter();
                if (writer != null)
                {
                    writer.Keywords = new ReadOnlyCollection<string>(tags);
                    if (writer.TrySave())
                        return;
                }
            }

            // Otherwise copy the unchanged frame (lossless for JPEG) with the new metadata, and
            // give it padding so the next write can be done in place.
            MemoryStream output = new MemoryStream();
            using (Stream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                BitmapDecoder decoder = BitmapDecoder.Create(stream,
                    BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
                BitmapFrame frame = decoder.Frames[0];
                BitmapMetadata metadata = frame.Metadata != null
                    ? (BitmapMetadata)frame.Metadata.Clone() : new BitmapMetadata("jpg");
                metadata.SetQuery("/app1/ifd/PaddingSchema:Padding", PADDING);
                metadata.SetQuery("/app1/ifd/exif/PaddingSchema:Padding", PADDING);
                metadata.SetQuery("/xmp/PaddingSchema:Padding", PADDING);
                metadata.Keywords = new ReadOnlyCollection<string>(tags);

                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(frame, frame.Thumbnail, metadata, frame.ColorContexts));
                encoder.Save(output);
            }
            File.WriteAllBytes(file, output.ToArray());
        }
    }
}
