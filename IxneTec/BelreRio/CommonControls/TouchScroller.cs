/*
 * Lays out equal-sized children in a horizontal row that wraps around like a ring, lets the user
 * drag it with the mouse, and then glides it to rest with a friction animation. MeasureOverride
 * places every child around the selected one at a center slot and stores two attached values per
 * child: where it is drawn now and where it is headed. ArrangeOverride only draws each child at
 * its current location. While the panel is loaded, a per-frame handler on
 * CompositionTarget.Rendering drives all motion. During a press it moves the selected child's
 * target with the pointer; otherwise it re-picks the child nearest the center; in both cases
 * UpdateElementPositions then moves locations toward targets. The mouse handlers share state
 * fields with that handler: a press resets them, and a release or leave turns the last per-frame
 * pointer step into _distanceToTravel, which the after-release animation uses up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelreRio.CommonControls
{
    public class TouchScroller : Panel
    {

        #region Attached Properties (used by child elements)

        /// <summary>
        /// Where the child is drawn now; ArrangeOverride places each child at this point, and
        /// because the metadata flags AffectsParentArrange, every write during an animation frame
        /// schedules a new arrange of this panel.
        /// </summary>
        private static readonly DependencyProperty ChildLocationProperty =
            DependencyProperty.RegisterAttached(
            "ChildLocation",
            typeof(Point),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(
                default(Point),
                FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// The target location is the location where the child is moving towards,
        /// but isn't there yet.
        /// </summary>
        private static readonly DependencyProperty ChildTargetLocationProperty =
            DependencyProperty.RegisterAttached(
            "ChildTargetLocation",
            typeof(Point),
            typeof(TouchScroller));                                                        
              
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the ChildSize dependency property
        /// </summary>
        public static readonly DependencyProperty ChildSizeProperty =
            DependencyProperty.Register(
            "ChildSize",
            typeof(Size),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(new Size(200, 200)));

        /// <summary>
        /// Identifies the CenterOffset dependency property
        /// </summary>
        public static readonly DependencyProperty CenterOffsetProperty =
            DependencyProperty.Register(
            "CenterOffset",
            typeof(int),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Identifies the IsScrolling dependency property
        /// </summary>
        public static readonly DependencyProperty IsScrollingProperty =
            DependencyProperty.Register(
            "IsScrolling",
            typeof(bool),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(false));
       
        /// <summary>
        /// Identifies the VerticalMotionThreshold dependency property
        /// </summary>
        public static readonly DependencyProperty VerticalMotionThresholdProperty =
            DependencyProperty.Register(
            "VerticalMotionThreshold",
            typeof(double),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(40.0));

        /// <summary>
        /// Identifies the RespondToVerticalMotion dependency property
        /// </summary>
        public static readonly DependencyProperty RespondToVerticalMotionProperty =
            DependencyProperty.Register(
            "RespondToVerticalMotion",
            typeof(bool),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Identifies the FrictionAfterRelease dependency property
        /// </summary>
        public static readonly DependencyProperty FrictionAfterReleaseProperty =
            DependencyProperty.Register(
            "FrictionAfterRelease",
            typeof(double),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(0.075));

        /// <summary>
        /// Identifies the FrictionBeforeRelease dependency property
        /// </summary>
        public static readonly DependencyProperty FrictionBeforeReleaseProperty =
            DependencyProperty.Register(
            "FrictionBeforeRelease",
            typeof(double),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(0.4)); 
        /// <summary>
        /// Identifies the MotionStopThreshold dependency property
        /// </summary>
        public static readonly DependencyProperty MotionStopThresholdProperty =
            DependencyProperty.Register(
            "MotionStopThreshold",
            typeof(double),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(1.0));

        /// <summary>
        /// Identifies the CenterUponSelection dependency property
        /// </summary>
        public static readonly DependencyProperty CenterUponSelectionProperty =
            DependencyProperty.Register(
            "CenterUponSelection",
            typeof(bool),
            typeof(TouchScroller),
            new FrameworkPropertyMetadata(true));          
       
        #endregion

        /// <summary>
        /// Index of the child sitting in the center slot. A new value is not stored directly: it
        /// wraps into range, the gap between that child's target X and the current child's becomes
        /// _distanceToTravel, and the after-release animation slides the row by that much, after
        /// which UpdateCenterElement, run on each unpressed frame, selects whatever child then sits
        /// at the center.
        /// </summary>
        public int SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    int tempLocal = value;
                    // Values at or past the end become 0 and negative values become the last
                    // index, so with 5 children, 5 or 7 give 0 and -1 gives 4.
                    if (value >= InternalChildren.Count)
                    {
                        tempLocal = 0;
                    }
                    else if (value < 0)
                    {
                        tempLocal = InternalChildren.Count - 1;
                    }
                    // Both reads need a local target location on the children, which
                    // MeasureOverride sets. Example: current target X 700, new child's target X
                    // 900 gives _distanceToTravel 200; each after-release step subtracts from X,
                    // so the row moves 200 px left and the new child lands at 700.
                    double landingZone = ((Point)InternalChildren[tempLocal].ReadLocalValue(ChildTargetLocationProperty)).X;
                    double currentlyAt = ((Point)InternalChildren[_selectedItem].ReadLocalValue(ChildTargetLocationProperty)).X;
                    _distanceToTravel = landingZone - currentlyAt;
                    _animateAfterRelease = true;
                }
            }
        }
        public int MinimumNumberOfItems
        {
            get { return _minimumNumberOfItems; }
            set { _minimumNumberOfItems = value; }
        }

        public bool ReplaceWithEmpties
        {
            get { return _replaceWithEmpties; }
            set { _replaceWithEmpties = value; }
        }
        /// <summary>
        /// Exposes the same press flag that the mouse handlers and the per-frame handler test.
        /// </summary>
        public bool MouseIsDown
        {
            get { return _mouseDown; }
            set { _mouseDown = value; }
        }

        public Window _window;

        /// <summary>
        /// True when the children cover the layout width plus one slot, as decided in
        /// MeasureOverride; when false a drag does not scroll freely but snaps by half a slot once
        /// the pointer has traveled half a child width.
        /// </summary>
        bool _allowScrolling = false;
        /// <summary>
        /// Signed horizontal pointer travel of the current press, used only for the half-width snap
        /// when scrolling is off; reset on each press and in MeasureOverride when scrolling is off.
        /// </summary>
        double _nonScrollingHorizontalDistanceTraveled = 0;
        int itemScrolled = 0;
        /// <summary>
        /// +1 after the pointer last moved left, -1 after it moved right; a frame with no
        /// horizontal motion keeps the previous sign. Release math multiplies child widths by it.
        /// </summary>
        int _direction = 1;
        /// <summary>
        /// X of the center slot, computed in MeasureOverride; a child within half a width of it
        /// counts as selected.
        /// </summary>
        double _centerOffset;
        /// <summary>
        /// Right edge beyond which a child's position wraps to the left end of the ring.
        /// </summary>
        double _visibleWidth;
        int _selectedItem = 1;
        int _minimumNumberOfItems = 0;
        bool _replaceWithEmpties = false;

        public TouchScroller()
        {
            // Kept in a readonly field so the very delegate instance added on Loaded is the one
            // removed on Unloaded.
            CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);
            this.Loaded += new RoutedEventHandler(TouchScroller_Loaded);
            this.Unloaded += new RoutedEventHandler(TouchScroller_Unloaded);
            // Preview and bubbling button events go to the same handlers, so a click can run each
            // one twice; a second down only resets state again, and a second up skips the release
            // logic because the first one cleared _mouseDown.
            this.PreviewMouseDown += new MouseButtonEventHandler(TouchScroller_MouseDown);
            this.PreviewMouseUp += new MouseButtonEventHandler(TouchScroller_MouseUp);
            
            this.MouseDown += new MouseButtonEventHandler(TouchScroller_MouseDown);
            this.MouseUp += new MouseButtonEventHandler(TouchScroller_MouseUp);
            this.MouseLeave += new MouseEventHandler(TouchScroller_MouseLeave);
        }

        void TouchScroller_Loaded(object sender, RoutedEventArgs e)
        {
            // A transparent brush, unlike a null background, makes the gaps between children
            // hit-testable, so a press anywhere in the panel starts a drag.
            this.Background = Brushes.Transparent;
            // Rendering fires once per frame, so all motion advances in per-frame steps while the
            // panel is loaded.
            CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
        }

        void TouchScroller_Unloaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
           
        }

        /// <summary>
        /// Pointer positions of the previous and current frame during a press; both are set on
        /// press and nulled on release, and the per-frame handler reads _previousLoc.Value only
        /// while _mouseDown is true.
        /// </summary>
        Point? _previousLoc;
        Point? _currentLoc;

        /// <summary>
        /// Largest step, in pixels, the after-release animation may take in one frame: twice
        /// ChildSize.Width, so 400 for the default width of 200.
        /// </summary>
        double _terminalVelocity;
        /// <summary>
        /// Remaining distance for the after-release animation; each frame subtracts the step it
        /// moves, and positive values move the row left.
        /// </summary>
        double _distanceToTravel;
        /// <summary>
        /// Horizontal pointer step of the last frame, previous X minus current X, so dragging left
        /// is positive; its size at release decides how far the row coasts.
        /// </summary>
        double _mouseMoveDiff;
        double _verticalDistanceTraveled = 0;
        double _verticalOffset;
        bool _mouseMoved;
        /// <summary>
        /// Element under the pointer at press time; its Y follows _verticalOffset while pressed and
        /// is reset to 0 on release or leave.
        /// </summary>
        UIElement _itemMouseIsOver;
        /// <summary>
        /// Set by a release or a SelectedItem change; cleared by UpdateElementPositions once
        /// _distanceToTravel is within 1 px.
        /// </summary>
        bool _animateAfterRelease;

        readonly EventHandler CompositionTarget_RenderingHandler;

        int _numRenderingTicks = 0;
        /// <summary>
        /// Sum of absolute horizontal steps in this press; a nonzero value marks the press as a
        /// drag rather than a tap.
        /// </summary>
        double _totalDistance = 0;
        /// <summary>
        /// Largest single-frame horizontal step of this press.
        /// </summary>
        double _maxDistance = 0;
        double _prePrevious = 0;

        bool _mouseDown = false;
        /// <summary>
        /// Static, so every TouchScroller shares it: whichever instance last set IsScrolling
        /// decides its value.
        /// </summary>
        public static bool Scrolling;

        /// <summary>
        /// Per-frame driver: while pressed it turns pointer motion into a new target for the
        /// selected child, otherwise it re-selects the child at the center; either way it then
        /// moves locations toward targets.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_mouseDown)
            {
                _currentLoc = Mouse.GetPosition(this);
                // The target is read before this frame's change, so movement builds on where the
                // selected child is already headed.
                Point pt = (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);
                if (_previousLoc.Value.X < _currentLoc.Value.X)
                {
                    _direction = -1;
                }
                else if (_previousLoc.Value.X > _currentLoc.Value.X)
                {
                    _direction = 1;
                }
                // Checked before this frame's step is added, so the press counts as a drag from
                // the frame after the first horizontal movement.
                if (_totalDistance != 0)
                {
                    _mouseMoved = true;
                    IsScrolling = true;
                }
                _verticalDistanceTraveled += _previousLoc.Value.Y - _currentLoc.Value.Y;
                if (Math.Abs(_verticalDistanceTraveled) > VerticalMotionThreshold
                    && Math.Abs(_verticalDistanceTraveled) < 220 && RespondToVerticalMotion == true)
                {
                    _verticalOffset -= _previousLoc.Value.Y - _currentLoc.Value.Y;
                }
                else
                {
                    _verticalOffset = 0;
                }
                _verticalOffset = 0;
                // Example: pointer X goes from 500 to 520, so the step is -20 and the target below
                // moves from 700 to 720, following the pointer to the right.
                _mouseMoveDiff = _previousLoc.Value.X - _currentLoc.Value.X;
                _totalDistance += Math.Abs(_mouseMoveDiff);
                _nonScrollingHorizontalDistanceTraveled += _mouseMoveDiff;
                Point newPointTarget = new Point(pt.X - _mouseMoveDiff, 0);
                // Without free scrolling the target still follows the pointer, but once net travel
                // reaches half a child width it snaps to half a slot beside the center. Zeroing
                // the step afterwards makes the release logic treat the press as a small nudge
                // that settles back. Example: width 200, dragging right 100 px gives direction -1
                // and target _centerOffset + 100.
                if (_allowScrolling == false)
                {

                    if (Math.Abs(_nonScrollingHorizontalDistanceTraveled) >= ChildSize.Width * .5)
                    {                      
                        newPointTarget.X = _centerOffset + -(_direction * ChildSize.Width * .5);
                    }
                    _mouseMoveDiff = 0;
                }

                // Only the selected child's target changes here; UpdateElementPositions lays out
                // the rest around it.
                InternalChildren[SelectedItem].SetValue(ChildTargetLocationProperty, newPointTarget);
                _prePrevious = _previousLoc.Value.X;
                _previousLoc = _currentLoc;
                _numRenderingTicks++;
                if (_maxDistance < Math.Abs(_mouseMoveDiff))
                {
                    _maxDistance = Math.Abs(_mouseMoveDiff);
                }                               
            }
            else
            {
                // Between presses the selection follows whatever child is nearest the center, and
                // all targets are rebuilt around it on every frame.
                UpdateCenterElement();
            }
            UpdateElementPositions();
        }
        /// <summary>
        /// Selects a tapped child by index only when CenterUponSelection is on; an element that is
        /// not a child gives IndexOf -1, which the SelectedItem setter wraps to the last index.
        /// </summary>
        public void SetCurrentSelectedItem(UIElement ivc)
        {  
            if (ivc != null)
            {
                if (CenterUponSelection)
                {
                    SelectedItem = InternalChildren.IndexOf(ivc);                    
                }
            }            
        }        

        /// <summary>
        /// Starts a press: every per-press accumulator is zeroed and both pointer positions are
        /// seeded with the press point, so the first frame measures motion from there.
        /// </summary>
        void TouchScroller_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _itemMouseIsOver = e.Source as UIElement;
            _mouseDown = true;
            _distanceToTravel = 0;
            _mouseMoveDiff = 0;
            _verticalDistanceTraveled = 0;
            _totalDistance = 0;
            _nonScrollingHorizontalDistanceTraveled = 0;
            _verticalOffset = 0;
            _previousLoc = _currentLoc = e.MouseDevice.GetPosition(this);
            IsScrolling = false;
        }

        void TouchScroller_MouseUp(object sender, MouseButtonEventArgs e)
        {

            _verticalOffset = 0;
            // Only an element whose location was set locally is touched, which keeps the Point
            // cast on the next line valid; its Y returns to 0 and its X is kept.
            if (_itemMouseIsOver != null && _itemMouseIsOver.ReadLocalValue(ChildLocationProperty) != DependencyProperty.UnsetValue)
            {
                _itemMouseIsOver.SetValue(ChildLocationProperty, new Point(((Point)_itemMouseIsOver.ReadLocalValue(ChildLocationProperty)).X, 0));
            }
            if (_mouseDown)
            {
                // No horizontal motion was seen during the press, so it counts as a tap: the
                // source is walked up the visual tree to the direct child of this panel, and that
                // child is selected.
                if (!_mouseMoved)
                {
                    _mouseDown = false;
                    
                   
                    UIElement ivc = e.Source as UIElement;
                    while (ivc != null && VisualTreeHelper.GetParent(ivc) != this)
                    {
                        ivc = VisualTreeHelper.GetParent(ivc) as UIElement;
                    }
                  
                    SetCurrentSelectedItem(ivc);
                                      
                }
                else
                {
                    // A drag: UpdateCenterElement first re-picks the child nearest the center, and
                    // then the last frame's step decides how many slots to coast.
                    UpdateCenterElement();
                    _animateAfterRelease = true;
                    Point pt = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);
                    // Under 5 px the row just settles: the distance is pt.X minus the center, so
                    // pt.X 730 with center 700 gives 30, moving the child 30 px left into the
                    // center.
                    if (Math.Abs(_mouseMoveDiff) < 5)
                    { _distanceToTravel = -(_centerOffset - pt.X); }
                    else if (Math.Abs(_mouseMoveDiff) <= 85)
                    {
                        // Up to 85 px coasts one slot, or two when children are narrower than 170
                        // px, plus the correction to the center. Example: width 200, direction 1,
                        // pt.X 690, center 700 gives 200 - 10 = 190, so the child ends at 500 and
                        // its right neighbor at 700.
                        if (ChildSize.Width * .5 < 85)
                        {
                            _distanceToTravel = (_direction * ChildSize.Width * (2)) - (_centerOffset - pt.X);

                        }
                        else
                        {
                            _distanceToTravel = (_direction * ChildSize.Width) - (_centerOffset - pt.X);
                        }

                    }
                    else if (Math.Abs(_mouseMoveDiff) <= 165)
                    {
                        // Up to 165 px coasts half the child count in slots; Convert.ToInt32
                        // rounds halves to even, so 5 children give 2 slots and 7 children give 4.
                        _distanceToTravel = (Convert.ToInt32(_direction * (InternalChildren.Count * .5)) * ChildSize.Width) - (_centerOffset - pt.X);
                    }
                    else
                    {
                        // Faster flicks coast 1.25 times the child count, so 5 children give 6.25,
                        // rounded to 6 slots of ChildSize.Width.
                        _distanceToTravel = (Convert.ToInt32(_direction * (InternalChildren.Count * (1.25))) * ChildSize.Width) - (_centerOffset - pt.X);
                    }
                }
                // Ends the press; clearing _mouseDown lets the per-frame handler switch to the
                // after-release animation.
                _mouseDown = false;
                _previousLoc = null;
                _currentLoc = null;
                _mouseMoved = false;
                _numRenderingTicks = 0;
                _totalDistance = 0;
                _maxDistance = 0;
            }
        }

        /// <summary>
        /// Leaving the panel with the button held is treated as a drag release with the same
        /// coasting rules, even without motion, so the tap-selection path never runs here; without
        /// the button held, only the pressed element's Y is reset.
        /// </summary>
        void TouchScroller_MouseLeave(object sender, MouseEventArgs e)
        {
            _verticalOffset = 0;
            if (_itemMouseIsOver != null && _itemMouseIsOver.ReadLocalValue(ChildLocationProperty) != DependencyProperty.UnsetValue)
            {
                _itemMouseIsOver.SetValue(ChildLocationProperty, new Point(((Point)_itemMouseIsOver.ReadLocalValue(ChildLocationProperty)).X, 0));
            }
            if (_mouseDown)
            {
                UpdateCenterElement();
                _animateAfterRelease = true;
                Point pt = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);
                if (Math.Abs(_mouseMoveDiff) < 5)
                { _distanceToTravel = -(_centerOffset - pt.X); }
                else if (Math.Abs(_mouseMoveDiff) <= 85)
                {
                    if (ChildSize.Width * .5 < 85)
                    {
                        _distanceToTravel = (_direction * ChildSize.Width * (2)) - (_centerOffset - pt.X);

                    }
                    else
                    {
                        _distanceToTravel = (_direction * ChildSize.Width) - (_centerOffset - pt.X);
                    }

                }
                else if (Math.Abs(_mouseMoveDiff) <= 165)
                {
                    _distanceToTravel = (Convert.ToInt32(_direction * (InternalChildren.Count * .5)) * ChildSize.Width) - (_centerOffset - pt.X);
                }
                else
                {
                    _distanceToTravel = (Convert.ToInt32(_direction * (InternalChildren.Count * (1.25))) * ChildSize.Width) - (_centerOffset - pt.X);
                }
                _mouseDown = false;
                _previousLoc = null;
                _currentLoc = null;
                _mouseMoved = false;
                _numRenderingTicks = 0;
                _totalDistance = 0;
                _maxDistance = 0;
            }
        }


        #region Positioning Routines

        /// <summary>
        /// The layout width is the fixed 1600, not availableSize. The center slot is half of that,
        /// less half a child and less CenterOffset, so width 200 and offset 0 put it at 700. Every
        /// measure pass rewrites location and target of each child, which snaps the row to its
        /// resting layout around SelectedItem.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _visibleWidth = 1600;            
            _centerOffset = (_visibleWidth * .5) -(ChildSize.Width * .5);
            _centerOffset -= CenterOffset;
            _terminalVelocity = ChildSize.Width * 2;            
            
            if (InternalChildren.Count > 0)
            {
                // Children needed to cover the width plus one: 1600 / 200 = 8, plus 1 gives 9, so
                // scrolling turns on only with 9 or more children.
                int itemCountOFInteresst = (int)(_visibleWidth / ChildSize.Width) + 1;
                if (itemCountOFInteresst <= InternalChildren.Count)
                {
                    _allowScrolling = true;
                }
                else
                {
                    _allowScrolling = false;
                    _nonScrollingHorizontalDistanceTraveled = 0;
                    // With too few children the row is centered instead: an even count shifts the
                    // center half a slot left, and the wrap edge shrinks to the right end of the
                    // row. Example: 4 children of width 200 give center 600 and edge 600 + 400 =
                    // 1000.
                    if (InternalChildren.Count % 2 == 0)
                    {
                        _centerOffset -= ChildSize.Width * .5;
                    }
                    _visibleWidth = _centerOffset + InternalChildren.Count * ChildSize.Width * .5;
                }
                Point childPoint = new Point(0, 0);
                Point virtualPoint = new Point(0, 0);
                childPoint.X = _centerOffset;
                // Indexes InternalChildren with SelectedItem, which starts at 1, so it is first
                // pulled back inside range when the panel holds fewer children.
                if (_selectedItem >= InternalChildren.Count)
                {
                    _selectedItem = InternalChildren.Count - 1;
                }
                InternalChildren[SelectedItem].SetValue(ChildLocationProperty, childPoint);
                InternalChildren[SelectedItem].SetValue(ChildTargetLocationProperty, childPoint);
                InternalChildren[SelectedItem].Measure(ChildSize);
                for (int i = 0; i < InternalChildren.Count; i++)
                {
                    if (i != SelectedItem)
                    {
                        UIElement ivc = InternalChildren[i];   
                        
                        // Ring distance from the selected child: children after it count forward,
                        // and earlier ones count on past the end. With 4 children and SelectedItem
                        // 1, indices 2, 3 and 0 get 1, 2 and 3.
                        int distanceFromCenter;
                        if (i > SelectedItem)
                        {
                            distanceFromCenter = i - SelectedItem;
                        }
                        else
                        {
                            distanceFromCenter = InternalChildren.Count - SelectedItem + i;
                        }
                        double potentialLeftPoint = childPoint.X + distanceFromCenter * ChildSize.Width;
                        // Positions past the edge wrap left by the rest of the ring. In the
                        // 4-child example, index 0 would sit at 1200, which is past 1000, so it
                        // moves back one slot to 400, giving the row 400, 600, 800, 1000.
                        if (potentialLeftPoint > _visibleWidth)
                        {
                            int amountToSubtract = InternalChildren.Count - distanceFromCenter;
                            double repositionLeft = ChildSize.Width * amountToSubtract;
                            virtualPoint.X = childPoint.X - repositionLeft;
                            ivc.SetValue(ChildLocationProperty, virtualPoint);
                            ivc.SetValue(ChildTargetLocationProperty, virtualPoint);                            
                        }
                        else
                        {
                             virtualPoint.X = potentialLeftPoint;
                            ivc.SetValue(ChildLocationProperty, virtualPoint);
                            ivc.SetValue(ChildTargetLocationProperty, virtualPoint);
                            
                        }                        
                        ivc.Measure(ChildSize);
                    }
                }
            }
            // Reports 1600 wide when scrolling or empty, or the shrunken row width otherwise, at
            // one child's height.
            return new Size(_visibleWidth, ChildSize.Height);
        }
        /// <summary>
        /// Draws each child at its current location with the shared ChildSize, without regard to
        /// finalSize; every child needs a local location for the cast, which MeasureOverride
        /// supplies.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {

            foreach (UIElement ivc in InternalChildren)
            {
                ivc.Arrange(new Rect((Point)ivc.ReadLocalValue(
                    ChildLocationProperty), ChildSize));
            }
            return finalSize;
        }

        #endregion

        #region Animation Handlers        

        /// <summary>
        /// Picks as selected a child whose drawn X lies within half a width of the center slot and
        /// retargets the rest of the ring around it; only targets change here, and locations follow
        /// later in UpdateElementPositions. If no child is that close, the selection and targets
        /// stay as they are; with overlapping matches the last one wins.
        /// </summary>
        private void UpdateCenterElement()
        {
            Point pt;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                pt = (Point)InternalChildren[i].GetValue(ChildLocationProperty);
                if (Math.Abs(pt.X - _centerOffset )< ChildSize.Width * .5)
                {
                    _selectedItem = i;
                    InternalChildren[SelectedItem].SetValue(ChildTargetLocationProperty, new Point(_centerOffset, 0));
                    Point virtualPoint = new Point(0, 0);
                    
                    for (int j = 0; j < InternalChildren.Count; j++)
                    {
                        if (j != SelectedItem)
                        {
                            UIElement ivc = InternalChildren[j];   
                            
                            int distanceFromCenter;
                            if (j > SelectedItem)
                            {
                                distanceFromCenter = j - SelectedItem;
                            }
                            else
                            {
                                distanceFromCenter = InternalChildren.Count - SelectedItem + j;
                            }
                            double potentialLeftPoint = _centerOffset + distanceFromCenter * ChildSize.Width;
                            // Same wrap rule as MeasureOverride, but measured from the center slot
                            // rather than from the selected child's current X.
                            if (potentialLeftPoint > _visibleWidth)
                            {
                                int amountToSubtract = InternalChildren.Count - distanceFromCenter;
                                double repositionLeft = ChildSize.Width * amountToSubtract;
                                virtualPoint.X = _centerOffset - repositionLeft;
                                ivc.SetValue(ChildTargetLocationProperty, virtualPoint);
                            }
                            else
                            {
                                virtualPoint.X = potentialLeftPoint;
                                ivc.SetValue(ChildTargetLocationProperty, virtualPoint);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances one frame of motion, with one branch while pressed and another while coasting
        /// after release.
        /// </summary>
        private void UpdateElementPositions()
        {
            if (_mouseDown)
            {
                // Sets the pressed element's Y to _verticalOffset: Y 30 with offset 10 becomes 30
                // - 20 = 10, and Y -5 with offset 0 becomes 0.
                if (_itemMouseIsOver != null)
                {
                    Point itempoint = (Point)_itemMouseIsOver.GetValue(ChildLocationProperty);
                    if (itempoint.Y > _verticalOffset)
                    {
                        itempoint.Y -= Math.Abs(itempoint.Y - _verticalOffset);
                    }
                    else
                    {
                        itempoint.Y += Math.Abs(itempoint.Y - _verticalOffset);
                    }
                    _itemMouseIsOver.SetValue(ChildLocationProperty, itempoint);
                }

                Point pt = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);
                Point dest = (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);
                // The selected child closes FrictionBeforeRelease of its remaining gap each frame
                // and stops once within 1 px: with 0.4, a 100 px gap shrinks to 60, then 36.
                double distanceToTravel = Math.Abs(pt.X - dest.X);
                if (distanceToTravel > 1)
                {
                    if (pt.X > dest.X)
                    {
                        pt.X -= distanceToTravel * FrictionBeforeRelease;
                    }
                    else
                    {
                        pt.X += distanceToTravel * FrictionBeforeRelease;
                    }
                    InternalChildren[SelectedItem].SetValue(ChildLocationProperty, pt);
                    
                    // Every other child is placed at its ring distance from the selected child's
                    // new X; only wrapped children also get their target overwritten.
                    for (int i = 0; i < InternalChildren.Count; i++)
                    {
                        Point childPoint = new Point(0, 0);
                        if (i != SelectedItem)
                        {

                            UIElement ui = InternalChildren[i];
                            childPoint.Y = ((Point)ui.ReadLocalValue(ChildLocationProperty)).Y;
                            int distanceFromCenter;
                            if (i > SelectedItem)
                            {
                                distanceFromCenter = i - SelectedItem;
                            }
                            else
                            {
                                distanceFromCenter = InternalChildren.Count - SelectedItem + i;
                            }

                            double potentialItemPosition = pt.X + distanceFromCenter * ChildSize.Width;
                            // For an even count without scrolling, the wrap edge is widened by
                            // half a slot just for this comparison and restored right after, so
                            // _visibleWidth is unchanged when the loop ends.
                            if (_allowScrolling == false && InternalChildren.Count % 2 == 0)
                            {
                                _visibleWidth += ChildSize.Width * .5;
                            }
                            if (potentialItemPosition > _visibleWidth)
                            {
                                int amountToSubtract = InternalChildren.Count - distanceFromCenter;
                                double repositionLeft = ChildSize.Width * amountToSubtract;
                                childPoint.X = pt.X - repositionLeft;
                                ui.SetValue(ChildLocationProperty, childPoint);
                                ui.SetValue(ChildTargetLocationProperty, childPoint);
                                
                                
                            }
                            else
                            {
                                childPoint.X = potentialItemPosition;
                                ui.SetValue(ChildLocationProperty, childPoint);                                
                            }
                            if (_allowScrolling == false && InternalChildren.Count % 2 == 0)
                            {
                                _visibleWidth -= ChildSize.Width * .5;
                            }                                                     
                        }
                    }
                }
            }
            else if (_animateAfterRelease)
            {
                // Coasting: each frame moves FrictionAfterRelease of the remaining distance, so
                // the motion decays geometrically; with 0.075, 1000 px gives steps of 75, then
                // about 69, and the animation ends once 1 px or less is left.
                if(Math.Abs(_distanceToTravel) > 1)
                {
                    double distanceToStep = _distanceToTravel * FrictionAfterRelease;
                    // The per-frame step is capped at _terminalVelocity; for example, a distance
                    // of 8000 with 0.075 would give 600, which is cut to 400 for width 200.
                    if (distanceToStep > _terminalVelocity)
                    {
                        distanceToStep = _terminalVelocity;
                        _distanceToTravel -= _terminalVelocity;
                    }
                    else
                    {
                        _distanceToTravel -= distanceToStep;
                    }  
                    
                    Point pt = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);  
                    // If the pressed element is the selected child, its Y halves each frame (8, 4,
                    // 2, 1, 0.5) and drops to 0 once its size is no longer above 0.5.
                    if (_itemMouseIsOver == InternalChildren[SelectedItem] && Math.Abs(pt.Y) > 0.5)
                    {
                        pt.Y -= pt.Y * .5;
                    }
                    else
                    {
                        pt.Y = 0;
                    }        
                    Point ptDest = (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);
                    pt.X -= distanceToStep;
                    if (pt.X != ptDest.X)
                    {
                        
                        InternalChildren[SelectedItem].SetValue(ChildLocationProperty, pt);
                    }

                    for (int i = 0; i < InternalChildren.Count; i++)
                    {
                        Point childPoint = new Point(0, 0);
                        if (i != SelectedItem)
                        {
                            UIElement ui = InternalChildren[i];
                            // Reads back the selected child's location as just written, so the
                            // other children follow this frame's step.
                            Point ptPrev = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);
                            if (_itemMouseIsOver == ui && Math.Abs(pt.Y) > 0.5)
                            {
                                childPoint.Y = ptPrev.Y - (ptPrev.Y * .5);
                            }
                            Point ptD = (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);
                            // Neighbors are moved only while the selected child's location still
                            // differs from its target.
                            if (ptPrev.X != ptD.X)
                            {                            
                                int distanceFromCenter;
                                if (i > SelectedItem)
                                {
                                    distanceFromCenter = i - SelectedItem;
                                }
                                else
                                {
                                    distanceFromCenter = InternalChildren.Count - SelectedItem + i;
                                }

                                double potentialItemPosition = pt.X + distanceFromCenter * ChildSize.Width;
                                if (_allowScrolling == false && InternalChildren.Count % 2 == 0)
                                {
                                    _visibleWidth += ChildSize.Width * .5;
                                }
                                if (potentialItemPosition > _visibleWidth)
                                {
                                    int amountToSubtract = InternalChildren.Count - distanceFromCenter;
                                    double repositionLeft = ChildSize.Width * amountToSubtract;
                                    childPoint.X = pt.X - repositionLeft;
                                    ui.SetValue(ChildLocationProperty, childPoint);
                                    ui.SetValue(ChildTargetLocationProperty, childPoint);          
                                }
                                else
                                {
                                    childPoint.X = potentialItemPosition;
                                    ui.SetValue(ChildLocationProperty, childPoint);
                                }

                                if (_allowScrolling == false && InternalChildren.Count % 2 == 0)
                                {
                                    _visibleWidth -= ChildSize.Width * .5;
                                } 
                            }
                                                                                                
                        }
                    }
                }                
                else
                {
                    _animateAfterRelease = false;
                }
            }            
        }

        #endregion

        #region Property Wrappers        

        /// <summary>
        /// Public accessors for the private attached properties, so outside code can read or place
        /// a child by location or target.
        /// </summary>
        public static void SetChildLocation(UIElement element, Point point)
        {
            element.SetValue(ChildLocationProperty, point);
        }

        public static Point GetChildLocation(UIElement element)
        {
            return (Point)element.GetValue(ChildLocationProperty);
        }

        public static void SetChildTargetLocation(UIElement element, Point point)
        {
            element.SetValue(ChildTargetLocationProperty, point);
        }

        public static Point GetChildTargetLocation(UIElement element)
        {
            return (Point)element.GetValue(ChildTargetLocationProperty);
        }

        /// <summary>
        /// The size allotted for each child
        /// </summary>
        public Size ChildSize
        {
            get { return (Size)GetValue(ChildSizeProperty); }
            set { SetValue(ChildSizeProperty, value); }
        }

        /// <summary>
        /// Movement of the center item can be offset
        /// by setting this value.
        /// </summary>
        public int CenterOffset
        {
            get { return (int)GetValue(CenterOffsetProperty); }
            set { SetValue(CenterOffsetProperty, value); }
        }

        /// <summary>
        /// Whether or not we are currently scrolling or not.
        /// </summary>
        public bool IsScrolling
        {
            get { return (bool)GetValue(IsScrollingProperty); }
            set
            {
                // Mirrors the value into the static Scrolling flag.
                SetValue(IsScrollingProperty, value);
                if (value)
                {
                    Scrolling = true;
                }
                else
                {
                    Scrolling = false;
                }
            }
        }        

        /// <summary>
        /// The threshold the mouse can move vertically before
        /// the vertical motion is respected
        /// </summary>
        public double VerticalMotionThreshold
        {
            get { return (double)GetValue(VerticalMotionThresholdProperty); }
            set { SetValue(VerticalMotionThresholdProperty, value); }
        }

        /// <summary>
        /// Throw out or respect vertical motion?
        /// </summary>
        public bool RespondToVerticalMotion
        {
            get { return (bool)GetValue(RespondToVerticalMotionProperty); }
            set { SetValue(RespondToVerticalMotionProperty, value); }
        }

        /// <summary>
        /// Specifies the friction on an element after the user releases the mouse button.
        /// The closer to 0, the more friction.
        /// </summary>
        public double FrictionAfterRelease
        {
            get { return (double)GetValue(FrictionAfterReleaseProperty); }
            set { SetValue(FrictionAfterReleaseProperty, value); }
        }

        /// <summary>
        /// Specifies the friction on an element before the user releases the mouse button.
        /// The closer to 1, the more friction.
        /// </summary>
        public double FrictionBeforeRelease
        {
            get { return (double)GetValue(FrictionBeforeReleaseProperty); }
            set { SetValue(FrictionBeforeReleaseProperty, value); }
        }

        /// <summary>
        /// Value to approximate 0, allowing movement
        /// to stop and the Animation to release its hold
        /// </summary>
        public double MotionStopThreshold
        {
            get { return (double)GetValue(MotionStopThresholdProperty); }
            set { SetValue(MotionStopThresholdProperty, value); }
        }

        /// <summary>
        /// Center element upon user selection, default is true.
        /// </summary>
        public bool CenterUponSelection
        {
            get { return (bool)GetValue(CenterUponSelectionProperty); }
            set { SetValue(CenterUponSelectionProperty, value); }
        }

        /// <summary>
        /// Setting UnsetValue clears the element's local location and target before it leaves the
        /// panel.
        /// </summary>
        public void RemoveItem(FrameworkElement ItemToRemove)
        {
            ItemToRemove.SetValue(ChildLocationProperty, DependencyProperty.UnsetValue);
            ItemToRemove.SetValue(ChildTargetLocationProperty, DependencyProperty.UnsetValue);
            InternalChildren.Remove(ItemToRemove);
            // Keeps the index in range: removing a child from 3 while index 2 is selected leaves
            // index 1; emptying the panel gives -1, which becomes 0.
            if (SelectedItem >= InternalChildren.Count)
            {
                _selectedItem--;
            }
            if (SelectedItem == -1)
            {
                _selectedItem = 0;
            }
            // Retargets the remaining children around whichever child now sits at the center.
            UpdateCenterElement();
        }        

        /// <summary>
        /// Inserts a child at the last index whose location lies left of the center slot. Index 0,
        /// whether found or by default, appends instead, since in the wrapped order the last child
        /// sits just left of the first. Every child must hold a local location for the read to
        /// cast.
        /// </summary>
        public void AddToVirtualLeft(FrameworkElement ItemToAdd)
        {
            int indexToAdd = 0;
            double UpperLimit = _centerOffset;            
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                double orientation = ((Point)InternalChildren[i].ReadLocalValue(ChildLocationProperty)).X;

                
                if (orientation < UpperLimit)
                {
                    indexToAdd = i;
                }
            }
            if (indexToAdd == 0)
            {
                InternalChildren.Add(ItemToAdd);
            }
            else
            {
                InternalChildren.Insert(indexToAdd, ItemToAdd);
            }
        }      

        /// <summary>
        /// Works like AddToVirtualLeft, but uses the last index whose location is at least one
        /// child width right of the center slot.
        /// </summary>
        public void AddToVirtualRight(FrameworkElement ItemToAdd)
        {
            int indexToAdd = 0;
            double LowerLimit = _centerOffset;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                double orientation = ((Point)InternalChildren[i].ReadLocalValue(ChildLocationProperty)).X;
                
                if (orientation >= LowerLimit + ChildSize.Width)
                {
                    indexToAdd = i;
                }
            }
            if (indexToAdd == 0)
            {
                InternalChildren.Add(ItemToAdd);
            }
            else
            {
                InternalChildren.Insert(indexToAdd, ItemToAdd);
            }
        }
        #endregion

    }
}
