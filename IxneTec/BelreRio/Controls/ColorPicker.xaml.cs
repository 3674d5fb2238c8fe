/*
 * Shows a fading popup where the user presses and drags over a palette bitmap to pick a color,
 * then confirms or cancels through two events. Pointer events clamp the position to the bitmap,
 * move the handle there and read that pixel into NewColor. Show instead resets Color, OldColor and
 * NewColor from the pen color string and searches the bitmap on a coarse grid to place the handle
 * near that color. Done copies NewColor into Color before fading out and raising its event, and
 * the hide animation's completion sets the control Hidden. Two small converters map a bool to a
 * Visibility and a Color to a brush.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using BelreRio.Classes;
using BelreRio.CommonControls;
using LorvoVan.Common;

using System.Resources;


namespace BelreRio.Controls
{
    /// <summary>
    /// Popup that lets the user pick a color from a palette image
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        #region Constructor
        /// <summary>
        /// Grid step in pixels for findColor's search: on a 70x70 image, x and y each take 0, 7, …,
        /// 63, so 10 x 10 = 100 pixels are tested instead of 4900, and the handle can land up to 6
        /// pixels from the closest match.
        /// </summary>
        private const int sampleResolution = 7;
        private ColorPickerMode _mode;
        private BitmapImage bmi;
        /// <summary>
        /// True from a press that starts on the palette image until the next mouse up, or until a
        /// leave that ends outside the image; moves update the color only while it is set.
        /// </summary>
        private bool _mouseDown = false;

        /// <summary>
        /// Both fades last 150 ms; only the hider has a Completed handler, which sets the control
        /// Hidden once opacity reaches 0.
        /// </summary>
        DoubleAnimation _shower = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(150)));
        DoubleAnimation _hider = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(150)));

        /// <summary>
        /// Done handlers receive the title box text, which is empty or ignored outside Event mode.
        /// </summary>
        public delegate void ColorPickerDoneClicked(string strTitle);
        public event ColorPickerDoneClicked ColorPickerDone_Clicked;

        public delegate void ColorPickerCancelClicked();
        public event ColorPickerCancelClicked ColorPickerCancel_Clicked;

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorPicker));
        public static readonly DependencyProperty NewColorProperty = DependencyProperty.Register("NewColor", typeof(Color), typeof(ColorPicker));
        public static readonly DependencyProperty OldColorProperty = DependencyProperty.Register("OldColor", typeof(Color), typeof(ColorPicker), new PropertyMetadata(Colors.Black));
        public static readonly DependencyProperty PopupTitleProperty = DependencyProperty.Register("PopupTitle", typeof(string), typeof(ColorPicker), new PropertyMetadata("Create Event type"));
        public static readonly DependencyProperty HasCurrentColorProperty = DependencyProperty.Register("HasCurrentColor", typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

        /// <summary>
        /// Constructor
        /// </summary>
        public ColorPicker()
        {

            InitializeComponent();
            // Subscribed before the first BeginAnimation below, so the control starts fading to 0
            // and ends Hidden even before Show is ever called.
            _hider.Completed += new EventHandler(_hider_Completed);
            //Initialize this ColorPicker
            this.MouseDown += new MouseButtonEventHandler(ColorPicker_MouseDown);
            this.MouseMove += new MouseEventHandler(ColorPicker_MouseMove);
            this.MouseUp += new MouseButtonEventHandler(ColorPicker_MouseUp);
            this.MouseLeave += new MouseEventHandler(ColorPicker_MouseLeave);
            //Get image to use as palette
            bmi = new BitmapImage(new Uri(@"pack://application:,,,/Images/pickerpalette.png"));
            // The image element takes the bitmap's Width and Height so positions read relative to
            // it can be clamped with the same bounds in updateColor and passed straight to
            // getColor.
            PaletteImageElement.Source = bmi;
            PaletteImageElement.SetValue(FrameworkElement.WidthProperty, bmi.Width);
            PaletteImageElement.SetValue(FrameworkElement.HeightProperty, bmi.Height);


            txtTitle.GotFocus += new RoutedEventHandler(txtTitle_GotFocus);
            this.BeginAnimation(UIElement.OpacityProperty, _hider);

        }

        /// <summary>
        /// Event mode shows the title box and selects its text; other modes hide it and take the
        /// title from the CP_PopupTitleChoose resource, and if FindResource throws, the catch logs
        /// it and the picker is not made visible.
        /// </summary>
        public void Show(ColorPickerMode OpenMode)
        {
            try
            {
                CancelButton.Focusable = true;
                if (OpenMode == ColorPickerMode.Event)
                {
                    txtTitle.Visibility = Visibility.Visible;
                    PopupTitle = "Create Event Type";
                    txtTitle.SelectAll();

                }
                else
                {
                    txtTitle.Visibility = Visibility.Hidden;
                    PopupTitle = (string)FindResource("CP_PopupTitleChoose"); 
                }


                Mode = OpenMode;
                if (NewColor != Color)
                {
                    NewColor = Color;
                    findColor(NewColor);
                }
                // All three colors are reset from the pen color string, so the picker always opens
                // on the current pen color whatever was picked before; a string the converter
                // can't parse throws, is logged, and skips the showing below.
                Color = OldColor = NewColor = ((Color)(ColorConverter.ConvertFromString(UserClass._PenColor)));
                // findColor compares each sample against the NewColor property, not its argument,
                // so NewColor must already be set here.
                findColor(NewColor);
                this.Visibility = Visibility.Visible;
                this.BeginAnimation(UIElement.OpacityProperty, _shower);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Only starts the fade; the control becomes Hidden 150 ms later in _hider_Completed, and
        /// Color is left unchanged.
        /// </summary>
        public void Close()
        {
            try
            {
                this.BeginAnimation(UIElement.OpacityProperty, _hider);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public ColorPickerMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public Color NewColor
        {
            get { return (Color)GetValue(NewColorProperty); }
            set { SetValue(NewColorProperty, value); }
        }

        public Color OldColor
        {
            get { return (Color)GetValue(OldColorProperty); }
            set { SetValue(OldColorProperty, value); }
        }

        public string PopupTitle
        {
            get { return (string)GetValue(PopupTitleProperty); }
            set { SetValue(PopupTitleProperty, value); }
        }

        public bool HasCurrentColor
        {
            get { return (bool)GetValue(HasCurrentColorProperty); }
            set { SetValue(HasCurrentColorProperty, value); }
        }

        public enum ColorPickerMode
        {
            Event,
            Note,
        }
        #endregion


        #region HanldeMOuseEvents

        private void txtTitle_GotFocus(object sender, RoutedEventArgs e)
        {
            txtTitle.SelectAll();
        }

        /// <summary>
        /// Hiding after the fade keeps the transparent control from taking mouse input.
        /// </summary>
        void _hider_Completed(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Computes a color based on touch point position
        /// </summary>
        /// <param name="p">Position of touch on ColorPicker</param>
        private void updateColor(Point p)
        {
            try
            {
                // Clamps into the bitmap. On a 100-wide image, X = -5 becomes 0, X = 100 or more
                // becomes 99, and X = 42.7 truncates to 42, so dragging past an edge keeps the
                // handle on the rim.
                int x = (int)(p.X < 0 ? 0 : p.X >= bmi.Width ? bmi.Width - 1 : p.X);
                int y = (int)(p.Y < 0 ? 0 : p.Y >= bmi.Height ? bmi.Height - 1 : p.Y);

                moveHandle(x, y);
                SetValue(NewColorProperty, getColor(x, y));
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion


        /// <summary>
        /// Extracts the color from the image at the given point
        /// </summary>
        /// <param name="x">X Coordinate of point</param>
        /// <param name="y">Y Coordinate of point</param>
        /// <returns>The color of the point</returns>
        private Color getColor(int x, int y)
        {
            // Opaque white is returned if cropping or copying fails, for example for coordinates
            // outside the bitmap.
            Color c = new Color();
            c = Color.FromArgb(255, 255, 255, 255);
            try
            {
                // Crops a 1x1 region and copies its 4 bytes with stride 4; they are read in blue,
                // green, red order, matching a 32-bit BGRA layout, and the pixel's own alpha byte
                // is ignored.
                CroppedBitmap cb = new CroppedBitmap(bmi, new Int32Rect(x, y, 1, 1));
                byte[] b = new byte[4];

                cb.CopyPixels(b, 4, 0);
                c.A = 255;
                c.R = b[2];
                c.G = b[1];
                c.B = b[0];
                return c;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return c;
            }
        }

        /// <summary>
        /// Computes the difference in color between given point and NewColor
        /// </summary>
        /// <param name="x">X Coordinate of point</param>
        /// <param name="y">Y Coordinate of point</param>
        /// <returns>Difference in color.  The smaller value, the less difference.</returns>
        private double getColorOffset(int x, int y)
        {
            Color c = getColor(x, y);
            // Sum of absolute channel differences, from 0 to 765 with alpha ignored; a pixel
            // (10,200,30) against NewColor (0,210,30) gives 10 + 10 + 0 = 20.
            double diff = Math.Abs(c.R - NewColor.R) + Math.Abs(c.G - NewColor.G) + Math.Abs(c.B - NewColor.B);
            return diff;
        }

        /// <summary>
        /// Attempts to find a matching color in the palette image and move a handle to it.
        /// </summary>
        /// <param name="c">Color match</param>
        private void findColor(Color c)
        {
            int xSave = 0;
            int ySave = 0;
            double diff;
            // Starts above the largest possible offset of 765, so the first sample always wins at
            // first; with no samples, the handle goes to (0,0).
            double diffSave = 768;
            try
            {
                for (int x = 0; x < bmi.Width; x += sampleResolution)
                {
                    for (int y = 0; y < bmi.Height; y += sampleResolution)
                    {
                        diff = getColorOffset(x, y);
                        // The strict comparison keeps the earliest of equal matches, and the scan
                        // runs column by column, so ties go to the lowest x, then the lowest y.
                        if (diff < diffSave)
                        {
                            diffSave = diff;
                            xSave = x;
                            ySave = y;
                        }
                    }
                }
                moveHandle(xSave, ySave);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Moves handle center to given point
        /// </summary>
        /// <param name="x">X position to center</param>
        /// <param name="y">Y position to center</param>
        private void moveHandle(int x, int y)
        {
            try
            {
                // Centers the handle by half its rendered size; before its first layout,
                // ActualWidth and ActualHeight are 0, so its top-left corner sits on the point
                // instead.
                DragThing.SetValue(Canvas.LeftProperty, x - DragThing.ActualWidth * 0.5);
                DragThing.SetValue(Canvas.TopProperty, y - DragThing.ActualHeight * 0.5);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void ColorPicker_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Point p = Mouse.GetPosition(PaletteImageElement);

                // A leave while the pointer is still within the image's rendered bounds keeps the
                // drag active; only a position outside them ends it.
                if (!(p.X < 0) && !(p.X > PaletteImageElement.RenderSize.Width) && !(p.Y < 0) && !(p.Y > PaletteImageElement.RenderSize.Height))
                {
                }
                else
                {
                    _mouseDown = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void ColorPicker_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseDown)
            {
                updateColor(e.GetPosition(PaletteImageElement));
            }
        }

        private void ColorPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only presses directly on the image start a drag; presses on other elements, such
                // as the handle, have another OriginalSource and are ignored here.
                if (e.OriginalSource == PaletteImageElement)
                {
                    updateColor(e.GetPosition(PaletteImageElement));
                    _mouseDown = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void ColorPicker_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = false;
        }

        /// <summary>
        /// Closes the picker and fires the ColorPickerCancel_Clicked event
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        private void HandleCancel(object sender, RoutedEventArgs e)
        {
            try
            {
                Cancel();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #region Cancel

        /// <summary>
        /// Fades out without touching Color, so an unconfirmed pick stays only in NewColor; the
        /// cancel event is raised after the fade starts.
        /// </summary>
        public void Cancel()
        {
            Close();
            if (ColorPickerCancel_Clicked != null)
            {
                ColorPickerCancel_Clicked();
            }
        }
        #endregion


        /// <summary>
        /// Sets the color and fires the ColorPickerDone_Clicked event
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event arguments</param>
        private void HandleDone(object sender, RoutedEventArgs e)
        {
            try
            {
                // Event mode needs a title; an empty box reports an error through HandleError and
                // leaves the picker open, but text of only spaces passes.
                if (Mode == ColorPickerMode.Event && txtTitle.Text == string.Empty)
                {
                    Exception ex = new Exception("Please Enter Event Type");
                    BelreRio.CommonControls.Common.HandleError(ex, this);
                }
                else
                {
                    // Color is committed before Close and the event, so Done handlers read the
                    // confirmed color.
                    Color = NewColor;
                    Close();

                    if (ColorPickerDone_Clicked != null)
                    {
                        ColorPickerDone_Clicked(txtTitle.Text);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Exceptions here, including those thrown by Done handlers, are both shown through
                // HandleError and logged.
                Common.HandleError(ex, this);
                ExceptionLogger.AppendToLog(ex);
            }
        }
    }

    /// <summary>
    /// One-way only: ConvertBack returns null, and a non-bool value makes the cast throw.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class HasCurrentColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// A new brush is built on each conversion; ConvertBack returns null, so bindings through it
    /// must be one-way.
    /// </summary>
    public class ColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new SolidColorBrush((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
