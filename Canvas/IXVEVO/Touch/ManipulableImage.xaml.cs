using PhotoCanvas.Workers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IXVEVO.Helpers;
using IXVEVO.Visuals;
using System.IO;
using System.Printing;
using MivoNo.UserControls.WPF.PrintUserControl.Classes;

namespace IXVEVO.Touch
{
    public partial class ManipulableImage : ManipulableControl
    {
        #region Fields (10)

        /// <summary>
        /// Delay after the last Scale change before the image is re-decoded at its new size; each
        /// later change within this window restarts the countdown.
        /// </summary>
        private const int SCALE_WAIT_TIME = 2000;
        private PhotoCanvas.Workers.ImageWorker ImageLoader;

        public string Filename;
        public string[] Tags;
        public Thread ScalingThread;

        private int SleepingThreadTime;
        private TagIcon TagIconToRemove;
        private string TagToRemove;

        #endregion Fields

        #region Properties (2)

        public int DecodePixelWidth
        {
            get { BitmapImage bi = TheImage.Source as BitmapImage; return bi != null ? bi.DecodePixelWidth : 0; }
            // Decodes at 1.25 times the requested width, so the getter returns the scaled value,
            // not the one assigned. Assigning 400 decodes at 500.
            set { GenerateSource((int)(value * 1.25)); }
        }

        /// <summary>
        /// Sets the scale through the base class only, so no background re-decode is scheduled.
        /// </summary>
        public double NonQualityScale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
            }
        }

        public override double Scale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
                // A single worker thread serves all scale changes; a new one is built only when
                // none exists or the previous one has finished.
                if (ScalingThread == null || ScalingThread.ThreadState == ThreadState.Stopped)
                {
                    ScalingThread = new Thread(new ThreadStart(() =>
                    {
                        SleepingThreadTime = SCALE_WAIT_TIME;

                        // Counts down in 200 ms steps and keeps waiting while virtualized, so a
                        // hidden image is not re-decoded until it is shown again.
                        while (SleepingThreadTime > 0 || IsVirtualized())
                        {
                            SleepingThreadTime -= 200;
                            Thread.Sleep(200);
                        }
                        // ScaledWidth and the Image control belong to the UI thread, so the
                        // re-decode is posted to the dispatcher.
                        Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            DecodePixelWidth = (int)this.ScaledWidth;
                        }));
                    }));
                    ScalingThread.IsBackground = true;
                }

                // While the thread is still waiting, resetting the counter postpones the re-decode
                // instead of starting a second thread.
                if (ScalingThread.IsAlive)
                {
                    SleepingThreadTime = SCALE_WAIT_TIME;
                }
                else
                {
                    ScalingThread.Start();
                }
            }
        }

        #endregion Properties

        #region Constructors (3)

        public ManipulableImage()
        {

        }

        public ManipulableImage(string fname, string[] tags)
        {
            InitializeComponent();
            // This thread is assigned here but not started; the first Scale change that finds it
            // unstarted starts it.
            ScalingThread = new Thread(new ThreadStart(() =>
            {
                System.Threading.Thread.Sleep(SCALE_WAIT_TIME);
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    DecodePixelWidth = (int)this.ScaledWidth;
                }));
            }));

            // Only JPEG files are accepted; the check runs before any field is set, so a rejected
            // file leaves the control without a filename.
            if (!IXVEVO.Helpers.ImageCreation.IsJpegImage(fname))
            {
                throw new NotSupportedException("File is not supported.  Supported format is JPEG image.");
            }

            this.Tags = tags;
            this.Filename = fname;
            // No loader is handed in here, so this image gets a worker of its own.
            this.ImageLoader = new ImageWorker();
            this.GenerateOriginalSource();
        }

        public ManipulableImage(string fname, string[] tags, int decodePixelWidth, ImageWorker imageLoader)
        {
            InitializeComponent();
            this.ImageLoader = imageLoader;

            if (!IXVEVO.Helpers.ImageCreation.IsJpegImage(fname))
            {
                throw new NotSupportedException("File is not supported.  Supported format is JPEG image.");
            }

            this.Tags = tags;
            this.Filename = fname;
            // Through the DecodePixelWidth setter, the first decode is queued at 1.25 times the
            // given width.
            this.DecodePixelWidth = decodePixelWidth;
        }

        #endregion Constructors

        #region Methods (20)

        // Public Methods (10) 

        public void GenerateSource(int decodePixelWidth)
        {
            // Load failures are swallowed, so a bad file leaves the previous source in place.
            try
            {
                ImageLoader.InitializeImage(this.TheImage, this.Filename, decodePixelWidth);
            }
            catch
            {
            }
        }

        public void GenerateOriginalSource()
        {
            ImageLoader.InitializeImage(this.TheImage, this.Filename);
        }

        public void DisposeImage()
        {
            // The white rectangle keeps the image's last size visible while no bitmap is loaded.
            RectImageSize.Visibility = Visibility.Visible;
            if (TheImage != null && TheImage.Source != null)
            {
                ((TheImage.Source as BitmapImage)).StreamSource.Dispose();
                TheImage.Source = null;
            }
        }

        internal void IndisposeImage()
        {
            if (Filename != null && File.Exists(Filename))
            {
                // Reloads at 1.5 times the current on-screen width.
                GenerateSource((int)(this.ScaledWidth * 1.5));
            }
        }

        private void TagButton_Checked(object sender, RoutedEventArgs e)
        {
            // Builds one icon per tag each time the button is checked; they are removed when the
            // hide animation completes.
            int x = 0;
            while (x < Tags.Length)
            {
                TagIcon ti = new TagIcon(Tags[x], true);
                ti.Margin = new Thickness(0, 2, 0, 2);
                ti.DeleteBtn.Click += new RoutedEventHandler(DeleteBtn_Click);
                TagsPanel.Children.Add(ti);
                x++;
            }
        }

        private void TagButton_Unchecked(object sender, EventArgs e)
        {
            TagsPanel.Children.Clear();
        }

        internal void AddTag(string tag)
        {
            // The new array has one extra slot, with the new tag in the last position; a duplicate
            // tag returns before Tags is replaced, so the list never holds the same tag twice.
            string[] ntags = new string[Tags.Length + 1];
            ntags[ntags.Length - 1] = tag;

            for (int x = 0; x < Tags.Length; x++)
            {
                if (tag == Tags[x])
                {
                    return;
                }
                else
                {
                    ntags[x] = Tags[x];
                }
            }

            this.Tags = ntags;

            // Icons exist only while the panel is open, so an icon is added only in that state.
            if ((bool)TagButton.IsChecked)
            {
                TagIcon ti = new TagIcon(tag, true);
                ti.DeleteBtn.Click += new RoutedEventHandler(DeleteBtn_Click);
                ti.Margin = new Thickness(0, 2, 0, 2);
                TagsPanel.Children.Add(ti);
            }
        }

        private void DeleteBtn_Click(Object sender, RoutedEventArgs e)
        {
            DialogBox db = new DialogBox(Application.Current.Resources["strDeleteTag"].ToString(), Application.Current.Resources["strOk"].ToString(), Application.Current.Resources["strCancel"].ToString());
            // The confirmation dialog is laid over the image; removal happens only in its result
            // handler.
            ManImgGrid.Children.Add(db);

            // The clicked delete button sits inside a TagIcon; the pending removal is stored for
            // the dialog callback.
            TagIconToRemove = FindParentTagIcon(sender);

            if (TagIconToRemove != null)
            {
                TagToRemove = TagIconToRemove.TagName;
                db.ResultSelected += new DialogBox.ResultSelectedHandler(prompt_ResultSelected);
            }
        }

        private TagIcon FindParentTagIcon(Object sender)
        {
            FrameworkElement fe = (FrameworkElement)sender;

            // Walks up the logical parents until a TagIcon or the owning image is reached;
            // reaching the image means no icon was found.
            while (fe.GetType() != typeof(ManipulableImage) && fe.GetType() != typeof(TagIcon))
            {
                fe = (FrameworkElement)fe.Parent;
            }

            if (fe.GetType() == typeof(TagIcon))
            {
                return (TagIcon)fe;
            }

            return null;
        }

        private void prompt_ResultSelected(object sender, bool result)
        {
            if (result == true)
            {
                // Assumes TagToRemove appears exactly once in Tags, which AddTag keeps true; j is
                // stepped back for the skipped entry so the rest shift down.
                string[] newtags = new string[Tags.Length - 1];
                int x = 0;
                for (int j = 0; x < Tags.Length; j++)
                {
                    if (TagToRemove == Tags[x])
                    {
                        j--;
                    }
                    else
                    {
                        newtags[j] = Tags[x];
                    }
                    x++;
                }
                this.Tags = newtags;
                if ((bool)TagButton.IsChecked)
                {
                    TagsPanel.Children.Remove(TagIconToRemove);
                }

                // The tag is also removed from the file itself, not only from this control.
                IXVEVO.Helpers.ImageTagging.RemoveTag(Filename, TagToRemove);
            }
        }

        private void TheImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!IsVirtualized())
            {
                // A zero height means no bitmap is loaded yet; keeping the old rectangle size
                // avoids collapsing the placeholder.
                if (TheImage.ActualHeight > 0)
                {
                    RectImageSize.Width = TheImage.ActualWidth;
                    RectImageSize.Height = TheImage.ActualHeight;
                }
            }
        }

        public override void Virtualize()
        {
            if (!IsVirtualized())
            {
                base.Virtualize();
                // The bitmap is freed only on the first transition to the virtualized state.
                DisposeImage();
            }
        }

        public override void UnVirtualize()
        {
            // Also reloads when no source is present, such as after a failed earlier load.
            if (IsVirtualized() || this.TheImage.Source == null)
            {
                IndisposeImage();
                base.UnVirtualize();
            }
        }

        internal void Reload(string[] tags)
        {
            // Frees the current bitmap and queues a new decode from the file at the current scale.
            DisposeImage();
            IndisposeImage();
            this.Tags = tags;
        }

        public override object GenerateData()
        {
            ManipulableImageData mid = new ManipulableImageData();
            mid.Filename = this.Filename;
            mid.Tags = this.Tags;
            mid.DecodePixelWidth = this.DecodePixelWidth;
            mid.Scale = this.Scale;
            mid.Angle = this.Angle;
            mid.X = this.X;
            mid.Y = this.Y;
            mid.Z = this.Z;
            return mid;
        }

        public override void InitializeFromData(object dataobj)
        {
            ManipulableImageData dataobject = (ManipulableImageData)dataobj;
            Filename = dataobject.Filename;
            Tags = dataobject.Tags;
            // Setting Scale here starts the delayed re-decode; the explicit DecodePixelWidth below
            // queues one right away.
            Scale = dataobject.Scale;
            Angle = dataobject.Angle;
            X = dataobject.X;
            Y = dataobject.Y;
            Z = dataobject.Z;
            this.DecodePixelWidth = dataobject.DecodePixelWidth;
        }

        #endregion Methods
    }


    public struct ManipulableImageData
    {
        #region Public Instance Methods (1)

        /// <summary>
        /// Tags and DecodePixelWidth are not part of equality; obj must be a ManipulableImageData
        /// or the cast throws.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return (
                this.Filename == ((ManipulableImageData)obj).Filename
                && this.Scale == ((ManipulableImageData)obj).Scale
                && this.Angle == ((ManipulableImageData)obj).Angle
                && this.Z == ((ManipulableImageData)obj).Z
                && this.X == ((ManipulableImageData)obj).X
                && this.Y == ((ManipulableImageData)obj).Y
            );
        }

        public override int GetHashCode()
        {
            // Combines the field hashes with bitwise AND; values that compare equal still produce
            // equal hashes.
            return Filename.GetHashCode() & Scale.GetHashCode() & Angle.GetHashCode() & Z.GetHashCode() & X.GetHashCode() & Y.GetHashCode();
        }

        #endregion Public Instance Methods

        #region Public Static Methods (2)

        public static bool operator ==(ManipulableImageData a, ManipulableImageData b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ManipulableImageData a, ManipulableImageData b)
        {
            return !a.Equals(b);
        }

        #endregion Public Static Methods

        #region Fields (7)

        public string Filename;
        public string[] Tags;
        public int DecodePixelWidth;
        public double Scale;
        public double Angle;
        public double X, Y;
        public int Z;

        #endregion Fields
    }
}
