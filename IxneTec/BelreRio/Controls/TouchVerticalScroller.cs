namespace BelreRio.Controls {
    using System;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Threading;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using BelreRio.DAL.Common;

    /// <summary>
    /// Vertical touch scroller panel. Each child carries two attached points: ChildLocation, where
    /// it is drawn, and ChildTargetLocation, where it is heading. Input handlers only move targets.
    /// A background thread eases locations toward targets and, in Infinite mode, rotates children
    /// from one end to the other so the list wraps.
    /// </summary>
    public class TouchVerticalScroller : Panel
    {
        public delegate void DateChanged (DateTime Date, Object Source);
       
        #region Enums
        private delegate void RefreshViewThread (Object uie);
        /// <summary>
        /// Determines the limits of scrolling
        /// </summary>
        public enum ScrollModes
        {
            Finite,
            Infinite,
        }
        #endregion Enums
        #region Private Members
        public Window _window;
        private bool _allowScrolling;
        private double _nonScrollingVerticalDistanceTraveled;
        private double _centerOffset;
        private double _visibleHeight;
        private bool _horizontalThresholdMet = false;
        private double _maxHorizontalDistance = 200;
        private Point _previousLoc;
        private Point _currentLoc;
        private double _currentInertia;
        private bool _isBindingActive;
        private UIElement _itemOver;
        private int _numVisibleItems;
        private int _numItemsForScolling;
        private int _centerItem;
        private int _childCounter;
        public double _speed = 0;
        private double _throwSpeed = 0;
        private double _speedFalloff = 0.005;
        private double _speedModifier = 90;
        private bool _mouseMoved = false;
		private bool _stoppedWhileScrolling = false;
        private readonly EventHandler CompositionTarget_RenderingHandler;
        private bool _respondToInput = true;
        private int _direction = 1;
        private int itemScrolled = 0;
        private int _selectedItem = -1;
        private int _minimumNumberOfItems = 0;
        private bool _isScrolling = false;
        private bool _isMousedown = false;
        private  int  IsScrollingOnY = 0;
        private bool _replaceWithEmpties = false;
        private bool Overwritescrollstatus =  true;
        private bool ExecCode = false;
        private double _horizontaldistance = 0;
        private int IsMoveonYasix = 0;
        private double _terminalVelocity;
        private double _distanceToTravel;
        private double _horizontalDistanceTraveled;
        private double _horizontalOffset;
        private UIElement _itemMouseIsOver;
        private double _mouseMoveDiff;
        private bool _animateAfterRelease;
        private Point MouseScrollPosition;
        private int _horizontalDirection = 1;
        private double _horizontalDistancetoTravel = 0;
        private readonly EventHandler xyz;
        private bool _mouseDown;
        private double _horizontalScroll;
        private double _horizontalScrollingaftermouseRelease;
        private AutoResetEvent eventAdjustVisuals;
        private Thread adjustViewThread;
        private int _numRenderingTicks;
        private double _totalDistance;
        private double _maxDistance;
        private double _prePrevious;
        private bool _forceScrolling;

        private bool _UpdateLayoutStyle = false;
        #endregion Private Members
        #region Events
        public Double VerticaloffSet = 10;
        /// <summary>
        /// Indicates for everyone that is day is changed
        /// </summary>
        public event DateChanged onDayChanged;
        /// <summary>
        /// Setting true enables scrolling at once. Setting false changes nothing until the next
        /// measure recalculates _allowScrolling.
        /// </summary>
        public bool ForceScrolling
        {
            get
            {
                return _forceScrolling;
            }
            set
            {
                _forceScrolling = value;
                if (value)
                {
                    _allowScrolling = true;
                }
            }
        }
        public bool RespondToInput
        {
            get
            {
                return _respondToInput;
            }

            set
            {
                _respondToInput = value;
            }
        }

        public void SetIntialSelectedItemIndex(int SelectedIndex)
        {
            _selectedItem = SelectedIndex;
        }

        public int SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            // An out-of-range value wraps: at or past the count it becomes 0, and below 0 it
            // becomes the last index. A glide distance is prepared only when the chosen child
            // already has a local target.
            set
            {
                if (_selectedItem != value)
                {
                    int SelectedItem1 = value;

                    if (value >= InternalChildren.Count)
                    {
                        SelectedItem1 = 0;
                    }
                    else if (value<0)
                    {
                        SelectedItem1 = InternalChildren.Count-1;
                    }

                    if (InternalChildren[SelectedItem1].ReadLocalValue (ChildTargetLocationProperty) != DependencyProperty.UnsetValue)
                    {
                        double currY = ((Point)InternalChildren[SelectedItem1].ReadLocalValue (ChildTargetLocationProperty)).Y;
                        // The distance is the difference between the two children's target Y
                        // values. It uses the current _selectedItem as the starting point.
                        double newY = ((Point)InternalChildren[_selectedItem].ReadLocalValue (ChildTargetLocationProperty)).Y;
                        _distanceToTravel = currY - newY;
                        _animateAfterRelease = true;
                    }
                    _selectedItem = SelectedItem1;
                }
            }
        }

        public int MinimumNumberOfItems
        {
            get
            {
                return _minimumNumberOfItems;
            }

            set
            {
                _minimumNumberOfItems = value;
            }
        }

        public bool IsScrolling
        {
            get
            {
                return _isScrolling;
            }
        }

        public bool ReplaceWithEmpties
        {
            get
            {
                return _replaceWithEmpties;
            }

            set
            {
                _replaceWithEmpties = value;
            }
        }

        public bool MouseIsDown
        {
            get
            {
                return _mouseDown;
            }

            set
            {
                _mouseDown = value;
            }
        }

        public double HorizontalScroll
        {
            get
            {
                return _horizontalScroll;
            }

            set
            {
                _horizontalScroll = value;
            }
        }

      
        public double HorizontalScrollAfterMouseRelease
        {
            get
            {
                return _horizontalScrollingaftermouseRelease;
            }

            set
            {
                _horizontalScrollingaftermouseRelease = value;
            }
        }


        #endregion Events
        #region Dependency Properties
        /// <summary>
        /// The actual size of each child element
        /// </summary>
        public Size ChildSize
        {
            get
            {
                return (Size)GetValue (ChildSizeProperty);
            }

            set
            {
                SetValue (ChildSizeProperty, value);
            }
        }


        /// <summary>
        /// Default child size is 200 × 200. Every position on the grid is a multiple of
        /// ChildSize.Height.
        /// </summary>
        public static readonly DependencyProperty ChildSizeProperty =
           DependencyProperty.Register ("ChildSize", typeof (Size), typeof (TouchVerticalScroller),
           new FrameworkPropertyMetadata (new Size (200, 200), //the default child size
           new PropertyChangedCallback (OnSizeChanged))); //handles any change the the child sizes


        /// <summary>
        /// The number of vertical pixels to move in order to initiate horizontal elevator
        /// </summary>
        public double HorizontalMotionThreshold
        {
            get
            {
                return (double)GetValue (HorizontalMotionThresholdProperty);
            }

            set
            {
                SetValue (HorizontalMotionThresholdProperty, value);
            }
        }


        public static readonly DependencyProperty HorizontalMotionThresholdProperty =
                  DependencyProperty.Register ("HorizontalMotionThreshold", typeof (double), typeof (TouchVerticalScroller),
                  new FrameworkPropertyMetadata (40.0));


        /// <summary>
        /// True: Horizontal distance the mouse travels will alter container buttons.
        /// </summary>
        public bool RespondToHorizontalMotion
        {
            get
            {
                return (bool)GetValue (RespondToHorizontalMotionProperty);
            }

            set
            {
                SetValue (RespondToHorizontalMotionProperty, value);
            }
        }


        public static readonly DependencyProperty RespondToHorizontalMotionProperty =
                 DependencyProperty.Register ("RespondToHoriozontalMotion", typeof (bool), typeof (TouchVerticalScroller),
                 new FrameworkPropertyMetadata (false));


        /// <summary>
        /// Gets or sets the Inertia for the scroller
        /// </summary>
        public double Inertia
        {
            get
            {
                return (double)GetValue (InertiaProperty);
            }

            set
            {
                SetValue (InertiaProperty, value);
            }
        }


        public double ButtomScrollOffSet
        {
            get
            {
                return (double)GetValue (ButtomScrollOffSetProperty);
            }

            set
            {
                SetValue (ButtomScrollOffSetProperty, value);
            }
        }
        /// <summary>
        /// Registered dependency property for Intertia property
        /// </summary>
        public static readonly DependencyProperty InertiaProperty =
            DependencyProperty.Register ("Inertia", typeof (double), typeof (TouchVerticalScroller),
            new FrameworkPropertyMetadata (0.99));


        public static readonly DependencyProperty ButtomScrollOffSetProperty =
            DependencyProperty.Register ("ButtomScrollOffSet", typeof (double), typeof (TouchVerticalScroller),
            new FrameworkPropertyMetadata (0.0));



        /// <summary>
        /// Gets or sets the horizontal inertia.
        /// </summary>
        public double HorizontalInertia
        {
            get
            {
                return (double)GetValue (HorizontalInertiaProperty);
            }

            set
            {
                SetValue (HorizontalInertiaProperty, value);
            }
        }


        public static readonly DependencyProperty HorizontalInertiaProperty =
            DependencyProperty.Register ("HorizontalInertia", typeof (double), typeof (TouchVerticalScroller),
            new FrameworkPropertyMetadata (0.135));


        /// <summary>
        /// Vertical axis offset from Center
        /// </summary>
        public int CenterOffset
        {
            get
            {
                return (int)GetValue (CenterOffsetProperty);
            }

            set
            {
                SetValue (CenterOffsetProperty, value);
            }
        }


        public static readonly DependencyProperty CenterOffsetProperty =
            DependencyProperty.Register ("CenterOffset", typeof (int), typeof (TouchVerticalScroller),
            new FrameworkPropertyMetadata (0));


        /// <summary>
        /// Regular or infiite
        /// </summary>
        public ScrollModes ScrollingMode
        {
            get
            {
                return (ScrollModes)GetValue (ScrollingModeProperty);
            }

            set
            {
                SetValue (ScrollingModeProperty, value);
            }
        }


        public static readonly DependencyProperty ScrollingModeProperty =
            DependencyProperty.Register ("ScrollingMode", typeof (ScrollModes), typeof (TouchVerticalScroller),
            new FrameworkPropertyMetadata (ScrollModes.Infinite));



        /// <summary>
        /// Inertia used after the items are thrown
        /// </summary>
        public double ThrownInertia
        {
            get
            {
                return (double)GetValue (ThrownInertiaProperty);
            }

            set
            {
                SetValue (ThrownInertiaProperty, value);
            }
        }


        public static readonly DependencyProperty ThrownInertiaProperty =
            DependencyProperty.Register ("ThrownInertia", typeof (double), typeof (TouchVerticalScroller),
            new FrameworkPropertyMetadata (0.19));


        /// <summary>
        /// Item is centered when it becomes selected
        /// </summary>
        public bool CenterUponSelection
        {
            get
            {
                return (bool)GetValue (CenterUponSelectionProperty);
            }

            set
            {
                SetValue (CenterUponSelectionProperty, value);
            }
        }


        public static readonly DependencyProperty CenterUponSelectionProperty =
            DependencyProperty.Register (
            "CenterUponSelection", typeof (bool), typeof (TouchVerticalScroller),
            new FrameworkPropertyMetadata (true));
        #endregion Dependency Properties
        #region Constructor & Destructors

        public double VerticalScrollBarrier
        {
            get
            {
                return (double)GetValue (VerticalScrollBarrierProperty);
            }
            set
            {
                SetValue (VerticalScrollBarrierProperty, value);
            }
        }
        public static readonly DependencyProperty VerticalScrollBarrierProperty =
            DependencyProperty.Register ("VerticalScrollBarrier", typeof (double), typeof (TouchVerticalScroller));

        public TouchVerticalScroller ()
            : base ()
        {
            Focusable = true;
            eventAdjustVisuals = new AutoResetEvent (false);
            Loaded += new RoutedEventHandler (TouchScroller_Loaded);
            Unloaded += new RoutedEventHandler (TouchScroller_Unloaded);

           
        }
        #endregion Constructor & Destructors

        #region Change event

        /// <summary>
        /// Clears every target when ChildSize changes, so positions are rebuilt on the new spacing.
        /// Drawn locations are kept, and children ease from them.
        /// </summary>
        private static void OnSizeChanged (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TouchVerticalScroller scroller = d as TouchVerticalScroller;

            foreach (UIElement item in scroller.InternalChildren)
            {
                item.SetValue (ChildTargetLocationProperty, DependencyProperty.UnsetValue);
            }
        }

        #endregion Change event
        #region Private Event handlers

        /// <summary>
        /// Stopping at a child item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TouchScroller_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TouchScrollerDown();
            _previousLoc = e.GetPosition (this);
            _itemOver = e.Source as UIElement;
        }
        
        /// <summary>
        /// Shared press logic for mouse and stylus. It compares the first child's drawn position
        /// with its target. A gap over 0.5 px means a glide is still running.
        /// </summary>
        private void TouchScrollerDown()
        {
            double ChildLoc2 = 0;
            Point ItemToGet = new Point (0, 0);
            Point ItemToSet = new Point (0, 0);
            if (InternalChildren.Count > 0)
            {
                ItemToGet = (Point)InternalChildren[0].GetValue (ChildLocationProperty);
                ItemToSet = (Point)InternalChildren[0].GetValue (ChildTargetLocationProperty);
            }
            if (Overwritescrollstatus == false)
            {
                Overwritescrollstatus = true;
            }
            ChildLoc2 = ItemToGet.Y - ItemToSet.Y;
            // IsScrollingOnY still holds the state left by the previous gesture here, because it
            // is cleared only at the end of this method. A press freezes motion only if that
            // gesture was a vertical drag.
            if (Math.Abs (ChildLoc2) > 0.5)
            {
                if (IsScrollingOnY ==1)
                {
                    CommonDataFunctions.HasScrolled = true;
                    Overwritescrollstatus = false;
                    _stoppedWhileScrolling = true;
                    // Stops the glide in place: every target is set to the child's current
                    // location, so the next ticks see no gap. Overwritescrollstatus false keeps
                    // the move handlers from setting HasScrolled again during this press.
                    foreach (UIElement uie in InternalChildren)
                    {
                        Point uiep = (Point)uie.GetValue (TouchVerticalScroller.ChildLocationProperty);

                        uie.SetValue (TouchVerticalScroller.ChildTargetLocationProperty, uiep);
                    }
                    RespondToInput = true;
                }
            }
            else
            {
                _stoppedWhileScrolling = false;
                CommonDataFunctions.HasScrolled = false;
                Overwritescrollstatus = true;

            }
            // Per-gesture reset. Speed and distances start from zero, and easing goes back to the
            // normal Inertia, replacing the ThrownInertia a previous throw may have set.
            _speed = 0;
            _currentInertia = Inertia;
            _mouseMoved = false;
            _mouseDown = true;
            _nonScrollingVerticalDistanceTraveled = 0;
            _horizontalDistanceTraveled = 0;
            _horizontalThresholdMet = false;
            IsScrollingOnY = 0;
            _horizontaldistance = 0;
        }
        /// <summary>
        /// Handles the element loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TouchScroller_Loaded (object sender, RoutedEventArgs e)
        {
            this.SetHandles (true);
            if (adjustViewThread == null)
            {
                adjustViewThread = new Thread (AdjustVisuals);
                adjustViewThread.IsBackground = true;
                adjustViewThread.SetApartmentState (ApartmentState.STA);
                adjustViewThread.Start ();
            }
            else
            {
                if (adjustViewThread.ThreadState == (System.Threading.ThreadState.Background | System.Threading.ThreadState.Suspended))
                {
                    adjustViewThread.Resume ();
                }
                else
                {
                    // Resume throws if the thread is not suspended. That case is logged and load
                    // continues.
                    try
                    {
                        adjustViewThread.Resume ();
                    }
                    catch (Exception excep)
                    {
                        LorvoVan.Common.ExceptionLogger.AppendToLog (excep);
                    }
                }
            }
            // A transparent background makes the whole panel area hit-testable, so drags starting
            // in gaps between items are received.
            this.Background = Brushes.Transparent;
            _currentInertia = Inertia;
        }
        /// <summary>
        /// Handles the element Unloaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TouchScroller_Unloaded (object sender, RoutedEventArgs e)
        {
            // Handlers are detached and the pump is suspended while unloaded. Removing freshly
            // built delegates works because delegates for the same target and method compare
            // equal.
            this.SetHandles (false);
            adjustViewThread.Suspend ();
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Set most direct Center Element
        /// </summary>
        public void RefreshToDo ()
        {
            _childCounter = 0;
            double CenterItemHeight = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (_childCounter == _centerItem)
                {
                    child.SetValue (ChildTargetLocationProperty, new Point (0, _centerOffset - CenterItemHeight));
                    child.SetValue(ChildLocationProperty,new Point(0,_centerOffset - CenterItemHeight));
                }
                else
                {
                    child.SetValue (ChildTargetLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset - CenterItemHeight));
                    child.SetValue (ChildLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset - CenterItemHeight));
                }
                eventAdjustVisuals.Set ();
                _childCounter++;
            }
        }

        /// <summary>
        /// Jumps so the end of the content touches the panel bottom. Example: five 200 px children,
        /// no barrier, panel 600: overflow = 1000 − 600 = 400, so the grid is shifted up 400. If
        /// the content fits, nothing is shifted.
        /// </summary>
        public void ScrollToLastElement ()
        {
            _childCounter = 0;
            double TotalHeight = 0;
            double CenterItemHeight = 0;

            UIElement UIE;
            if (InternalChildren.Count == 1)
            {
                TotalHeight = InternalChildren[0].DesiredSize.Height;
            }
            else
            {
                foreach (object eachitem in InternalChildren)
                {
                    UIE=(UIElement)eachitem;
                    TotalHeight+=UIE.DesiredSize.Height;
                }
            }
            TotalHeight -= VerticalScrollBarrier;
            if (TotalHeight < this.RenderSize.Height)
            {
                CenterItemHeight = 0;
            }
            else
            {
                CenterItemHeight = (TotalHeight) - this.RenderSize.Height;
            }
            foreach (object each in InternalChildren)
            {
                UIE = (UIElement)each;
                if (_childCounter == _centerItem)
                {
                    UIE.SetValue (ChildTargetLocationProperty, new Point (0, _centerOffset - CenterItemHeight));
                    UIE.SetValue (ChildLocationProperty, new Point (0, _centerOffset - CenterItemHeight));
                }
                else
                {
                    UIE.SetValue (ChildTargetLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset - CenterItemHeight));
                    UIE.SetValue (ChildLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset - CenterItemHeight));
                }
                eventAdjustVisuals.Set ();
                _childCounter++;
            }
        }
        /// <summary>
        /// Method to Adjust Child Location when Already Added and AddCell called at Runtime
        /// </summary>
        public void AdjustScrollPosition ()
        {
            _childCounter = 0;
            double TotalHeight = 0;
            double CenterItemHeight = 0;
            UIElement UIE;
            if (InternalChildren.Count == 1)
            {
                TotalHeight = InternalChildren[0].DesiredSize.Height;
            }
            else
            {
                foreach (object eachitem in InternalChildren)
                {
                    UIE = (UIElement)eachitem;
                    TotalHeight += UIE.DesiredSize.Height;
                }
            }
            TotalHeight -= VerticalScrollBarrier;
            // Reads the first child, so at least one child must be present.
            Point uiep = (Point)InternalChildren[0].GetValue(TouchVerticalScroller.ChildLocationProperty);
            if (uiep.Y+TotalHeight < this.RenderSize.Height+10)
            {
                if (TotalHeight > this.RenderSize.Height)
                {
                    CenterItemHeight = (TotalHeight) - this.RenderSize.Height;
                }
                else
                {
                    CenterItemHeight = 0;
                }
            }
            foreach (object each in InternalChildren)
            {
                UIE = (UIElement)each;
                if (_childCounter == _centerItem)
                {
                    UIE.SetValue (ChildTargetLocationProperty, new Point (0, _centerOffset - CenterItemHeight));
                    UIE.SetValue (ChildLocationProperty, new Point (0, _centerOffset - CenterItemHeight));
                }
                else
                {
                    UIE.SetValue (ChildTargetLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset - CenterItemHeight));
                    UIE.SetValue (ChildLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset - CenterItemHeight));
                }
                eventAdjustVisuals.Set ();
                _childCounter++;
            }
        }

        #region Private methods
        /// <summary>
        /// Stets all the event handlers
        /// </summary>
        /// <param name="ToSetHandle"></param>
        private void SetHandles (bool ToSetHandle)
        {
            if (ToSetHandle)
            {
                PreviewMouseDown += new MouseButtonEventHandler (TouchScroller_PreviewMouseDown);
                PreviewMouseUp += new MouseButtonEventHandler (TouchScroller_MouseUp);
                PreviewMouseMove += new MouseEventHandler (TouchScroller_PreviewMouseMove);
                MouseEnter += new MouseEventHandler (TouchScroller_MouseEnter);
                MouseLeave += new MouseEventHandler (TouchScroller_MouseLeave);
                StylusButtonDown += new StylusButtonEventHandler (TouchVerticalScroller_StylusButtonDown);
                StylusMove += new StylusEventHandler (TouchVerticalScroller_StylusMove);
            }
            else
            {
                PreviewMouseDown -= new MouseButtonEventHandler (TouchScroller_PreviewMouseDown);
                PreviewMouseUp -= new MouseButtonEventHandler (TouchScroller_MouseUp);
                PreviewMouseMove -= new MouseEventHandler (TouchScroller_PreviewMouseMove);
                MouseEnter -= new MouseEventHandler (TouchScroller_MouseEnter);
                MouseLeave -= new MouseEventHandler (TouchScroller_MouseLeave);
                StylusButtonDown -= new StylusButtonEventHandler (TouchVerticalScroller_StylusButtonDown);
                StylusMove -= new StylusEventHandler (TouchVerticalScroller_StylusMove);
            }
        }
        #region Event Handler Stylus
        private void TouchVerticalScroller_StylusMove (object sender, StylusEventArgs e)
        {
            // _speed accumulates the whole vertical drag since the press. _throwSpeed keeps only
            // the last step, which MouseUp uses to tell a flick from a drag that ended at rest.
            _speed += e.GetPosition (this).Y - _previousLoc.Y;
            _throwSpeed = e.GetPosition (this).Y - _previousLoc.Y;
            _horizontalDistanceTraveled = e.GetPosition (this).X - _previousLoc.X;
            _horizontaldistance += e.GetPosition (this).X - _previousLoc.X;
            // The 20 px threshold separates a drag from a tap. Below it, MouseUp treats the
            // release as a click.
            if (Math.Abs (_speed) > 20)
            {

                _mouseMoved = true;
            }
            if (Overwritescrollstatus == true)
            {
                if (Math.Abs (_speed) > 20)
                {

                    CommonDataFunctions.HasScrolled = true;
                }
            }
           
            // The first move of a gesture switches to cached, low-quality bitmap rendering for
            // smoother dragging. State 1 marks the gesture as a vertical drag, so this runs once
            // per gesture. It is undone when the speed falls to zero.
            if (IsScrollingOnY == 0)
            {
                RenderOptions.SetCacheInvalidationThresholdMinimum (this, .5);
                RenderOptions.SetCacheInvalidationThresholdMaximum (this, 5);
                RenderOptions.SetCachingHint (this, CachingHint.Cache);

                RenderOptions.SetBitmapScalingMode (this, BitmapScalingMode.LowQuality);
                IsScrollingOnY = 1;

            }
            // Every child's target moves by the same step, so spacing is kept. The horizontal
            // branches all end with X = 0, so horizontal motion only updates
            // _horizontalThresholdMet.
            if (_allowScrolling)
            {
                double shift = 0;
                foreach (UIElement child in InternalChildren)
                {

                    Point loc = (Point)child.GetValue (ChildTargetLocationProperty);
                    loc.Y = loc.Y + (e.GetPosition (this).Y - _previousLoc.Y);
                    if (RespondToHorizontalMotion && child == _itemOver)
                    {
                        if ((Math.Abs (_horizontalDistanceTraveled) >= HorizontalMotionThreshold || _horizontalThresholdMet) && Math.Abs (_horizontalDistanceTraveled) < _maxHorizontalDistance)
                        {
                            _horizontalThresholdMet = true;
                            loc.X = 0;
                        }
                        else
                        {
                            loc.X = 0;
                        }
                    }
                    else
                    {
                        loc.X = 0;
                    }
                    // The limit is checked once, on the first child's position, and every child
                    // takes the same shift, so the spacing is kept.
                    if (child == InternalChildren[0])
                    {
                        double Temploc2 = loc.Y;
                        CheckScrollingLimit (ref Temploc2, true);
                        shift = Temploc2 - loc.Y;
                    }
                    loc.Y += shift;
                    child.SetValue (ChildTargetLocationProperty, loc);

                    eventAdjustVisuals.Set ();
                }
            }
            // The reference point is advanced after each move, so every step uses the delta since
            // the previous event, not since the press.
            _previousLoc = e.GetPosition(this);
        }
        private void TouchVerticalScroller_StylusButtonDown (object sender, StylusButtonEventArgs e)
        {
            TouchScrollerDown ();
            _previousLoc = e.GetPosition (this);
            _itemOver = e.Source as UIElement;
        }
        #endregion
        /// <summary>
        /// Rendering Methods to Be Used for Scroller
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompositionTarget_Rendering (object sender, EventArgs e)
        {

        }
        /// <summary>
        /// To Be Repositioned and updated UI
        /// </summary>
        private void AdjustVisuals ()
        {
            // Animation pump. Each pass runs UpdateElementPositions synchronously on the UI thread
            // at Render priority, then sleeps 25 ms, so there are at most about 40 ticks per
            // second. It then blocks until eventAdjustVisuals is signalled. Because the event is
            // an AutoResetEvent, one Set releases one more pass. Any code that changes a location
            // or target must call Set, or nothing moves until the next signal.
            while (true)
            {
                this.Dispatcher.Invoke (DispatcherPriority.Render, new ThreadStart (UpdateElementPositions));           
                Thread.Sleep (25);
                WaitHandle[] wh = new WaitHandle[] { eventAdjustVisuals };
                // The wait is infinite (-1). The loop idles only when no handler and no
                // still-moving child has called Set since the last pass.
                WaitHandle.WaitAll (wh, -1, false);
            }

        }
        /// <summary>
        /// Actual Touch Scroller Method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TouchScroller_PreviewMouseMove (object sender, MouseEventArgs e)
        {

			// Unlike the stylus handler, mouse moves count only while the left button is down and
			// RespondToInput is set.
			if (e.LeftButton == MouseButtonState.Pressed && RespondToInput)
			{
            _speed += e.GetPosition (this).Y - _previousLoc.Y;
            _throwSpeed = e.GetPosition (this).Y - _previousLoc.Y;
            _horizontalDistanceTraveled = e.GetPosition (this).X - _previousLoc.X;
            _horizontaldistance += e.GetPosition (this).X - _previousLoc.X;
            if (Math.Abs (_speed) > 20)
            {

               _mouseMoved = true;
            }
            if (Overwritescrollstatus == true)
            {
                if (Math.Abs (_speed) > 20)
                {

                    CommonDataFunctions.HasScrolled = true;
                }
            }
            if (IsScrollingOnY == 0)
            {
                RenderOptions.SetCacheInvalidationThresholdMinimum (this, .5);
                RenderOptions.SetCacheInvalidationThresholdMaximum (this, 5);
                RenderOptions.SetCachingHint (this, CachingHint.Cache);

                RenderOptions.SetBitmapScalingMode (this, BitmapScalingMode.LowQuality);
                IsScrollingOnY = 1;

            }
            if (_allowScrolling)
            {
                double shift = 0;
                foreach (UIElement child in InternalChildren)
                {

                    Point loc = (Point)child.GetValue (ChildTargetLocationProperty);
                    loc.Y = loc.Y + (e.GetPosition (this).Y - _previousLoc.Y);
                    if (RespondToHorizontalMotion && child == _itemOver)
                    {
                        if ((Math.Abs (_horizontalDistanceTraveled) >= HorizontalMotionThreshold || _horizontalThresholdMet) && Math.Abs (_horizontalDistanceTraveled) < _maxHorizontalDistance)
                        {
                            _horizontalThresholdMet = true;
                            loc.X = 0;
                        }
                        else
                        {
                            loc.X = 0;
                        }
                    }
                    else
                    {
                        loc.X = 0;
                    }
                    // The limit is checked once, on the first child's position, and every child
                    // takes the same shift, so the spacing is kept.
                    if (child == InternalChildren[0])
                    {
                        double Temploc2 = loc.Y;
                        CheckScrollingLimit (ref Temploc2,true);
                        shift = Temploc2 - loc.Y;
                    }
                        loc.Y += shift;
                        child.SetValue (ChildTargetLocationProperty, loc);
                   
                    eventAdjustVisuals.Set ();
                }
            }
                // The reference point is updated only for moves that passed the button and input
                // check.
                _previousLoc = e.GetPosition (this);
            }
        }
        /// <summary>
        /// Refresh item to Selected Indewx is not Selected
        /// </summary>
        public void Refresh ()
        {
            _UpdateLayoutStyle = false;
            Point loc = (Point)InternalChildren[SelectedItem].GetValue (ChildTargetLocationProperty);
            Point target = new Point (_centerOffset, loc.Y);
            InternalChildren[SelectedItem].SetValue (ChildTargetLocationProperty, target);
            InternalChildren[SelectedItem].SetValue (ChildLocationProperty, target);
            _animateAfterRelease = false;
            UpdateChildLocation ();
            CommonDataFunctions.IsTouchScrollerScrolling = false;
            _animateAfterRelease = false;
            HorizontalScrollAfterMouseRelease = 0;
            IsMoveonYasix = 0;
            UpdateSilentCentered (InternalChildren[SelectedItem], true);
        }
        /// <summary>
        /// Refresh Item to Given by Index
        /// </summary>
        /// <param name="ItemIndex"></param>
        public void Refresh (int ItemIndex)
        {
            // An index past the end is ignored. A valid one becomes the selection without running
            // the SelectedItem setter, so no glide is prepared.
            if (ItemIndex >= InternalChildren.Count)
            {
                return;
            }
            _selectedItem = ItemIndex;
            Point loc = (Point)InternalChildren[SelectedItem].GetValue (ChildTargetLocationProperty);
            Point target = new Point (_centerOffset, loc.Y);
            InternalChildren[SelectedItem].SetValue (ChildTargetLocationProperty, target);
            InternalChildren[SelectedItem].SetValue (ChildLocationProperty, target);
            eventAdjustVisuals.Set ();
            _animateAfterRelease = false;
            UpdateChildLocation ();
            CommonDataFunctions.IsTouchScrollerScrolling = false;
            _animateAfterRelease = false;
            HorizontalScrollAfterMouseRelease = 0;
            IsMoveonYasix = 0;
            UpdateSilentCentered (InternalChildren[SelectedItem], true);
        }
        /// <summary>
        /// Preview Selected  Item
        /// </summary>
        /// <param name="ItemIndex"></param>
        public void RefreshPreview (int ItemIndex)
        {
            
            _childCounter = 0;
            _centerItem = SelectedItem;            
            foreach (UIElement child in InternalChildren)
            {
                if (_childCounter == _centerItem)
                {
                    child.SetValue (ChildTargetLocationProperty, new Point (0, _centerOffset));
                
                }
                else
                {
                    child.SetValue (ChildTargetLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset));
                
                }
                _childCounter++;
            }
            UpdateSilentCentered (InternalChildren[SelectedItem], true);
            _animateAfterRelease = false;
            UpdateElementPositionsWithoutScrolling ();
            CommonDataFunctions.IsTouchScrollerScrolling = false;
            _animateAfterRelease = false;
            HorizontalScrollAfterMouseRelease = 0;
            IsMoveonYasix = 0;
            _mouseMoved = false;
            _speed = 0;
            _mouseDown=false;
        }

        /// <summary>
        /// Places every child in cyclic order after the selected one. virtualIndex is its distance
        /// going forward with wrap-around. With 5 children and selection 3: index 4 → 1, index 0 →
        /// 2, index 1 → 3.
        /// </summary>
        private void UpdateChildLocation()
        {
            int virtualIndex;
            double childLocY;
            Point newLoc = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                Point newchildLoc = new Point(0,0);
                if(i != SelectedItem)
                    {
                        UIElement child = InternalChildren[i];
                        if (i > SelectedItem)
                        {
                            virtualIndex = i - SelectedItem;
                        }
                        else
                        {
                            // Children before the selection count as coming after the end,
                            // wrapping around.
                            virtualIndex = InternalChildren.Count - SelectedItem + i;
                        }
                        childLocY = newLoc.Y + (virtualIndex * ChildSize.Height);
                        // With scrolling off and an even count, the visible limit is widened by
                        // half a child height to match the half-height centring in
                        // MeasureOverride. It is restored below, so _visibleHeight is unchanged
                        // afterwards.
                        if (!_allowScrolling && InternalChildren.Count % 2 == 0)
                        {
                            _visibleHeight += ChildSize.Height * .5;
                        }
                        
                        // A child that would fall below the visible limit is placed above the
                        // selection instead, (Count − virtualIndex) heights up. With 5 children,
                        // virtualIndex 3 goes 2 heights above.
                        if (childLocY > _visibleHeight)
                        {
                            int ExceedingItemIndex = InternalChildren.Count - virtualIndex;
                            double exceedingHeight = ChildSize.Height * ExceedingItemIndex;
                            newchildLoc.Y = newLoc.Y - exceedingHeight;
                            child.SetValue(ChildLocationProperty,newchildLoc);
                            child.SetValue(ChildTargetLocationProperty,newchildLoc);
                        }
                        else
                        {
                            newchildLoc.Y = childLocY;
                            child.SetValue(ChildLocationProperty,newchildLoc);
                            child.SetValue(ChildTargetLocationProperty,newchildLoc);
                        }
                        if (!_allowScrolling && InternalChildren.Count % 2 == 0)
                        {
                            _visibleHeight -= ChildSize.Height * .5;
                        }
                    }
            }
        }

        
        #region Public methods

        /// <summary>
        /// Selects the given item when CenterUponSelection is set.
        /// </summary>
        /// <param name="ivc"></param>
        public void SetCurrentSelectedItem (UIElement ivc)
        {
            // Ignored for null, and when CenterUponSelection is off. A child that is not in the
            // panel gives IndexOf −1, which the setter wraps to the last item.
            if (ivc != null)
            {
                if (CenterUponSelection == true)
                {
                    SelectedItem = InternalChildren.IndexOf (ivc);
                }
            }
        }

        #endregion Public methods
        private void TouchScroller_MouseDown (object sender, MouseButtonEventArgs e)
        {

        }



        /// <summary>
        /// Clamps a vertical value against the ends of the content, in Finite mode only. In
        /// Infinite mode the value is returned unchanged. The content height is the sum of the
        /// children's DesiredSize heights minus VerticalScrollBarrier.
        /// </summary>
        private void CheckScrollingLimit(ref Double totalDisplacement,bool resetDisplacement)
        {
            if (ScrollingMode == ScrollModes.Finite)
            {
                int LeftMostIndex;
                int RightMostIndex;
                double TotalScrollableHeight = 0;
                // A single child is measured on its own, and its index serves as both first and
                // last.
                if (InternalChildren.Count == 1)
                {
                    TotalScrollableHeight = InternalChildren[0].DesiredSize.Height;
                    LeftMostIndex = 0; RightMostIndex = 0;
                }
                else
                {
                    LeftMostIndex = 0; RightMostIndex = InternalChildren.Count - 1;
                    foreach (UIElement elem in InternalChildren)
                    {
                        TotalScrollableHeight += elem.DesiredSize.Height;
                    }
                    
                }
                TotalScrollableHeight = (TotalScrollableHeight - VerticalScrollBarrier);
                Point ChildLoc = (Point)InternalChildren[LeftMostIndex].GetValue (ChildLocationProperty);
                // Drag path: totalDisplacement arrives as the first child's new Y. Dragging down
                // (_speed > 0) past 5 px beyond the top pins it to 10. Dragging up (_speed < 0) far
                // enough that content plus VerticaloffSet would end above the panel bottom pins it
                // either so the content ends 10 px inside the bottom, or at 0 when the content is
                // not taller than the desired height.
                if (resetDisplacement==true)
                {
                    if (ChildLoc.Y + (totalDisplacement) - 5 > 0 && _speed>0)
                    {
                        totalDisplacement = 10;
                    }
                    if (totalDisplacement + TotalScrollableHeight + VerticaloffSet < this.RenderSize.Height && _speed < 0)
                    {
                        if (TotalScrollableHeight > this.DesiredSize.Height)
                        {
                            totalDisplacement = this.RenderSize.Height - (TotalScrollableHeight + 10);
                        }
                        else
                        {
                            totalDisplacement = 0;
                        }
                    }
                }
                else
                {
                    if (ChildLoc.Y - (totalDisplacement) - 5 > 0 && _speed > 0)
                    {
                        totalDisplacement = 0;
                    }
                    if (ChildLoc.Y + TotalScrollableHeight - (totalDisplacement) < this.RenderSize.Height && _speed < 0)
                    {
                        if (TotalScrollableHeight > this.RenderSize.Height)
                        {
                            totalDisplacement = TotalScrollableHeight - this.RenderSize.Height;
                        }
                        else
                        {
                            totalDisplacement = 0;
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// Consumes the momentum by continuing the offset based on current momentum
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TouchScroller_MouseUp (object sender, MouseButtonEventArgs e)
        {
            double ChildLoc3 = 0;
            if (_mouseMoved)
            {
                if (_allowScrolling)
                {
                    _currentInertia = ThrownInertia;

                    // A release counts as a throw only if the total drag (_speed) is at least 10
                    // px and the last single move step (_throwSpeed) was more than 5 px. A slow
                    // drag that ends at rest just stays where it was dragged.
                    if (Math.Abs (_speed) >= 10 && Math.Abs (_throwSpeed)>5)
                    {
                        CommonDataFunctions.HasScrolled = true;
                        _isScrolling = true;
                        int virtualIndex = 0;
                        virtualIndex = (int)(Math.Sign (_speed) * Math.Min (Math.Abs (_speed) / _visibleHeight * _speedModifier, InternalChildren.Count));
                        // A throw always advances two child heights in the direction of the
                        // accumulated drag.
                        virtualIndex = Math.Sign (_speed) * 2;
                        if (virtualIndex == 0)
                        {
                            virtualIndex = Math.Sign (_speed);
                        }
                        // The sign is flipped because the offset is subtracted below. With
                        // ChildSize.Height 200 and a downward drag, ChildLoc3 = -400, so every
                        // target ends 400 px below its grid slot.
                        ChildLoc3 = -(virtualIndex * ChildSize.Height);
                        _childCounter = 0;
                        CheckScrollingLimit(ref ChildLoc3,false);
                        // Throw targets are recomputed from the grid around _centerItem, not from
                        // current positions. The easing then runs from where the children were
                        // dropped to that grid position.
                        foreach (UIElement child in InternalChildren)
                        {
                            if (_childCounter == _centerItem)
                            {
                                child.SetValue (ChildTargetLocationProperty, new Point (0, _centerOffset - ChildLoc3));
                                
                            }
                            else
                            {
                                child.SetValue (ChildTargetLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset - ChildLoc3));
                                
                            }
                            eventAdjustVisuals.Set ();
                            _childCounter++;
                        }
                    }
                }
            }
            else
            {
                // A plain tap returns here before speed and the mouse-down flag are reset, unless
                // the press stopped a running glide.
                if (RespondToInput && !_stoppedWhileScrolling)
                {
                    return;
                }
            }
            _mouseMoved = false;
            _speed = 0;
            _mouseDown = false;
        }

        private void TouchScroller_MouseLeave (object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Leaving the panel with the button still down is treated as a release. The event
                // args are passed as null, and MouseUp does not read them.
                TouchScroller_MouseUp (sender, null);
            }
        }

        private void TouchScroller_MouseEnter (object sender, MouseEventArgs e)
        {
            // Re-entering with the button down starts a fresh drag: speed is cleared, the hovered
            // item is taken again, and normal inertia is restored.
            if (e.LeftButton == MouseButtonState.Pressed && RespondToInput == true)
            {
                _mouseMoved = false;
                _speed = 0;
                _itemOver = e.Source as UIElement;
                _currentInertia = Inertia;
            }
        }
        /// <summary>
        /// Measure also lays children out. It decides whether scrolling is allowed, picks the
        /// centre slot, and seeds positions for children that do not have any yet.
        /// </summary>
        protected override Size MeasureOverride (Size availableSize)
        {
            _allowScrolling = true;
            // RenderSize comes from the previous layout pass. On the first measure it is 0, and
            // the 800 fallback is used.
            if (!Double.IsNaN(this.RenderSize.Height))
            {
                if (this.RenderSize.Height > ButtomScrollOffSet)
                {
                    _visibleHeight = this.RenderSize.Height - ButtomScrollOffSet;
                }
                else
                {
                    _visibleHeight = this.RenderSize.Height;
                }
            }
            else
            {
                _visibleHeight = 800;
            }
            if (_visibleHeight == 0)
            {
                _visibleHeight = 800;
            }
            // CenterOffset moves the layout origin up by its value, since _centerOffset becomes
            // its negation.
            _centerOffset = 0;
            _centerOffset -= CenterOffset;
            _terminalVelocity = ChildSize.Height * 3;
            // A single child can never wrap, so it is forced to Finite.
            if (InternalChildren.Count == 1)
            {
                ScrollingMode = ScrollModes.Finite;
            }

            // Example: visible height 800 and child height 200 give 4 visible items, a threshold
            // of 6 for the scrolling layout, and centre slot round(800 / 200 × 0.5) = 2.
            _numVisibleItems = (int)(_visibleHeight / ChildSize.Height);
            _numItemsForScolling = _numVisibleItems + 2;
            _centerItem = (int)Math.Round (_visibleHeight / ChildSize.Height * .5);
            _childCounter = 0;

            // Keeps the selection in range after children were removed. -1 becomes 0.
            if (!(SelectedItem < InternalChildren.Count))
            {
                _selectedItem--;
            }
            if (SelectedItem == -1)
            {
                _selectedItem = 0;
            }

            // Scrolling layout. Child i is seeded at (i − centre) × height + offset. Only children
            // with no local value are seeded, so remeasuring never discards positions reached by
            // scrolling.
            if (_numItemsForScolling <= InternalChildren.Count)
            {
                foreach (object obj in InternalChildren)
                {
                    UIElement child = (UIElement)obj;
                    if (_childCounter == _centerItem)
                    {
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildLocationProperty, new Point (0, _centerOffset));
                        }
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildTargetLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildTargetLocationProperty, new Point (0, _centerOffset));
                        }
                        // A short-lived STA thread posts the centre child back to the UI
                        // dispatcher at Normal priority, so the call is queued rather than run
                        // inside measure.
                        ParameterizedThreadStart MytStart = new ParameterizedThreadStart(CallDispatcherforUpdateChildObject1);
                        Thread myt = new Thread(MytStart);
                        myt.SetApartmentState(ApartmentState.STA);
                        myt.Start(this.InternalChildren[this._centerItem]);
                    }
                    else
                    {
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset));
                        }
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildTargetLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildTargetLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset));
                        }
                    }
                    // Every child is measured at the fixed ChildSize, regardless of the size
                    // offered to the panel.
                    child.Measure(ChildSize);
                    _childCounter++;
                }
            }
            else
            {
                // Too few children to fill the scrolling threshold: scrolling is off, unless
                // ForceScrolling is set, or there is a single child taller than the visible height
                // once the barrier is subtracted.
                if (!ForceScrolling)
                {
                    if (InternalChildren.Count == 1)
                    {
                        if(InternalChildren[0].DesiredSize.Height-VerticalScrollBarrier <= _visibleHeight)
                        {
                            _allowScrolling = false;
                        }
                    }
                    else
                    {
                        _allowScrolling = false;
                    }
                }
                else
                {
                    _allowScrolling = true;
                }
                // The short list is centred. With 4 children the centre is index 2, and the even
                // count shifts the origin down by half a height (100 for 200 px children), so the
                // group sits symmetrically.
                _centerItem = InternalChildren.Count / 2;
                if (InternalChildren.Count % 2 == 0)
                {
                    _centerOffset += ChildSize.Height * 0.5;
                }
                foreach (object obj in InternalChildren)
                {
                    UIElement child = (UIElement)obj;
                    if (_childCounter == _centerItem)
                    {
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildLocationProperty, new Point (0, _centerOffset));
                        }
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildTargetLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildTargetLocationProperty, new Point (0, _centerOffset));
                        }
                    }
                    else
                    {
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset));
                        }
                        if (child.ReadLocalValue (TouchVerticalScroller.ChildTargetLocationProperty) == DependencyProperty.UnsetValue)
                        {
                            child.SetValue (TouchVerticalScroller.ChildTargetLocationProperty, new Point (0, (_childCounter - _centerItem) * ChildSize.Height + _centerOffset));
                        }
                    }
                    child.Measure(ChildSize);
                    eventAdjustVisuals.Set();

                    _childCounter++;
                }
            }
            // The panel asks for one child's width and the computed visible height.
            return new Size (ChildSize.Width, _visibleHeight);
        }
        /// <summary>
        /// Default implemetationfor ArrangeOverride()
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride (Size finalSize)
        {
            // Nothing is arranged once dispatcher shutdown has begun. Each child is placed at its
            // ChildLocation with size ChildSize. A child with no local ChildLocation fails the
            // Point cast; the exception is logged and the other children are still arranged.
            try
            {
                if (!this.Dispatcher.HasShutdownStarted)
                {
                    foreach (UIElement child in InternalChildren)
                    {
                        try
                        {
                            child.Arrange(new Rect(((Point)child.ReadLocalValue(ChildLocationProperty)), ChildSize));
                        }
                        catch (Exception excep)
                        {
                            LorvoVan.Common.ExceptionLogger.AppendToLog(excep);
                        }
                    }
                }
            }
            catch (Exception)
            { 
            }
            return finalSize;
        }

        private void UpdateCenterElement ()
        {

        }

       
        /// <summary>
        /// Updates item positions based on the momentum. This method is called whenever the adjustViewThread
        /// thread gets scheduled.
        /// </summary>
        private void UpdateElementPositions ()
        {
            
            _childCounter = 0;
            bool? isMovingLeft = null;
            UIElement child;
            Point loc, targetLoc;
            double delta, deltaX;

            // State 2 is handled only after release. In that state only the pending horizontal
            // travel is decayed, and no vertical easing or wrapping happens on that tick.
            if (IsScrollingOnY == 2 && _mouseDown ==false)
            {
                
                if (Math.Abs (_horizontalDistancetoTravel) > 0)
                {
                    if (!(InternalChildren.Count < _centerItem))
                    {
                        child = _itemOver;
                        if (child != null)
                        {
                            PerformVerticalScrolling (child,false);
                            eventAdjustVisuals.Set ();
                        }
                    }
                }
                
            }
            else
            {
                
                foreach (object obj in InternalChildren)
                {
                    child = (UIElement)obj;
                    loc = (Point)child.GetValue (ChildLocationProperty);
                    targetLoc = (Point)child.GetValue (ChildTargetLocationProperty);

                    delta = loc.Y - targetLoc.Y;
                    deltaX = loc.X - targetLoc.X;

                    // Easing step: each tick the location covers the fraction _currentInertia of
                    // the remaining gap. With ThrownInertia 0.19, a 100 px gap becomes 81, then
                    // 65.6, then 53.1, and so on. With Inertia 0.99 it is almost a snap. The child
                    // counts as arrived once the gap is 0.5 px or less, and is then set exactly
                    // onto its target.
                    if (Math.Abs (delta) > 0.5)
                    {
                        loc.Y -= delta * _currentInertia;
                        // Wrap detection looks only at the first child in collection order
                        // (_childCounter == 0). If it has moved up by a full child height or more,
                        // the first child is moved to the end. If it has moved below 0, the last
                        // child is moved to the front. This works only while collection order
                        // matches vertical order, so the rotation below must keep that order.
                        if (_childCounter == 0 && loc.Y <= -ChildSize.Height && _allowScrolling)
                        {
                            isMovingLeft = false;
                            _speed = 0;
                        }
                        else if (_childCounter == 0 && loc.Y > 0 && _allowScrolling)
                        {
                            _speed = 0;
                            isMovingLeft = true;
                        }
                       // This runs only inside the branch where the gap exceeds 0.5.
                       // RespondToInput is therefore turned back on only when a child's gap falls
                       // in the narrow band above 0.5 and below 0.52.
                       if (Math.Abs (delta) < 0.52)
                        {
                            RespondToInput = true;
                        }
                    }
                    else
                    {
                        _isScrolling = false;
                        loc.Y = targetLoc.Y;
                    }
                    if (Math.Abs (deltaX) > 0.5)
                    {
                        loc.X -= deltaX * Inertia * 0.75;
                    }
                    // A child is written back, and the pump re-signalled, only while it is still
                    // off target on either axis. This keeps the thread awake until every child has
                    // settled.
                    if (Math.Abs (deltaX) > 0.5 || Math.Abs (delta) > 0.5)
                    {

                        child.SetValue (ChildLocationProperty, loc);
                        ParameterizedThreadStart MytStart = new ParameterizedThreadStart(CallDispatcherforUpdateSilentCenteredToFalse);
                        Thread myt = new Thread(MytStart);
                        myt.SetApartmentState(ApartmentState.STA);
                        myt.Start(child);
                        eventAdjustVisuals.Set ();

                    }
                    _childCounter++;
                }

                // Finite mode never rotates children, whatever the first-child test found.
                if (ScrollingMode == ScrollModes.Finite)
                {
                    isMovingLeft = null;
                }

                if (isMovingLeft == true)
                {

                    // Rotation needs at least two children, because it reads indices 0 and 1 (or
                    // the last two).
                    double r = ((Point)InternalChildren[0].ReadLocalValue(ChildLocationProperty)).Y;
                    double r1 = ((Point)InternalChildren[1].ReadLocalValue(ChildLocationProperty)).Y;
                    double l = ((Point)InternalChildren[0].ReadLocalValue(ChildTargetLocationProperty)).Y;
                    double l1 = ((Point)InternalChildren[1].ReadLocalValue(ChildTargetLocationProperty)).Y;
                    // The new position is extrapolated one spacing beyond the first child. With r
                    // = 0 and r1 = 200, Ny = 0 - (200 - 0) = -200, so the moved child lands
                    // exactly one slot above. The target is extrapolated the same way, so the
                    // moved child keeps easing in step with the others.
                    double Ny = r - (r1 - r);
                    double Ny1 = l - (l1 - l);
                    child = InternalChildren[InternalChildren.Count - 1];

                    // The child is removed, given its new points while detached, then reinserted
                    // at index 0. This keeps collection order equal to vertical order for the next
                    // first-child test.
                    InternalChildren.Remove (child);
                    child.SetValue (ChildLocationProperty, new Point (0, Ny)); 
                    child.SetValue (ChildTargetLocationProperty, new Point (0, Ny1));
                    eventAdjustVisuals.Set ();
                    InternalChildren.Insert (0, child);


                    ParameterizedThreadStart MytStart = new ParameterizedThreadStart(CallLeftScrollDispatcher);
                    Thread myt = new Thread(MytStart);
                    myt.SetApartmentState(ApartmentState.STA);
                    myt.Start(child);
                }
                else if (isMovingLeft == false)
                {

                    // Mirror of the case above. The first child is placed one spacing below the
                    // current last child and appended.
                    double r = ((Point)InternalChildren[InternalChildren.Count -1 ].ReadLocalValue(ChildLocationProperty)).Y;
                    double r1 = ((Point)InternalChildren[InternalChildren.Count -2 ].ReadLocalValue(ChildLocationProperty)).Y;
                    double l = ((Point)InternalChildren[InternalChildren.Count -1 ].ReadLocalValue(ChildTargetLocationProperty)).Y;
                    double l1 = ((Point)InternalChildren[InternalChildren.Count -2 ].ReadLocalValue(ChildTargetLocationProperty)).Y;
                    double Ny = r - (r1 - r);
                    double Ny1 = l - (l1 - l);
                    child = InternalChildren[0];
                    InternalChildren.Remove (child);
                    child.SetValue (ChildLocationProperty, new Point (0, Ny));
                    child.SetValue (ChildTargetLocationProperty, new Point (0, Ny1));
                    eventAdjustVisuals.Set ();
                    InternalChildren.Add (child);

                    ParameterizedThreadStart MytStart= new ParameterizedThreadStart(CallRightScrollDispatcher);
                    Thread myt = new Thread(MytStart);
                    myt.SetApartmentState(ApartmentState.STA);
                    myt.Start(child);
                }

                // Marks that a scroll happened, so full-quality rendering is restored once when
                // the speed dies out.
                _UpdateLayoutStyle = true;
            }
            // _speed decays by _speedFalloff (0.5%) per tick. A speed of 100 drops to about 60.6
            // after 100 ticks. Below 0.1 it is zeroed, and the cached, low-quality render options
            // set at drag start are undone once.
            if (Math.Abs (_speed) > 0.1)
            {
                _speed -= _speed * _speedFalloff;
            }
            else 
            {
                if (_UpdateLayoutStyle == true)
                {
                    RenderOptions.SetBitmapScalingMode (this, BitmapScalingMode.HighQuality);
                    RenderOptions.SetCachingHint (this, CachingHint.Unspecified);
                     ParameterizedThreadStart MytStart= new ParameterizedThreadStart(CallDispatcherforUpdateChildObject1);
                    Thread myt = new Thread(MytStart);
                    myt.SetApartmentState(ApartmentState.STA);
                    myt.Start(this.InternalChildren[this._centerItem]);
                    _UpdateLayoutStyle = false;
                }
                _speed = 0;
            }
            // Leaves state 2 once the horizontal travel left is under 0.1, so the next tick goes
            // back to vertical easing.
            if (_mouseDown == false)
            {
                if (IsScrollingOnY == 2)
                {
                    if (Math.Abs(_horizontalDistancetoTravel) < .1)
                    {
                        _horizontalDistancetoTravel = 0;
                        IsScrollingOnY = 0;
                    }
                }
            }
            
        }

        private void CallLeftScrollDispatcher(Object uie)
        {
            // DataBind priority runs before Render on the dispatcher queue.
            this.Dispatcher.Invoke (DispatcherPriority.DataBind, new RefreshViewThread (ScrolltoLeft), uie);
        }
        private void CallRightScrollDispatcher(Object uie)
        {
            this.Dispatcher.Invoke (DispatcherPriority.DataBind, new RefreshViewThread (ScrolltoRight), uie);
        }

        private void ScrolltoLeft (Object uie)
        {
            UpdateChildObject ((UIElement)uie, 1, -1);
        }
        private void ScrolltoRight (Object uie)
        {
            UpdateChildObject ((UIElement)uie, 1, 1);
        }




        /// <summary>
        /// Sets each child's location to its target without easing.
        /// </summary>
        private void UpdateElementPositionsWithoutScrolling ()
        {
            _childCounter = 0;
            bool? isMovingLeft = null;
            UIElement child;
            Point loc, targetLoc;
            double delta;
            foreach (object obj in InternalChildren)
            {
                child = (UIElement)obj;
                loc = (Point)child.GetValue (ChildLocationProperty);
                targetLoc = (Point)child.GetValue (ChildTargetLocationProperty);

                delta = _centerOffset - loc.Y;
                loc.Y -= delta;
                // The edge check depends only on SelectedItem, so it gives the same result on
                // every loop pass.
                if (SelectedItem == 0 && InternalChildren.Count > 1)
                {
                    isMovingLeft = true;
                }
                
                if (SelectedItem == InternalChildren.Count-1 && InternalChildren.Count > 1)
                {
                    isMovingLeft = false;
                }
                child.SetValue (ChildLocationProperty, targetLoc);
               
                _childCounter++;
            }
            if (isMovingLeft == true)
            {

                double currentY = ((Point)InternalChildren[0].ReadLocalValue(ChildLocationProperty)).Y;
                double currentY1 = ((Point)InternalChildren[1].ReadLocalValue(ChildLocationProperty)).Y;
                double targetY = ((Point)InternalChildren[0].ReadLocalValue(ChildTargetLocationProperty)).Y;
                double targetY1 = ((Point)InternalChildren[1].ReadLocalValue(ChildTargetLocationProperty)).Y;
                double NewY = currentY - (currentY1 - currentY);
                double NewTargetY = targetY - (targetY1 - targetY);
                child = InternalChildren[InternalChildren.Count - 1];

                InternalChildren.Remove(child);
                // The rotated child is given the extrapolated target as both location and target,
                // so it appears already in place.
                child.SetValue(ChildLocationProperty, new Point(0, NewTargetY));
                child.SetValue(ChildTargetLocationProperty, new Point(0, NewTargetY));
                InternalChildren.Insert(0, child);
               
            }
            else if (isMovingLeft == false)
            {

                double currentY = ((Point)InternalChildren[InternalChildren.Count - 1].ReadLocalValue(ChildLocationProperty)).Y;
                double currentY1 = ((Point)InternalChildren[InternalChildren.Count - 2].ReadLocalValue(ChildLocationProperty)).Y;
                double targetY = ((Point)InternalChildren[InternalChildren.Count - 1].ReadLocalValue(ChildTargetLocationProperty)).Y;
                double targetY1 = ((Point)InternalChildren[InternalChildren.Count - 2].ReadLocalValue(ChildTargetLocationProperty)).Y;
                double NewY = currentY - (currentY1 - currentY);
                double NewTargetY = targetY - (targetY1 - targetY);
                child = InternalChildren[0];
                InternalChildren.Remove(child);
                child.SetValue(ChildLocationProperty, new Point(0, NewTargetY));
                child.SetValue(ChildTargetLocationProperty, new Point(0, NewTargetY));
                InternalChildren.Add(child);
                
            }




        }
        



















        private void PerformVerticalScrolling (UIElement child,bool ResetHorizontalScrolloffset)
        {
            if (BelreRio.CommonControls.Common.IsEventResizingActive == true)
            {
                return;
            }
            // Each call removes the HorizontalInertia fraction of the remaining horizontal travel.
            // With 0.135, a travel of 100 becomes 86.5, then about 74.8. Nothing is done while the
            // shared resize flag is active.
            double iX = _horizontalDistancetoTravel * HorizontalInertia;
            _horizontalDistancetoTravel -= iX;

        }
        #endregion Private methods

        private void UpdateChildObject (UIElement child, int virtualIndex, int direction)
        {
        
        }

        /// <summary>
        /// Lets the shared enable and disable signal turn input on or off once BindContentRendring
        /// has subscribed.
        /// </summary>
        private void Common_onEnableDisableScrolling (bool flag)
        {
            RespondToInput = flag;
        }


        #endregion Scroller Methods

        #region Virtualizer Methods
        private delegate void UpdateSilentCenter(Object child);
        private void CallDispatcherforUpdateChildObject1(Object child)
        {
             // Posts the call to the UI thread at Normal priority. This is needed because the
             // caller is a helper thread, and it waits there until the call completes.
             this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateSilentCenter(UpdateChildObject1), child);
        }
        private void UpdateChildObject1 (Object Child)
        {
            UIElement child = (UIElement)Child;
        }

        private void CallDispatcherforUpdateSilentCenteredToFalse(Object child)
        {
             this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateSilentCenter(UpdateSilentCenteredToFalse), child);
        }
        private void UpdateSilentCenteredToFalse (Object Child)
        {
            UIElement child = (UIElement)Child;
        }

        private void UpdateSilentCentered (UIElement child, bool NewValue)
        {
           
        }

        #endregion Virtualizer Methods
        #region Public Methods

        /// <summary>
        /// Binds the container regenration event
        /// </summary>
        public void BindContentRendring ()
        {
            // Guarded by _isBindingActive, so repeated calls do not subscribe the shared scrolling
            // toggle twice.
            try
            {
                if (!_isBindingActive)
                {
                    _currentInertia = Inertia;
                    BelreRio.CommonControls.Common.onEnableDisableScrolling += new BelreRio.CommonControls.Common.EnableDisableScrolling (Common_onEnableDisableScrolling);
                    if (adjustViewThread.ThreadState == (System.Threading.ThreadState.Background | System.Threading.ThreadState.Suspended))
                    {
                        adjustViewThread.Resume ();
                    }
                    else
                    {
                        try
                        {
                            adjustViewThread.Resume ();
                        }
                        catch
                        {//ignore
                        }
                    }
                    _isBindingActive = true;
                }
            }
            catch (Exception excep)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog (excep);
            }
        }

        /// <summary>
        /// Releases the regeneration event
        /// </summary>
        public void ReleaseContentRendring ()
        {
            // Detaches the shared toggle and suspends the pump. The thread must already have been
            // started by Loaded.
            BelreRio.CommonControls.Common.onEnableDisableScrolling -= new BelreRio.CommonControls.Common.EnableDisableScrolling (Common_onEnableDisableScrolling);
            _isBindingActive = false;
            adjustViewThread.Suspend ();
        }

        /// <summary>
        /// Removes the element
        /// </summary>
        /// <param name="ItemToRemove"></param>
        public void RemoveItem (FrameworkElement ItemToRemove)
        {
            // Clearing both points lets MeasureOverride seed fresh positions if the element is
            // added again.
            ItemToRemove.SetValue (ChildLocationProperty, DependencyProperty.UnsetValue);
            ItemToRemove.SetValue (ChildTargetLocationProperty, DependencyProperty.UnsetValue);
            InternalChildren.Remove (ItemToRemove);
            eventAdjustVisuals.Set ();
            // Keeps the selection in range after removal. An empty panel gives 0.
            if (!(SelectedItem < InternalChildren.Count))
            {
                _selectedItem--;
            }
            if (SelectedItem == -1)
            {
                _selectedItem = 0;
            }
            UpdateCenterElement ();
        }
        /// <summary>
        /// Removes item
        /// </summary>
        /// <param name="ItemToRemove"></param>
        public void RemoveItem(UIElement ItemToRemove)
        {
            // Switches to throw inertia so the remaining children glide into the gap. The attached
            // points of the removed element are left as they are.
            _currentInertia = ThrownInertia;
            InternalChildren.Remove(ItemToRemove);
        }
        /// <summary>
        /// Inserts the item
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="ItemToInsert"></param>
        public void InsertItem (int Index, UIElement ItemToInsert)
        {
            // One fifth of the normal inertia gives a slow glide while the layout makes room, and
            // z-index 100 draws the inserted item above its neighbours.
            _currentInertia = Inertia * 0.2;
            InternalChildren.Insert (Index, ItemToInsert);
            ItemToInsert.SetValue (ZIndexProperty, 100);
        }
        /// <summary>
        /// Add item virtually
        /// </summary>
        /// <param name="ItemToAdd"></param>
        public void AddToVirtualLeft (FrameworkElement ItemToAdd)
        {
            int Index = 0;
            double centeroffset = _centerOffset;
            // Finds the last child drawn above the centre line and inserts before it. If there is
            // none, or it is index 0, the item is appended.
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                double locationPoint = ((Point)InternalChildren[i].ReadLocalValue (ChildLocationProperty)).Y;
                if (locationPoint < centeroffset)
                {
                    Index = i;
                }
            }
            if (Index == 0)
            {
                InternalChildren.Add (ItemToAdd);
            }
            else
            {
                InternalChildren.Insert (Index, ItemToAdd);
            }
        }
        /// <summary>
        /// Adds the item at the end
        /// </summary>
        /// <param name="ItemToInsert"></param>
        public void InsertItem (UIElement ItemToInsert)
        {
            InsertItem (InternalChildren.Count, ItemToInsert);
        }
        public void AddToVirtualRight (FrameworkElement ItemToAdd)
        {
            int Index = 0;
            double centeroffset = _centerOffset;
            // Finds the last child drawn at least one child height below the centre line. If there
            // is none, or it is index 0, the item is appended.
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                double locationPoint = ((Point)InternalChildren[i].ReadLocalValue (ChildLocationProperty)).Y;

                if (locationPoint >= (centeroffset) + (ChildSize.Height))
                {
                    Index = i;
                }
            }
            if (Index == 0)
            {
                InternalChildren.Add (ItemToAdd);
            }
            else
            {
                InternalChildren.Insert (Index, ItemToAdd);
            }
        }

        public void AddToRight (FrameworkElement ItemToAdd)
        {
            InternalChildren.Add (ItemToAdd);
        }

        public void AddToVirtualRightAfter (FrameworkElement ItemToAdd, int index)
        {

            // Past the end the item is appended. An index equal to Count also inserts at the end.
            if (index > InternalChildren.Count)
            {
                InternalChildren.Add (ItemToAdd);
            }
            else
            {
                InternalChildren.Insert (index, ItemToAdd);
            }
        }
        #endregion Public Methods
        #region Static elements
        public static void SetChildLocation (UIElement element, Point point)
        {
            element.SetValue (ChildLocationProperty, point);
        }

        public static Point GetChildLocation (UIElement element)
        {
            return (Point)element.GetValue (ChildLocationProperty);
        }

        public static void SetChildTargetLocation (UIElement element, Point point)
        {
            element.SetValue (ChildTargetLocationProperty, point);
        }

        public static Point GetChildTargetLocation (UIElement element)
        {
            return (Point)element.GetValue (ChildTargetLocationProperty);
        }

        /// <summary>
        /// Theposition of the item in the Canvas
        /// </summary>  
        private static readonly DependencyProperty ChildLocationProperty =
           DependencyProperty.RegisterAttached ("ChildLocation", typeof (Point), typeof (TouchVerticalScroller),
           new FrameworkPropertyMetadata (new Point (), FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// The position of the item that scroller is aiming for
        /// </summary>
        private static readonly DependencyProperty ChildTargetLocationProperty =
           DependencyProperty.RegisterAttached ("ChildTargetLocation", typeof (Point), typeof (TouchVerticalScroller));

        #endregion Static elements

        static TouchVerticalScroller ()
        {
            // Makes the panel look up its default style under its own type key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata (typeof (TouchVerticalScroller),
                new FrameworkPropertyMetadata (typeof (TouchVerticalScroller)));
        }
    }
}
