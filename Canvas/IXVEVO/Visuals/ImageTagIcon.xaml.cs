/*
 * Shows a tag as a small stack of up to four preview photos on tilted backing borders, with the
 * tag title and the image count. The full constructor stores at most four paths, gives each border
 * a random height, tilt and offset, and loads the photos unless told to start virtualized. Photos
 * load on a worker thread and are handed to the UI thread, so they appear after construction
 * returns. GenerateData and InitializeFromData round-trip the title, count, paths and border
 * layout through ImageTagIconData, so a restored icon keeps its layout. Virtualize and
 * UnVirtualize free and reload the bitmaps from the stored paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using IXVEVO.Helpers;

namespace IXVEVO.Visuals
{
    public partial class ImageTagIcon : UserControl, IVirtualizable
    {
        /// <summary>
        /// Random.Next treats each upper bound as exclusive, so heights fall in 30..49, tilts in
        /// 0..49 degrees, left offsets in 5..49 and top offsets in 15..24; PIXEL_HEIGHT is the
        /// height requested when a preview bitmap is built.
        /// </summary>
        public const int NUM_IMGS = 4, PIXEL_HEIGHT = 40,
            MAX_TITLE_LENGTH = 17,
            MAX_IMG_ANGLE = 50, MAX_IMG_HEIGHT = 50, MIN_IMG_HEIGHT = 30, MIN_SPACE_LEFT = 5, 
            MIN_SPACE_TOP = 15, MAX_SPACE_LEFT = 50, MAX_SPACE_TOP = 25;

        /// <summary>
        /// Holds at most NUM_IMGS paths, which is all that UnVirtualize and GenerateData have to
        /// work with.
        /// </summary>
        private String[] ImagePaths;

        /// <summary>
        /// Title is the untruncated name; TagTitle shows the version shortened to fit
        /// MAX_TITLE_LENGTH.
        /// </summary>
        private String _tagName, Title;
        private int _numImages;
        public String TagName { get { return _tagName; } }
        private int NumImages
        {
            get
            {
                return _numImages;
            }
            // Rebuilds the label so that title plus " (count)" is at most 17 characters. For
            // example, a 20-character title with value 12 gives 25 characters, so 25 - 17 + 3 = 11
            // characters are cut, leaving 9 characters, then "...", then " (12)", which is exactly
            // 17.
            set
            {
                _numImages = value;
                if ((Title + " (" + value + ")").Length > MAX_TITLE_LENGTH)
                {
                    // The extra 3 leaves room for the "..." appended below.
                    int length =
                        (Title + " (" + value + ")").Length - MAX_TITLE_LENGTH + 3;
                    TagTitle.Text = Title.Remove(
                        Title.Length - length, length);
                    TagTitle.Text += "...";
                }
                else
                {
                    TagTitle.Text = Title;
                }
                TagTitle.Text += " (" + value + ")";
            }
        }
        
        private bool _virtualized;

        /// <summary>
        /// default constructor
        /// </summary>
        public ImageTagIcon()
        {
            InitializeComponent();

            // Title is still null here, and C# treats null as empty when concatenating, so the
            // length check passes with " (0)" alone.
            NumImages = 0;
            ImagePaths = new String[4];
        }

        /// <summary>
        /// full constructor
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="files"></param>
        /// <param name="virtualized"></param>
        public ImageTagIcon(string tag, String[] files, bool virtualized)
        {
            InitializeComponent();
            _tagName = tag;
            Title = tag;

            // Only the first four paths are kept, but NumImages below counts every file, so the
            // label can show more images than are previewed.
            ImagePaths = new String[Math.Min(NUM_IMGS, files.Length)];
            for (int k = 0; k < ImagePaths.Length; k++) ImagePaths[k] = files[k];
            
            NumImages = files.Length;

            RandomizeImages();

            _virtualized = virtualized;
            // A virtualized icon gets its layout now and its bitmaps only when UnVirtualize is
            // called.
            if (!virtualized)
                InitializePhotos(files);
        }

        private void RandomizeImages()
        {
            RandomizeImageSizeAndPosition(RectBack1, 1);
            RandomizeImageSizeAndPosition(RectBack2, 2);
            RandomizeImageSizeAndPosition(RectBack3, 3);
            RandomizeImageSizeAndPosition(RectBack4, 4);
        }

        private static void RandomizeImageSizeAndPosition(Border element, int i)
        {
            // The cast keeps only the low 32 bits of the tick count. Multiplying by the border
            // index gives each of the four borders a different seed even within one tick, and
            // adding 1 to 4 below gives each property its own generator.
            int seed = (int)DateTime.Now.Ticks * i;
            Random indeterminateFactor = new Random(seed);
            element.Height = indeterminateFactor.Next(MIN_IMG_HEIGHT, MAX_IMG_HEIGHT);
            indeterminateFactor = new Random(seed + 1);
            // The cast requires the border's RenderTransform to be a RotateTransform; any other
            // transform throws InvalidCastException.
            RotateTransform rt = (RotateTransform)element.RenderTransform;
            rt.Angle = indeterminateFactor.Next(MAX_IMG_ANGLE);
            indeterminateFactor = new Random(seed + 2);
            // An even draw flips the tilt, so angles span -49..49 degrees.
            if ((indeterminateFactor.Next(1000)) % 2 == 0)
                rt.Angle = -rt.Angle;
            indeterminateFactor = new Random(seed + 3);
            int left = indeterminateFactor.Next(MIN_SPACE_LEFT, MAX_SPACE_LEFT);
            indeterminateFactor = new Random(seed + 4);
            int top = indeterminateFactor.Next(MIN_SPACE_TOP, MAX_SPACE_TOP);
            element.Margin = new Thickness(left, top, 0, 0);
        }

        /// <summary>
        /// Loads the preview photos on a background thread.
        /// </summary>
        public void InitializePhotos(string[] files)
        {
            (new System.Threading.Thread(delegate()
            {
                // Files map to slots out of order: file 0 goes to slot 1, file 1 to slot 3, file 2
                // to slot 2 and file 3 to slot 4. Empty paths are skipped, and a failed load is
                // swallowed, leaving that slot empty.
                if (files.Length > 0 && files[0].Length > 0)
                    try
                    {
                        BitmapImage bmi = ImageCreation.GetFrozenImageSource(files[0],
                            PIXEL_HEIGHT);
                        // The bitmap is built on this worker thread, but the control may only be
                        // changed on its own UI thread, so the assignment is marshalled there.
                        Dispatcher.Invoke(new System.Threading.ThreadStart(delegate() {
                            // An image already in place is kept, so calling this twice without
                            // disposing first does not replace it.
                            if (PrevImg1.Source == null)
                            {
                                PrevImg1.Source = bmi;
                                RectBack1.Opacity = 1d;
                            }
                        }));
                    }
                    catch { }
                if (files.Length > 1 && files[1].Length > 0)
                    try
                    {
                        BitmapImage bmi = ImageCreation.GetFrozenImageSource(files[1],
                            PIXEL_HEIGHT);
                        Dispatcher.Invoke(new System.Threading.ThreadStart(delegate() {
                            if (PrevImg3.Source == null)
                            {
                                PrevImg3.Source = bmi;
                                RectBack3.Opacity = 1d;
                            }
                        }));
                    }
                    catch { }
                if (files.Length > 2 && files[2].Length > 0)
                    try
                    {
                        BitmapImage bmi = ImageCreation.GetFrozenImageSource(files[2],
                            PIXEL_HEIGHT);
                        Dispatcher.Invoke(new System.Threading.ThreadStart(delegate() {
                            if (PrevImg2.Source == null)
                            {
                                PrevImg2.Source = bmi;
                                RectBack2.Opacity = 1d;
                            }
                        }));
                    }
                    catch { }
                if (files.Length > 3 && files[3].Length > 0)
                    try
                    {
                        BitmapImage bmi = ImageCreation.GetFrozenImageSource(files[3],
                            PIXEL_HEIGHT);
                        Dispatcher.Invoke(new System.Threading.ThreadStart(delegate() {
                            if (PrevImg4.Source == null)
                            {
                                PrevImg4.Source = bmi;
                                RectBack4.Opacity = 1d;
                            }
                        }));
                    }
                    catch { }
            })).Start();
        }

        /// <summary>
        /// Disposes of the memory holding up the images.
        /// </summary>
        public void DisposeOfImages()
        {
            // Each slot's stream is closed and its Source cleared. The cleared Source is what lets
            // InitializePhotos fill that slot again later.
            if (PrevImg1.Source != null)
            {
                (PrevImg1.Source as BitmapImage).StreamSource.Dispose();
                PrevImg1.Source = null;
            }
            if (PrevImg2.Source != null)
            {
                (PrevImg2.Source as BitmapImage).StreamSource.Dispose();
                PrevImg2.Source = null;
            }
            if (PrevImg3.Source != null)
            {
                (PrevImg3.Source as BitmapImage).StreamSource.Dispose();
                PrevImg3.Source = null;
            }
            if (PrevImg4.Source != null)
            {
                (PrevImg4.Source as BitmapImage).StreamSource.Dispose();
                PrevImg4.Source = null;
            }
        }

        /// <summary>
        /// creates an abstraction for generating this class's data
        /// </summary>
        /// <returns>imagetagicondata</returns>
        public object GenerateData()
        {
            // ImagePaths is assigned by reference, so the data shares the icon's array rather than
            // a copy.
            ImageTagIconData result = new ImageTagIconData 
            { TagName = TagName, 
              Title = Title, 
              NumImages = NumImages, 
              ImagePaths = ImagePaths,
              RectTransforms = new RectBackTransform[4]
            };
            // Each entry records a border's left margin, top margin, height and tilt, in the
            // constructor's (x, y, height, angle) order, at the same index InitializeFromData
            // reads back.
            result.RectTransforms[0] = new RectBackTransform(
                    RectBack1.Margin.Left, RectBack1.Margin.Top, RectBack1.Height,
                    ((RotateTransform)RectBack1.RenderTransform).Angle
                );
            result.RectTransforms[1] = new RectBackTransform(
                    RectBack2.Margin.Left, RectBack2.Margin.Top, RectBack2.Height,
                    ((RotateTransform)RectBack2.RenderTransform).Angle
                );
            result.RectTransforms[2] = new RectBackTransform(
                    RectBack3.Margin.Left, RectBack3.Margin.Top, RectBack3.Height,
                    ((RotateTransform)RectBack3.RenderTransform).Angle
                );
            result.RectTransforms[3] = new RectBackTransform(
                    RectBack4.Margin.Left, RectBack4.Margin.Top, RectBack4.Height,
                    ((RotateTransform)RectBack4.RenderTransform).Angle
                );
            return result;
        }
        public void InitializeFromData(object data)
        {
            // The cast throws if data is not an ImageTagIconData. RectTransforms must hold at
            // least four entries.
            ImageTagIconData fullData = (ImageTagIconData)data;
            _tagName = fullData.TagName;
            Title = fullData.Title;
            // Set after Title so the label is truncated against the restored title.
            NumImages = fullData.NumImages;
            SetupRectFromData(RectBack1,
                fullData.RectTransforms[0].X,
                fullData.RectTransforms[0].Y,
                fullData.RectTransforms[0].Height,
                fullData.RectTransforms[0].Angle);
            SetupRectFromData(RectBack2,
                fullData.RectTransforms[1].X,
                fullData.RectTransforms[1].Y,
                fullData.RectTransforms[1].Height,
                fullData.RectTransforms[1].Angle);
            SetupRectFromData(RectBack3,
                fullData.RectTransforms[2].X,
                fullData.RectTransforms[2].Y,
                fullData.RectTransforms[2].Height,
                fullData.RectTransforms[2].Angle);
            SetupRectFromData(RectBack4,
                fullData.RectTransforms[3].X,
                fullData.RectTransforms[3].Y,
                fullData.RectTransforms[3].Height,
                fullData.RectTransforms[3].Angle);
            // Old images must be cleared first: InitializePhotos fills only empty slots, so
            // without this step the previous tag's pictures would stay.
            DisposeOfImages();
            ImagePaths = fullData.ImagePaths;
            // Photos are reloaded regardless of _virtualized, which this method leaves unchanged.
            InitializePhotos(fullData.ImagePaths);
        }
        private static void SetupRectFromData(Border element, 
                                              double x, double y, double height, double angle)
        {
            element.Height = height;
            (element.RenderTransform as RotateTransform).Angle = angle;
            element.Margin = new Thickness(x, y, 0, 0);
        }

        /// <summary>
        /// disposes of the memory holding up the images
        /// </summary>
        public void Virtualize()
        {
            DisposeOfImages();
            // The paths stay in ImagePaths, so UnVirtualize can reload the same images later.
            _virtualized = true;
        }

        /// <summary>
        /// reinstantiates and repopulates the memory area where the images go
        /// </summary>
        public void UnVirtualize()
        {
            InitializePhotos(ImagePaths);
            _virtualized = false;
        }

        public bool IsVirtualized()
        {
            return _virtualized;
        }
    }

    /// <summary>
    /// a lightweight structure for holding the data in this class
    /// </summary>
    public struct ImageTagIconData
    {
        public string TagName, Title;
        public int NumImages;
        public string[] ImagePaths;
        public RectBackTransform[] RectTransforms;

        /// <summary>
        /// Identity rests on TagName alone, so two values with the same tag compare equal whatever
        /// their layout. A null or non-matching obj makes the unboxing throw, and that exception
        /// turns into false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try { 
                return TagName == ((ImageTagIconData)obj).TagName; }
            catch { return false; }
        }
        /// <summary>
        /// Uses TagName like Equals, so equal values hash alike. A null TagName throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return TagName.GetHashCode();
        }

        public static bool operator ==(ImageTagIconData a, ImageTagIconData b)
        {
            return a.Equals(b);
        }
        public static bool operator !=(ImageTagIconData a, ImageTagIconData b)
        {
            return !a.Equals(b);
        }
    }
    public struct RectBackTransform
    {
        public double X, Y, Angle, Height;
        public RectBackTransform(double x, double y, double height, double angle)
        {
            X = x;
            Y = y;
            Angle = angle;
            Height = height;
        }
        /// <summary>
        /// Compares all four doubles exactly. The unboxing cast throws if obj is not a
        /// RectBackTransform.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (Height == ((RectBackTransform)obj).Height)
                && (Angle == ((RectBackTransform)obj).Angle)
                && (X == ((RectBackTransform)obj).X)
                && (Y == ((RectBackTransform)obj).Y);
        }
        /// <summary>
        /// Combines the four hashes with bitwise AND, so equal transforms give equal codes.
        /// </summary>
        public override int GetHashCode()
        {
            return Height.GetHashCode()
                & Angle.GetHashCode()
                & X.GetHashCode()
                & Y.GetHashCode();
        }

        public static bool operator ==(RectBackTransform a, RectBackTransform b)
        {
            return a.Equals(b);
        }
        public static bool operator !=(RectBackTransform a, RectBackTransform b)
        {
            return !a.Equals(b);
        }
    }
}
