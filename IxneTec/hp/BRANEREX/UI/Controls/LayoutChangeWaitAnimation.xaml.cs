/*
 * Plays a fading wait animation made of a numbered sequence of PNG frames. Show resets the frame
 * state, fades opacity to 1 and hooks the per-frame rendering callback, and Hide fades opacity to
 * 0 and unhooks it. On each rendering tick the callback either advances a tick counter or, when
 * that counter is zero, publishes the next frame's pack URI through CurrentImageUri and
 * PropertyChanged. Setting AutoShow calls Show or Hide.
 */
namespace hp.BRANEREX.UI.Controls
{
    using LorvoVan.Common;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for LayoutChangeWaitAnimation.xaml
    /// </summary>
    public partial class LayoutChangeWaitAnimation : UserControl, INotifyPropertyChanged
    {
        #region DEPENDENCY PROPERTIES

        /// <summary>
        /// Defaults to false, and every change of value runs OnAutoShowChanged, so setting it
        /// starts or stops the animation.
        /// </summary>
        public static readonly DependencyProperty AutoShowProperty = DependencyProperty.Register("AutoShow",
            typeof(bool),
            typeof(LayoutChangeWaitAnimation),
            new FrameworkPropertyMetadata(false, OnAutoShowChanged));

        #endregion

        #region CONSTANTS

        /// <summary>
        /// Index of the last frame; once the index reaches or passes it, counting reverses.
        /// </summary>
        private const int TOTAL_IMAGES = 215;

        #endregion

        #region PRIVATE KEYWORD VARIABLES

        /// <summary>
        /// Frame to publish next; it moves in steps of two, so starting from 1 only odd-numbered
        /// frames are used.
        /// </summary>
        private int _currentImage;

        /// <summary>
        /// Tick counter between frame changes; a new frame is published only when it is zero.
        /// </summary>
        private int _currentRenderSpeedStep;

        /// <summary>
        /// Upper bound of the tick counter; with the default 2 a frame appears every third
        /// rendering tick (0 publishes, then 1, 2, back to 0), and even 0 gives one frame every
        /// second tick.
        /// </summary>
        private int _renderSpeed = 2;

        private bool _countingUp;

        /// <summary>
        /// Stays false until the index first passes 25, so the opening climb from frame 1 is not
        /// turned back at 25.
        /// </summary>
        private bool _firstPassMade;

        /// <summary>
        /// Built once in the constructor so Show and Hide add and remove the same delegate
        /// instance.
        /// </summary>
        private readonly EventHandler CompositionTarget_RenderingHandler;

        #endregion

        #region PUBLIC EVENT HANDLERS

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region PUBLIC PROPERTIES

        public Uri BackingImageUri
        {
            get { return _backingImageUri; }
            set
            {
                // Raises PropertyChanged only when the value actually changes.
                if (_backingImageUri != value)
                {
                    _backingImageUri = value;
                    NotifyPropertyChanged("BackingImageUri");
                }
            }
        }
        private Uri _backingImageUri;

        public Uri CurrentImageUri
        {
            get { return _currentImageUri; }
            set
            {
                if (_currentImageUri != value)
                {
                    _currentImageUri = value;
                    NotifyPropertyChanged("CurrentImageUri");
                }
            }
        }
        private Uri _currentImageUri;

        public int RenderSpeed
        {
            get { return _renderSpeed; }
            set
            {
                if (_renderSpeed != value)
                {
                    _renderSpeed = value;
                    NotifyPropertyChanged("RenderSpeed");
                }
            }
        }

        public bool AutoShow
        {
            get { return (bool)GetValue(AutoShowProperty); }
            set { SetValue(AutoShowProperty, value); }
        }

        /// <summary>
        /// The property is registered on this type only, so d is always this control.
        /// </summary>
        private static void OnAutoShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LayoutChangeWaitAnimation control = d as LayoutChangeWaitAnimation;
            if (control.AutoShow)
            {
                control.Show();
            }
            else
            {
                control.Hide();
            }
        }
        #endregion

        #region CONSTRUCTORS

        public LayoutChangeWaitAnimation()
        {
            try
            {
                // Starts fully transparent, so the control is invisible until Show fades it in.
                this.Opacity = 0;
                this.CompositionTarget_RenderingHandler = new EventHandler(this.CompositionTarget_Rendering);

                this.InitializeComponent();

                // Set once here; frame changes afterwards touch only CurrentImageUri.
                this.BackingImageUri = new Uri("pack://application:,,/Images/LoadWait/_BG.png", UriKind.RelativeOrAbsolute);
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
        }
        #endregion

        #region PUBLIC METHODS

        public void Show()
        {
            try
            {
                // Reset so every Show replays from frame 1, including the first climb.
                this._currentImage = 1;
                this._currentRenderSpeedStep = 0;
                this._firstPassMade = false;
                this._countingUp = true;

                // Fade in
                DoubleAnimation doubleAnimation = new DoubleAnimation
                {
                    To = 1,
                    Duration = new Duration(TimeSpan.FromMilliseconds(150))
                };

                // Only To is set, so the fade starts from the current opacity, and a Show during a
                // fade-out continues from there.
                this.BeginAnimation(Control.OpacityProperty, doubleAnimation);

                CompositionTarget.Rendering += this.CompositionTarget_RenderingHandler;
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
        }

        public void Hide()
        {
            try
            {
                // Fade out
                DoubleAnimation doubleAnimation = new DoubleAnimation
                {
                    To = 0,
                    Duration = new Duration(TimeSpan.FromMilliseconds(90))
                };

                this.BeginAnimation(Control.OpacityProperty, doubleAnimation);

                // Stops frame updates; the last CurrentImageUri stays on screen while the control
                // fades out.
                CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
        }

        #endregion

        #region METHODS

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            try
            {
                if (this._currentRenderSpeedStep == 0)
                {
                    String imageNumber = this._currentImage.ToString(CultureInfo.CurrentCulture);
                    // Pads to three digits: 7 gives "007", 42 gives "042", 215 stays "215".
                    if (this._currentImage < 10)
                    {
                        imageNumber = "00" + this._currentImage.ToString(CultureInfo.CurrentCulture);
                    }
                    else if (this._currentImage < 100)
                    {
                        imageNumber = "0" + this._currentImage.ToString(CultureInfo.CurrentCulture);
                    }

                    this.CurrentImageUri = new Uri("pack://application:,,/Images/LoadWait/waiting_animation20" + imageNumber + ".png", UriKind.RelativeOrAbsolute);

                    // If we are counting up and reach the end set the counter to false
                    if (this._currentImage >= TOTAL_IMAGES)
                    {
                        this._countingUp = false;
                    }
                    // If we are counting down and reach 25 make the counter true
                    else if (this._currentImage <= 25 && this._firstPassMade)
                    {
                        this._countingUp = true;
                    }

                    // Trace: the index climbs 1, 3, … 215, flips to counting down, falls 213 … 25,
                    // then turns up again to 27, so after the first pass it bounces between 25 and
                    // 215.
                    if (this._countingUp)
                    {
                        this._currentImage++;
                        this._currentImage++;
                    }
                    else
                    {
                        this._currentImage--;
                        this._currentImage--;
                    }


                    // The first index above 25 is 27, reached just after frame 25 on the opening
                    // climb.
                    if (!this._firstPassMade && this._currentImage > 25)
                    {
                        this._firstPassMade = true;
                    }

                    this._currentRenderSpeedStep++;
                }
                else
                {
                    // Counts the waiting ticks up to the render speed, then returns to 0 so the
                    // next tick publishes a frame.
                    if (this._currentRenderSpeedStep >= this._renderSpeed)
                    {
                        this._currentRenderSpeedStep = 0;
                    }
                    else
                    {
                        this._currentRenderSpeedStep++;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.AppendToLog(exception);
            }
        }

        /// <summary>
        /// Any exception thrown by a listener is logged here and not passed on to the setter.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(property));
                }
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
        }
        #endregion
    }
}
