/*
 * A WPF templated control for one to-do entry that keeps its ink strokes, text, font, colour and
 * completion state in dependency properties so its control template can bind to them. The chosen
 * font drives FontBreadth and LineSize through UpdateFontMetrics, which runs from the constructor,
 * the FontType setter and the property-changed callback. When loaded, the item snaps its height to
 * 62, 124 or 186 and hooks the template's "chkStatus" checkbox so that clicks write
 * CompletionStatus. BindStrokes pushes the template InkCanvas strokes back to their binding
 * source, and TransformInk scales the whole item and tilts it at random.
 */
namespace BelreRio.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Ink;
    using System.Windows.Media;
    using BelreRio.CommonControls;
    using BelreRio.DAL.Common;
    using BelreRio.Objects;

    /// <summary>
    /// Represents a single item of a to-do list.
    /// </summary>
    public class ToDoListItem : Control
    {
        /// <summary>
        /// private variables
        /// </summary>
        private bool _boolPendingStatus;

        private ToDoItemObject _objToDoItem;

        /// <summary>
        /// Plain field rather than a dependency property, so ItemID cannot be bound, styled or
        /// animated.
        /// </summary>
        private int _intItemID;

        /// <summary>
        /// GUI Elements
        /// </summary>
        private CheckBox chkStatus;

        #region Dependency Properties
        /// <summary>
        /// Each field below is assigned in the static constructor, and the name passed to Register
        /// matches its CLR wrapper, which XAML bindings rely on.
        /// </summary>
        public static readonly DependencyProperty ItemStrokesProperty;

        public static readonly DependencyProperty ItemTextProperty;

        public static readonly DependencyProperty FontTypeProperty;

        public static readonly DependencyProperty EditingModeProperty;

        public static readonly DependencyProperty DefaultDrawingAttributesProperty;

        public static readonly DependencyProperty CompletionStatusProperty;

        public static readonly DependencyProperty FontBreadthProperty;

        public static readonly DependencyProperty LineSizeProperty;

        public static readonly DependencyProperty FontColorProperty;

        public static readonly DependencyProperty IsSelectedProperty;

        public static readonly DependencyProperty IsInEditModeProperty;

        public static readonly DependencyProperty ItemHeightProperty;
        #endregion

        #region Constructor
        static ToDoListItem()
        {
            ItemStrokesProperty = DependencyProperty.Register("ItemStrokes", typeof(System.Windows.Ink.StrokeCollection), typeof(ToDoListItem));
            ItemTextProperty = DependencyProperty.Register("ItemText", typeof(string), typeof(ToDoListItem));
            // The Arial resource is the default for every item that sets no font, and
            // OnFontTypeChanged recomputes the metrics when the value changes.
            FontTypeProperty = DependencyProperty.Register("FontType", typeof(System.Windows.Media.FontFamily), typeof(ToDoListItem),
                        new PropertyMetadata(Common.GetFontResource("Arial"), OnFontTypeChanged));
            EditingModeProperty = DependencyProperty.Register("EditingMode", typeof(System.Windows.Controls.InkCanvasEditingMode), typeof(ToDoListItem));
            // A reference-type default in metadata is one instance shared by every item that has
            // not set its own, so changing its members affects all of those items.
            DefaultDrawingAttributesProperty = DependencyProperty.Register("DefaultDrawingAttributes", typeof(System.Windows.Ink.DrawingAttributes), typeof(ToDoListItem),
                                    new PropertyMetadata(new System.Windows.Ink.DrawingAttributes()));
            CompletionStatusProperty = DependencyProperty.Register("CompletionStatus", typeof(bool), typeof(ToDoListItem));
            FontBreadthProperty = DependencyProperty.Register("FontBreadth", typeof(double), typeof(ToDoListItem));
            LineSizeProperty = DependencyProperty.Register("LineSize", typeof(double), typeof(ToDoListItem));
            FontColorProperty = DependencyProperty.Register("FontColor", typeof(Brush), typeof(ToDoListItem));
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ToDoListItem));
            IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(ToDoListItem));
            ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(ToDoListItem));

            // Makes WPF look up a style keyed by this type; without it the base Control style
            // applies, and the "inkCanvas" and "chkStatus" parts would not exist.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToDoListItem), new FrameworkPropertyMetadata(typeof(ToDoListItem)));
        }

        public ToDoListItem()
        {
            _objToDoItem = new ToDoItemObject();
            // The change callback does not fire for a default value, so the metrics for Arial are
            // computed here.
            this.UpdateFontMetrics();
            // Template parts can only be found after the template is applied, so the checkbox is
            // looked up on Loaded.
            Loaded += new RoutedEventHandler(ToDoListItem_Loaded);
        }

        private static void OnFontTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToDoListItem)d).UpdateFontMetrics();
        }

        private void UpdateFontMetrics()
        {
            // FontBreadth and LineSize are both derived from the font's Source name, so two
            // families with the same name give the same metrics.
            this.FontBreadth = CommonDataFunctions.GetFontSizeFromName(this.FontType.Source);
            this.LineSize = CommonDataFunctions.GetLineHeightForTextBox(this.FontType.Source.ToString());
        }

        /// <summary>
        /// Copies ID, status, object, strokes, text, font, colour and height; EditingMode,
        /// DrawingAttributes, IsSelected and IsInEditMode keep their defaults, and the
        /// StrokeCollection reference is shared with the source item.
        /// </summary>
        public ToDoListItem(ToDoListItem ListItem)
        {
            this.ItemID = ListItem.ItemID;
            this.CompletionStatus = ListItem.CompletionStatus;
            this.ListItemObject = ListItem.ListItemObject;
            this.ItemStrokes = ListItem.ItemStrokes;
            this.ItemText = ListItem.ItemText;
            // Going through the setter also fills FontBreadth and LineSize for the copy.
            this.FontType = ListItem.FontType;
            this.FontColor = ListItem.FontColor;
            this.ItemHeight = ListItem.ItemHeight;
            Loaded += new RoutedEventHandler(ToDoListItem_Loaded);
        }

        public ToDoItemObject ListItemObject
        {
            get { return _objToDoItem; }
            set { _objToDoItem = value; }
        }
        #endregion

        #region Dependency Properties Access
        public int ItemID
        {
            get { return this._intItemID; }
            set { this._intItemID = value; }
        }

        public bool CompletionStatus
        {
            get { return (bool)GetValue(CompletionStatusProperty); }
            set { SetValue(CompletionStatusProperty, value); }
        }

        public StrokeCollection ItemStrokes
        {
            get { return (StrokeCollection)GetValue(ItemStrokesProperty); }
            set { SetValue(ItemStrokesProperty, value); }
        }

        public string ItemText
        {
            get { return (string)GetValue(ItemTextProperty); }
            set { SetValue(ItemTextProperty, value); }
        }

        public FontFamily FontType
        {
            get { return (FontFamily)GetValue(FontTypeProperty); }
            // Size and line height are recomputed whenever the value changes, including
            // through bindings and styles.
            set
            {
                SetValue(FontTypeProperty, value);
                // Setting the value it already holds raises no change, as when an item is copied
                // with the default font, so the metrics are computed here too.
                this.UpdateFontMetrics();
            }
        }

        public Brush FontColor
        {
            get { return (Brush)GetValue(FontColorProperty); }
            set { SetValue(FontColorProperty, value); }
        }

        public InkCanvasEditingMode EditingMode
        {
            get { return (InkCanvasEditingMode)GetValue(EditingModeProperty); }
            set { SetValue(EditingModeProperty, value); }
        }

        public DrawingAttributes DefaultDrawingAttributes
        {
            get { return (DrawingAttributes)GetValue(DefaultDrawingAttributesProperty); }
            set { SetValue(DefaultDrawingAttributesProperty, value); }
        }

        public double FontBreadth
        {
            get { return (double)GetValue(FontBreadthProperty); }
            set { SetValue(FontBreadthProperty, value); }
        }

        public double LineSize
        {
            get { return (double)GetValue(LineSizeProperty); }
            set { SetValue(LineSizeProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }
        #endregion

        /// <summary>
        /// Forces the Strokes binding of the template part named "inkCanvas" to write its current
        /// value to its source, which a caller can use before reading ItemStrokes.
        /// </summary>
        public void BindStrokes()
        {
            try
            {
                InkCanvas ic = (InkCanvas)Template.FindName("inkCanvas", this);
                BindingExpression be = ic.GetBindingExpression(InkCanvas.StrokesProperty);
                be.UpdateSource();
            }
            catch (Exception ex)
            {
                // Any failure, such as an unapplied template, a missing part or a missing binding,
                // is logged and not rethrown, so the caller cannot tell whether the update
                // happened.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Snaps the rendered height to one of three bands: up to 62 gives 62, above 62 and up to
        /// 124 gives 124, and anything taller gives 186. For example, 90 gives 124, and 130 or 500
        /// gives 186. Before any layout pass RenderSize is 0, which gives 62.
        /// </summary>
        public void SetItemHeight()
        {
            if (this.RenderSize.Height > 62)
            {
                this.Height = ((this.RenderSize.Height <= 124) ? 124 : 186);
            }
            else
            {
                this.Height = 62;
            }
        }

        /// <summary>
        /// Replaces any existing RenderTransform with a group whose children are applied in order:
        /// a zero translation (no effect), the scale, then a rotation about the top-left corner.
        /// </summary>
        public void TransformInk(double XScale, double YScale)
        {
            // A zero scale would collapse the item to nothing, so zero on either axis becomes
            // 0.28.
            if (XScale == 0)
                XScale = 0.28;
            if (YScale == 0)
                YScale = 0.28;
            TransformGroup transformGroup = new TransformGroup();

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.X = 0;
            translateTransform.Y = 0;
            transformGroup.Children.Add(translateTransform);

            ScaleTransform scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = XScale;
            scaleTransform.ScaleY = YScale;
            transformGroup.Children.Add(scaleTransform);

            RotateTransform rotateTransform = new RotateTransform();
            // A new Random is created on every call, so items transformed in quick succession can
            // get the same angle.
            Random rGen = new Random();
            int intSign;
            if ((rGen.Next(2)) == 1)
            {
                intSign = 1;
            }
            else
            {
                intSign = -1;
            }
            // The sign is +1 or -1 and the magnitude comes from Next(5), which is 0 to 4, so the
            // tilt is a whole number of degrees from -4 to 4. For example, Next(2)=0 and Next(5)=3
            // give -3 degrees.
            rotateTransform.Angle = Convert.ToDouble(intSign * (rGen.Next(5)));
            transformGroup.Children.Add(rotateTransform);
            this.RenderTransform = transformGroup;
        }

        void ToDoListItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the size from the first layout pass that has already run when Loaded fires.
            this.SetItemHeight();
            chkStatus = (CheckBox)Template.FindName("chkStatus", this);
            // Handles Click rather than Checked/Unchecked, so only user clicks update
            // CompletionStatus; setting IsChecked through code does not.
            chkStatus.Click += new RoutedEventHandler(chkStatus_Click);
        }

        void chkStatus_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the cast assumes a two-state checkbox whose value
            // is never null.
            this.CompletionStatus = (bool)chkStatus.IsChecked;
        }
    }
}
