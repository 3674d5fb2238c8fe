using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXVEVO.Visuals;
using IXVEVO.Helpers;
using IXVEVO.Touch;
using IXVEVO.PelnoRex.Library;
using IXVEVO.PelnoRex.Library.SCHelpers;
using MivoNo.UserControls.WPF.Print;
using System.Printing;
using System.Xml;
using System.IO;
using hp.SmartCenter.Lib;
using System.Threading;
using HP.Voice;
using PhotoCanvas.Workers;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Text;
using PhotoCanvas.Helpers;
using System.Globalization;
using System.Reflection;

namespace PhotoCanvas
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : InfoviewWindow
    {
        #region Constants
        public static readonly int GWL_HWNDPARENT = -8;

        /// <summary>
        /// SWP flag values are bits meant to be combined with OR.
        /// </summary>
        public const uint SWP_ASYNCWINDOWPOS = 0x4000;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_FRAMECHANGED = 0x0020;
        public const uint SWP_NOREDRAW = 0x0008;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// SetWindowLongPtr takes pointer-sized values; SetWindowLong takes 32-bit ones.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", SetLastError = true)]
        public static extern bool SetWindowPosWin32(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        #region Setup Constants
        public const int INIT_MAX_SPEED = 100;
        public const int INIT_IMAGE_LOAD_TIME = 800;
        public const int IMAGE_LOAD_TIME = 300;
        public const int PIXEL_WIDTH = 150;
        public const int NUM_IMAGES_LOAD = 6;
        public const int MAX_IMAGES = 50;
        public const int STARTING_ANIMATION_SLEEP_TIME = 2000;
        #endregion Setup Constants

        /// <summary>
        /// Together with the 200 ms retry delay, this bounds tag retries to about 10 seconds.
        /// </summary>
        public const int MAX_TRY_TAG = 50;
        public const int TAG_WAIT_TIME = 75;

        public const string PATH_TO_XML_IN = "%LocalAppData%\\MellaDor\\PelnoRex\\Canvas\\EditRequest.xml";
        public const string PATH_TO_XML_OUT = "%LocalAppData%\\MellaDor\\PelnoRex\\Canvas\\EditResponse.xml";
        public const string EDITOR_PATH = "%ProgramFiles(x86)%\\MellaDor\\PelnoRex\\Media\\HPPelnoRexPhotoLite.exe";
        public const string EDITOR_PATH_SUMMER = "%ProgramFiles(x86)%\\MellaDor\\PelnoRex\\Photo\\HPPelnoRexPhotoLite.exe";
        public const string SC_REQUEST_PATH = "%LocalAppData%\\MellaDor\\PelnoRex\\SmartCenter 2.0\\Requests\\canvas_request_{time}.xml";

        public const string TUTORIALS_GUID = "AAC7BFF9-D99F-42e7-AAA0-50A434384FFF";
        #endregion Constants

        #region Variables
        SpeechSupport SpeechCommandListener = null;
        bool SpeechEnabled = true;
        DatabaseUpdateWorker DBUpdater = null;
        ImageWorker ImageLoader = null; 

        Stack ManipulableImageBin = null;
        string IsItATrap = string.Empty;
        bool NavEnabled = false;
        bool SmartletEnabled = false;
        bool AllVirtualized = false;

        bool Dragging;
        ArrayList ImagesDragging = null;

        WTSSessionChangeHandler WTSSession;

        ProcessWindowHelper EditLauncher = null;
        PrintUserControl PrintDialog = null;

        IntPtr WindowHandle;
        #endregion Variables

        #region Constructor & Loaded & Closed
        public MainWindow()
        {
            DBUpdater = new DatabaseUpdateWorker();
            ImageLoader = new ImageWorker(); 
            ImagesDragging = new ArrayList();
            WTSSession = new WTSSessionChangeHandler();

            // Stupid localization embedding
            if (Environment.GetCommandLineArgs().Contains("-lang"))
            {
                string[] args = Environment.GetCommandLineArgs();
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "-lang")
                    {
                        try
                        {
                            ResourceDictionary reDict = new ResourceDictionary();
                            StringBuilder langUriBuilder = new StringBuilder();
                            // The value after -lang names a string dictionary file. A missing
                            // value throws IndexOutOfRange, and the catch loads the defaults.
                            langUriBuilder.AppendFormat("\\resources\\strings\\{0}.xaml", args[i + 1]);
                            reDict.Source = new Uri(langUriBuilder.ToString(), UriKind.RelativeOrAbsolute);
                            Application.Current.Resources.MergedDictionaries.Add(reDict);
                        }
                        catch
                        {
                            // Alright, alright, we'll just give you the default language.
                            StringResourceLoader.LoadStringDictionaries(false, true);
                        }
                        // Only the first -lang is honored.
                        break;
                    }
                }
            }
            else // Load de strings
                StringResourceLoader.LoadStringDictionaries(false, true);

            // Voice is on by default only when both culture and UI culture are en-US.
            if (!CultureInfo.CurrentCulture.IetfLanguageTag.Equals("en-US") || !CultureInfo.CurrentUICulture.IetfLanguageTag.Equals("en-US")) 
                SpeechEnabled = false;

            if (Environment.GetCommandLineArgs().Contains("disablevoice"))
                SpeechEnabled = false;
            // enablevoice is checked after disablevoice, so it wins when both are passed; the same
            // holds for enablenav over disablenav.
            if (Environment.GetCommandLineArgs().Contains("enablevoice"))
                SpeechEnabled = true;
            if (Environment.GetCommandLineArgs().Contains("disablenav"))
                NavEnabled = false;
            if (Environment.GetCommandLineArgs().Contains("enablenav"))
                NavEnabled = true;
            if (Environment.GetCommandLineArgs().Contains("smartlet"))
                SmartletEnabled = true;

            // The component tree must exist before handlers are attached to its named elements.
            InitializeComponent();
            AddEventHandlers();
            if(NavEnabled)
                NavMap.Target = this.PicBoard;
            ShowOrHideUI();

            // The pool must exist before any image is created; the first images load from a worker
            // started in Loaded.
            ManipulableImageBin = new Stack();
        }

        private void ShowOrHideUI()
        {
            if (SpeechEnabled)
            {
                TouchUI.SpeechHelpGrid.Visibility = System.Windows.Visibility.Visible;
                TouchUI.VoiceHelpBtn.Visibility = System.Windows.Visibility.Visible;

            }
            if(NavEnabled)
            {
                TouchUI.MapBtn.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void AddEventHandlers()
        {
            // Remove event handling
            TouchUI.ImageSelectionBorder.MouseUp += new MouseButtonEventHandler(ImageSelectionBorder_TouchUp);
            TouchUI.ImageSelectionBorder.MouseEnter += new MouseEventHandler(ImageSelectionBorder_TouchEnter);
            TouchUI.ImageSelectionBorder.MouseLeave += new MouseEventHandler(ImageSelectionBorder_TouchLeave);
            TouchUI.ImageSelectionBorder.MouseMove += new MouseEventHandler(TouchUI_DraggingInMouseMove);
            TouchUI.ImageSelectionBorder.PreviewMouseDown += new MouseButtonEventHandler(TouchUI_MouseDown);

            // Tag templates
            TouchUI.FolderSelector.MainSelector.ItemDraggedOut += new SelectionChangedEventHandler(FolderSelector_ItemDraggedOut);
            TouchUI.FolderSelector.MouseLeave += new MouseEventHandler(ImageSelectionBorder_TouchLeave);
            TouchUI.FolderSelector.PreviewMouseDown += new MouseButtonEventHandler(TouchUI_MouseDown);
            TouchUI.FolderSelector.PreviewMouseUp += new MouseButtonEventHandler(ImageSelectionBorder_TouchUp);
            TouchUI.FolderSelector.MouseEnter += new MouseEventHandler(ImageSelectionBorder_TouchEnter);
            TouchUI.FolderSelector.MouseMove += new MouseEventHandler(TouchUI_DraggingInMouseMove);
            TouchUI.FolderSelector.SubSelector.ItemDraggedOut += new SelectionChangedEventHandler(SubSelector_ItemDraggedOut);

            TouchUI.TagSelector.MainSelector.ItemDraggedOut += new SelectionChangedEventHandler(TagSelector_ItemDraggedOut);
            TouchUI.TagSelector.MouseLeave += new MouseEventHandler(ImageSelectionBorder_TouchLeave);
            TouchUI.TagSelector.PreviewMouseDown += new MouseButtonEventHandler(TouchUI_MouseDown);
            TouchUI.TagSelector.PreviewMouseUp += new MouseButtonEventHandler(ImageSelectionBorder_TouchUp);
            TouchUI.TagSelector.MouseMove += new MouseEventHandler(TouchUI_DraggingInMouseMove);
            TouchUI.TagSelector.MouseEnter += new MouseEventHandler(ImageSelectionBorder_TouchEnter);
            TouchUI.TagSelector.SubSelector.ItemDraggedOut += new SelectionChangedEventHandler(SubSelector_ItemDraggedOut);

            TouchUI.TagAdderSelector.NewTagTextbox.KeyDown += new KeyEventHandler(NewTagTextbox_KeyDown);
            TouchUI.TagAdderSelector.AddTagButton.Click += new RoutedEventHandler(AddTagButton_Click);
            TouchUI.TagAdderSelector.Selector.ItemSelected += new SelectionChangedEventHandler(Selector_ItemSelected);

            TouchUI.SaveBtn.Click += new RoutedEventHandler(SaveBtn_Click);
            TouchUI.SaveBtn.PreviewMouseDown += new MouseButtonEventHandler(TouchUI_MouseDown);
            TouchUI.MapBtn.Click += new RoutedEventHandler(MapBtn_Click);
            TouchUI.MapBtn.PreviewMouseDown += new MouseButtonEventHandler(TouchUI_MouseDown);
            TouchUI.ClearBtn.Click += new RoutedEventHandler(ClearBtn_Click);
            TouchUI.VoiceHelpBtn.PreviewMouseDown += new MouseButtonEventHandler(TouchUI_MouseDown);
            TouchUI.AddTagsBtn.Checked += new RoutedEventHandler(AddTagsBtn_Checked);
            TouchUI.AddTagsBtn.Unchecked += new RoutedEventHandler(AddTagsBtn_Unchecked);
            TouchUI.EditBtn.Click += new RoutedEventHandler(EditBtn_Click);
            TouchUI.PrintBtn.Click += new RoutedEventHandler(PrintBtn_Click);
            this.KeyDown += new KeyEventHandler(Trap_KeyDown);
            this.KeyDown += new KeyEventHandler(MainWindow_KeyDown);

            WTSSession.WTS_Event += new EventHandler(WTSSession_WTS_Event);
            PicBoard.SelectionChanged += new SelectionChangedEventHandler(PicBoard_SelectionChanged);
            DBUpdater.DatabaseChanged += new RoutedEventHandler(DBUpdater_DatabaseChanged);

            SmartCenterSupport.LayoutChanged += new EventHandler<LayoutChangedArgs>(SmartCenterSupport_LayoutChanged);
            SmartCenterSupport.AppEvent += new EventHandler<AppEventArgs>(SmartCenterSupport_AppEvent);

            if (NavEnabled)
            {
                PicBoard.Gestures.TouchPanned += PicBoard.Gestures_TwoTouchPanned;
            }
        }

        private void PhotoCanvasMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (DBUpdater != null)
            {
                TouchUI.FolderSelector.FolderFetcher = DBUpdater;
                TouchUI.TagSelector.TagFetcher = DBUpdater;
                TouchUI.TagAdderSelector.TagFetcher = DBUpdater;
            }           
            // Wait a variable amount of time for the sync to be finished, then load some images
            new Thread(LoadImages).Start();
            WindowHandle = new WindowInteropHelper(this).Handle;
        }

        private void PhotoCanvasMainWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                // If the window is minimized while an external process is running
                // kill the process and set the visibility of the editing overlay
                // to its initial state.
                KillEditorProcess();
            }
        }

        private void WTSSession_WTS_Event(object sender, EventArgs e)
        {
            // Kills the first running sync process. If Kill throws (the process has ended, or
            // belongs to another session), the handler goes on without it.
            Process[] dbProcessList = Process.GetProcessesByName("CanvasDatabaseSync");
            if (dbProcessList.Length > 0)
            {
                try
                {
                    dbProcessList[0].Kill();
                }
                catch
                {
                }
            }
            // The new worker replaces the field, but the selectors still keep the fetcher assigned
            // in Loaded.
            this.DBUpdater = new DatabaseUpdateWorker();
            this.PicBoard.ClearCanvas();
            TouchUI.FolderSelector.RePopulate();
            TouchUI.TagSelector.RePopulate();
            TouchUI.TagAdderSelector.RePopulate();

            new Thread(LoadImages).Start();

        }

        private void PhotoCanvasMainWindow_Closed(object sender, EventArgs e)
        {
            // Just in case someone closes this during an edit.
            KillEditorProcess();

            // Close the database process if that is running as well.
            Process[] dbProcessList = Process.GetProcessesByName("CanvasDatabaseSync");
            if (dbProcessList.Length > 0)
            {
                // Close releases this handle to the process; it does not stop the process.
                dbProcessList[0].Close();
            }
        }
        #endregion Constructor & Loaded & Closed

        #region Loading Images

        private void LoadImages()
        {
            int totalSleepTime = 0;
            string[] filenames;
            // Polls every 2 seconds, up to five times (about 10 seconds), until the database
            // returns at least one path.
            do
            {
                totalSleepTime += STARTING_ANIMATION_SLEEP_TIME;
                Thread.Sleep(STARTING_ANIMATION_SLEEP_TIME);
                filenames = DatabaseUpdateWorker.DBGetRandomFilePaths(NUM_IMAGES_LOAD);
                if (filenames != null && filenames.Length > 0)
                    break;
            } while (totalSleepTime < 10000);
            // An empty array falls through to a loop that adds nothing.
            if (filenames == null)
                return;
            for (int i = 0; i < filenames.Length; i++)
            {
                string fname = filenames[i];
                // Each image is queued on the UI thread 800 ms apart so they appear one by one.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate() { AddImageRandomly(fname); }));
                Thread.Sleep(INIT_IMAGE_LOAD_TIME);
            }
        }

        private void AddImageRandomly(string fname)
        {
            ManipulableImage image;
            try
            {
                image = CreateImageFromFileneame(fname);
                if (image == null)
                    return;
            }
            catch
            {
                return;
            }

            PicBoard.AddControl(image);
            // Placement waits for Loaded because it needs the control's scaled size.
            image.Loaded += new RoutedEventHandler(PlaceImageRandomly);
        }

        private void AddAnimatedImage(string fname)
        {
            ManipulableImage image;
            try
            {
                image = CreateImageFromFileneame(fname);
                if (image == null)
                    return;
            }
            catch
            {
                return;
            }

            PicBoard.AddControl(image);
            image.Loaded += new RoutedEventHandler(Image_AnimatedLoad);
        }

        private void PlaceImageRandomly(object sender, RoutedEventArgs e)
        {
            ManipulableControl control = (ManipulableControl)sender;
            // Placed once: a pooled image is loaded again on its next use.
            control.Loaded -= new RoutedEventHandler(PlaceImageRandomly);
            try
            {
                // The seed mixes the clock with the current top Z index, so images added within
                // the same tick still tend to get different values. The cast to int keeps only the
                // low bits of the product.
                Random rnd = new Random((int)(DateTime.Now.Ticks * PicBoard.MaxZIndex));

                // posX
                double posX = rnd.Next((int)(AppGrid.ActualWidth - control.ScaledWidth));
                // posY
                rnd = new Random((int)(DateTime.Now.Ticks * PicBoard.MaxZIndex));
                // Y is limited to the band above the image selection border. If an image is taller
                // than that band, or wider than the grid, Next gets a negative bound and throws,
                // and the catch centers the image unrotated.
                double posY = rnd.Next((int)(TouchUI.ImageSelectionBorder.TranslatePoint(new Point(0, 0), AppGrid).Y - control.ScaledHeight));
                // angle
                rnd = new Random((int)(DateTime.Now.Ticks));
                // The angle falls in -359..359. The sign is chosen by a separate coin flip.
                double angle = rnd.Next(360);
                if (new Random((int)(DateTime.Now.Ticks)).Next(2) > 0)
                    angle = -angle;

                control.X = posX;
                control.Y = posY;
                control.Angle = angle;
            }
            catch
            {
                control.X = AppGrid.ActualWidth / 2;
                control.Y = AppGrid.ActualHeight / 2;
                control.Angle = 0;
            }
        }

        void Image_AnimatedLoad(object sender, RoutedEventArgs e)
        {
            ManipulableControl control = (ManipulableControl)sender;
            control.Loaded -= new RoutedEventHandler(Image_AnimatedLoad);
            control.X = AppGrid.ActualWidth / 2 - control.ScaledWidth / 2;
            control.Y = -control.ScaledHeight * 2;
            control.Angle = 0;

            Random rnd = new Random((int)(DateTime.Now.Ticks * PicBoard.MaxZIndex));

            // x speed
            double posX = rnd.Next(INIT_MAX_SPEED);
            if (new Random((int)(DateTime.Now.Ticks * PicBoard.MaxZIndex)).Next(2) > 0)
                posX = -posX;

            // y speed
            int vinit = (int)Math.Sqrt(11.2 * control.ScaledHeight);
            // The integer division assumes MaxZIndex is not zero when an animated image loads.
            double posY = new Random((int)(DateTime.Now.Ticks / PicBoard.MaxZIndex)).Next(vinit, INIT_MAX_SPEED + vinit);

            // angle speed
            double angle = new Random((int)(DateTime.Now.Ticks)).Next(33);
            if (new Random((int)(DateTime.Now.Ticks)).Next(2) > 0)
                angle = -angle;

            // The last argument gives the grid size as the bounds for the momentum.
            control.CreateMomentum(angle, new Point(posX, posY), new Point(AppGrid.ActualWidth, AppGrid.ActualHeight));
        }
        #endregion

        #region Tagging Images
        private void TagSelectedImages(string tag, Point src)
        {
            if (PicBoard.SelectedControls.Count > 0)
            {
                new Thread(delegate()
                {
                    for (int i = 0; i < PicBoard.SelectedControls.Count; i++)
                    {
                        Dispatcher.Invoke(new ThreadStart(delegate()
                        {
                            // Re-checked on the UI thread because the selection can shrink between
                            // the worker's loop test and this delegate running. Invoke is
                            // synchronous, so i is the current loop value here.
                            if (i < PicBoard.SelectedControls.Count)
                            {
                                ManipulableImage img = (ManipulableImage)PicBoard.SelectedControls[i];
                                // The tag icon flies to the center of each image in scaled
                                // coordinates.
                                AnimateTagIconToward(tag, src, new Point(img.ScaledX + img.ScaledWidth / 2, img.ScaledY + img.ScaledHeight / 2));
                                TryAddTag(img, tag);
                                TouchUI.TagSelector.AddTaggedPicture(tag, img.Filename);
                            }
                        }));
                        // Staggers the icons 75 ms apart.
                        Thread.Sleep(TAG_WAIT_TIME);
                    }
                }).Start();

                // Starts the sync executable from the working directory unless a process with that
                // name is already running.
                Process[] dbProcessList = Process.GetProcessesByName("CanvasDatabaseSync");
                if (dbProcessList.Length == 0)
                {
                    Process.Start(Environment.CurrentDirectory + "\\CanvasDatabaseSync.exe");
                }
            }
        }

        private void TagSelectedImages(string tag)
        {
            TagSelectedImages(tag, TouchUI.ImageSelectionBorder.TranslatePoint(new Point(TouchUI.ImageSelectionBorder.ActualWidth / 2, TouchUI.ImageSelectionBorder.ActualHeight/ 2), this.AppGrid));
        }

        void Selector_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                TagIcon icon = (TagIcon)e.AddedItems[0];
                TagSelectedImages(icon.TagName, icon.TranslatePoint(new Point(0,0), AppGrid));
            }
        }

        private void TryAddTag(ManipulableImage img, string tag)
        {
            TryAddTag(img, tag, 0);
        }

        private void TryAddTag(ManipulableImage img, string tag, int tries)
        {
            try
            {
                // The file is tagged first. If that throws, the in-memory image is not tagged and
                // the rest of this try is skipped.
                ImageTagging.AddTag(img.Filename, tag);
                img.AddTag(tag);
            }
            catch
            {
                // Retries every 200 ms on the UI thread, at most 50 extra times, which is roughly
                // 10 seconds. After that the tag is dropped silently.
                if (tries < MAX_TRY_TAG)
                {
                    new Thread(delegate()
                    {
                        Thread.Sleep(200);
                        Dispatcher.BeginInvoke(new ThreadStart(delegate()
                        {
                            TryAddTag(img, tag, tries + 1);
                        }));
                    }).Start();
                }
            }
        }

        #endregion Tagging Images

        #region Selection
        private void TouchUI_MouseDown(object sender, RoutedEventArgs e)
        {
            PicBoard.ResetSelectedControls();
        }

        private void ImageSelectionBorder_TouchUp(object sender, RoutedEventArgs e)
        {
            RemoveSelectedImages();
        }

        private void ImageSelectionBorder_TouchEnter(object sender, RoutedEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed && !Dragging)
            {
                FadeSelectedControls();
            }
        }

        private void ImageSelectionBorder_TouchLeave(object sender, RoutedEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed && !Dragging)
            {
                ManifestSelectedControls();
            }
        }
        #endregion Selection

        #region Template Selection
        private void SubSelector_ItemDraggedOut(object sender, SelectionChangedEventArgs e)
        {
            ImagesDragging.Clear();
            Dragging = true;
            VirtualizableImage icon = (VirtualizableImage)e.AddedItems[0];
            try
            {
                ManipulableImage image = CreateImageFromFileneame(icon.Filename);

                if (image == null)
                    return;

                PicBoard.AddControl(image);
                ImagesDragging.Add(image);

                this.MouseMove += new MouseEventHandler(DraggedInImage_MouseMove);
                this.PreviewMouseUp += new MouseButtonEventHandler(DraggedInImage_MouseUp);
                // If the image is already loaded, Loaded will not fire again, so the placement
                // runs directly.
                if (image.IsLoaded)
                    DraggedInImage_Loaded(image, e);
                else
                    image.Loaded += new RoutedEventHandler(DraggedInImage_Loaded);
            }
            catch { }
        }

        void DraggedInImage_Loaded(object sender, RoutedEventArgs e)
        {
            ManipulableImage image = (ManipulableImage)sender;
            image.Loaded -= new RoutedEventHandler(DraggedInImage_Loaded);
            // Centers the image under the pointer.
            image.ScaledX = Mouse.GetPosition(AppGrid).X - image.ScaledWidth / 2;
            image.ScaledY = Mouse.GetPosition(AppGrid).Y - image.ScaledHeight / 2;
            PicBoard.SelectControl(image);

            if (Dragging)
            {
                image.Opacity = 0.5;
                // A dragged-in image is shown at half opacity and scale until release; otherwise
                // it gets a random drift of up to 49 units on each axis.
                image.NonQualityScale = 0.5;
            }
            else
            {
                image.Opacity = 1;
                image.NonQualityScale = 1;
                Random rnd = new Random((int)DateTime.Now.Ticks);
                double x = rnd.Next(50);
                if (rnd.Next(2) > 0)
                    x = -x;
                
                double y = rnd.Next(50);
                if (rnd.Next(2) > 0)
                    y = -y;

                image.CreateMomentum(0, new Point(x, y), new Point(AppGrid.ActualWidth, AppGrid.ActualHeight));
            }
        }

        void DraggedInImage_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Dragging = false;
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            this.MouseMove -= new MouseEventHandler(DraggedInImage_MouseMove);
            this.PreviewMouseUp -= new MouseButtonEventHandler(DraggedInImage_MouseUp);
            foreach (ManipulableControl control in ImagesDragging)
            {
                control.Opacity = 1;
                control.Scale = 1;
            }
        }

        void DraggedInImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && Dragging)
            {
                foreach (ManipulableControl control in ImagesDragging)
                {
                    control.ScaledX = e.GetPosition(AppGrid).X - control.ScaledWidth / 2;
                    control.ScaledY = e.GetPosition(AppGrid).Y - control.ScaledHeight / 2;
                }
            }
        }

        void FolderSelector_ItemDraggedOut(object sender, SelectionChangedEventArgs e)
        {
            DragInImages(DatabaseUpdateWorker.DBGetFilePathsFromDirectory(((ImageFolderIcon)e.AddedItems[0]).FullPath));
        }

        void TagSelector_ItemDraggedOut(object sender, SelectionChangedEventArgs e)
        {
            DragInImages(DatabaseUpdateWorker.DBGetFilePathsFromTag(((ImageTagIcon)e.AddedItems[0]).TagName));
        }

        private void DragInImages(string[] imgFnames)
        {
            ImagesDragging.Clear();
            Dragging = true;
            bool stop = false;
            this.MouseMove += new MouseEventHandler(DraggedInImage_MouseMove);
            this.PreviewMouseUp += new MouseButtonEventHandler(DraggedInGroupImage_MouseUp);
            this.PreviewStylusUp += new StylusEventHandler(DraggedInGroupImage_MouseUp);

            new Thread(delegate()
            {
                foreach (string filename in imgFnames)
                {
                    // stop is set on the UI thread when an image cannot be created, including when
                    // the image cap is reached, and ends the feed before the next file.
                    if (stop)
                        return;
                    Dispatcher.Invoke(new ThreadStart(delegate()
                    {
                        try
                        {
                            ManipulableImage img = CreateImageFromFileneame(filename);
                            if (img == null)
                                stop = true;
                            else
                            {
                                // Images that arrive after release are still added but are not
                                // moved with the pointer.
                                if(Dragging)
                                    ImagesDragging.Add(img);

                                if (img.IsLoaded)
                                    DraggedInImage_Loaded(img, new RoutedEventArgs());
                                else
                                    img.Loaded += new RoutedEventHandler(DraggedInImage_Loaded);

                                PicBoard.AddControl(img);
                            }
                        }
                        catch
                        {
                            stop = true;
                        }
                    }));

                    // Images are fed in 300 ms apart.
                    Thread.Sleep(IMAGE_LOAD_TIME);
                }
            }).Start();
        }

        void DraggedInGroupImage_MouseUp(object sender, RoutedEventArgs e)
        {
            Dragging = false;
            this.PreviewMouseUp -= new MouseButtonEventHandler(DraggedInGroupImage_MouseUp);
            this.PreviewStylusUp -= new StylusEventHandler(DraggedInGroupImage_MouseUp);
            this.MouseMove -= new MouseEventHandler(DraggedInImage_MouseMove);
            new Thread(delegate()
            {
                int i = 0;
                try
                {
                    foreach (ManipulableImage img in ImagesDragging)
                    {
                        // With i = 0 the first seed is 0. Each later seed scales the clock by the
                        // image index.
                        Random rnd = new Random((int)(DateTime.Now.Ticks * i));

                        double x = rnd.Next(50);
                        if (rnd.Next(2) > 0)
                            x = -x;

                        double y = rnd.Next(50);
                        if (rnd.Next(2) > 0)
                            y = -y;
                        i++;
                        Dispatcher.Invoke(new ThreadStart(delegate()
                        {
                            img.Opacity = 1;
                            img.Scale = 1;
                            img.CreateMomentum(0, new Point(x, y), new Point(AppGrid.ActualWidth, AppGrid.ActualHeight));
                        }));
                        // Released images are launched one at a time, 300 ms apart.
                        Thread.Sleep(IMAGE_LOAD_TIME);
                    }
                }
                catch { }
            }).Start();
        }
        #endregion Template Selection

        /// <summary>
        /// Moves every selected control so it stays centered on the pointer while the button is
        /// held.
        /// </summary>
        void TouchUI_DraggingInMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point src = e.GetPosition(AppGrid);
                foreach (ManipulableControl control in PicBoard.SelectedControls)
                {
                    control.ScaledX = src.X - control.ScaledWidth / 2;
                    control.ScaledY = src.Y - control.ScaledHeight / 2;
                }
            }
        }

        #region Voice
        private void InitializeVoice()
        {
            if (SpeechEnabled)
            {
                String[] commands =
                {
                    (string)Application.Current.Resources["strRotate"], //"Rotate"
                    (string)Application.Current.Resources["strRotateCW"], //"Rotate Clockwise",
                    (string)Application.Current.Resources["strRotateCCW"], //"Rotate Counter Clockwise",
                    (string)Application.Current.Resources["strRotateLeft"], //"Rotate Left", 
                    (string)Application.Current.Resources["strRotateRight"],  //"Rotate Right",
                    (string)Application.Current.Resources["strZoomIn"],  //"Zoom In",
                    (string)Application.Current.Resources["strZoomOut"], //"Zoom Out",
                    (string)Application.Current.Resources["strStraighten"], //"Straighten", 
                    (string)Application.Current.Resources["strInvert"] //"Invert", 
                };

                string[] tags = DatabaseUpdateWorker.DBGetAllTags();
                for (int i = 0; i < tags.Length;i++)
                    tags[i] = ((string)Application.Current.Resources["strTagAsVoice"]) //"Tag as"
                        + " " + tags[i].Replace("\"", ""); // Strip quotes, as for a new tag


                // A listener from an earlier dragging layout is stopped before it is replaced.
                UninitializeVoice();
                SpeechCommandListener = new SpeechSupport();

                SpeechCommandListener.InitializeSpeech();
                SpeechCommandListener.OnProcessCommand += new SpeechSupport.ProcessCommand(SpeechCommandListener_OnProcessCommand);
                // Commands and tag phrases go in as two separate grammar updates.
                SpeechCommandListener.UpdateSpeechGrammar(commands, true);
                SpeechCommandListener.UpdateSpeechGrammar(tags, true);
                SpeechCommandListener.StartSpeech();
            }
        }

        private void UninitializeVoice()
        {
            if (SpeechEnabled && SpeechCommandListener != null)
            {
                SpeechCommandListener.StopSpeech();
                SpeechCommandListener.UninitializeSpeech();
                SpeechCommandListener = null;
            }
        }

        void SpeechCommandListener_OnProcessCommand(string command)
        {
            // Speech callbacks are marshalled to the UI thread because the handlers touch
            // controls.
            Dispatcher.Invoke(new ThreadStart(delegate()
                {
                    if(
                        command == (string)Application.Current.Resources["strRotate"] ||
                        command == (string)Application.Current.Resources["strRotateCW"] ||
                        command == (string)Application.Current.Resources["strRotateRight"])
                        RotateSelectedImagesClockwise();
                    else if( 
                        command == (string)Application.Current.Resources["strRotateCCW"] ||
                        command == (string)Application.Current.Resources["strRotateLeft"])
                        RotateSelectedImagesCounterClockwise();
                    else if (
                        command == (string)Application.Current.Resources["strZoomIn"])
                        ZoomInSelectedImages();
                    else if (
                        command == (string)Application.Current.Resources["strZoomOut"])
                        ZoomOutSelectedImages();
                    else if (
                        command == (string)Application.Current.Resources["strInvert"])
                        FlipSelectedImages();
                    else if (
                        command == (string)Application.Current.Resources["strStraighten"])
                        StraightenSelectedImages();
                    else if (command.StartsWith((string)Application.Current.Resources["strTagAsVoice"])) //"Tag as"
                        TagSelectedImages(command.Substring(((string)Application.Current.Resources["strTagAsVoice"]).Length + 1));
                }));
        }
        #endregion

        #region Controls
        private void StraightenSelectedImages()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                control.Angle = 0;
            }
        }

        private void FlipSelectedImages()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                control.Angle += 180;
            }
        }

        private void ZoomOutSelectedImages()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                control.Scale /= 2;
            }
        }

        private void ZoomInSelectedImages()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                control.Scale *= 2;
            }
        }

        private void RotateSelectedImagesClockwise()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                control.Angle += 90;
            }
        }

        private void RotateSelectedImagesCounterClockwise()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                control.Angle -= 90;
            }
        }

        #endregion Controls

        #region UI BottomBar
        private void MapBtn_Click(object sender, RoutedEventArgs e)
        {
            if (NavMap.Visibility != Visibility.Visible)
                NavMap.Visibility = Visibility.Visible;
            else
                NavMap.Visibility = Visibility.Collapsed;
        }

        #region Collage / Save btn

        void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            PicBoard.ResetSelectedControls();
            // Unchecking tag mode hides the tag buttons before the board is rendered; the state is
            // restored only after a successful save.
            bool isTagsBtnChecked = TouchUI.AddTagsBtn.IsChecked.Value;
            TouchUI.AddTagsBtn.IsChecked = false;
            String fileName = GetImageFilename();
            if (fileName != null)
            {
                try
                {
                    // The save worker tags and adds the collage once it is written, under the
                    // name it was written to.
                    SavePicBoardImage(fileName);
                    TouchUI.AddTagsBtn.IsChecked = isTagsBtnChecked;
                }
                catch { }
            }
        }

        private void TagAndAddNewCollage(String fileName)
        {
            new Thread(delegate()
            {
                // Runs once the collage is written. Waits half a second, then any failure
                // reschedules the whole step again with no limit.
                Thread.Sleep(500);
                Dispatcher.BeginInvoke(new ThreadStart(delegate()
                    {
                        try
                        {
                            string strCollage = Application.Current.Resources["strCollage"].ToString();

                            ImageTagging.AddTag(fileName, strCollage);
                            TouchUI.TagSelector.AddTaggedPicture(strCollage, fileName);

                            AddAnimatedImage(fileName);
                        }
                        catch
                        {
                            TagAndAddNewCollage(fileName);
                        }
                    }));
            }).Start();
        }

        #endregion

        #region Tagging

        void NewTagTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                AddTagToTagAddingSelector(TouchUI.TagAdderSelector.NewTagTextbox.Text);
            }
        }

        void AddTagButton_Click(object sender, RoutedEventArgs e)
        {
            AddTagToTagAddingSelector(TouchUI.TagAdderSelector.NewTagTextbox.Text);
        }

        private void AddTagToTagAddingSelector(String text)
        {
            if (text.Length > 0)
            {
                // Semicolons are removed before the duplicate check, so "a;b" and "ab" count as
                // the same tag.
                text = text.Replace(";", "");
                foreach (string s in TouchUI.TagAdderSelector.Selector.ItemData)
                {
                    if (s == text)
                        return;
                }

                TagIcon ti = new TagIcon(text);

                TouchUI.TagAdderSelector.AddTagIcon(ti);

                // A new tag is active only while images are selected and tag mode is on. Otherwise
                // it is added disabled.
                if (PicBoard.SelectedControls.Count > 0  && TouchUI.AddTagsBtn.IsChecked.Value)
                    TouchUI.TagAdderSelector.EnableTagging();
                else
                    ti.Disable();

                TouchUI.TagAdderSelector.Selector.ScrollToItem(ti);

                if (SpeechEnabled && SpeechCommandListener != null)
                {
                    string[] names = { (string)Application.Current.Resources["strTagAsVoice"] + " " + text.Replace("\"", "") };
                    SpeechCommandListener.UpdateSpeechGrammar(names, true);
                }
                TouchUI.TagAdderSelector.NewTagTextbox.Text = "";
            }

        }

        #endregion

        #region Clear

        void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PicBoard.SelectedControls.Count > 0)
            {
                DialogBox dlgPic = new DialogBox((string)Application.Current.Resources["strClearSelectedMsg"],
                    (string)Application.Current.Resources["strOk"], (string)Application.Current.Resources["strCancel"]);
                this.ParentGrid.Children.Add(dlgPic);
                dlgPic.ResultSelected += new DialogBox.ResultSelectedHandler(clearPics_ResultSelected);
            }
            else if (PicBoard.TouchCanvas.Children.Count > 0)
            {
                DialogBox dlgPic = new DialogBox((string)Application.Current.Resources["strClearCanvasMsg"],
                    (string)Application.Current.Resources["strOk"], (string)Application.Current.Resources["strCancel"]);
                this.ParentGrid.Children.Add(dlgPic);
                dlgPic.ResultSelected += new DialogBox.ResultSelectedHandler(clearPics_ResultSelected);
            }
        }

        private void clearPics_ResultSelected(object sender, bool result)
        {
            if (result)
            {
                if (PicBoard.SelectedControls.Count > 0)
                    RemoveSelectedImages();
                else
                    RemoveAllImages();
            }
            // The dialog is removed whatever the answer was.
            ParentGrid.Children.Remove((DialogBox)sender);
        }
        #endregion

        void AddTagsBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            // The cast assumes every canvas child is a ManipulableImage.
            foreach (ManipulableImage image in PicBoard.TouchCanvas.Children)
            {
                image.TagButton.IsChecked = false;
                image.TagButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        void AddTagsBtn_Checked(object sender, RoutedEventArgs e)
        {
            foreach (ManipulableImage image in PicBoard.TouchCanvas.Children)
            {
                // Tag buttons are shown only for images that already have tags.
                if (image.Tags.Length > 0)
                {
                    image.TagButton.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            // A visible cover means an edit is already in progress, so the click is ignored.
            if (EditCover.Visibility != System.Windows.Visibility.Visible)
            {
                EditCover.Visibility = System.Windows.Visibility.Visible;

                string inputPath = System.Environment.ExpandEnvironmentVariables(PATH_TO_XML_IN);
                string outputPath = System.Environment.ExpandEnvironmentVariables(PATH_TO_XML_OUT);

                CreateXMLFileForEdit(inputPath);

                // If neither editor path exists, the cover is removed and the notice dialog is
                // shown instead.
                if (!LaunchEditor(inputPath, outputPath))
                {
                    EditCover.Visibility = System.Windows.Visibility.Collapsed;
                    DialogBox dbox = new DialogBox((String)Application.Current.Resources["strMVPNotify"], (string)Application.Current.Resources["strOk"]);
                    ParentGrid.Children.Add(dbox);
                    dbox.ResultSelected += new DialogBox.ResultSelectedHandler(mvpUpgradeNotify_ResultSelected);
                }
            }
        }

        void CancelEditBtn_Click(object sender, RoutedEventArgs e)
        {
            KillEditorProcess();
            EditCover.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        void TutorialButton_Click(object sender, RoutedEventArgs e)
        {
            String requestFilename = SC_REQUEST_PATH;
            // The tick count in the file name keeps each request distinct.
            String filePath = System.Environment.ExpandEnvironmentVariables(requestFilename.Replace("{time}", DateTime.Now.Ticks.ToString()));

            // Create the XML file for the tutorials request
            XmlTextWriter writer = new XmlTextWriter(filePath, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            writer.WriteStartElement("Request");
            writer.Close();

            // Insert the watch guid within it
            XmlDocument document = new XmlDocument();
            document.Load(filePath);
            XmlNode rootNode = document.DocumentElement;

            // <Action>
            XmlElement uri = document.CreateElement("Action");
            XmlText guidVal = document.CreateTextNode(TUTORIALS_GUID);

            rootNode.AppendChild(uri);
            uri.AppendChild(guidVal);

            document.Save(filePath);
        }

        private void PrintBtn_Click(object sender, RoutedEventArgs e)
        {
            // The print control is created fresh on each click and is discarded again in
            // PrintDialog_Finish.
            PrintDialog = new PrintUserControl(CultureInfo.CurrentUICulture, "Canvas", "3faf62c4-1210-4027-b79c-e881c195d52e", Visibility.Collapsed);

            ParentGrid.Children.Add(PrintDialog);
            ParentGrid.UpdateLayout();
            if (PicBoard.SelectedControls.Count > 0)
            {
                List<Uri> printPaths = new List<Uri>();
                for (int i = 0; i < PicBoard.SelectedControls.Count; i++)
                {
                    // Filename must be an absolute path, or the Uri constructor throws.
                    printPaths.Add(new Uri(((ManipulableImage)PicBoard.SelectedControls[i]).Filename));
                }
                // Selected images print as files; with no selection the whole board is rendered
                // and printed. Both offer the 4x6 and 5x7 media sizes.
                PrintDialog.SetPrintContent(printPaths, new List<PageMediaSize>() { new PageMediaSize(PageMediaSizeName.NorthAmerica4x6, 384, 576), new PageMediaSize(PageMediaSizeName.NorthAmerica5x7, 480, 672) });
            }
            
            else
            {
                PrintDialog.SetPrintContent(GetBmpFromVisual(PicBoard), new List<PageMediaSize>() { new PageMediaSize(PageMediaSizeName.NorthAmerica4x6, 384, 576), new PageMediaSize(PageMediaSizeName.NorthAmerica5x7, 480, 672) });
            }
            PrintDialog.ApplicationPrintingCancelled += new RoutedEventHandler(PrintDialog_Finish);
            PrintDialog.ApplicationPrintingCompleted += new RoutedEventHandler(PrintDialog_Finish);
            PrintDialog.Show();
        }

        private void PrintDialog_Finish(object sender, RoutedEventArgs e)
        {
            // Both the cancel and the completion events route here, so the control is torn down
            // either way.
            PrintDialog.Close();
            ParentGrid.Children.Remove(PrintDialog);
            PrintDialog = null;
        }
        #endregion UI BottomBar

        #region Editing

        private void CreateXMLFileForEdit(string infile)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(infile));
            // Any old request file is removed before the new one is written.
            if (System.IO.File.Exists(infile))
            {
                System.IO.File.Delete(infile);
            }
            // The writer emits only the declaration and an empty root, then the file is reloaded
            // as a DOM to append one item per selected image.
            XmlTextWriter writer = new XmlTextWriter(infile, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            writer.WriteStartElement("root");
            writer.Close();

            XmlDocument document = new XmlDocument();
            document.Load(infile);
            XmlNode rootNode = document.DocumentElement;

            foreach (ManipulableImage mImg in PicBoard.SelectedControls)
            {
                // <item>
                XmlElement item = document.CreateElement("item");
                XmlElement inFilePath = document.CreateElement("input_filepath");
                // The text node's initial content is overwritten with the file name just below.
                XmlText filePath = document.CreateTextNode("input_filepath");
                filePath.Value = mImg.Filename;

                rootNode.AppendChild(item);
                item.AppendChild(inFilePath);
                inFilePath.AppendChild(filePath);
            }
            document.Save(infile);
        }
        private bool LaunchEditor(string infile, string outfile)
        {
            // Editor arguments take the form: chromeless i:"<request xml>" o:"<response xml>".
            string args = "chromeless i:\"" + infile + "\" o:\"" + outfile +"\"";

            string path = ExpandPath(EDITOR_PATH);

            if (System.IO.File.Exists(path))
            {
                EditLauncher = new ProcessWindowHelper(path, args);
                EditLauncher.ProcessLaunched += new RoutedEventHandler(launcher_ProcessLaunched);
                EditLauncher.LaunchProcess(this, true);
                return true;
            }

            path = ExpandPath(EDITOR_PATH_SUMMER);
            if (System.IO.File.Exists(path))
            {
                EditLauncher = new ProcessWindowHelper(path, args);
                EditLauncher.ProcessLaunched += new RoutedEventHandler(launcher_ProcessLaunched);
                // Only the second path subscribes to the launch error event.
                EditLauncher.ProcessLaunchError += new RoutedEventHandler(launcher_ProcessLaunchError);
                EditLauncher.LaunchProcess(this, true);
                return true;
            }

            return false;
        }

        void launcher_ProcessLaunched(object sender, RoutedEventArgs e)
        {
            // We need to move the window such that it is contained within the bounds of
            // the editing overlay.

            // First we need to wait for the window handle to be available.
            if(EditLauncher==null || EditLauncher.TargetProcess==null)
            {
                // Polls every 200 ms until the launcher reports the editor process, because the
                // placement below needs it.
                do { Thread.Sleep(200); } while(EditLauncher.TargetProcess==null);
            }

            // Next, compute the window's target location.
            int posx = 0, posy = 0, sizex = 0, sizey = 0;
            
            Dispatcher.Invoke(new ThreadStart(delegate()
                {
                    EditLauncher.TargetProcess.EnableRaisingEvents = true;
                    EditLauncher.TargetProcess.Exited += new EventHandler(editor_Exited);

                    Matrix m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;

                    // Maps the overlay box from WPF units to device pixels with the window's DPI
                    // transform. Example: a 1920x1080 window at (0,0) with a 1.0 transform gives
                    // an editor at (240, 216) sized 1440x702.
                    posx = (int)(m.M11 * (Left + 0.125 * ActualWidth));
                    posy = (int)(m.M22 * (Top + 0.2 * ActualHeight));
                    sizex = (int)(m.M11 * 0.75 * ActualWidth);
                    sizey = (int)(m.M22 * 0.65 * ActualHeight);
                    CancelEditBtn.Visibility = System.Windows.Visibility.Visible;
                }));
            
            // Keep the editing window on top while it is running
            while (EditLauncher.TargetProcess != null && (!EditLauncher.TargetProcess.HasExited))
            {     
                Dispatcher.Invoke(new ThreadStart(delegate()
                    {
                        EditLauncher.SetWindowPos(ProcessWindowHelper.HWND_TOPMOST, posx, posy, sizex, sizey, ProcessWindowHelper.SWP_SHOWWINDOW);
                    }));
                Thread.Sleep(500);
            }
        }

        private void PhotoCanvasMainWindow_LocationChanged(object sender, EventArgs e)
        {
        }

        void launcher_ProcessLaunchError(object sender, RoutedEventArgs e)
        {
            KillEditorProcess();
            // Stops further Exited notifications before clearing TargetProcess.
            EditLauncher.TargetProcess.EnableRaisingEvents = false;
            Dispatcher.BeginInvoke(new ThreadStart(delegate()
            {
                CancelEditBtn.Visibility = System.Windows.Visibility.Collapsed;
                EditCover.Visibility = System.Windows.Visibility.Collapsed;
            }));
            this.EditLauncher.TargetProcess = null;
        }

        void mvpUpgradeNotify_ResultSelected(object sender, bool result)
        {
            ParentGrid.Children.Remove((DialogBox)sender);
        }

        void editor_Exited(object sender, EventArgs e)
        {
            EditLauncher.TargetProcess.EnableRaisingEvents = false;
            Dispatcher.BeginInvoke(new ThreadStart(delegate()
            {
                CancelEditBtn.Visibility = System.Windows.Visibility.Collapsed;
                EditCover.Visibility = System.Windows.Visibility.Collapsed;
                // Update all of the images in the canvas
                foreach (ManipulableImage img in PicBoard.SelectedControls)
                {
                    ReloadImage(img);
                }
            }));
            this.EditLauncher.TargetProcess = null;
        }

        void KillEditorProcess()
        {
            if (EditLauncher !=null && EditLauncher.TargetProcess!=null && (!EditLauncher.TargetProcess.HasExited))
            {
                int i = 0;
                // Asks the editor window to close up to 100 times at 50 ms intervals, about 5
                // seconds in all. The process is killed only if it is still running after the last
                // attempt.
                while (!EditLauncher.CloseWindow() && i < 100)
                {
                    Thread.Sleep(50);
                    i++;
                    if (i >= 100 && !EditLauncher.TargetProcess.HasExited)
                    {
                        EditLauncher.TargetProcess.Kill();
                    }
                }
            }
        }

        #endregion Editing

        #region SmartCenter
        void SmartCenterSupport_AppEvent(object sender, AppEventArgs e)
        {
            // Shell notifications are converted into layout states and passed through the layout
            // handler, so both paths share one state machine.
            LayoutChangedArgs args = new LayoutChangedArgs();
            switch (e.Notification)
            {
                case AppNotification.PanelState:
                    if (e.AppInteractiveState == AppInteractiveStates.Selected)
                    {
                        args.Layout.State = LayoutState.ShowUpdateNonDragging;
                        SmartCenterSupport_LayoutChanged(sender, args);
                    }
                    else if (e.AppInteractiveState == AppInteractiveStates.Unselected)
                    {
                        args.Layout.State = LayoutState.ShowTouchPointOnly;
                        SmartCenterSupport_LayoutChanged(sender, args);
                    }
                    break;
                case AppNotification.SchedulerInvisible:
                    args.Layout.State = LayoutState.ShowBothVirtualized;
                    SmartCenterSupport_LayoutChanged(sender, args);
                    break;
                case AppNotification.SchedulerVisible:
                    // A visible scheduler only restores images that were virtualized.
                    if (AllVirtualized)
                    {
                        UnVirtualize();
                    }
                    break;
                case AppNotification.MinimizeState:
                    if (e.TsMinimizeState == TsMinimizeStates.Minimized)
                    {
                        args.Layout.State = LayoutState.ShowBothVirtualized;
                        SmartCenterSupport_LayoutChanged(sender, args);
                    }
                    else
                    {
                        if (AllVirtualized)
                        {
                            UnVirtualize();
                        }
                    }
                    break;
                case AppNotification.LargeWindow:
                    args.Layout.State = LayoutState.ShowUpdateNonDragging;
                    SmartCenterSupport_LayoutChanged(sender, args);
                    break;
                case AppNotification.LargeWindowOnOff:
                    // Only a large-window notice for this window's handle counts as showing it;
                    // any other window virtualizes this one.
                    if (e.LargeWindow == this.WindowHandle)
                    {
                        args.Layout.State = LayoutState.ShowUpdateDragging;
                        SmartCenterSupport_LayoutChanged(sender, args);
                    }
                    else
                    {
                        args.Layout.State = LayoutState.ShowBothVirtualized;
                        SmartCenterSupport_LayoutChanged(sender, args);
                    }
                    break;
                default:
                    break;
            }
        }

        void SmartCenterSupport_LayoutChanged(object sender, LayoutChangedArgs e)
        {
            switch (e.Layout.State)
            {
                case LayoutState.ShowUpdateDragging:

                    // Voice starts only in the dragging layout; every other layout stops it and
                    // kills any editor.
                    InitializeVoice();
                    if (TouchUI.AddTagsBtn.IsChecked.Value)
                        AddTagsBtn_Checked(sender, new RoutedEventArgs());
                    if (AllVirtualized)
                        UnVirtualize();
                    break;
                case LayoutState.ShowUpdateNonDragging:
                    KillEditorProcess();
                    UninitializeVoice();
                    AddTagsBtn_Unchecked(sender, new RoutedEventArgs());

                    if (AllVirtualized)
                        UnVirtualize();
                    break;
                case LayoutState.ShowTouchPointOnly:
                    KillEditorProcess();
                    UninitializeVoice();
                    AddTagsBtn_Unchecked(sender, new RoutedEventArgs());

                    if (AllVirtualized)
                        UnVirtualize();
                    TouchUI.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                // The host's size states change no visibility; the shown and hidden states come
                // from AppEvent.
                case LayoutState.Small:
                case LayoutState.Medium:
                case LayoutState.Large:
                    return;
                // Any unlisted state virtualizes both the selectors and the images.
                default:
                    KillEditorProcess();
                    UninitializeVoice();

                    Virtualize();

                    break;
            }
            // The layout is recorded after the state-specific work has run.
            TouchUI.Layout = e.Layout.State;
        }

        private void UnVirtualize()
        {
            TouchUI.TagAdderSelector.Selector.UnVirtualizeAll();

            TouchUI.FolderSelector.MainSelector.UnVirtualizeAll();
            TouchUI.FolderSelector.SubSelector.UnVirtualizeAll();

            TouchUI.TagSelector.MainSelector.UnVirtualizeAll();
            TouchUI.TagSelector.SubSelector.UnVirtualizeAll();
            foreach (ManipulableImage image in PicBoard.TouchCanvas.Children)
            {
                image.IndisposeImage();
            }
            // The flag is cleared after every selector and image has been restored.
            AllVirtualized = false;
        }

        private void Virtualize()
        {
            // The flag is set first, so a restore triggered while this runs still sees it.
            AllVirtualized = true;
            TouchUI.TagAdderSelector.Selector.VirtualizeAll();

            TouchUI.FolderSelector.MainSelector.VirtualizeAll();
            TouchUI.FolderSelector.SubSelector.VirtualizeAll();

            TouchUI.TagSelector.MainSelector.VirtualizeAll();
            TouchUI.TagSelector.SubSelector.VirtualizeAll();

            foreach (ManipulableImage image in PicBoard.TouchCanvas.Children)
            {
                image.Virtualize();
            }
        }
        #endregion SmartCenter

        #region Animation
        private void AnimateTagIconToward(String tagName, Point sourcePoint, Point destPoint)
        {
            TagIcon tempIcon = new TagIcon();
            tempIcon.Enable();
            tempIcon.TagName = tagName;

            tempIcon.Opacity = 0.7;
            tempIcon.Visibility = System.Windows.Visibility.Visible;
            tempIcon.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            tempIcon.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            // Non-word characters of the point are stripped and ticks appended so RegisterName
            // gets a unique, valid name that the storyboard can target.
            tempIcon.Name = "tag" + Regex.Replace(destPoint.ToString(), @"\W*", "") + DateTime.Now.Ticks;
            RegisterName(tempIcon.Name, tempIcon);

            AppGrid.Children.Add(tempIcon);
            ThicknessAnimation animation = new ThicknessAnimation(
                new Thickness(sourcePoint.X, sourcePoint.Y, 0, 0),
                new Thickness(destPoint.X, destPoint.Y, 0, 0),
                new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTargetName(animation, tempIcon.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MarginProperty));

            DoubleAnimation fadeInOut = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(.5)));
            // The fade starts once the one-second move ends, so the icon travels, then fades over
            // half a second.
            fadeInOut.BeginTime = TimeSpan.FromSeconds(1);
            Storyboard.SetTargetName(fadeInOut, tempIcon.Name);
            Storyboard.SetTargetProperty(fadeInOut, new PropertyPath(OpacityProperty));


            Storyboard locationStory = new Storyboard();
            locationStory.Children.Add(animation);
            locationStory.Children.Add(fadeInOut);
            locationStory.Completed += new EventHandler(locationStory_Completed);
            locationStory.Begin(AppGrid);
        }

        void locationStory_Completed(object sender, EventArgs e)
        {
            for (int i = 0; i < AppGrid.Children.Count; i++)
            {
                if (((FrameworkElement)AppGrid.Children[i]).Name.StartsWith("tag"))
                {
                    AppGrid.Children.RemoveAt(i);
                    i--;
                }
            }

            foreach (ManipulableImage image in PicBoard.SelectedControls)
            {
                if (TouchUI.AddTagsBtn.IsChecked.Value)
                {
                    image.TagButton.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private void FadeSelectedControls()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                DoubleAnimation fadeOutOpacity = new DoubleAnimation(.3, new Duration(TimeSpan.FromSeconds(.5)));
                Storyboard.SetTargetName(fadeOutOpacity, control.Name);
                Storyboard.SetTargetProperty(fadeOutOpacity, new PropertyPath(ManipulableControl.OpacityProperty));

                DoubleAnimation fadeOutScale = new DoubleAnimation(.5, new Duration(TimeSpan.FromSeconds(.5)));
                Storyboard.SetTargetName(fadeOutScale, control.Name);
                Storyboard.SetTargetProperty(fadeOutScale, new PropertyPath(ManipulableControl.ScaleProperty));

                Storyboard storyboard = new Storyboard();
                // With FillBehavior Stop the animated values revert when the storyboard ends, so
                // Completed writes the final 0.3 opacity and 0.5 scale directly.
                storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                storyboard.Children.Add(fadeOutOpacity);
                storyboard.Children.Add(fadeOutScale);
                storyboard.Completed += delegate(object sender, EventArgs e)
                {
                    foreach (ManipulableControl c in PicBoard.SelectedControls)
                    {
                        c.Opacity = .3;
                        c.Scale = .5;
                    }
                };

                storyboard.Begin(AppGrid);

                // The control snaps under the pointer at once while its opacity and scale animate.
                control.ScaledX = Mouse.GetPosition(AppGrid).X - control.ScaledWidth / 2;
                control.ScaledY = Mouse.GetPosition(AppGrid).Y - control.ScaledHeight / 2;
            }
        }

        private void ManifestSelectedControls()
        {
            foreach (ManipulableControl control in PicBoard.SelectedControls)
            {
                DoubleAnimation fadeOutOpacity = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(.5)));
                Storyboard.SetTargetName(fadeOutOpacity, control.Name);
                Storyboard.SetTargetProperty(fadeOutOpacity, new PropertyPath(ManipulableControl.OpacityProperty));

                DoubleAnimation fadeOutScale = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(.5)));
                Storyboard.SetTargetName(fadeOutScale, control.Name);
                Storyboard.SetTargetProperty(fadeOutScale, new PropertyPath(ManipulableControl.ScaleProperty));

                Storyboard storyboard = new Storyboard();
                storyboard.Completed += delegate(object sender, EventArgs e)
                {
                    foreach (ManipulableControl c in PicBoard.SelectedControls)
                    {
                        c.Opacity = 1;
                        c.Scale = 1;
                    }
                };
                storyboard.Children.Add(fadeOutOpacity);
                storyboard.Children.Add(fadeOutScale);
                // Same as the fade: the values revert on completion and the handler sets them to
                // 1.
                storyboard.FillBehavior = FillBehavior.Stop;

                storyboard.Begin(AppGrid);

                control.ScaledX = Mouse.GetPosition(AppGrid).X - control.ScaledWidth / 2;
                control.ScaledY = Mouse.GetPosition(AppGrid).Y - control.ScaledHeight / 2;
            }
        }

        #endregion

        #region Traps
        void Trap_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                case Key.A:
                case Key.B:
                    IsItATrap += e.Key.ToString();
                    break;
                default:
                    IsItATrap = string.Empty;
                    break;
            }
            // Enter's key name is "Return", so the accumulated string has to end with that
            // spelling. Any other key resets the buffer, and Contains still matches once longer
            // runs of the allowed keys come before the sequence.
            if (IsItATrap.Contains("UpUpDownDownLeftRightLeftRightBAReturn"))
            {
                foreach (ManipulableImage img in PicBoard.TouchCanvas.Children)
                {
                    try
                    {
                        TextBlock tb = new TextBlock();
                        tb.Text = " _____________" + '\n'
                              + "/  It’s a trap!  \\" + '\n'
                              + "\\  ____________/" + '\n'
                              + " \\/";
                        tb.Width = 80;
                        tb.AllowDrop = true;
                        tb.Height = 60;
                        tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        tb.TextTrimming = System.Windows.TextTrimming.None;
                        tb.TextWrapping = System.Windows.TextWrapping.Wrap;
                        tb.Background = System.Windows.Media.Brushes.White;
                        tb.Foreground = System.Windows.Media.Brushes.Black;
                        tb.Margin = new Thickness(0, 10, 10, 0);
                        tb.FontFamily = new System.Windows.Media.FontFamily("Courier-New");
                        tb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        // Each matching image gets the text block inside its own grid. A failure
                        // on one image is swallowed so the loop continues with the rest.
                        img.ManImgGrid.Children.Add(tb);
                    }
                    catch { }
                }
            }
        }
        #endregion

        private void ReloadImage(ManipulableImage img)
        {
            // Reload picks up fresh tags from the database for this file.
            img.Reload(DatabaseUpdateWorker.DBGetAssociatedTags(img.Filename));
            if (TouchUI.AddTagsBtn.IsChecked.Value && img.Tags.Length > 0)
            {
                img.TagButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #region Remove
        private void RemoveAllImages()
        {
            foreach (ManipulableImage image in PicBoard.TouchCanvas.Children)
            {
                PushControlToStack(image);
            }
            // Every control is pooled before the canvas is cleared.
            PicBoard.ClearCanvas();
            TouchUI.ClearBtn.IsEnabled = false;
            TouchUI.SaveBtn.IsEnabled = false;
        }

        private void RemoveSelectedImages()
        {
            foreach (ManipulableImage control in PicBoard.SelectedControls)
            {
                PushControlToStack(control);
            }

            PicBoard.ClearSelectedControls();

            // Clear and Save are disabled once nothing is left; CreateImageFromFileneame enables
            // them again.
            if (PicBoard.TouchCanvas.Children.Count == 0)
            {
                TouchUI.ClearBtn.IsEnabled = false;
                TouchUI.SaveBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Resets position, transform, tags and image data so a pooled control starts clean when
        /// reused.
        /// </summary>
        private void PushControlToStack(ManipulableImage ctrl)
        {
            ctrl.Opacity = 1;
            ctrl.Angle = 0.0;
            ctrl.Scale = 1.0;
            ctrl.X = 0.0;
            ctrl.Y = 0.0;
            ctrl.DisposeImage();
            ctrl.TagButton.IsChecked = false;
            ctrl.Tags = null;
            for (int i = 0; i < ctrl.ManImgGrid.Children.Count; i++)
            {
                if (ctrl.ManImgGrid.Children[i].GetType() == typeof(DialogBox))
                {
                    // The index steps back after each removal so the next child is not skipped.
                    ctrl.ManImgGrid.Children.RemoveAt(i);
                    i--;
                }
            }
            ManipulableImageBin.Push(ctrl);
        }

        #endregion

        private ManipulableImage CreateImageFromFileneame(string fname)
        {
            // The test is <=, so the canvas can reach MAX_IMAGES + 1 children before creation is
            // refused.
            if (PicBoard.TouchCanvas.Children.Count <= MAX_IMAGES)
            {
                if (!TouchUI.ClearBtn.IsEnabled)
                    TouchUI.ClearBtn.IsEnabled = true;
                if (!TouchUI.SaveBtn.IsEnabled)
                    TouchUI.SaveBtn.IsEnabled = true;

                ManipulableImage image;
                // A pooled control is reused and re-initialized with the new file, tags and a top
                // Z index. A fresh control is created only when the pool is empty.
                if (ManipulableImageBin.Count > 0)
                {
                    image = (ManipulableImage)ManipulableImageBin.Pop();

                    ManipulableImageData data = new ManipulableImageData();
                    // Decode width is two fifths of the grid width. Example: a 1920-wide grid
                    // decodes at 768 pixels.
                    data.DecodePixelWidth = (int)(AppGrid.ActualWidth / 2.5);
                    data.Filename = fname;
                    data.Tags = DatabaseUpdateWorker.DBGetAssociatedTags(fname);
                    data.Z = PicBoard.MaxZIndex;
                    data.Scale = 1;

                    image.InitializeFromData(data);
                }
                else
                {
                    image = new ManipulableImage(fname, DatabaseUpdateWorker.DBGetAssociatedTags(fname),
                        (int)(AppGrid.ActualWidth / 2.5), ImageLoader);
                    // Add crap to force everything to be a different file.
                    image.Name = Regex.Replace(fname, @"\W*", "") + DateTime.Now.Ticks;
                    RegisterName(image.Name, image);
                }
                // Runs for both pooled and new images, so the display width always follows the
                // current grid width.
                image.Width = AppGrid.ActualWidth / 2.5;
                if (TouchUI.AddTagsBtn.IsChecked.Value && image.Tags.Length > 0)
                {
                    image.TagButton.Visibility = System.Windows.Visibility.Visible;
                }
                return image;
            }
            else
            {
                if (AppGrid.TryFindResource("numPicErr") == null)
                {
                    DialogBox dlgPic = new DialogBox((string)Application.Current.Resources["strNumPicErr"], (string)Application.Current.Resources["strOk"]);
                    dlgPic.Name = "numPicErr";
                    RegisterName(dlgPic.Name, dlgPic);
                    this.ParentGrid.Children.Add(dlgPic);
                    dlgPic.ResultSelected += new DialogBox.ResultSelectedHandler(numImgErr_ResultSelected);
                }
            }
            return null;
        }

        private void numImgErr_ResultSelected(object sender, bool result)
        {
            ParentGrid.Children.Remove((DialogBox)sender);
            // Unregisters the name registered when the dialog was created, so a later dialog can
            // register it again.
            this.UnregisterName("numPicErr");
        }

        #region Collages
        private static String GetImageFilename()
        {
            return GetImageFilename(true);
        }

        private static String GetImageFilename(bool useDefaultSave)
        {
            string folder = ShellInterop.ShellLibrary.GetDefaultSaveFolder(ShellInterop.ShellLibrary.LibraryKnownFolder.Pictures);
            // Falls back to My Pictures when the library gives an empty folder or the caller asks
            // not to use it.
            if (folder.Length < 1 || !useDefaultSave)
                folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            string fileName;
            int numDuplicates;

            // Example: strCollage-03152011.jpg. If that exists, the suffix becomes _2, then _3,
            // and so on until a free name is found.
            fileName = folder + "\\" + ((string)Application.Current.Resources["strCollage"]) + "-"
                + DateTime.Now.ToString("MMddyyyy");
            numDuplicates = 2;
            string baseName = fileName;
            while (File.Exists(fileName + ".jpg"))
            {
                fileName = baseName + "_" + numDuplicates.ToString();

                numDuplicates++;
            }

            return fileName + ".jpg";
        }

        private void SavePicBoardImage(string fname)
        {
            Storyboard sb = (Storyboard)TryFindResource("SnapPicture");
            if (sb != null)
                sb.Begin(this);

            RenderTargetBitmap bmp = GetBmpFromVisual(PicBoard);
            // Frozen so the encoder thread can read the bitmap created on the UI thread.
            bmp.Freeze();

            #region Write Bitmap to file
            new Thread(delegate()
            {
                BitmapEncoder encoder;
                try
                {
                    encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));
                    using (Stream stream = File.Create(fname))
                    {
                        encoder.Save(stream);
                        stream.Close();
                    }
                }
                catch
                {
                    // Change the destination to documents, then
                    fname = GetImageFilename(false);
                    encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));
                    using (Stream stream = File.Create(fname))
                    {
                        encoder.Save(stream);
                        stream.Close();
                    }
                }
                TagAndAddNewCollage(fname);
            }).Start();
            #endregion Write Bitmap to file    
        }

        private RenderTargetBitmap GetBmpFromVisual(UIElement visual)
        {
            Rect rect = VisualTreeHelper.GetContentBounds(PicBoard);
            // Content bounds come back infinite for a visual with no content, so the control's own
            // size is used instead.
            if (rect.Width == double.PositiveInfinity || rect.Width == double.NegativeInfinity)
            {
                rect = new Rect(0, 0, PicBoard.ActualWidth, PicBoard.ActualHeight);
            }
            // Rendered at 96 dpi, so the bitmap's pixel size equals the rectangle size in WPF
            // units.
            RenderTargetBitmap resizedImage = new RenderTargetBitmap(  
               (int)rect.Width,
               (int)rect.Height,                  
                96,                    // dpi
                96,                    // dpi
                PixelFormats.Pbgra32); // pixelformat
                        
            resizedImage.Render(PicBoard);

            return resizedImage;
        }
        #endregion Collages

        private string ExpandPath(string path)
        {
            // This is for debugging purposes only
            return System.Environment.ExpandEnvironmentVariables(path).Replace("%ProgramFiles(x86)%", "C:\\Program Files");
        }

        void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) && e.KeyboardDevice.IsKeyDown(Key.V)) 
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string assemblyVersion = assembly.GetName().Version.ToString();
                object[] copyrightAttributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                string assemblyCopyright = ((AssemblyCopyrightAttribute)copyrightAttributes[0]).Copyright;

                DialogBox prompt = new DialogBox((string)Application.Current.Resources["strAbout"]
                    + "\n\n" + (string)Application.Current.Resources["strVersion"] + " "
                    + assemblyVersion + "\n" + assemblyCopyright, (string)Application.Current.Resources["strOk"]);
                this.ParentGrid.Children.Add(prompt);
                prompt.ResultSelected += new DialogBox.ResultSelectedHandler(prompt_ResultSelected);
            }
            
            if(e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) && e.KeyboardDevice.IsKeyDown(Key.E) && EditCover.Visibility!=Visibility.Visible) 
            {
                // In case this is used to toggle on the editing overlay
                EditCover.Visibility = System.Windows.Visibility.Visible;

                string inputPath = System.Environment.ExpandEnvironmentVariables(PATH_TO_XML_IN);
                string outputPath = System.Environment.ExpandEnvironmentVariables(PATH_TO_XML_OUT);

                CreateXMLFileForEdit(inputPath);

                if (!LaunchEditor(inputPath, outputPath))
                {
                    EditCover.Visibility = System.Windows.Visibility.Collapsed;
                    DialogBox dbox = new DialogBox((String)Application.Current.Resources["strMVPNotify"], (string)Application.Current.Resources["strOk"]);
                    ParentGrid.Children.Add(dbox);
                    dbox.ResultSelected += new DialogBox.ResultSelectedHandler(mvpUpgradeNotify_ResultSelected);
                }
            }
            
        }

        private void prompt_ResultSelected(object sender, bool result)
        {
            ParentGrid.Children.Remove((DialogBox)sender);
        }

        private void DBUpdater_DatabaseChanged(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new ThreadStart(delegate()
            {
                ManipulableImage img;
                // The index steps back after each removal so the next child is not skipped.
                for (int i = 0; i < PicBoard.TouchCanvas.Children.Count; i++)
                {
                    img = (ManipulableImage)PicBoard.TouchCanvas.Children[i];
                    try
                    {
                        // Files gone from the database leave the canvas; recently changed ones are
                        // reloaded. Errors on one image are ignored and the loop continues.
                        if (!DatabaseUpdateWorker.DBImageExists(img.Filename))
                        {
                            PicBoard.RemoveControl(img);
                            i--;
                        }
                        else if (DatabaseUpdateWorker.DBFileHasRecentlyChanged(img.Filename))
                        {
                            ReloadImage(img);
                        }
                    }
                    catch
                    {
                    }
                }
            }));
        }

        private void PicBoard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.PicBoard.SelectedControls.Count > 0)
            {
                // Replacing the resource values updates every DynamicResource binding on the
                // button labels.
                Application.Current.Resources["strClean"] = Application.Current.Resources["strCleanSel"];
                Application.Current.Resources["strPrint"] = Application.Current.Resources["strPrintSelected"];
                this.TouchUI.TagAdderSelector.EnableTagging();
                this.TouchUI.EditBtn.IsEnabled = true;
            }
            else
            {
                Application.Current.Resources["strClean"] = Application.Current.Resources["strCleanAll"];
                Application.Current.Resources["strPrint"] = Application.Current.Resources["strPrintCollage"];
                this.TouchUI.TagAdderSelector.DisableTagging();
                this.TouchUI.EditBtn.IsEnabled = false;
            }
        }
    }
}
