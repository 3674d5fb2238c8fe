using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Threading;
using BelreRio.Controls;
using System.Diagnostics;
using System.Timers;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using ControlImage;


namespace SmartCenter_Hosted_Application
{
    /// <summary>
    /// Holds the gesture state and the transform helpers; static members are shared across every
    /// instance, so two instances see and overwrite the same gesture and touched controls.
    /// </summary>
    class MultiTouch
    {
        /// <summary>
        /// Window whose mouse events are hooked and whose Dispatcher receives the delayed move;
        /// positions are measured relative to it.
        /// </summary>
        public Window AppWindow;

        // image variables
        private Image _selectedImage = null;

        // zorder position
        private int _maxZIndex = -1;

        // size constraints
        public const double MIN_HEIGHT = 160; // 160x160 is the smallest an image should be
        /// <summary>
        /// Used together with MIN_HEIGHT in ScaleImage: a new scale is rejected unless both the
        /// scaled width and the scaled height exceed 160.
        /// </summary>
        public const double MIN_WIDTH = 160;
        /// <summary>
        /// ScaleImage compares only the scaled height against this limit.
        /// </summary>
        public const double MAX_HEIGHT = 500; // 500x500 is the largest an image should be
        public const double MAX_WIDTH = 500;

        // scale constant
        public const double SIZE_SCALE = 0.18; // each scale uses 18% of the image size

        /// <summary>
        /// Not read by any method in this class.
        /// </summary>
        public const double SIZE_PANWITHSCALE = 0.2; // 20%

        // possible resulting scale difference values due to user error
        public const int SCALE_ERROR = 1;

        // possible resulting theta difference values due to user error
        public const double THETA_ERROR = 0.0008;

        // possible resulting distance values due to user translate image 
        public const int PAN_DIST_ERROR = 10;

        // wait time to retrieve secon touch point in ms
        public const int MOVE_WAIT_TIME = 200;

        // image load time ms
        public const int IMAGE_LOAD_TIME = 200;

        // max log entries displayed
        public const int MAX_LOG_ENTRIES = 200;


        /// <summary>
        /// The TwoTouchScale, TwoTouchRotate and TwoTouchPan methods set Scaling, Rotating and
        /// Panning, DelayedMouseMove sets Moving, and ResetTouchVariables returns to Idle.
        /// </summary>
        public enum TouchGesture
        {
            Idle,
            Moving,
            Scaling,
            Rotating,
            Panning,
            PanningWithScaling
        };

        /// <summary>
        /// Static, so constructing a new MultiTouch resets the gesture seen by all instances.
        /// </summary>
        private static TouchGesture _currentGesture = TouchGesture.Idle;

        // used to determine distance of mouse move
        private Point _prevMouseLoc = new Point(0, 0);

        /// <summary>
        /// Cleared to (0,0) by the constructor and by ResetTouchVariables.
        /// </summary>
        private Point _prevMouseLocForSecondPoint = new Point(0, 0);

        // previous distance between points and angle
        private double _prevScaleDist = 0;
        /// <summary>
        /// Last finger angle in radians; TwoTouchRotate turns the change from this value into
        /// degrees.
        /// </summary>
        private double _prevTheta = 0;
        private double _prevPanDist = 0;

        /// <summary>
        /// Public static value that no method in this class reads or writes.
        /// </summary>
        public static int StylusID = 0;

        /// <summary>
        /// Stored statically; SecondTouchedControl's setter compares against this one, so this must
        /// be assigned first.
        /// </summary>
        private static UIElement _FirstTouchedControl = null;
        private static UIElement _SecondTouchedControl = null;

        /// <summary>
        /// Starts true and is recomputed only when SecondTouchedControl is assigned.
        /// </summary>
        public static bool IsMultiTouchOnTwoControls = true;
        public static bool IsMultiTouchOn = false;



        // manipulation variables
        public double rotateAngle = 0.0;
        /// <summary>
        /// Stored by TwoTouchPan and cleared by ResetTouchVariables.
        /// </summary>
        public double OldPanDist = 0;
        /// <summary>
        /// Baseline point for TwoTouchPan; after a reset it is (0,0), so the first pan delta equals
        /// the whole new point.
        /// </summary>
        public Point OldMouseLoc;
        /// <summary>
        /// Subtracted in the distance-based MoveControlsRelative overload; only ResetTouchVariables
        /// sets it.
        /// </summary>
        public double OldScaleDist = 0;
        /// <summary>
        /// Reset to (0,0) by ResetTouchVariables.
        /// </summary>
        public Point OldMouseLocForZoom ;
        public bool IsZoomActive = false;
        public int ScaleDirection;

        // properties
        public Image SelectedImage
        {
            get { return _selectedImage; }
            set { _selectedImage = value; }
        }

        public int MaxZIndex
        {
            get { return _maxZIndex; }
            set { _maxZIndex = value; }
        }

        public static TouchGesture CurrentGesture
        {
            get { return _currentGesture; }
            set { _currentGesture = value; }
        }

        public Point PrevMouseLoc
        {
            get { return _prevMouseLoc; }
            set { _prevMouseLoc = value; }
        }
        

        public Point PrevMouseLocForSecondPoint
        {
            get { return _prevMouseLocForSecondPoint; }
            set { _prevMouseLocForSecondPoint = value; }
        }

        public double PrevScaleDist
        {
            get { return _prevScaleDist; }
            set { _prevScaleDist = value; }
        }

        public double PrevTheta
        {
            get { return _prevTheta; }
            set { _prevTheta = value; }
        }

        public double PrevPanDist
        {
            get { return _prevPanDist; }
            set { _prevPanDist = value; }
        }

        /// <summary>
        /// Last horizontal finger gap seen by the distance-based MoveControlsRelative; zero marks
        /// that no previous value exists yet.
        /// </summary>
        double prevDisplacement = 0;
      
        /// <summary>
        /// Clears the gesture state and attaches the window handlers; only PreviewMouseDown does
        /// real work, the other handlers are empty.
        /// </summary>
        public MultiTouch(Window _window)
        {
            AppWindow = _window;             
            CurrentGesture = TouchGesture.Idle;
            PrevMouseLocForSecondPoint = PrevMouseLoc = new Point(0, 0);
            PrevPanDist = PrevTheta = PrevScaleDist = 0;
            AppWindow.Loaded += new RoutedEventHandler(AppWindow_Loaded);
            AppWindow.PreviewMouseMove += new MouseEventHandler(AppWindow_PreviewMouseMove);
            AppWindow.PreviewMouseDown += new MouseButtonEventHandler(AppWindow_PreviewMouseDown);
            AppWindow.PreviewMouseUp += new MouseButtonEventHandler(AppWindow_PreviewMouseUp);
           
        }

        #region Events
        void AppWindow_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Records the press point as the baseline that DelayedMouseMove later measures from.
        /// </summary>
        void AppWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PrevMouseLoc = e.GetPosition(AppWindow);
        }

        void AppWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {

        }

        private delegate void NoArgDelegate();

        private delegate void OneArgDelegate(object param);

        private delegate void TwoArgDelegate(object param1, object param2);

        #endregion

        #region Methods

        /// <summary>
        /// Blocks the calling thread for MOVE_WAIT_TIME milliseconds, then posts DelayedMouseMove
        /// to the window's dispatcher so that it runs on the UI thread; run on the UI thread
        /// itself, it would freeze the window for that time. The object parameter is handed on
        /// unchanged.
        /// </summary>
        private void WaitForTwoTouch(object param)
        {
            // wait 2/10th of a sec
            Thread.Sleep(MOVE_WAIT_TIME);

            // send event back to main thread
            AppWindow.Dispatcher.BeginInvoke(
                                        DispatcherPriority.Normal,
                                        new OneArgDelegate(DelayedMouseMove),
                                        param);

        }



        private void AppWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs after the delay and acts only if no two-finger gesture (Scaling, Rotating, Panning)
        /// began meanwhile; it then marks the gesture as Moving and moves the PrevMouseLoc baseline
        /// to the current point. The parameter must be a MouseEventArgs, because a null e after the
        /// cast throws on the first GetPosition.
        /// </summary>
        private void DelayedMouseMove(object param)
        {
            // set params
            MouseEventArgs e = param as MouseEventArgs;           

            if (CurrentGesture == TouchGesture.Idle || CurrentGesture == TouchGesture.Moving)
            {
                CurrentGesture = TouchGesture.Moving;

                // calc diff between new and old mouse pos
                double diffX = e.GetPosition(AppWindow).X - PrevMouseLoc.X;
                double diffY = e.GetPosition(AppWindow).Y - PrevMouseLoc.Y;

                // update prev mouse pos
                PrevMouseLoc = e.GetPosition(AppWindow);
             }
        }

        /// <summary>
        /// Plain static storage; assigning it does not recompute IsMultiTouchOnTwoControls.
        /// </summary>
        public static UIElement FirstTouchedControl
        {
            get
            {
                return _FirstTouchedControl;

            }
            set
            {
                _FirstTouchedControl = value;
            }
        }

        /// <summary>
        /// The setter sets IsMultiTouchOnTwoControls to false only when both controls are non-null
        /// and are the same reference; in every other case, including a null assignment, it becomes
        /// true.
        /// </summary>
        public static UIElement SecondTouchedControl
        {
            get
            {
                return _SecondTouchedControl;
            }
            set
            {
                _SecondTouchedControl = value;
                if (_FirstTouchedControl != null && _SecondTouchedControl != null)
                {
                    if (_FirstTouchedControl == _SecondTouchedControl)
                    {
                        IsMultiTouchOnTwoControls = false;
                    }
                    else
                    {
                        IsMultiTouchOnTwoControls = true;
                    }
                }
                else
                {
                    IsMultiTouchOnTwoControls = true;
                }
            }
        }

        #region TwoTouchGestures
        /// <summary>
        /// Uses only the direction of the change in finger distance: each call adds or subtracts a
        /// fixed SIZE_SCALE (0.18) to the scale factor, for example 1.0 to 1.18 when the fingers
        /// spread. Crumpled or trashed elements are left unchanged and PrevScaleDist is not updated
        /// for them; an equal distance changes nothing but is still stored.
        /// </summary>
        public void TwoTouchScale(double newScaleDist)
        {
            Trace.WriteLine("TwoTouchScale");
            if (FirstTouchedControl is ControlStructure || FirstTouchedControl is ToDoList)
            {
                CurrentGesture = TouchGesture.Scaling;
  
                bool IsCrumpled = false;
                bool IsTrashed = false;

                if(FirstTouchedControl is ControlStructure)
                {
                    ControlStructure controlParameter = FirstTouchedControl as ControlStructure;

                    IsCrumpled = controlParameter.IsCrumpled;
                    IsTrashed = controlParameter.IsTrashed;
                }
                else if (FirstTouchedControl is ToDoList)
                {
                    ToDoList ctrlParameter = FirstTouchedControl as ToDoList;

                    IsCrumpled = ctrlParameter.IsCrumpled;
                    IsTrashed = ctrlParameter.IsTrashed;
                }

                if (!IsCrumpled && !IsTrashed)
                {
                    if (newScaleDist > PrevScaleDist)
                    {
                        ScaleImageRelative(FirstTouchedControl, SIZE_SCALE);
                    }
                    else if (newScaleDist < PrevScaleDist)
                    {
                        ScaleImageRelative(FirstTouchedControl, -SIZE_SCALE);
                    }
                    PrevScaleDist = newScaleDist;
                }
            }
        }

        /// <summary>
        /// Converts the change in finger angle from radians to degrees and subtracts it from the
        /// element's current rotation. For example, PrevTheta 0 and newTheta 0.1 give about 5.73
        /// degrees, so 30 becomes about 24.27. After a reset PrevTheta is 0, so the first call uses
        /// the full angle.
        /// </summary>
        public void TwoTouchRotate(double newTheta)
        {
 
            if (FirstTouchedControl is ControlStructure || FirstTouchedControl is ToDoList)
            {
                    CurrentGesture = TouchGesture.Rotating;
                    double imageAngle = GetImageAngle(FirstTouchedControl) - ((newTheta - PrevTheta) * 180 / Math.PI);
                    RotateImage(FirstTouchedControl, imageAngle);
                    PrevTheta = newTheta;
            }
        }

        public void TwoTouchPan(double newScaleDist, double newPanDist, Point newPoint)
        {
            CurrentGesture = TouchGesture.Panning;

            double diffX = 0, diffY = 0;

                diffX = newPoint.X - OldMouseLoc.X;
                diffY = newPoint.Y - OldMouseLoc.Y;
                Canvas cnvDisplay = (FirstTouchedControl as Corkboard).cnvDisplay;
                foreach(UIElement control in cnvDisplay.Children)
                {
                    if (control is ToDoList || control is ControlStructure)
                    {
                        MoveControlsRelative(control, diffX, diffY);
                    }
                    
                }
            

            // update prev mouse pos
            OldMouseLoc = newPoint;
            OldPanDist = newPanDist;
        }

        public void TwoTouchPanWithScalling(double newScaleDist, double newPanDist, Point firstPoint, Point secondPoint)
        {
        }

        /// <summary>
        /// Canvas centre, worked out on first use by the distance-based MoveControlsRelative and
        /// cleared to null by ResetTouchVariables.
        /// </summary>
        Point? centerLoc;

        private Point prevValue;


        /// <summary>
        /// Returns the proposed absolute scale without applying it or updating PrevScaleDist.
        /// Growing adds 0.18, while shrinking subtracts 0.18 and does not go below 0.63: for
        /// example 0.75 becomes 0.57, which is raised to 0.63. An unchanged distance returns 0.
        /// </summary>
        public double GetScaleFactor(UIElement Element, double CurrentScale)
        {
            double scale = 0;

            if (CurrentScale > PrevScaleDist)
            {
                scale = GetImageScale(Element) + SIZE_SCALE;
            }
            else if (CurrentScale < PrevScaleDist)
            {
                scale = GetImageScale(Element) - SIZE_SCALE;
                if (scale < 0.63)
                {
                    scale = 0.63;
                }
            }

            return scale;
        }

        #endregion

        #region ImageManipulation

        /// <summary>
        /// Any exception from ScaleImage, such as a RenderTransform that is not the expected
        /// TransformGroup, is caught and ignored, so the element is left as it was.
        /// </summary>
        private void ScaleImageRelative(UIElement SelectedElement, double scale)
        {
            try
            {
                ScaleImage(SelectedElement, GetImageScale(SelectedElement) + scale);

            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies a uniform scale only when the scaled width and height both exceed 160 and the
        /// scaled height stays below 500. For example, a 400x300 element at 0.5 gives a 150 height
        /// and is refused, while 1.18 gives 472x354 and is applied. The translation is then clamped
        /// so that the scaled box stays between 0 and 1440 horizontally and between 0 and 816
        /// vertically.
        /// </summary>
        private void ScaleImage(UIElement SelectedElement, double scale)
        {
            // enforce size restrictions, dont want objects to be too small (unable to manipulate)
            // or too big (too many pixels and difficult for two hands to span)
            if ((((SelectedElement.RenderSize.Height * scale) > MIN_HEIGHT && (SelectedElement.RenderSize.Width * scale) > MIN_WIDTH) &&
                ((SelectedElement.RenderSize.Height * scale) < MAX_HEIGHT || (SelectedElement.RenderSize.Height * scale) < MAX_HEIGHT)))
            {
                // set image to new values
                (SelectedElement.RenderTransform as TransformGroup).Children[1] = new ScaleTransform(scale, scale);

                // get actual x and y translation
                double tX = ((((SelectedElement.RenderTransform as TransformGroup).Children[0] as TranslateTransform).X));
                // The apparent left edge is Left + (1 - scale) * Width / 2 + tX * scale, which is
                // how a centred scale followed by a translation places the box. With Left 1100,
                // Width 400, scale 1.18 and tX 0, this edge is 1064 and the right edge 1536, so
                // the next branch sets tX to (1440 - 472 - 1064) / 1.18, about -81.4, putting the
                // right edge at exactly 1440.
                double tY = (((SelectedElement.RenderTransform as TransformGroup).Children[0] as TranslateTransform).Y);

                // prevent image scaling out of view
                if (Canvas.GetLeft(SelectedElement) + (1 - scale) * (SelectedElement.RenderSize.Width) / 2 + (tX * scale) + SelectedElement.RenderSize.Width * scale > 1440)
                {
                    tX = (1440 - (SelectedElement.RenderSize.Width) * scale - (Canvas.GetLeft(SelectedElement) + (1 - scale) * SelectedElement.RenderSize.Width / 2)) / scale;
                }
                else if (Canvas.GetLeft(SelectedElement) + (1 - scale) * SelectedElement.RenderSize.Width / 2 + (tX * scale) < 0)
                {
                    tX = 0 - ((Canvas.GetLeft(SelectedElement) + (1 - scale) * SelectedElement.RenderSize.Width / 2)) / scale;
                }

                if (Canvas.GetTop(SelectedElement) + (1 - scale) * (SelectedElement.RenderSize.Height) / 2 + (tY * scale) + SelectedElement.RenderSize.Height * scale > 816)
                {
                    tY = (816 - SelectedElement.RenderSize.Height * scale - (Canvas.GetTop(SelectedElement) + (1 - scale) * SelectedElement.RenderSize.Height / 2)) / scale;
                }
                else if (Canvas.GetTop(SelectedElement) + (1 - scale) * SelectedElement.RenderSize.Height / 2 + (tY * scale) < 0)
                {
                    tY = 0 - ((Canvas.GetTop(SelectedElement) + (1 - scale) * SelectedElement.RenderSize.Height / 2)) / scale;
                }

                // this is a bit of a hack, but make the translation proportional to the TransformCoordinates: Scale, Rotate and Translate, the scaling is proportional to
                // the apparent top-left of the image, so do below to keep positioned relative to center
                (SelectedElement.RenderTransform as TransformGroup).Children[0] = new TranslateTransform(tX, tY);
            }
        }

        /// <summary>
        /// Replaces the RotateTransform at index 2, pivoting about the element's centre.
        /// </summary>
        private void RotateImage(UIElement SelectedElement, double angle)
        {
            (SelectedElement.RenderTransform as TransformGroup).Children[2] = new RotateTransform(angle, SelectedElement.RenderSize.Width / 2, SelectedElement.RenderSize.Height / 2);
        }


        /// <summary>
        /// Sets absolute canvas coordinates, replacing any earlier Left and Top values.
        /// </summary>
        private void MoveImage(Image img, double x, double y)
        {
            img.SetValue(Canvas.LeftProperty, x);
            img.SetValue(Canvas.TopProperty, y);
        }


        /// <summary>
        /// moves the image this amount
        /// </summary>
        private void MoveImageRelative(Image img, double x, double y)
        {
            // A Left or Top that was never set reads as NaN, and adding to NaN leaves it NaN.
            double currentX = Canvas.GetLeft(img);
            double currentY = Canvas.GetTop(img);

            img.SetValue(Canvas.LeftProperty, currentX + x);
            img.SetValue(Canvas.TopProperty, currentY + y);
        }

        /// <summary>
        /// Works out the apparent top-left of the scaled element with the same formula as
        /// ScaleImage, then moves each axis on its own. Movement is allowed only if the element
        /// stays within 0 and the Corkboard's RenderSize, so a blocked x does not stop y from
        /// moving. A move that would cross an edge is skipped entirely rather than cut short.
        /// </summary>
        private void MoveControlsRelative(UIElement SelectedElement, double x, double y)
        {
            double scale = (((SelectedElement.RenderTransform as TransformGroup).Children[1] as ScaleTransform).ScaleX);
            double tX = ((SelectedElement.RenderTransform as TransformGroup).Children[0] as TranslateTransform).X;
            double tY = (((SelectedElement.RenderTransform as TransformGroup).Children[0] as TranslateTransform).Y);

            double priX = Canvas.GetLeft(SelectedElement) + (scale * tX) + (1 - scale) * (SelectedElement.RenderSize.Width) / 2;
            double priY = Canvas.GetTop(SelectedElement) + (scale * tY) + (1 - scale) * (SelectedElement.RenderSize.Height) / 2;

            // prevent image moving out of view
            Canvas cnvDisplay = (FirstTouchedControl as Corkboard).cnvDisplay;

            int adjustment;


            // A zero delta falls into this branch and adds nothing.
            if (x <= 0)
            {
                adjustment = (SelectedElement is ToDoList) ? -200 : -50;
                if (priX + x < 0)
                {
                }
                else
                {
                    Canvas.SetLeft(SelectedElement, Canvas.GetLeft(SelectedElement) + x);
                }
            }
            else if (x > 0)
            {
                adjustment = (SelectedElement is ToDoList) ? 1000 : 1200;
                if (priX + x + ((SelectedElement.RenderSize.Width * scale)) >
                    (FirstTouchedControl as Corkboard).RenderSize.Width)
                {
                }
                else
                {
                    Canvas.SetLeft(SelectedElement, Canvas.GetLeft(SelectedElement) + x);
                }
            }

            // prevent image moving out of view
            if (y <= 0)
            {
                adjustment = (SelectedElement is ToDoList) ? -270 : -50;

                if (priY + y < 0)
                {
                }
                else
                {
                    Canvas.SetTop(SelectedElement, Canvas.GetTop(SelectedElement) + y);
                }
            }
            else if (y > 0)
            {
                adjustment = (SelectedElement is ToDoList) ? 400 : 600;

                if (priY + y + (SelectedElement.RenderSize.Height) * scale > (FirstTouchedControl as Corkboard).RenderSize.Height)
                {
                }
                else
                {
                    Canvas.SetTop(SelectedElement, Canvas.GetTop(SelectedElement) + y);
                }
            }

        }

        /// <summary>
        /// Expands elements away from the canvas centre as the fingers spread. The step is
        /// NewScaleDist - OldScaleDist + 5: for example 120 and 100 give 25, so an element at x 300
        /// with a centre of 500 moves to 275, one right of the centre moves right, and one exactly
        /// at the centre stays put. The first call after a reset only records the finger gap.
        /// </summary>
        private void MoveControlsRelative(UIElement SelectedElement, double NewScaleDist, Point FirstPoint, Point SecondPoint)
        {
            double diffX = SecondPoint.X - FirstPoint.X;

            double x = Canvas.GetLeft(SelectedElement);
            double y = Canvas.GetTop(SelectedElement);
            if (centerLoc == null)
            {
                Canvas cnvDisplay = (FirstTouchedControl as Corkboard).cnvDisplay;
                centerLoc = new Point(cnvDisplay.RenderSize.Width / 2, cnvDisplay.RenderSize.Height / 2);
            }

            // OldScaleDist is not updated here, so the step grows against a fixed baseline for as
            // long as the fingers keep spreading.
            double scaleDifference = (NewScaleDist - OldScaleDist + 5) ;
            double diffY_1 = OldMouseLocForZoom.Y - FirstPoint.Y + 10;
            // check if this is the first pan
            if (prevDisplacement != 0)
            {
                // direction of motion
                int direction = (diffX >= prevDisplacement) ? 1 : -1;

                // positive direction
                if (x < centerLoc.Value.X)
                {
                    SelectedElement.SetValue(Canvas.LeftProperty, x - scaleDifference);
                }
                // negative direction
                else if (x > centerLoc.Value.X)
                {
                    SelectedElement.SetValue(Canvas.LeftProperty, x + scaleDifference);
                }
            }
            // Any zero gap, not only the first, makes the next call skip moving.
            prevDisplacement = diffX;

        }


        #endregion


        #region Methods

        /// <summary>
        /// calculates the distance between two points (uses the distance formula)
        /// </summary>
        public double FindDistance(Point a, Point b)
        {
            // Straight-line distance; identical points give 0.
            return Math.Sqrt(Math.Pow((b.X - a.X), 2) + Math.Pow((b.Y - a.Y), 2));
        }

        /// <summary>
        /// calculates the angle in radians between two points
        /// </summary>
        public double FindAngleBetween(Point a, Point b)
        {
            // Returns the arctangent of dx/dy, the angle measured from the vertical, in the range
            // -π/2 to π/2. When both points have the same Y the double division gives an infinity
            // and the result is ±π/2; identical points give NaN.
            return (a.Y > b.Y) ? Math.Atan((b.X - a.X) / (b.Y - a.Y)) : Math.Atan((a.X - b.X) / (a.Y - b.Y));
        }


        public void AddDebugText(string text)
        {
        }


        #endregion

        /// <summary>
        /// resets the touch gesture variables, used when we're sure we don't want to do another 
        /// pan, zoom, scale, move, etc because the user probably raised a finger (from touch or tip
        /// screen), and there's really no point in keeping the previous values in memory
        /// </summary>
        public void ResetTouchVariables()
        {
            // Clears the instance and static gesture state; assigning null to SecondTouchedControl
            // also sets IsMultiTouchOnTwoControls back to true.
            CurrentGesture = TouchGesture.Idle;


            

            // manipulation variables
            OldScaleDist = this.OldPanDist = this.PrevPanDist = PrevTheta = this.PrevScaleDist = 0;
            PrevMouseLoc = prevValue = OldMouseLocForZoom = OldMouseLoc = PrevMouseLocForSecondPoint = new Point(0, 0);
            FirstTouchedControl = null;
            SecondTouchedControl = null;
            prevDisplacement = 0;
            centerLoc = null;
            MultiTouch.IsMultiTouchOn = false ;

            
        }
        /// <summary>
        /// Has no exception handling, so an element without the expected TransformGroup and
        /// RotateTransform throws.
        /// </summary>
        public double GetImageAngle(UIElement SelectedControl)
        {
            return ((SelectedControl.RenderTransform as TransformGroup).Children[2] as RotateTransform).Angle;
        }

        /// <summary>
        /// Reads ScaleX on the assumption that scaling is uniform; any failure, such as a missing
        /// TransformGroup or too few children, yields the neutral scale 1.
        /// </summary>
        private double GetImageScale(UIElement SelectedElement)
        {
            try
            {
                return ((SelectedElement.RenderTransform as TransformGroup).Children[1] as ScaleTransform).ScaleX;
            }
            catch
            {
                return 1;

            }
        }

        #endregion

        public static bool IfMultiTouchUsed = false;
    }
}
