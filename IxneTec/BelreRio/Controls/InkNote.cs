/*
 * Implements a WPF sticky-note control that exposes a note's text, font, colours, images, strokes
 * and state as dependency properties for its template, and fills them either from another InkNote
 * or from a NoteObject. Several CLR setters do more than store the value: BGImage picks a stretch
 * mode, FontType derives FontWidth from the font and the current NoteType, and
 * IsStrokeImageDisplayed swaps the template's InkCanvas elements for rendered bitmaps and back.
 * The TransformInk overloads put a scale and rotation on the control. Crumple drives a
 * DispatcherTimer that steps CrumpleImage through numbered resource frames and then raises
 * CrumpleComplete. SetBinding and Clear attach and remove the DrawingAttributes binding on the
 * three template canvases, so the template must be applied before they run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Timers;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Threading;
using System.Xml.Serialization;
using BelreRio.CommonControls;
using LorvoVan.Common;
using BelreRio.DAL.Common;
using BelreRio.Objects;

namespace BelreRio.Controls
{
    public partial class InkNote : UserControl
    {
         /// <summary>
         /// Backing store for Note. Each constructor assigns it again: the default one creates a
         /// fresh NoteObject, the copy one shares the source's instance, and the NoteObject one
         /// stores the given object.
         /// </summary>
         NoteObject _objNote = new NoteObject();

        /// <summary>
        /// Values for InkNoteState. This enum is separate from NoteObject.NoteType, which is the
        /// type that NoteType, the FontType setter and IsStrokeImageDisplayed branch on.
        /// </summary>
        public enum NoteState
        {
            LoadedOnCorkBoard,
            Preview,
            Active
        }
         /// <summary>
         /// Frame counter for the crumple animation. Crumple resets it to 1. Each timer tick loads
         /// the frame for the current count and then increments it, and once the count reaches 11
         /// the timer stops.
         /// </summary>
         int _intCrumplecount = 1;

        /// <summary>
        /// Holds the most recent snapshot made by IsStrokeImageDisplayed. Each new snapshot
        /// replaces this reference, while the Image controls keep their own Source references to
        /// the bitmaps they show.
        /// </summary>
        RenderTargetBitmap rtb;

        #region "Methods"

        /// <summary>
        /// This is the clone method which allows us to create sticky notes out of thin air.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy without running any constructor, so the copy
            // shares reference fields such as _objNote, rtb and Crumpletimer with this note.
            return this.MemberwiseClone();
        }

        int _intPreviewScreenIndex;
        public int PreviewScreenIndex
        {
            get
            {
                return _intPreviewScreenIndex;
            }
            set
            {
                _intPreviewScreenIndex = value;
            }
        }

        /// <summary>
        /// Setting Note only swaps the reference and refreshes no dependency property;
        /// GetInkNoteFromNoteObject is the method that copies a NoteObject's values onto the
        /// control.
        /// </summary>
        public NoteObject Note
        {
            get
            {
                return _objNote;
            }
            set
            {
                _objNote = value;
            }
        }

        #endregion

        #region "DependencyProperties"

        public ImageSource NoteStrokeImage
        {
            get
            {
                return (ImageSource)GetValue(NoteStrokeImageProperty);
            }
            set
            {
                SetValue(NoteStrokeImageProperty, value);
            }
        }
        /// <summary>
        /// Registered without metadata, so it defaults to null. It is filled from
        /// NoteObject.ImageFromStroke or copied from another note.
        /// </summary>
        public static readonly DependencyProperty NoteStrokeImageProperty = DependencyProperty.Register("NoteStrokeImage", typeof(ImageSource), typeof(InkNote));

        /// <summary>
        /// Like Strokes, ImageStrokes defaults to one StrokeCollection created at registration. WPF
        /// shares such a metadata default among every InkNote that never sets its own value.
        /// </summary>
        public static readonly DependencyProperty ImageStrokesProperty =
                    DependencyProperty.Register("ImageStrokes", typeof(StrokeCollection), typeof(InkNote),
                    new PropertyMetadata(new StrokeCollection()));

        /// <summary>
        /// Gets the strokes from the Sticky note.
        /// </summary>
        public StrokeCollection Strokes
        {
            get { return (StrokeCollection)GetValue(StrokesProperty); }
            set { SetValue(StrokesProperty, value); }
        }
        /// <summary>
        /// The default collection is created once and shared by all instances. The default
        /// constructor sets Strokes to null instead, and the other constructors assign the source
        /// note's collection.
        /// </summary>
        public static readonly DependencyProperty StrokesProperty =
            DependencyProperty.Register("Strokes", typeof(StrokeCollection), typeof(InkNote),
            new PropertyMetadata(new StrokeCollection()));

        public StrokeCollection ImageStrokes
        {
            get { return (StrokeCollection)GetValue(ImageStrokesProperty); }
            set { SetValue(ImageStrokesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ink canvas editing mode.
        /// </summary>
        public InkCanvasEditingMode EditingMode
        {
            get { return (InkCanvasEditingMode)GetValue(EditingModeProperty); }
            set { SetValue(EditingModeProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so the default is None, the enum's zero value. The
        /// NoteObject constructor and GetInkNoteFromNoteObject also set it to None explicitly.
        /// </summary>
        public static readonly DependencyProperty EditingModeProperty =
            DependencyProperty.Register("EditingMode", typeof(InkCanvasEditingMode), typeof(InkNote));

        /// <summary>
        /// The default eraser shape is a 10 by 10 ellipse, created once and shared by all instances
        /// as a metadata default.
        /// </summary>
        public static readonly DependencyProperty EraserShapeProperty =
            DependencyProperty.Register("EraserShape", typeof(StylusShape), typeof(InkNote),
            new PropertyMetadata(new EllipseStylusShape(10, 10)));

        /// <summary>
        /// Gets or sets the Ink Drawingattributes
        /// </summary>
        public DrawingAttributes DefaultDrawingAttributes
        {
            get
            {
                return (DrawingAttributes)GetValue(DefaultDrawingAttributesProperty);
            }
            set
            {
                SetValue(DefaultDrawingAttributesProperty, value);
            }
        }
        /// <summary>
        /// The default DrawingAttributes object is shared by every InkNote that never assigns its
        /// own. Changing its Width or Height, as GetInkNoteFromNoteObject does, therefore changes
        /// it for all such notes.
        /// </summary>
        public static readonly DependencyProperty DefaultDrawingAttributesProperty =
            DependencyProperty.Register("DefaultDrawingAttributes", typeof(DrawingAttributes), typeof(InkNote),
            new PropertyMetadata(new DrawingAttributes()));

        public double FontWidth
        {
            get
            {
                return (double)GetValue(FontWidthProperty);
            }
            set
            {
                SetValue(FontWidthProperty, value);
            }
        }
        /// <summary>
        /// Set by the FontType setter from a per-font table. It is registered without metadata, so
        /// it stays 0 until a font the setter recognises is assigned.
        /// </summary>
        public static readonly DependencyProperty FontWidthProperty = DependencyProperty.Register("FontWidth", typeof(double), typeof(InkNote));

        public Brush NoteTextColor
        {
            get
            {
                return (Brush)GetValue(NoteTextColorProperty);
            }
            set
            {
                SetValue(NoteTextColorProperty, value);
            }
        }
        /// <summary>
        /// The constructors build this from NoteObject.NoteTextColor through ColorConverter, which
        /// accepts colour names and hex strings such as #FF000000.
        /// </summary>
        public static readonly DependencyProperty NoteTextColorProperty = DependencyProperty.Register("NoteTextColor", typeof(Brush), typeof(InkNote));

        public string NoteText
        {
            get
            {
                return (string)GetValue(NoteTextProperty);
            }
            set
            {
                SetValue(NoteTextProperty, value);
            }
        }
        public static readonly DependencyProperty NoteTextProperty = DependencyProperty.Register("NoteText", typeof(string), typeof(InkNote));

        public NoteObject.NoteType NoteType
        {
            get
            {
                return (NoteObject.NoteType)GetValue(NoteTypeProperty);
            }
            set
            {
                SetValue(NoteTypeProperty, value);
            }
        }
        /// <summary>
        /// Holds NoteObject.NoteType, not NoteState. Its value at the moment FontType is assigned
        /// decides which width table the FontType setter uses.
        /// </summary>
        public static readonly DependencyProperty NoteTypeProperty = DependencyProperty.Register("NoteType", typeof(NoteObject.NoteType), typeof(InkNote));

        public ImageSource BGImage
        {
            get
            {
                return (ImageSource)GetValue(BGImageProperty);
            }
            set
            {
                SetValue(BGImageProperty, value);
                // Chooses the stretch. An image smaller than 500 in either dimension is shown at
                // natural size; otherwise it fills the area. For example, 400 by 800 gives None
                // and 800 by 600 keeps UniformToFill. These side effects, and hiding the user-name
                // labels, run only when the value goes through this CLR setter; bindings and
                // direct SetValue calls skip them.
                ImageStretch = Stretch.UniformToFill;
                if ((value.Width < 500) || (value.Height < 500))
                {
                    ImageStretch = Stretch.None;
                }
                // Any background-image assignment hides both user-name displays, and nothing in
                // this setter turns them back on.
                IsUserNameVisible = false;
                IsUserNameWithHeadingVisible = false;
            }
        }
        public static readonly DependencyProperty BGImageProperty = DependencyProperty.Register("BGImage", typeof(ImageSource), typeof(InkNote));
        
        public ImageSource NoteImage
        {
            get
            {
                return (ImageSource)GetValue(NoteImageProperty);
            }
            set
            {
                SetValue(NoteImageProperty, value);
                
            }
        }
        public static readonly DependencyProperty NoteImageProperty = DependencyProperty.Register("NoteImage", typeof(ImageSource), typeof(InkNote));

        public bool IsMinimized
        {
            get
            {
                return (bool)GetValue(IsMinimizedProperty);
            }
            set
            {
                SetValue(IsMinimizedProperty, value);
            }
        }
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(InkNote));

        public NoteState InkNoteState
        {
            get
            {
                return (NoteState)GetValue(InkNoteStateProperty);
            }
            set
            {
                SetValue(InkNoteStateProperty, value);
            }
        }
        /// <summary>
        /// Registered without metadata, so it starts at LoadedOnCorkBoard, the enum's first value.
        /// Only the copy constructor sets it.
        /// </summary>
        public static readonly DependencyProperty InkNoteStateProperty = DependencyProperty.Register("InkNoteState", typeof(NoteState), typeof(InkNote));

        public FontFamily FontType
        {
            get
            {
                return (FontFamily)GetValue(FontProperty);
            }
            set
            {
                SetValue(FontProperty, value);
                // FontWidth depends on NoteType, so NoteType should already hold its final value
                // when FontType is set. Edit and Active notes use one fixed table. Every other
                // type uses a second table in which Preview notes get culture-dependent widths for
                // some fonts. A font that matches no branch leaves FontWidth at its previous
                // value.
                if(NoteType==NoteObject.NoteType.Edit ||NoteType==NoteObject.NoteType.Active )
                {
                    // Each comparison looks up the named resource with FindResource, which throws
                    // if the key is not in the resource chain. That exception is not caught in
                    // this setter.
                    if (value == (FontFamily)(FindResource("Futura")))
                    {
                        FontWidth = 27;
                    }
                    else if (value == (FontFamily)(FindResource("Arial")))
                    {
                        FontWidth = 28;
                    }
                    else if (value == (FontFamily)(FindResource("Segoe Script")))
                    {
                        FontWidth = 27;
                    }
                    else if (value == (FontFamily)(FindResource("CurrentCultureFontFamily")))
                    {
                        // CurrentCultureFontFamily resolves to a culture-specific family, so the
                        // family's string form is searched case-insensitively for a known name.
                        // For example, a value containing Simsun gives 30 here.
                        if (value.ToString().ToLowerInvariant().Contains("Meiryo".ToLowerInvariant()))
                        {
                            FontWidth = 27;
                        }
                        else if (value.ToString().ToLowerInvariant().Contains("Simsun".ToLowerInvariant()))
                        {
                            FontWidth = 30;
                        }
                        else if (value.ToString().ToLowerInvariant().Contains("Malgun Gothic".ToLowerInvariant()))
                        {
                            FontWidth = 28;
                        }
                        else if (value.ToString().ToLowerInvariant().Contains("PMingLiU".ToLowerInvariant()))
                        {
                            FontWidth = 27;
                        }
                    }
                }
                else
                {
                    // This branch covers every NoteType other than Edit and Active. Futura always
                    // gets 32 here.
                    if (value == (FontFamily)(FindResource("Futura")))
                    {
                        FontWidth = 32;
                    }
                    else if (value == (FontFamily)(FindResource("Arial")))
                    {
                        // Only Preview notes use the culture-dependent width: a German UI gives
                        // 28, Thai gives 32, and any other language gives 33. Every other type in
                        // this branch gets 32; for example, a LoadedOnCorkBoard note with Arial
                        // gets 32.
                        double fwidth;
                        if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "de")
                        {
                            fwidth = 28.0;
                        }
                        else if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "th")//THAI
                        {
                            fwidth = 32.0;
                        }
                        else
                        {
                            fwidth = 33.0;
                        }

                        FontWidth = (NoteType == NoteObject.NoteType.Preview) ? fwidth : 32;
                    }
                    else if (value == (FontFamily)(FindResource("Segoe Script")))
                    {
                        // Same pattern as Arial: a Preview note gets 20 under a German UI and 25
                        // otherwise, and every other type gets 34.
                        double fwidth;
                        if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "de")
                        {
                            fwidth = 20.0;
                        }
                        else
                        {
                            fwidth = 25.0;
                        }
                        FontWidth = (NoteType == NoteObject.NoteType.Preview) ? fwidth : 34;
                    }
                    else if (value == (FontFamily)(FindResource("CurrentCultureFontFamily")))
                    {
                        // In each pair the Preview width comes first and the width for other types
                        // second. For example, a Meiryo family gives 27 on a Preview note and 30
                        // on a cork-board note.
                        if (value.ToString().ToLowerInvariant().Contains("Meiryo".ToLowerInvariant()))
                        {
                            FontWidth = (NoteType == NoteObject.NoteType.Preview) ? 27 : 30;
                        }
                        else if (value.ToString().ToLowerInvariant().Contains("Malgun Gothic".ToLowerInvariant()))
                        {
                            FontWidth = (NoteType == NoteObject.NoteType.Preview) ? 28 : 33;
                        }
                        else if (value.ToString().ToLowerInvariant().Contains("Simsun".ToLowerInvariant()))
                        {
                            FontWidth = (NoteType == NoteObject.NoteType.Preview) ? 28 : 29.5;
                        }
                        else if (value.ToString().ToLowerInvariant().Contains("PMingLiU".ToLowerInvariant()))
                        {
                            FontWidth = (NoteType == NoteObject.NoteType.Preview) ? 31.5 : 29.5;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Registered under the name FontType. The Arial default is fetched once when the class is
        /// initialised and is shared by all instances. Because it is stored directly, the FontType
        /// setter's width logic never runs for it, and FontWidth stays 0 until FontType is set.
        /// </summary>
        public static readonly DependencyProperty FontProperty =
            DependencyProperty.Register("FontType", typeof(FontFamily), typeof(InkNote), new PropertyMetadata(CommonControls.Common.GetFontResource("Arial")));

        public bool IsKeyBoard
        {
            get
            {
                return (bool)GetValue(KeyBoardProperty);
            }
            set
            {
                SetValue(KeyBoardProperty, value);
            }
        }
        /// <summary>
        /// Registered under the name IsKeyBoard, with a default of false.
        /// </summary>
        public static readonly DependencyProperty KeyBoardProperty = DependencyProperty.Register("IsKeyBoard", typeof(bool), typeof(InkNote));

        public string AudioTimeHeading
        {
            get
            {
                return (string)GetValue(AudioTimeHeadingProperty);
            }
            set
            {
                SetValue(AudioTimeHeadingProperty, value);
            }
        }
        public static readonly DependencyProperty AudioTimeHeadingProperty = DependencyProperty.Register("AudioTimeHeading", typeof(string), typeof(InkNote));

        public string AudioTimeText
        {
            get
            {
                return (string)GetValue(AudioTimeTextProperty);
            }
            set
            {
                SetValue(AudioTimeTextProperty, value);
            }
        }
        public static readonly DependencyProperty AudioTimeTextProperty = DependencyProperty.Register("AudioTimeText", typeof(string), typeof(InkNote));

        public bool IsDragged
        {
            get
            {
                return (bool)GetValue(IsDraggedProperty);
            }
            set
            {
                SetValue(IsDraggedProperty, value);
            }
        }
        public static readonly DependencyProperty IsDraggedProperty = DependencyProperty.Register("IsDragged", typeof(bool), typeof(InkNote));
        public bool IsStrokeImageDisplayed
        {
            get
            {
                return (bool)GetValue(IsStrokeImageDisplayedProperty);
            }
            set
            {
                SetValue(IsStrokeImageDisplayedProperty, value);
                // UpdateLayout forces a layout pass first, so that the RenderSize and DesiredSize
                // values of the template grids are current before they size the snapshots below.
                // Like the other CLR side effects, this whole swap runs only through this wrapper.
                this.UpdateLayout();
                // All lookups are by name in the applied template, so the template must be applied
                // to this control before this setter runs.
                Grid grdInkCanvas = (Grid)base.Template.FindName("grdinkinner", this);
                InkCanvas transideInkCanvas = (InkCanvas)base.Template.FindName("inkCanvas", this);
                Image imgTransideInkCanvas = (Image)base.Template.FindName("imgStroke", this);
                Grid grdEditSnap = (Grid)base.Template.FindName("grdControlsEditSnap", this);
                InkCanvas inkCanvasLower = (InkCanvas)base.Template.FindName("inkCanvasLower", this);
                Image imgLowerStroke = (Image)base.Template.FindName("imgLowerStroke", this);
                Grid grdSnap = (Grid)base.Template.FindName("grdSnap", this);
                InkCanvas imageInkCanvas = (InkCanvas)base.Template.FindName("imageInkCanvas", this);
                Image imgSnapStroke = (Image)base.Template.FindName("imgSnapStroke", this);

                if (value)
                {
                    if (NoteType == NoteObject.NoteType.LoadedOnCorkBoard)
                    {
                        if (transideInkCanvas != null)
                        {
                            // A 300 by 300 pixel bitmap at 48.5 DPI renders the canvas at 48.5/96,
                            // about 0.505 of its size, so it captures roughly the first 594 by 594
                            // device-independent units of the canvas. The live canvas is then
                            // removed from the grid, so only the static image is drawn.
                            rtb = new RenderTargetBitmap(300, 300, 48.5, 48.5, PixelFormats.Pbgra32);
                            rtb.Render(transideInkCanvas);
                            imgTransideInkCanvas.Source = rtb;
                            imgTransideInkCanvas.Visibility = Visibility.Visible;
                            grdInkCanvas.Children.Remove(transideInkCanvas);
                        }
                    }
                    else 
                    {
                        // Grid.Width is NaN when unset, and NaN > 0 is false, so an unsized grid
                        // falls back to DesiredSize. The height uses RenderSize instead. Casting
                        // to int truncates; for example, 250.7 becomes 250.
                        int width = (grdEditSnap.Width > 0 ) ? (int)grdEditSnap.Width : (int)grdEditSnap.DesiredSize.Width;
                        int height = (grdEditSnap.RenderSize.Height > 0 ) ? (int)grdEditSnap.RenderSize.Height : (int)grdEditSnap.DesiredSize.Height;
                        rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                        rtb.Render(inkCanvasLower);
                        imgLowerStroke.Source = rtb;
                        imgLowerStroke.Visibility = Visibility.Visible;
                        grdEditSnap.Children.Remove(inkCanvasLower);

                        // Active notes also freeze the image ink canvas. That snapshot is sized
                        // from grdSnap's rendered size at 96 DPI, which gives one pixel per unit.
                        if (NoteType == NoteObject.NoteType.Active)
                        {
                            rtb = new RenderTargetBitmap((int)grdSnap.RenderSize.Width, (int)grdSnap.RenderSize.Height, 96, 96, PixelFormats.Pbgra32);
                            rtb.Render(imageInkCanvas);
                            imgSnapStroke.Source = rtb;
                            imgSnapStroke.Visibility = Visibility.Visible;
                            grdSnap.Children.Remove(imageInkCanvas);
                        }
                    }
                }
                else
                {
                    if (NoteType == NoteObject.NoteType.LoadedOnCorkBoard)
                    {
                        // Turning snapshots off hides the image and puts the canvas back. The
                        // Parent check stops a repeated false from adding a canvas that is already
                        // in the grid, which WPF rejects because an element can have only one
                        // parent. A re-added canvas goes to the end of Children, so it is drawn
                        // above its earlier siblings.
                        imgTransideInkCanvas.Visibility = Visibility.Collapsed;
                        if (transideInkCanvas.Parent == null)
                        {
                            grdInkCanvas.Children.Add(transideInkCanvas);
                        }
                    }
                    else
                    {
                        // Both edit-area canvases are restored for every non-cork-board type. Only
                        // Active notes removed imageInkCanvas, so for other types its Parent check
                        // simply skips the add.
                        imgLowerStroke.Visibility = Visibility.Collapsed;
                        if (inkCanvasLower.Parent == null)
                        {
                            grdEditSnap.Children.Add(inkCanvasLower);
                        }
                        imgSnapStroke.Visibility = Visibility.Collapsed;
                        if (imageInkCanvas.Parent == null)
                        {
                            grdSnap.Children.Add(imageInkCanvas);
                        }
                    }
                }
            }
        }
        public static readonly DependencyProperty IsStrokeImageDisplayedProperty = DependencyProperty.Register("IsStrokeImageDisplayed", typeof(bool), typeof(InkNote));

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(InkNote));

        public bool IsUserNameWithHeadingVisible
        {
            get
            {
                return (bool)GetValue(IsUserNameWithHeadingVisibleProperty);
            }
            set
            {
                SetValue(IsUserNameWithHeadingVisibleProperty, value);
            }
        }
        public static readonly DependencyProperty IsUserNameWithHeadingVisibleProperty = DependencyProperty.Register("IsUserNameWithHeadingVisible", typeof(bool), typeof(InkNote));

        public bool IsUserNameVisible
        {
            get
            {
                return (bool)GetValue(IsUserNameVisibleProperty);
            }
            set
            {
                SetValue(IsUserNameVisibleProperty, value);
            }
        }
        public static readonly DependencyProperty IsUserNameVisibleProperty = DependencyProperty.Register("IsUserNameVisible", typeof(bool), typeof(InkNote));

        public Point MouseLocation
        {
            get
            {
                return (Point)GetValue(MouseLocationProperty);
            }
            set
            {
                SetValue(MouseLocationProperty, value);
            }
        }
        public static readonly DependencyProperty MouseLocationProperty = DependencyProperty.Register("MouseLocation", typeof(Point), typeof(InkNote));

        public string NoteCreatedDurationText
        {
            get
            {
                return (string)GetValue(NoteCreatedDurationTextProperty);
            }
            set
            {
                SetValue(NoteCreatedDurationTextProperty, value);
            }
        }
        public static readonly DependencyProperty NoteCreatedDurationTextProperty = DependencyProperty.Register("NoteCreatedDurationText", typeof(string), typeof(InkNote));

        private ImageSource CrumpleImage
        {
            get
            {
                return (ImageSource)GetValue(CrumpleImageProperty);
            }
            set
            {
                SetValue(CrumpleImageProperty, value);
                // The change event is raised only through this CLR setter. The tick handler,
                // Crumple and CrumpleImagePath all assign through it, so each of them notifies
                // listeners.
                OnCrumpleImageChanged("CrumpleImage");
            }
        }
        public static readonly DependencyProperty CrumpleImageProperty = DependencyProperty.Register("CrumpleImage", typeof(ImageSource), typeof(InkNote));

        public bool IsCrumpled
        {
            get
            {
                return (bool)GetValue(IsCrumpledProperty);
            }
            set
            {
                SetValue(IsCrumpledProperty, value);
            }
        }
        public static readonly DependencyProperty IsCrumpledProperty = DependencyProperty.Register("IsCrumpled", typeof(bool), typeof(InkNote));

        public bool IsTrashed
        {
            get
            {
                return (bool)GetValue(IsTrashedProperty);
            }
            set
            {
                SetValue(IsTrashedProperty, value);
            }
        }
        public static readonly DependencyProperty IsTrashedProperty = DependencyProperty.Register("IsTrashed", typeof(bool), typeof(InkNote));

        /// <summary>
        /// Once the setter has run, this holds a lowercase file-name pattern with a {0} slot before
        /// each dot, not the path that was assigned.
        /// </summary>
        private string _CrumpleImagePath;
        public string CrumpleImagePath
        {
            get
            {
                return _CrumpleImagePath;
            }
            set
            {
                if (value != null)
                {
                    // Keeps only the text after the last slash; with no slash, LastIndexOf gives
                    // -1 and the whole string is kept. The first frame is loaded from that name
                    // before the name is rewritten. For example, a/Crumple.png loads Crumple.png
                    // and then stores crumple{0}.png, which Crumple fills with an empty string and
                    // the timer with 01 to 10. Every dot in the name gets a slot, and a null value
                    // leaves the previous pattern in place.
                    _CrumpleImagePath = value.Substring(value.LastIndexOf("/") + 1);
                    CrumpleImage = AssignResourceImage(_CrumpleImagePath);
                    _CrumpleImagePath = _CrumpleImagePath.ToLower().Replace(".", "{0}.");
                }
            }
        }

        public string AuthorName
        {
            get
            {
                return (string)GetValue(AuthorNameProperty);
            }
            set
            {
                SetValue(AuthorNameProperty, value);
            }
        }
        public static readonly DependencyProperty AuthorNameProperty = DependencyProperty.Register("AuthorName", typeof(string), typeof(InkNote));

        public Stretch ImageStretch
        {
            get
            {
                return (Stretch)GetValue(ImageStretchProperty);
            }
            set
            {
                SetValue(ImageStretchProperty, value);
            }
        }
        /// <summary>
        /// The default UniformToFill matches what the BGImage setter picks for images that are at
        /// least 500 in both dimensions.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(InkNote), new PropertyMetadata(Stretch.UniformToFill));

        public bool IsSmartLetExists
        {
            get
            {
                return (bool)GetValue(IsSmartLetExistsProperty);
            }
            set
            {
                SetValue(IsSmartLetExistsProperty, value);
            }
        }
        public static readonly DependencyProperty IsSmartLetExistsProperty = DependencyProperty.Register("IsSmartLetExists", typeof(bool), typeof(InkNote));

        #endregion


        /// <summary>
        /// Raised by OnCrumpleImageChanged, with the property name CrumpleImage, each time the
        /// crumple frame changes through its CLR setter.
        /// </summary>
        public event PropertyChangedEventHandler CrumpleImageChanged;
        public InkNote()
        {
            InitializeComponent();
            _objNote = new NoteObject();
            this.NoteText = "";
            this.NoteImage = null;
            this.NoteType = NoteObject.NoteType.LoadedOnCorkBoard;
            // Strokes is set to null here rather than left at the shared metadata default
            // collection.
            this.Strokes = null;
            this.AuthorName = CommonDataFunctions.ModifyString(System.Environment.UserName);
            // Assigning the path loads the first crumple frame and turns the stored path into the
            // frame pattern that Crumple needs.
            this.CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
            // LostFocus is a bubbling routed event, so focus leaving any child element also
            // deselects the note, even when focus moves to another child. Only the default and
            // copy constructors subscribe this handler.
            this.LostFocus += InkNote_LostFocus;
        }

        public InkNote(InkNote note)
        {
            InitializeComponent();
            // The new note shares the source's NoteObject and, below, its Strokes, ImageStrokes
            // and DefaultDrawingAttributes instances, so ink added to one note appears in the
            // other.
            _objNote = note.Note;
            this.NoteText = note.NoteText;
            // The FontType setter reads NoteType, which at this point still holds its unset
            // default, because NoteType is copied on a later line.
            this.FontType = note.FontType;
            this.NoteImage = note.NoteImage;
            this.NoteType = note.NoteType;
            this.Strokes = note.Strokes;
            this.ImageStrokes = note.ImageStrokes;
            // Guarded because the BGImage setter reads the value's Width and Height. When the
            // source has no background, the new note keeps a null background and its user-name
            // flags are left as they are.
            if (note.BGImage != null) this.BGImage = note.BGImage;
            this.DefaultDrawingAttributes = note.DefaultDrawingAttributes;
            this.EditingMode = note.EditingMode;
            this.AudioTimeText = note.AudioTimeText;
            this.AudioTimeHeading = note.AudioTimeHeading;
            this.InkNoteState = note.InkNoteState;
            this.IsTrashed = note.IsTrashed;
            this.NoteCreatedDurationText = note.NoteCreatedDurationText;
            this.NoteTextColor = note.NoteTextColor;
            this.PreviewScreenIndex = note.PreviewScreenIndex;
            this.AuthorName = note.AuthorName;
            this.NoteStrokeImage = note.NoteStrokeImage;
            // Copying the source's CrumpleImagePath instead would feed its already rewritten
            // pattern back through the setter; for example, crumple{0}.png would become
            // crumple{0}{0}.png.
            this.CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
            this.LostFocus += InkNote_LostFocus;
        }

        public InkNote(NoteObject noteObject)
        {
            InitializeComponent();
            // Sets only the reference; the properties below are filled from it one by one. The
            // steps mirror GetInkNoteFromNoteObject, except that this constructor applies no
            // TransformInk, subscribes nothing to LostFocus and leaves the
            // DefaultDrawingAttributes size unchanged.
            this.Note = noteObject;
            this.EditingMode = InkCanvasEditingMode.None;
            this.DefaultDrawingAttributes.Width = this.DefaultDrawingAttributes.Width;
            this.DefaultDrawingAttributes.Height = this.DefaultDrawingAttributes.Height;
            this.Strokes = Note.StrokeCollections;
            this.NoteText = Note.NoteText;
            // NoteType is set before FontType so that the font-width table matches this note's
            // type.
            this.NoteType = Note.NoteState;
            this.FontType = CommonControls.Common.GetFontResource(Note.NoteFont);
            // BGImage goes through its CLR setter, which reads the image's Width and Height to
            // pick the stretch mode and hides the user-name flags.
            this.BGImage = CommonDataFunctions.GetImageSource(Note.NoteBGColor);
            this.ImageStrokes = Note.ImageStrokes;
            this.IsTrashed = Note.IsTrashed;
            this.CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
            // ColorConverter returns an object that is cast to Color. A string it cannot parse
            // throws out of this constructor, because there is no catch around it.
            this.NoteTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(noteObject.NoteTextColor));
            // A missing author falls back to the process's user name as is, whereas the default
            // constructor passes that name through ModifyString.
            this.AuthorName = (Note.AuthorName == null) ? System.Environment.UserName : Note.AuthorName;
            // An image is loaded only when ImageFileName is non-null and not whitespace-only.
            if (Note.ImageFileName != null)
            {
                if (Note.ImageFileName.Trim() != string.Empty)
                {
                    this.NoteImage = CommonDataFunctions.GetNoteImageSource(Note.ImageFileName);
                }
            }
            if (this.NoteType == NoteObject.NoteType.Preview)
            {
                this.AudioTimeHeading = this.FindResource("Note_AudioTimeHeading").ToString();
                TimeSpan audioduration = this.Note.AudioDuration;
                // TimeSpan.ToString gives hh:mm:ss, followed by fractional seconds when there are
                // any, so the first eight characters are the clock part. For example, 65.5 seconds
                // becomes 00:01:05.5000000 and then 00:01:05. Only Preview notes get the audio
                // heading and time.
                this.AudioTimeText = audioduration.ToString().Substring(0, 8);
            }
            this.NoteCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(Note);
            this.NoteStrokeImage = Note.ImageFromStroke;
            this.IsSmartLetExists = Note.IsSmartLetExists;
        }

        private void InkNote_LostFocus(object sender, RoutedEventArgs e)
        {
            this.IsSelected = false;
        }

        #region "Crumple Methods"
        /// <summary>
        ///  This tiny method handles the switching of the image source from one crumple image to another and also
        ///  stops the timer when all the images are orderly displayed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Crumpletimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Counts 1 to 10 fill the {0} slot with two digits: 01 to 09 are padded and 10 is
                // used as is, so with crumple{0}.png the frames are crumple01.png to
                // crumple10.png. The eleventh tick stops the timer and raises CrumpleComplete
                // once. If the frame line throws, the exception is logged and the count is not
                // advanced, so the next tick retries the same frame.
                if (_intCrumplecount < 11)
                {
                    CrumpleImage = AssignResourceImage(string.Format(CrumpleImagePath, (_intCrumplecount < 10) ? string.Format("0{0}", _intCrumplecount) : _intCrumplecount.ToString()));
                    _intCrumplecount ++;
                }
                else
                {
                    Crumpletimer.Stop();
                    if (CrumpleComplete != null)
                    {
                        CrumpleComplete(this);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Created by Crumple and stopped by the tick handler once all ten numbered frames have
        /// been shown.
        /// </summary>
        DispatcherTimer Crumpletimer;

        /// <summary>
        /// Signature of CrumpleComplete; sender is the InkNote whose animation finished.
        /// </summary>
        public delegate void crumpleComplete(object sender);

        public event crumpleComplete CrumpleComplete;
        #endregion
        #region "Methods"

        /// <summary>
        /// This method handles all the publicized bindings.
        /// </summary>
        public void SetBinding()
        {
            try
            {
                InkCanvas imageInkCanvas, transideInkCanvas, inkCanvasLower;
                // Looks up the three template canvases by name. If the template is not applied or
                // a canvas is missing, the resulting exception is logged rather than thrown to the
                // caller.
                transideInkCanvas = (InkCanvas)this.Template.FindName("inkCanvas", this);
                imageInkCanvas = (InkCanvas)this.Template.FindName("imageInkCanvas", this);
                inkCanvasLower = (InkCanvas)this.Template.FindName("inkCanvasLower", this);

                Binding bindDrawingAttribute = new Binding();
                // The binding has a Source and no Path, so its value is the DrawingAttributes
                // object itself as it stands at this call. All three canvases then share that one
                // instance, and later replacing DefaultDrawingAttributes does not reach them until
                // SetBinding is called again.
                bindDrawingAttribute.Source = DefaultDrawingAttributes;

                //In this example, we are not changing the drawing at runtime. Binding it
                //doesn't hurt anything but it can also be set up as read-only.
                transideInkCanvas.SetBinding(InkCanvas.DefaultDrawingAttributesProperty, bindDrawingAttribute);
                imageInkCanvas.SetBinding(InkCanvas.DefaultDrawingAttributesProperty, bindDrawingAttribute);
                inkCanvasLower.SetBinding(InkCanvas.DefaultDrawingAttributesProperty, bindDrawingAttribute);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// This method handles the clearing of the bindings
        /// </summary>
        public void Clear()
        {
            try
            {
                InkCanvas imageInkCanvas, transideInkCanvas, inkCanvasLower;
                transideInkCanvas = (InkCanvas)this.Template.FindName("inkCanvas", this);
                imageInkCanvas = (InkCanvas)this.Template.FindName("imageInkCanvas", this);
                inkCanvasLower = (InkCanvas)this.Template.FindName("inkCanvasLower", this);
                
                // When the main canvas is found, the DrawingAttributes binding is cleared first,
                // and then every binding on each canvas, including any set in the template.
                if (transideInkCanvas != null)
                {
                    BindingOperations.ClearBinding(transideInkCanvas, InkCanvas.DefaultDrawingAttributesProperty);
                    BindingOperations.ClearBinding(imageInkCanvas, InkCanvas.DefaultDrawingAttributesProperty);
                    BindingOperations.ClearBinding(inkCanvasLower, InkCanvas.DefaultDrawingAttributesProperty);
                    BindingOperations.ClearAllBindings(transideInkCanvas);
                    BindingOperations.ClearAllBindings(imageInkCanvas);
                    BindingOperations.ClearAllBindings(inkCanvasLower);
                }
                // Runs whether or not the canvases were found, and removes every binding set on
                // the control's own dependency properties.
                BindingOperations.ClearAllBindings(this);

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing releases no resources; it only requests a fresh render with
                // InvalidateVisual. The public Dispose also tells the runtime, through
                // GC.SuppressFinalize, not to run a finalizer for this object.
                this.InvalidateVisual();
            }
        }

        public void GetInkNoteFromNoteObject(NoteObject noteObject)
        {
            try
            {
                // Refreshes an existing control from a NoteObject in mostly the same steps as the
                // NoteObject constructor. Everything runs inside a try, so a failure part-way is
                // logged and leaves the properties that were already set.
                this.Note = noteObject;
                this.EditingMode = InkCanvasEditingMode.None;
                // Unless this note has its own DrawingAttributes, this writes to the metadata
                // default object shared by every InkNote that has not assigned one.
                this.DefaultDrawingAttributes.Width = 10;
                this.DefaultDrawingAttributes.Height = 10;
                this.Strokes = Note.StrokeCollections;
                this.NoteText = Note.NoteText;
                // The FontType setter reads NoteType as it was before the assignment on the next
                // line, so the width table follows the control's previous type.
                this.FontType = CommonControls.Common.GetFontResource(Note.NoteFont);
                this.NoteType = Note.NoteState;
                this.BGImage = CommonDataFunctions.GetImageSource(Note.NoteBGColor);
                // Applies the stored scale through the two-argument overload, which adds a random
                // tilt of up to 4 degrees either way; a zero scale becomes 0.28.
                this.TransformInk(Note.ScaleX, Note.ScaleY);
                this.ImageStrokes = Note.ImageStrokes;
                this.IsTrashed = Note.IsTrashed;
                this.CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
                this.NoteTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(noteObject.NoteTextColor));
                this.AuthorName = (Note.AuthorName == null) ? System.Environment.UserName : Note.AuthorName;
                if (Note.ImageFileName != null)
                {
                    if (Note.ImageFileName.Trim() != string.Empty)
                    {
                        this.NoteImage = CommonDataFunctions.GetNoteImageSource(Note.ImageFileName);
                    }
                }
                if (this.NoteType == NoteObject.NoteType.Preview)
                {
                    this.AudioTimeHeading = this.FindResource("Note_AudioTimeHeading").ToString();
                    TimeSpan audioduration = this.Note.AudioDuration;
                    this.AudioTimeText = audioduration.ToString().Substring(0, 8);
                }
                this.NoteCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(Note);
                this.NoteStrokeImage = Note.ImageFromStroke;
                this.IsSmartLetExists = Note.IsSmartLetExists;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        public ImageSource GetStrokeImage()
        {
            return CommonControls.Common.GetBitMapFromVisual(this);
        }

        /// <summary>
        /// This method transforms the ink accordingly with the given effects.
        /// /// </summary>
        /// <param name="Note"></param>
        public void TransformInk(ref InkNote Note)
        {
            try
            {
                // A zero scale on the passed note's NoteObject is replaced by 0.28 and written
                // back into that object. The transform itself goes onto this control, not onto the
                // passed note.
                if (Note.Note.ScaleX==0) Note.Note.ScaleX = .28;
                if (Note.Note.ScaleY==0) Note.Note.ScaleY = .28;
                // The group applies its children in order: a zero translation, the scale, then a
                // zero rotation, so only the scale changes how the note is drawn. For example,
                // 0.28 on both axes draws a 400-wide note about 112 units wide.
                TransformGroup tg = new TransformGroup();
                TranslateTransform TranX = new TranslateTransform();
                TranX.X = 0;
                TranX.Y = 0;
                tg.Children.Add(TranX);

                ScaleTransform ScaleT = new ScaleTransform();
                ScaleT.ScaleX = Note.Note.ScaleX;
                ScaleT.ScaleY = Note.Note.ScaleY;
                tg.Children.Add(ScaleT);

                RotateTransform RotT = new RotateTransform();
                RotT.Angle = 0;
                tg.Children.Add(RotT);
                this.RenderTransform = tg;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public void TransformInk(double angle, double XScale, double YScale)
        {
            try
            {
                // Zero scales fall back to 0.28 locally, without touching the NoteObject. The
                // angle is in degrees and is applied after the scale.
                if (XScale==0) XScale = 0.28;
                if (YScale==0) YScale = 0.28;
                TransformGroup tg = new TransformGroup();
                TranslateTransform TranX = new TranslateTransform();
                TranX.X = 0;
                TranX.Y = 0;
                tg.Children.Add(TranX);

                ScaleTransform ScaleT = new ScaleTransform();
                ScaleT.ScaleX = XScale;
                ScaleT.ScaleY = YScale;
                tg.Children.Add(ScaleT);

                RotateTransform RotT = new RotateTransform();
                RotT.Angle = angle;
                tg.Children.Add(RotT);

                this.RenderTransform = tg;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public void TransformInk(double XScale, double YScale)
        {
            try
            {
                if (XScale==0) XScale = 0.28;
                if (YScale==0) YScale = 0.28;
                TransformGroup tg = new TransformGroup();
                TranslateTransform TranX = new TranslateTransform();
                TranX.X = 0;
                TranX.Y = 0;
                tg.Children.Add(TranX);

                ScaleTransform ScaleT = new ScaleTransform();
                ScaleT.ScaleX = XScale;
                ScaleT.ScaleY = YScale;
                tg.Children.Add(ScaleT);

                RotateTransform RotT = new RotateTransform();
                Random rnd = new Random();
                int iMultiplier;
                // Next(2) yields 0 or 1 and picks the sign, and Next(5) yields 0 to 4, so the tilt
                // is a whole number of degrees from -4 to 4. For example, sign -1 with 3 gives -3
                // degrees, and 0 can come from either sign.
                if (rnd.Next(2)==1)
                {
                    iMultiplier = 1;
                }
                else
                {
                    iMultiplier = -1;
                }
                RotT.Angle = Convert.ToDouble(iMultiplier * rnd.Next(5));
                tg.Children.Add(RotT);

                this.RenderTransform = tg;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void OnCrumpleImageChanged(string propName)
        {
            try
            {
                // Exceptions thrown by handlers are logged here and not passed back to the
                // CrumpleImage setter.
                if (CrumpleImageChanged != null)
                {
                    CrumpleImageChanged(this, new PropertyChangedEventArgs(propName));
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// This method starts the crumple effect on the sticky notes also.
        /// </summary>
        public void Crumple()
        {
            try
            {
                // Shows the unnumbered base image first by emptying the {0} slot; for example,
                // crumple{0}.png becomes crumple.png.
                CrumpleImage = AssignResourceImage(CrumpleImagePath.Replace("{0}",""));
                Crumpletimer = new DispatcherTimer();
                // Ticks every 80 ms. Ten numbered frames plus one stopping tick put
                // CrumpleComplete about 880 ms after this call.
                Crumpletimer.Interval = new TimeSpan(0, 0, 0, 0, 80);
                Crumpletimer.Start();
                // A DispatcherTimer raises Tick on the dispatcher of the thread that created it,
                // so no tick can run before this method returns. Subscribing after Start, and
                // resetting the counter below, both take effect before the first frame.
                Crumpletimer.Tick += new EventHandler(Crumpletimer_Tick);
                // IsCrumpled becomes true when the animation starts, not when it ends; code that
                // needs the end waits for CrumpleComplete.
                this.IsCrumpled = true;
                _intCrumplecount = 1;
                
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// This private method helps to assign an embedded resource image from the given relative path into the image control
        /// and then passes the value to the applicable crumple image property.
        /// </summary>
        /// <param name="relPath"></param>
        /// <returns></returns>
        private ImageSource AssignResourceImage(string relPath)
        {
            try
            {
                // Builds an application pack URI under the Images folder; for example,
                // crumple05.png maps to Images/crumple05.png in the application's resources. Any
                // exception while building the image is logged and null is returned, which leaves
                // the crumple image empty.
                ImageSource imgSource = new BitmapImage(new Uri("pack://application:,,/Images/" + relPath));
                return imgSource;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }
        #endregion
    }
}
