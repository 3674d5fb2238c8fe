/*
 * Drives a templated pen-settings panel for note editing. When the control loads, it finds its
 * parts in the control template by name, adds a color picker and an email control to the main
 * grid, and wires their handlers. Swatch, slider, eraser, text and font input is turned into
 * events (ActivateInk, SetPenSize, SetEraser, SetTextMode, SetFont) for a host to handle, and
 * Done, Cancel, Delete and Print raise events of their own. The host calls LoadSettings for each
 * object being edited to set its color, font, delete state and email recipients. Opening email
 * first checks the stored mail credentials, then either shows the email overlay behind a fader
 * rectangle or raises onEmailControlClicked, with shared flags kept in static fields of Common and
 * UserClass.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Ink;
using BelreRio.Classes;
using BelreRio.Objects;
using BelreRio.DAL.Common;
using BelreRio.CommonControls;
using System.Windows.Shapes;
using LorvoVan.Common;
using System.Globalization;
namespace BelreRio.Controls
{
    public partial class PenSettings : UserControl
    {
        #region Declarations
        /// <summary>
        /// ID of the object passed to LoadSettings; zero marks a new object, which keeps Delete
        /// disabled both there and when the email overlay is hidden again.
        /// </summary>
        int ObjectID;
        /// <summary>
        /// Assigned only in InitializeControls, so LoadEmailSettings, which reads user details
        /// through it, depends on the Loaded handler having run first.
        /// </summary>
        UserClass objUser;
        /// <summary>
        /// Holds the user record last fetched by LoadEmailSettings; its provider fields may be
        /// blanked in memory there before the credential check.
        /// </summary>
        UserObject objUserObj = new UserObject();

        #region Variables
        private CommonDataFunctions objCommon = CommonDataFunctions.Instance;
        #endregion

        /// <summary>
        /// Raised by LoadEmailSettings when the stored mail settings are incomplete, in place of
        /// opening the email overlay.
        /// </summary>
        public delegate void EmailControlClicked();
        public event EmailControlClicked onEmailControlClicked;
        /// <summary>
        /// Raised from btnPrint_Click when the Print button is clicked.
        /// </summary>
        public delegate void printObject();
        public event printObject PrintNote; 


        #region Delegates
        /// <summary>
        /// Raised by btnDelete_Click after focus is restored and the color picker is closed.
        /// </summary>
        public event deleteObject DeleteObject;
        public delegate void deleteObject();
        /// <summary>
        /// Raised by btnDone_Click after Close has already disabled Done and Delete.
        /// </summary>
        public event saveObject SaveObject;
        public delegate void saveObject();
        /// <summary>
        /// Raised by btnCancel_Click, also after Close has run.
        /// </summary>
        public event cancelObject CancelObject;
        public delegate void cancelObject();
        /// <summary>
        /// Carries the ink color plus a flag: true when SelectPenOnColorSelection switches back
        /// into pen mode, false when SetPenColor only changes the color.
        /// </summary>
        public event activateInk ActivateInk;
        public delegate void activateInk(System.Windows.Media.Color clr, bool IfModeChange);
        /// <summary>
        /// Raised with the fixed size 10 in each place it is called here: the eraser button and
        /// slider changes made while the eraser is checked.
        /// </summary>
        public event setEraser SetEraser;
        public delegate void setEraser(double size);
        /// <summary>
        /// Raised by the text radio button's Click handler.
        /// </summary>
        public event setTextMode SetTextMode;
        public delegate void setTextMode();
        /// <summary>
        /// Raised with the slider's exact new value, not the rounded figure shown on the thumb.
        /// </summary>
        public event changePenSize SetPenSize;
        public delegate void changePenSize(double size);
        /// <summary>
        /// Receives the name parsed from the selected combo item; the condensed Futura face is
        /// reported as plain "Futura".
        /// </summary>
        public event setFont SetFont;
        public delegate void setFont(string font);
        #endregion
        #region Properties


        /// <summary>
        /// Setting this also writes Common.IsEmailControlOpen, so code outside the control can see
        /// the overlay state; SetEmailControlVisible keeps both in step.
        /// </summary>
        public bool IsEmailOpen
        {
            get { return _IsEmailOpen; }
            set
            {
                _IsEmailOpen = value;
                Common.IsEmailControlOpen = value;

            }
        }

        /// <summary>
        /// Registered with no metadata, so the bool properties default to false and SaveFileText to
        /// null until a host sets them.
        /// </summary>
        public static readonly DependencyProperty ShowEmailProperty = DependencyProperty.Register("ShowEmail", typeof(bool), typeof(PenSettings));
        public static readonly DependencyProperty DisablePrintProperty = DependencyProperty.Register("DisablePrint", typeof(bool), typeof(PenSettings));
        public static readonly DependencyProperty DisableDoneProperty = DependencyProperty.Register("DisableDone", typeof(bool), typeof(PenSettings));
        public static readonly DependencyProperty SaveFileTextProperty = DependencyProperty.Register("SaveFileText", typeof(string), typeof(PenSettings));

        /// <summary>
        /// When true, SetControls and the closing of the email overlay both leave Done disabled.
        /// </summary>
        public bool DisableDone
        {
            get { return (bool)GetValue(DisableDoneProperty); }
            set { SetValue(DisableDoneProperty, value); }
        }
        /// <summary>
        /// Disables Print if set to true else not.
        /// </summary>
        public bool DisablePrint
        {
            get { return (bool)GetValue(DisablePrintProperty); }
            set { SetValue(DisablePrintProperty, value); }
        }
        public string SaveFileText
        {
            get { return (string)GetValue(SaveFileTextProperty); }
            set { SetValue(SaveFileTextProperty, value); }
        }
        public bool ShowEmail
        {
            get { return (bool)GetValue(ShowEmailProperty); }
            set { SetValue(ShowEmailProperty, value); }
        }

        #endregion
        #region Controls

        #region Private Controls

        /// <summary>
        /// Template parts filled by InitializeControls; they stay null until the Loaded event has
        /// run.
        /// </summary>
        Grid grdPen;
        /// <summary>
        /// Swatches: rbtnInk1 to rbtnInk7 match the preset colors in SetPenColor, and rbtnInk8 is
        /// the custom swatch that takes any other color.
        /// </summary>
        RadioButton rbtnInk1, rbtnInk2, rbtnInk3, rbtnInk4, rbtnInk5, rbtnInk6, rbtnInk7, rbtnInk8,
                    rbtnEraser, rbtnText;
        Grid grdPenColor;
        /// <summary>
        /// Created once by InitializeControls and added to grdMain; the null check there stops a
        /// second copy if Loaded fires again.
        /// </summary>
        public ColorPicker uc_ColorPicker;
        Grid grdMain;
        /// <summary>
        /// Shown while the color picker or the email overlay is open, and hidden again when either
        /// is dismissed.
        /// </summary>
        Rectangle rectFadder;
        Border brdMain;
        /// <summary>
        /// After InitializeControls this refers to the inner slider named sldrEditControl inside
        /// the outer slider's template.
        /// </summary>
        Slider sldrPenSize;
        public Button btnDone;
        Button btnDelete, btnPrint, btnCancel;
        ComboBox comboFont;
        CheckBox chkSaveToMyPhotos;
        public EmailControl uc_Email;
        TextBlock tbEmail, tbCount;
        /// <summary>
        /// Cancelling the picker only hides the fader; the pen color and the checked swatch stay
        /// unchanged.
        /// </summary>
        private void uc_ColorPicker_ColorPickerCancel_Clicked()
        {
            rectFadder.Visibility = Visibility.Hidden;

        }
        private bool _IsEmailOpen = false;
        public bool IsDoneEnabled;
        public bool IsDeleteEnabled;
        /// <summary>
        /// True while the marker pen is the active tool; eraser and text clicks clear it, and
        /// swatch clicks read it to decide whether to switch back to the pen.
        /// </summary>
        public bool IsPenSelected;
        #endregion
        #endregion
        #endregion
        #region Methods
        #region Constructors
        /// <summary>
        /// Template parts are not looked up here; that is left to the Loaded handler, once the
        /// template has been applied.
        /// </summary>
        public PenSettings()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PenSettings_Loaded);
        
        }
        #endregion
        /// <summary>
        /// Parts must exist before the font sizes are set, so InitializeControls runs first; every
        /// culture other than Japanese gets size 12.
        /// </summary>
        void PenSettings_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeControls();
            //Changed the Font size for japanese environment.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja")
            {
                tbEmail.FontSize = 10;
                tbCount.FontSize = 10;
            }
            else
            {
                tbEmail.FontSize = 12;
                tbCount.FontSize = 12;
            }
        }
        /// <summary>
        /// Detaches each handler that SetHandles(true) attached.
        /// </summary>
        void PenSettings_Unloaded(object sender, RoutedEventArgs e)
        {
            SetHandles(false);
        }

        #region Private Method

        /// <summary>
        /// Writes the thumb's pixel label and its shadow copy as the value rounded to an integer
        /// plus the localized Pen_pixels suffix. For example, 4.6 shows as 5. Convert.ToInt32
        /// rounds halves to even, so 2.5 shows as 2 and 3.5 as 4.
        /// </summary>
        private void sldrPenSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                Thumb myThumb = (Thumb)sldrPenSize.Template.FindName("Thumb", sldrPenSize);
                Label lblText = (Label)myThumb.Template.FindName("PixelIndicatorText", myThumb);
                Label lblShadowText = (Label)myThumb.Template.FindName("PixelIndicatorShadowText", myThumb);
                lblText.Content = Convert.ToInt32(sldrPenSize.Value) + FindResource("Pen_pixels").ToString();
                lblShadowText.Content = Convert.ToInt32(sldrPenSize.Value) + FindResource("Pen_pixels").ToString();
                if (SetPenSize != null)
                {
                    SetPenSize(e.NewValue);
                }
                // With the eraser checked, SetEraser is raised again with size 10 after the
                // pen-size event.
                if (rbtnEraser.IsChecked.Value && SetEraser != null)
                {
                    SetEraser(10);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// IsPenSelected is cleared only when a host is listening to SetEraser.
        /// </summary>
        private void rbtnEraser_Click(object sender, RoutedEventArgs e)
        {
            if (SetEraser != null)
            {
                SetEraser(10);
                IsPenSelected = false;
            }
        }

        /// <summary>
        /// As with the eraser, the pen flag is cleared only when a host handles SetTextMode.
        /// </summary>
        private void rbtnText_Click(object sender, RoutedEventArgs e)
        {
            if (SetTextMode != null)
            {
                SetTextMode();
                IsPenSelected = false;
            }
        }

        /// <summary>
        /// Being a preview event, any mouse-up inside the pen area, including on its children,
        /// reactivates the pen with the current marker color.
        /// </summary>
        private void grdPen_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SelectPenOnColorSelection();
            IsPenSelected = true;
        }

        /// <summary>
        /// Closes only the color picker, not the whole panel through Close, so Done keeps its
        /// enabled state.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            Common.SetFocus(true);

            uc_ColorPicker.Close();
            if (DeleteObject != null)
            {
                DeleteObject();
            }
        }

        /// <summary>
        /// Public so a host can trigger Done directly; Close runs before SaveObject, so handlers
        /// see Done and Delete already disabled.
        /// </summary>
        public void btnDone_Click(object sender, RoutedEventArgs e)
        {
            Common.SetFocus(true);

            Close();
            if (SaveObject != null)
            {
                SaveObject();
            }
        }

        /// <summary>
        /// Same order as Done: focus is restored, the panel is closed, and then CancelObject is
        /// raised.
        /// </summary>
        public void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Common.SetFocus(true);
            Close();
            if (CancelObject != null)
            {
                CancelObject();
            }
        }

        /// <summary>
        /// Raises the print event for the note.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Nothing else changes state here; printing is left entirely to the handler.
            if (PrintNote != null)
            {
                PrintNote();
            }
        }

        /// <summary>
        /// Handles mouse-down anywhere in grdPenColor, and only hits whose Source is a RadioButton
        /// are acted on. Making the swatch non-focusable keeps keyboard focus off it.
        /// </summary>
        private void wpnlPenColor_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.Source is RadioButton)
                {
                    RadioButton rbtnColor = (RadioButton)e.Source;
                    rbtnColor.Focusable = false;

                    if (rbtnColor.Name != "rdbCustomColorSwatch")
                    {
                        // A solid brush's string form is #AARRGGBB text, which is the form
                        // SetPenColor's switch compares against.
                        string strColor = rbtnColor.Background.ToString();
                        SetPenColor(strColor);

                        // Picking a preset color while the eraser or text tool is active switches
                        // back to the pen.
                        if (!IsPenSelected)
                        {
                            SelectPenOnColorSelection();
                        }
                    }

                    else
                    {
                        // The custom swatch opens the picker in Note mode behind the fader; the
                        // color itself is applied later by uc_ColorPicker_ColorPickerDone_Clicked.
                        uc_ColorPicker.Show(ColorPicker.ColorPickerMode.Note);
                        rectFadder.Visibility = Visibility.Visible;
                        // Only in eraser mode, not text mode, does opening the picker switch back
                        // to the pen straight away.
                        if (!IsPenSelected && rbtnEraser.IsChecked.Value && SetEraser != null)
                        {
                            SelectPenOnColorSelection();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Reads the current color back from the Fill of the HpMarkerPenStyle path, which
        /// SetPenColor keeps in step, and raises ActivateInk with the mode-change flag set to true.
        /// When no host listens to ActivateInk, nothing changes, not even the radio buttons.
        /// </summary>
        public void SelectPenOnColorSelection()
        {
            try
            {
                if (this.ActivateInk != null)
                {
                    Path path = (Path)this.Template.FindName("HpMarkerPenStyle", this);
                    ActivateInk((Color)ColorConverter.ConvertFromString(path.Fill.ToString()), true);
                    RadioButton rbtnHpMarkerPen = (RadioButton)this.Template.FindName("rdbHpMarkerPen", this);
                    rbtnHpMarkerPen.IsChecked = true;
                    rbtnHpMarkerPen.Focus();
                    // Clears the other tool buttons so only the marker pen shows as checked.
                    rbtnEraser.IsChecked = rbtnText.IsChecked = false;
                    IsPenSelected = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Non-ComboBoxItem selections are ignored.
        /// </summary>
        private void comboFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboFont.SelectedItem is ComboBoxItem)
            {
                string Font = ((ComboBoxItem)comboFont.SelectedItem).FontFamily.Source.ToString();
                // Keeps the text after the first '#', so a source such as "/Fonts/#Arial" gives
                // "Arial"; with no '#', IndexOf returns -1 and the whole string is kept.
                Font = Font.Substring(Font.IndexOf("#") + 1);
                Font = Font == "Futura-Condensed-Normal" ? "Futura" : Font;
                DisplaySelectedFont(Font);
                // Focus moves down out of the combo only when a host handles SetFont.
                if (SetFont != null)
                {
                    SetFont(Font);
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Down);
                    comboFont.MoveFocus(tRequest);
                }

            }
        }

        private void uc_ColorPicker_ColorPickerDone_Clicked(string strTitle)
        {
            rectFadder.Visibility = Visibility.Hidden;
            // Color.ToString gives #AARRGGBB text, so a picked color that equals a preset checks
            // that preset's swatch rather than the custom one.
            SetPenColor(uc_ColorPicker.Color.ToString());
        }

        #region Public Method
        /// <summary>
        /// Setting IsChecked does not raise Click, so this marks the text tool without firing
        /// SetTextMode.
        /// </summary>
        public void SetTextChecked()
        {
            if (!rbtnText.IsChecked.Value)
            {
                this.rbtnText.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns false when the checkbox was not found or is not visible. LoadSettings collapses
        /// it for existing objects, so true is possible only for a new object shown with the
        /// checkbox.
        /// </summary>
        public bool IfSaveInMyDoc()
        {
            if (chkSaveToMyPhotos != null)
            {
                if (chkSaveToMyPhotos.IsVisible)
                {
                    return chkSaveToMyPhotos.IsChecked.Value;
                }
            }
            return false;
        }

        /// <summary>
        /// Displays the selecred font as current font in Combo box
        /// </summary>
        /// <param name="Font"></param>
        public void DisplaySelectedFont(string Font)
        {
            // A null font falls back to Futura, and that name is also what ends up in
            // UserClass._FontFamily.
            if (Font == null)
            {
                Font = "Futura";
            }
            // Matching is case-insensitive, but FindResource receives Font as given, so its case
            // must match the resource key. Each branch sets the displayed text from a localized
            // string and the FontFamily from a resource.
            switch (Font.ToLower())
            {
                case "segoe script":
                    comboFont.Text = (string)FindResource("Pen_Segoe");
                    comboFont.FontFamily = (FontFamily)FindResource(Font);
                    break;
                case "arial":
                    comboFont.Text = (string)FindResource("Pen_Arial");
                    comboFont.FontFamily = (FontFamily)FindResource(Font);
                    break;
                case "futura":
                    comboFont.Text = (string)FindResource("Pen_Futura");
                    comboFont.FontFamily = (FontFamily)FindResource(Font);
                    break;
                // Each of these names shows as the single current-culture entry with the
                // CurrentCultureFontFamily resource.
                case "meiryo":
                case "malgun gothic":
                case "simsun":
                case "pmingliu":
                case "mingliu/pmingliu":
                case "malgun/malgun gothic":
                    comboFont.Text = (string)FindResource("Pen_CurrentCulture");
                    comboFont.FontFamily = (FontFamily)FindResource("CurrentCultureFontFamily");
                    break;
                // Cultures are matched by two-letter code for ja and ko but by full name for zh,
                // zh-cn, zh-hk and zh-tw, so a name such as zh-sg falls to the Segoe Script
                // branch.
                case "currentculturefontfamily":
                    if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja"
                        || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-cn"
                        || CultureInfo.CurrentUICulture.Name.ToLower() == "zh"
                        || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-hk"
                        || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-tw"
                        || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ko"
                        )

                    {
                        FontFamily fontFamilyCurrentCulterFont = (FontFamily)FindResource("CurrentCultureFontFamily");
                        string fontName = fontFamilyCurrentCulterFont.ToString();
                        System.Drawing.Font font = new System.Drawing.Font(fontName, 16f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
                        // Builds a 16-pixel regular System.Drawing font from the resource family's
                        // name and compares its OriginalFontName with that name
                        // case-insensitively; only on a match is the current-culture entry shown.
                        if (font.OriginalFontName.ToLowerInvariant().CompareTo(fontName.ToLowerInvariant()) == 0)
                        {
                            comboFont.Text = (string)FindResource("Pen_CurrentCulture");
                            comboFont.FontFamily = (FontFamily)FindResource("CurrentCultureFontFamily");
                        }
                        else
                        {
                            comboFont.Text = (string)FindResource("Pen_Segoe");
                            comboFont.FontFamily = (FontFamily)FindResource("Segoe Script");
                        }
                    }
                    else
                    {
                        comboFont.Text = (string)FindResource("Pen_Segoe");
                        comboFont.FontFamily = (FontFamily)FindResource("Segoe Script");
                    }
                    break;
                // Names matching no case leave the combo unchanged.
                default:
                    break;
            }
            // Stores the name as passed, including names that matched no case above.
            UserClass._FontFamily = Font;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Every lookup goes through the applied control template, which is why this runs from
        /// Loaded. An exception aborts the remaining steps, SetHandles included, and is only
        /// logged.
        /// </summary>
        private void InitializeControls()
        {
            try
            {
                grdPen = (Grid)this.Template.FindName("grdPen", this);
                rbtnInk1 = (RadioButton)this.Template.FindName("rdbGrayColorSwatch", this);
                rbtnInk2 = (RadioButton)this.Template.FindName("rdbOrangeColorSwatch", this);
                rbtnInk3 = (RadioButton)this.Template.FindName("rdbGreenColorSwatch", this);

                rbtnInk4 = (RadioButton)this.Template.FindName("rdbRedColorSwatch", this);
                rbtnInk5 = (RadioButton)this.Template.FindName("rdbBlueColorSwatch", this);
                rbtnInk6 = (RadioButton)this.Template.FindName("rdbPurpleColorSwatch", this);
                rbtnInk7 = (RadioButton)this.Template.FindName("rdbTurquoisColorSwatch", this);
                rbtnInk8 = (RadioButton)this.Template.FindName("rdbCustomColorSwatch", this);
                grdPenColor = (Grid)this.Template.FindName("grdPenColor", this);
                chkSaveToMyPhotos = (CheckBox)this.Template.FindName("chkSaveToMyPhotos", this);
                rbtnEraser = (RadioButton)this.Template.FindName("rbtnEraser", this);
                rbtnText = (RadioButton)this.Template.FindName("rbtnText", this);

                brdMain = (Border)this.Template.FindName("brdMain", this);
                sldrPenSize = (Slider)this.Template.FindName("sldrPenSize", this);
                // Swaps the found slider for the inner slider named sldrEditControl in its own
                // template; every later slider access uses that inner slider.
                sldrPenSize = (Slider)sldrPenSize.Template.FindName("sldrEditControl", sldrPenSize);
                btnDone = (Button)this.Template.FindName("btnDone", this);
                btnDelete = (Button)this.Template.FindName("btnDeleteNote", this);
                btnPrint = (Button)this.Template.FindName("btnPrint", this);
                btnCancel = (Button)this.Template.FindName("btnCancel", this);

                comboFont = (ComboBox)this.Template.FindName("comboFont", this);
                grdMain = (Grid)this.Template.FindName("grdMain", this);
                rectFadder = (Rectangle)this.Template.FindName("rectFadder", this);
                // These null checks keep a repeated Loaded from adding the picker and email
                // control to grdMain a second time.
                if (uc_ColorPicker == null)
                {
                    uc_ColorPicker = new ColorPicker();
                    uc_ColorPicker.Margin = new Thickness(0, 150, 0, 0);
                    uc_ColorPicker.Width = 304;
                    grdMain.Children.Add(uc_ColorPicker);
                }
                if (uc_Email == null)
                {
                    uc_Email = new EmailControl();
                    uc_Email.Margin = new Thickness(0, 20, 0, 20);
                    grdMain.Children.Add(uc_Email);
                }


                tbEmail = (TextBlock)this.Template.FindName("tbEmail", this);
                tbCount = (TextBlock)this.Template.FindName("tblCount", this);

                // Uses the same culture list as DisplaySelectedFont. When the OriginalFontName
                // check passes, one current-culture item is appended to the combo; other cultures
                // get no extra item.
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja"
                    || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-cn"
                    || CultureInfo.CurrentUICulture.Name.ToLower() == "zh"
                    || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-hk"
                    || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-tw"
                    || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ko"
                    )

                {

                    FontFamily fontFamilyCurrentCulterFont = (FontFamily)FindResource("CurrentCultureFontFamily");
                    string fontName = fontFamilyCurrentCulterFont.ToString();
                    System.Drawing.Font font = new System.Drawing.Font(fontName, 16f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
                    if (font.OriginalFontName.ToLowerInvariant().CompareTo(fontName.ToLowerInvariant()) == 0)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = FindResource("Pen_CurrentCulture");
                        item.FontFamily = fontFamilyCurrentCulterFont;
                        comboFont.Items.Add(item);
                    }
                }


                objUser = new UserClass();
                // Handlers are attached only after every part and the child controls exist, since
                // SetHandles dereferences them all.
                SetHandles(true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// The same flag decides whether to add or remove handlers. Delegates compare by target and
        /// method, so the fresh delegates in the removal branch detach the ones added earlier. Each
        /// true call adds one more subscription per handler.
        /// </summary>
        private void SetHandles(bool ToSetHandle)
        {
            try
            {
                if (ToSetHandle)
                {
                    btnDelete.Click += new RoutedEventHandler(btnDelete_Click);
                    btnDone.Click += new RoutedEventHandler(btnDone_Click);
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
                    rbtnText.Click += new RoutedEventHandler(rbtnText_Click);
                    rbtnEraser.Click += new RoutedEventHandler(rbtnEraser_Click);
                    sldrPenSize.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrPenSize_ValueChanged);
                    grdPenColor.PreviewMouseDown += new MouseButtonEventHandler(wpnlPenColor_PreviewMouseDown);
                    comboFont.SelectionChanged += new SelectionChangedEventHandler(comboFont_SelectionChanged);
                    grdPen.PreviewMouseUp += new MouseButtonEventHandler(grdPen_PreviewMouseUp);
                    uc_ColorPicker.ColorPickerDone_Clicked += new ColorPicker.ColorPickerDoneClicked(uc_ColorPicker_ColorPickerDone_Clicked);
                    uc_ColorPicker.ColorPickerCancel_Clicked += new ColorPicker.ColorPickerCancelClicked(uc_ColorPicker_ColorPickerCancel_Clicked);
                    tbEmail.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(tbEmail_PreviewMouseLeftButtonUp);
                    uc_Email.EmailCanceled += new EmailControl.cancelEmailControl(uc_Email_EmailCanceled);
                    uc_Email.EmailClosed += new EmailControl.closeEmailControl(uc_Email_EmailClosed);
                    btnPrint.Click += new RoutedEventHandler(btnPrint_Click);
                }
                else
                {
                    btnDelete.Click -= new RoutedEventHandler(btnDelete_Click);
                    btnDone.Click -= new RoutedEventHandler(btnDone_Click);
                    btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
                    rbtnText.Click -= new RoutedEventHandler(rbtnText_Click);
                    rbtnEraser.Click -= new RoutedEventHandler(rbtnEraser_Click);
                    sldrPenSize.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrPenSize_ValueChanged);
                    grdPenColor.PreviewMouseDown -= new MouseButtonEventHandler(wpnlPenColor_PreviewMouseDown);
                    comboFont.SelectionChanged -= new SelectionChangedEventHandler(comboFont_SelectionChanged);
                    grdPen.PreviewMouseUp -= new MouseButtonEventHandler(grdPen_PreviewMouseUp);
                    uc_ColorPicker.ColorPickerDone_Clicked -= new ColorPicker.ColorPickerDoneClicked(uc_ColorPicker_ColorPickerDone_Clicked);
                    uc_ColorPicker.ColorPickerCancel_Clicked -= new ColorPicker.ColorPickerCancelClicked(uc_ColorPicker_ColorPickerCancel_Clicked);
                    tbEmail.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(tbEmail_PreviewMouseLeftButtonUp);
                    uc_Email.EmailCanceled -= new EmailControl.cancelEmailControl(uc_Email_EmailCanceled);
                    uc_Email.EmailClosed -= new EmailControl.closeEmailControl(uc_Email_EmailClosed);
                    btnPrint.Click -= new RoutedEventHandler(btnPrint_Click);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Closes the color picker and disables Done and Delete; LoadSettings, SetControls or a
        /// hidden email overlay turn Done back on.
        /// </summary>
        public void Close()
        {
            try
            {
                uc_ColorPicker.Close();
                btnDone.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Derives Done from DisableDone and publishes the result to the static
        /// Common.IsListDoneEnable.
        /// </summary>
        public void SetControls()
        {

            this.btnDone.IsEnabled = !DisableDone;
            Common.IsListDoneEnable = this.btnDone.IsEnabled;
        }
        /// <summary>
        /// The color starts as the saved pen color in UserClass._PenColor. For an existing object
        /// (ID not 0), TextColor replaces it and Delete is enabled. For a new one (ID 0), Delete
        /// stays off and the save checkbox follows IfSaveCheckboxVisible. A color that fails to
        /// parse jumps to the catch, skipping every later step.
        /// </summary>
        public void LoadSettings(EmailControl.EmailForObject EmailObject, int ID, string Font, bool IfSaveCheckboxVisible, string TextColor)
        {
            try
            {
                Color clr = (Color)ColorConverter.ConvertFromString(UserClass._PenColor);
                ObjectID = ID;
                DisplaySelectedFont(Font);
                RowDefinition rowChkSave = (RowDefinition)this.Template.FindName("rowChkSave", this);
                if (ID == 0)
                {
                    btnDelete.IsEnabled = false;


                    // Hidden keeps the checkbox's layout space for new objects, while Collapsed
                    // below removes it for existing ones.
                    chkSaveToMyPhotos.Visibility = IfSaveCheckboxVisible ? Visibility.Visible : Visibility.Hidden;

                }
                else
                {
                    btnDelete.IsEnabled = true;
                    chkSaveToMyPhotos.Visibility = Visibility.Collapsed;

                    clr = (Color)ColorConverter.ConvertFromString(TextColor);
                }
                // Passed as #AARRGGBB text so SetPenColor can match a preset swatch.
                SetPenColor(clr.ToString());
                uc_Email.Visibility = Visibility.Collapsed;

                // Recipients are loaded for this object's ID before SetEmailText reads them back
                // into the summary line.
                uc_Email.GetEmailAddresses(EmailObject, ID.ToString());
                uc_Email.SetTextForCheckBox(EmailObject);
                SetEmailText();
                // Whatever tool was active before, loading always resets to the marker pen with
                // Done enabled.
                RadioButton rbtnHpMarkerPen = (RadioButton)this.Template.FindName("rdbHpMarkerPen", this);
                rbtnHpMarkerPen.IsChecked = true;
                IsPenSelected = true;
                rbtnEraser.IsChecked = rbtnText.IsChecked = false;
                btnDone.IsEnabled = true;

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);

            }

        }
        /// <summary>
        /// Also resets the slider from UserClass._PenSize, showing a size of exactly 1 as 1.1. For
        /// example, _PenSize 1 sets the value to 1.1, and the thumb label rounds it back to 1. A
        /// change in value fires sldrPenSize_ValueChanged and therefore SetPenSize.
        /// </summary>
        public void SetPenColor(string Color)
        {
            try
            {
                Path path = (Path)this.Template.FindName("HpMarkerPenStyle", this);
                Ellipse elpNibSize = (Ellipse)this.Template.FindName("elpNibSize", this);
                sldrPenSize.Value = UserClass._PenSize == 1 ? 1.1 : UserClass._PenSize;
                if (this.ActivateInk != null)
                    ActivateInk((Color)ColorConverter.ConvertFromString(Color), false);
                // Compares the exact string, so only upper-case #AARRGGBB text matches a preset. A
                // lower-case or #RRGGBB form of a preset goes to the default branch and the custom
                // swatch. Each preset checks its swatch and paints the nib ellipse and the marker
                // path, whose fill SelectPenOnColorSelection later reads.
                switch (Color)
                {
                    case "#FF2AB51E":
                        rbtnInk3.IsChecked = true;
                        elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FF2AB51E")));
                        break;
                    case "#FF555555":
                        rbtnInk1.IsChecked = true;
                        elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FF555555")));
                        break;
                    case "#FF2B537D":
                        rbtnInk5.IsChecked = true;
                        elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FF2B537D")));
                        break;
                    case "#FFA40700":
                        rbtnInk4.IsChecked = true;
                        elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FFA40700")));
                        break;
                    case "#FFAB5B00":
                        rbtnInk2.IsChecked = true;
                        elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FFAB5B00")));
                        break;
                    case "#FF009FAB":
                        rbtnInk7.IsChecked = true;
                        elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FF009FAB")));
                        break;
                    case "#FF8B00AB":
                        rbtnInk6.IsChecked = true;
                        elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FF8B00AB")));
                        break;
                    default:
                        // Any other non-blank color is put on the custom swatch; a blank string
                        // leaves the swatches and brushes untouched.
                        if (Color.Trim() != string.Empty)
                        {
                            rbtnInk8.IsChecked = true;
                            elpNibSize.Fill = path.Fill = new SolidColorBrush(((Color)ColorConverter.ConvertFromString(Color)));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Only Visible first copies the existing list values into the email control. Hidden hides
        /// the fader and restores the buttons: Cancel on, Delete only for a saved object, Done
        /// unless DisableDone. Any other value, Collapsed included, takes the opening branch, which
        /// shows the fader, disables all three buttons and refreshes the selection count, defaults
        /// and list.
        /// </summary>
        public void SetEmailControlVisible(Visibility Visible)
        {
            try
            {
                if (Visible == Visibility.Visible)
                {
                    uc_Email.SetsValuesToExistingList();
                }
                uc_Email.SetVisible(Visible);
                if (Visible == Visibility.Hidden)
                {
                    this.rectFadder.Visibility = Visibility.Hidden;
                    btnCancel.IsEnabled = true;
                    btnDelete.IsEnabled = ObjectID == 0 ? false : true;
                    btnDone.IsEnabled = !DisableDone;

                    IsEmailOpen = false;
                }
                else
                {
                    rectFadder.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = btnDelete.IsEnabled = btnDone.IsEnabled = false;
                    IsEmailOpen = true;
                    uc_Email.UpdateSelectionCount();
                    uc_Email.SetEmailControlLoadDefaults();
                    uc_Email.scvMainTS.RefreshToDo();
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Passes the email control's selected recipients through, along with its two joined
        /// address strings.
        /// </summary>
        public System.Collections.Generic.List<EmailObject> GetSelectedEmailAddress(out string mailToList, out string MailToWithAttchmentList)
        {
            return uc_Email.GetSelectedAddresses(out mailToList, out MailToWithAttchmentList);
        }

        /// <summary>
        /// With only the plain list, it shows that; with only the attachment list, it shows that;
        /// with both, it joins them with ';', so "a" and "b" give "a;b". The count reads "(" + list
        /// size + " " + the localized Pen_total + ")", for example "(2 total)" if the resource is
        /// "total". With both blank, it shows the Common_Emailto placeholder and hides the count.
        /// </summary>
        private void SetEmailText()
        {
            string mailToList = string.Empty;
            string MailToWithAttchment = string.Empty;
            try
            {
                System.Collections.Generic.List<EmailObject> lstEmailObj = uc_Email.GetSelectedAddresses(out mailToList, out MailToWithAttchment);
                if (mailToList.Trim() != string.Empty || MailToWithAttchment.Trim() != string.Empty)
                {
                    if (mailToList.Trim() != string.Empty && MailToWithAttchment.Trim() == string.Empty)
                    {
                        tbEmail.Text = mailToList;
                    }
                    else if (mailToList.Trim() == string.Empty && MailToWithAttchment.Trim() != string.Empty)
                    {
                        tbEmail.Text = MailToWithAttchment;
                    }
                    else
                    {
                        tbEmail.Text = mailToList + ";" + MailToWithAttchment;
                    }
                    tbCount.Visibility = Visibility.Visible;
                    tbCount.Text = "(" + lstEmailObj.Count.ToString() + " " + FindResource("Pen_total").ToString() + ")";
                }
                else
                {
                    tbEmail.Text = FindResource("Common_Emailto").ToString();
                    tbCount.Visibility = Visibility.Hidden;

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }

        }
        #endregion
        #endregion
        #region Events
        #region Private Event

        /// <summary>
        /// Cancelling hides the overlay without refreshing the summary text.
        /// </summary>
        private void uc_Email_EmailCanceled()
        {
            SetEmailControlVisible(Visibility.Hidden);
        }

        /// <summary>
        /// A click on the email summary runs the full credential check before the overlay can open.
        /// </summary>
        private void tbEmail_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LoadEmailSettings(false);
        }
        /// <summary>
        /// Loads the email settings from common data table and checks for valid credentials
        /// if valid credentials are present,it makes the email control to visible otherwise,
        /// invokes a delegate method of NotesTakerFlyOutPage so that it can show the appropriate message 
        /// to the user.
        /// </summary>
        public void LoadEmailSettings(bool IsLargeLayoutLoaded)
        {

            try
            {
                // Looks up the user record for the static CommonDataFunctions.familyID.
                int familyId = CommonDataFunctions.familyID;
                objUserObj = objUser.GetUserDetails(familyId);
                // Include the following condition to avoid the previous gmail settings to load when the user
                // navigates to JustNote control.
                // Only the valid gmail accounts could get some values


                if (objUserObj != null)
                {
                    if (!string.IsNullOrEmpty(objUserObj.Provider))
                    {
                        // A provider other than the one accepted host string, compared
                        // case-insensitively, has its mail user, password and provider blanked in
                        // memory and the port reset to 587.
                        if (objUserObj.Provider.ToLower() != "smtp.gmail.com")
                        {
                            objUserObj.Provider = string.Empty;
                            objUserObj.UserNameForMail = string.Empty;
                            objUserObj.Password = string.Empty;
                            objUserObj.Port = "587";
                        }
                    }

                    if (!string.IsNullOrEmpty(objUserObj.CalendarProvider))
                    {
                        // The calendar settings get the same treatment and also drop
                        // IsSameAsCalendarSetting, so the plain mail fields then decide
                        // completeness.
                        if (objUserObj.CalendarProvider.ToLower() != "smtp.gmail.com")
                        {
                            objUserObj.CalendarProvider = string.Empty;
                            objUserObj.CalendarUserNameforMail = string.Empty;
                            objUserObj.CalendarUserPassword = string.Empty;
                            objUserObj.CalendarPort = "587";
                            objUserObj.IsSameAsCalendarSetting = false;
                        }

                    }
                }

                // The calendar or mail trio of provider, user name and password must all be
                // non-empty for the static flag to be set. A null user record leaves
                // Common.IsSettingSetForNotes at whatever value it already had.
                if (objUserObj != null)
                {
                    if (objUserObj.IsSameAsCalendarSetting)
                    {
                        if (!String.IsNullOrEmpty(objUserObj.CalendarProvider) && !String.IsNullOrEmpty(objUserObj.CalendarUserPassword) && !String.IsNullOrEmpty(objUserObj.CalendarUserNameforMail))
                        {
                            Common.IsSettingSetForNotes = true;
                        }
                        else
                        {
                            Common.IsSettingSetForNotes = false;
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(objUserObj.Provider) && !String.IsNullOrEmpty(objUserObj.UserNameForMail) && !String.IsNullOrEmpty(objUserObj.Password))
                        {
                            Common.IsSettingSetForNotes = true;
                        }
                        else
                        {
                            Common.IsSettingSetForNotes = false;
                        }
                    }
                }
                // Complete settings open the overlay; incomplete ones raise onEmailControlClicked
                // instead. With IsLargeLayoutLoaded true and complete settings, nothing visible
                // happens.
                if (Common.IsSettingSetForNotes)
                {
                    if (!IsLargeLayoutLoaded) // Condition added to avoid email setting to load while navigating to touchnote flyout
                        SetEmailControlVisible(Visibility.Visible);
                }
                else
                {
                    if (onEmailControlClicked != null)
                    {
                        onEmailControlClicked();
                    }
                }
            }
            catch (Exception ex)
            {

                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// The summary text is refreshed from the current selection before the overlay is hidden
        /// and the list is reloaded.
        /// </summary>
        private void uc_Email_EmailClosed()
        {
            SetEmailText();
            SetEmailControlVisible(Visibility.Hidden);
            uc_Email.scvMainTS.RefreshToDo();


        }
        #endregion
        #endregion
    }
    #endregion

}
