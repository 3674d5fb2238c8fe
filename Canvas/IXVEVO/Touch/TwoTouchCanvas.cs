/*
 * Hosts a clipped Canvas of ManipulableControls, keeps the selection list and a rising Z counter,
 * and turns mouse presses, moves and releases into selecting, dragging and throwing. Touch goes
 * through a TwoTouchGestures on the same canvas, with FindControl mapping each touch's source to
 * its control, and the zoom and rotate handlers act on that control. Each selection change is
 * reported through OnSelectionChanged with removed and added lists. A control carries a blue drop
 * shadow while it is selected, and every path that deselects a control clears that shadow.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using IXVEVO.Helpers;

namespace IXVEVO.Touch
{
    /// <summary>
    /// The board the photos lie on. A press selects a control and brings it to the top (Ctrl adds
    /// to the selection, a press on the board clears it, a tap on a selected control drops it),
    /// dragging moves the selection and throws it on release, and two touches on one control zoom
    /// and rotate it.
    /// </summary>
    public class TwoTouchCanvas : UserControl
    {
        /// <summary>
        /// Bounds for a zoomed Scale. For example, 9.8 plus 0.5 becomes 10, and 0.15 minus 0.2
        /// becomes 0.1.
        /// </summary>
        private const double MIN_SCALE = 0.1, MAX_SCALE = 10;
        /// <summary>
        /// A release moving at least this far in the last mouse step throws the selection.
        /// </summary>
        private const double MIN_THROW = 5;

        private readonly Canvas _canvas;
        /// <summary>
        /// Holds ManipulableControls. SelectedControls returns this same list, so edits made
        /// through it raise no SelectionChanged.
        /// </summary>
        private readonly ArrayList _selected = new ArrayList();

        /// <summary>
        /// MouseDragging is set by a press on a control and cleared on release or on any press in
        /// the window. MouseMoved tells a tap from a drag. PressedSelected is the pressed control
        /// only if it was already selected. LastMouseMove is the last mouse step, which becomes the
        /// throw velocity.
        /// </summary>
        private bool MouseDragging, MouseMoved;
        private ManipulableControl PressedSelected;
        private Point LastMousePoint;
        private Vector LastMouseMove;

        public event SelectionChangedEventHandler SelectionChanged;

        public TwoTouchCanvas()
        {
            _canvas = new Canvas();
            _canvas.Background = Brushes.DimGray;
            // Clipping keeps controls that are dragged or thrown past the edge from drawing over
            // the rest of the window.
            _canvas.ClipToBounds = true;
            Content = _canvas;

            // FindControl lets the gestures know which control each touch landed on, so two
            // touches on one control zoom and rotate it.
            Gestures = new TwoTouchGestures(_canvas, FindControl);
            Gestures.TouchRotated += new TouchRotateEventHandler(Gestures_TouchRotated);
            Gestures.TouchZoomed += new TouchZoomEventHandler(Gestures_TouchZoomed);

            _canvas.MouseLeftButtonDown += new MouseButtonEventHandler(Canvas_MouseLeftButtonDown);
            _canvas.MouseMove += new MouseEventHandler(Canvas_MouseMove);
            _canvas.MouseLeftButtonUp += new MouseButtonEventHandler(Canvas_MouseLeftButtonUp);
            Loaded += new RoutedEventHandler(TwoTouchCanvas_Loaded);
        }

        /// <summary>
        /// A drag ends wherever the button is released, so any press in the window starts afresh;
        /// a press on a control here starts a new drag after it.
        /// </summary>
        private void TwoTouchCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again, for example after the control is re-parented, so unhooking
            // keeps the window handler from being added twice.
            Loaded -= new RoutedEventHandler(TwoTouchCanvas_Loaded);
            Window window = Window.GetWindow(this);
            // PreviewMouseDown tunnels down from the window before the canvas's bubbling
            // MouseLeftButtonDown runs, so the reset comes first and a press on a control sets
            // MouseDragging again. Without a window, no reset hook is attached.
            if (window != null)
                window.PreviewMouseDown += delegate { MouseDragging = false; };
        }

        public TwoTouchGestures Gestures { get; private set; }

        public IList SelectedControls { get { return _selected; } }

        /// <summary>
        /// The Z of the control last put on top.
        /// </summary>
        public int MaxZIndex { get; private set; }

        public Panel TouchCanvas { get { return _canvas; } }

        public double CanvasWidth { get { return _canvas.ActualWidth; } }

        public double CanvasHeight { get { return _canvas.ActualHeight; } }

        public void AddControl(ManipulableControl control)
        {
            // Each added control goes above all others; the first one gets 1.
            control.Z = ++MaxZIndex;
            _canvas.Children.Add(control);
        }

        public void RemoveControl(ManipulableControl control)
        {
            // Momentum is stopped before removal so its timer no longer moves a control that is
            // off the board.
            control.StopMomentum();
            _canvas.Children.Remove(control);
            if (_selected.Contains(control))
            {
                _selected.Remove(control);
                control.Effect = null;
                OnSelectionChanged(new object[] { control }, new object[0]);
            }
        }

        public void ClearCanvas()
        {
            // The selection is copied before clearing so the event can still list the removed
            // controls.
            object[] removed = _selected.ToArray();
            _selected.Clear();
            // The loop casts each child, so the canvas must hold only ManipulableControls.
            foreach (ManipulableControl control in _canvas.Children)
            {
                control.StopMomentum();
                control.Effect = null;
            }
            _canvas.Children.Clear();
            if (removed.Length > 0)
                OnSelectionChanged(removed, new object[0]);
        }

        public void SelectControl(ManipulableControl control)
        {
            // Even an already selected control is raised to the top, but it is added and reported
            // only once.
            control.Z = ++MaxZIndex;
            if (!_selected.Contains(control))
            {
                _selected.Add(control);
                control.Effect = new DropShadowEffect { Color = Colors.DeepSkyBlue, ShadowDepth = 0, BlurRadius = 25 };
                OnSelectionChanged(new object[0], new object[] { control });
            }
        }

        /// <summary>
        /// Deselects every control.
        /// </summary>
        public void ResetSelectedControls()
        {
            // An empty selection raises no event.
            if (_selected.Count == 0)
                return;
            object[] removed = _selected.ToArray();
            _selected.Clear();
            foreach (ManipulableControl control in removed)
                control.Effect = null;
            OnSelectionChanged(removed, new object[0]);
        }

        /// <summary>
        /// Takes the selected controls off the board.
        /// </summary>
        public void ClearSelectedControls()
        {
            // Only the selected controls leave the canvas; the event reports them after they are
            // gone.
            object[] removed = _selected.ToArray();
            _selected.Clear();
            foreach (ManipulableControl control in removed)
            {
                control.StopMomentum();
                control.Effect = null;
                _canvas.Children.Remove(control);
            }
            if (removed.Length > 0)
                OnSelectionChanged(removed, new object[0]);
        }

        /// <summary>
        /// Pans the whole board by the gesture's movement.
        /// </summary>
        public void Gestures_TwoTouchPanned(object sender, TouchPanEventArgs e)
        {
            foreach (ManipulableControl control in _canvas.Children)
            {
                // Every control shifts by the same delta, which moves the whole board under the
                // fingers.
                control.X += e.PositionChanged.X;
                control.Y += e.PositionChanged.Y;
            }
        }

        /// <summary>
        /// The rotate and zoom events fire only when both touches share a non-null element that
        /// FindControl returned, so the source is a control on this board.
        /// </summary>
        private void Gestures_TouchRotated(object sender, TouchRotateEventArgs e)
        {
            ((ManipulableControl)e.SenderPoint.SourceElement).Angle += e.AngleChanged;
        }

        private void Gestures_TouchZoomed(object sender, TouchZoomEventArgs e)
        {
            ManipulableControl control = (ManipulableControl)e.SenderPoint.SourceElement;
            // The clamp keeps Scale within MIN_SCALE and MAX_SCALE however large the change.
            control.Scale = Math.Min(MAX_SCALE, Math.Max(MIN_SCALE, control.Scale + e.ScaleChanged));
        }

        private void OnSelectionChanged(IList removed, IList added)
        {
            // The args use Selector's routed event identity, but they are raised here as a plain
            // CLR event.
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, removed, added));
        }

        /// <summary>
        /// The control on this board that holds the given element, or null for the bare board.
        /// </summary>
        private UIElement FindControl(object source)
        {
            // The walk follows the visual tree for Visuals and the logical tree otherwise, for
            // example from a text element, and stops at the canvas. It returns the first
            // ManipulableControl found whose parent is the canvas itself, so a control nested
            // inside another resolves to the outer one.
            DependencyObject element = source as DependencyObject;
            while (element != null && element != _canvas)
            {
                ManipulableControl control = element as ManipulableControl;
                if (control != null && control.Parent == _canvas)
                    return control;
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the bare board clears the selection and starts no drag.
            ManipulableControl control = (ManipulableControl)FindControl(e.OriginalSource);
            if (control == null)
            {
                ResetSelectedControls();
                return;
            }
            // Pressing a control that is still flying stops it.
            control.StopMomentum();
            // This is read before SelectControl adds the control, so it records whether the
            // control was selected before the press.
            PressedSelected = _selected.Contains(control) ? control : null;
            // A plain press on an unselected control replaces the selection; with Ctrl held it is
            // added.
            if (PressedSelected == null && (Keyboard.Modifiers & ModifierKeys.Control) == 0)
                ResetSelectedControls();
            SelectControl(control);
            MouseDragging = true;
            MouseMoved = false;
            // The move is reset so that a press with no movement cannot throw.
            LastMousePoint = e.GetPosition(_canvas);
            LastMouseMove = new Vector();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves are ignored while two touches are down, so the touch gestures are not
            // fought by a drag.
            if (!MouseDragging || e.LeftButton != MouseButtonState.Pressed || Gestures.IsTwoTouch)
                return;
            Point p = e.GetPosition(_canvas);
            // For example, moving from (100, 100) to (108, 103) gives a step of (8, 3), with a
            // length of about 8.5, which is enough to throw.
            LastMouseMove = p - LastMousePoint;
            LastMousePoint = p;
            if (LastMouseMove.Length > 0)
                MouseMoved = true;
            foreach (ManipulableControl control in _selected)
            {
                control.X += LastMouseMove.X;
                control.Y += LastMouseMove.Y;
            }
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!MouseDragging)
                return;
            MouseDragging = false;
            // A tap with no movement on a control that was already selected deselects it; a tap on
            // a newly selected control keeps it selected.
            if (!MouseMoved && PressedSelected != null)
            {
                _selected.Remove(PressedSelected);
                PressedSelected.Effect = null;
                OnSelectionChanged(new object[] { PressedSelected }, new object[0]);
            }
            else if (LastMouseMove.Length >= MIN_THROW)
            {
                // Every selected control is thrown with the last step as its velocity, no spin,
                // and the canvas size as the bounce box.
                foreach (ManipulableControl control in _selected)
                    control.CreateMomentum(0, (Point)LastMouseMove, new Point(CanvasWidth, CanvasHeight));
            }
        }
    }
}
