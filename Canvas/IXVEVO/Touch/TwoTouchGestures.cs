/*
 * Tracks up to two touches in the First and Second slots by device id, keeping positions relative
 * to the surface as whole pixels. Each move updates its touch and, when the other touch is down on
 * the same element, raises a pan for the bare surface or a rotate and a zoom for an element.
 * Touches beyond two are ignored until a slot frees.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IXVEVO.Helpers;
using TouchPoint = IXVEVO.Helpers.TouchPoint;

namespace IXVEVO.Touch
{
    public delegate void TouchPanEventHandler(object sender, TouchPanEventArgs e);
    public delegate void TouchZoomEventHandler(object sender, TouchZoomEventArgs e);
    public delegate void TouchRotateEventHandler(object sender, TouchRotateEventArgs e);

    /// <summary>
    /// Follows the first two touches on a surface. Two touches on the same element zoom and
    /// rotate it; two touches on the bare surface pan.
    /// </summary>
    public class TwoTouchGestures
    {
        public event TouchPanEventHandler TouchPanned;
        public event TouchZoomEventHandler TouchZoomed;
        public event TouchRotateEventHandler TouchRotated;

        private readonly UIElement Surface;
        private readonly Func<object, UIElement> FindElement;
        /// <summary>
        /// A slot is free while its IsDown is false.
        /// </summary>
        private TouchPoint First, Second;

        /// <param name="findElement">gives the element a touch landed on, or null for the bare surface</param>
        public TwoTouchGestures(UIElement surface, Func<object, UIElement> findElement)
        {
            Surface = surface;
            FindElement = findElement;
            surface.TouchDown += new EventHandler<TouchEventArgs>(Surface_TouchDown);
            surface.TouchMove += new EventHandler<TouchEventArgs>(Surface_TouchMove);
            surface.TouchUp += new EventHandler<TouchEventArgs>(Surface_TouchUp);
        }

        public bool IsTwoTouch
        {
            // True only while both slots hold a touch.
            get { return First.IsDown && Second.IsDown; }
        }

        private void Surface_TouchDown(object sender, TouchEventArgs e)
        {
            Point p = e.GetTouchPoint(Surface).Position;
            // The element is found once, at touch down, and the touch keeps it for all its later
            // moves.
            TouchPoint touch = new TouchPoint((int)p.X, (int)p.Y, e.TouchDevice.Id, FindElement(e.OriginalSource));
            // The first free slot is filled, so if First lifts while Second is still down, the
            // next touch takes First.
            if (!First.IsDown)
                First = touch;
            else if (!Second.IsDown)
                Second = touch;
        }

        private void Surface_TouchMove(object sender, TouchEventArgs e)
        {
            Point p = e.GetTouchPoint(Surface).Position;
            // A move is matched to its slot by device id; moves of other touches do nothing.
            if (First.IsDown && First.Id == e.TouchDevice.Id)
                Move(ref First, Second, p);
            else if (Second.IsDown && Second.Id == e.TouchDevice.Id)
                Move(ref Second, First, p);
        }

        private void Surface_TouchUp(object sender, TouchEventArgs e)
        {
            // Only IsDown is cleared, and the slot is overwritten on the next touch down.
            if (First.IsDown && First.Id == e.TouchDevice.Id)
                First.IsDown = false;
            else if (Second.IsDown && Second.Id == e.TouchDevice.Id)
                Second.IsDown = false;
        }

        private void Move(ref TouchPoint moving, TouchPoint other, Point p)
        {
            // The old position is kept so the old and new spans can be compared.
            Point before = moving.ToPoint();
            moving.X = (int)p.X;
            moving.Y = (int)p.Y;
            // One touch alone, or two touches on different elements, raise no event.
            if (!other.IsDown || moving.SourceElement != other.SourceElement)
                return;

            if (moving.SourceElement == null)
            {
                // Each finger's move shifts the midpoint by half as much.
                Point moved = moving.PositionChanged;
                if (TouchPanned != null)
                    TouchPanned(this, new TouchPanEventArgs(new Point(moved.X / 2, moved.Y / 2), First, Second, moving));
            }
            else
            {
                // Both spans run from the still finger to the moving one. The angle is
                // Vector.AngleBetween in signed degrees, and the zoom is the change in span length
                // in pixels. For example, with the other finger at (0, 0) and this one moving from
                // (100, 0) to (0, 100), the angle is 90 and the zoom is 0.
                Vector oldSpan = before - other.ToPoint();
                Vector newSpan = moving.ToPoint() - other.ToPoint();
                if (TouchRotated != null)
                    TouchRotated(this, new TouchRotateEventArgs(Vector.AngleBetween(oldSpan, newSpan), First, Second, moving));
                if (TouchZoomed != null)
                    TouchZoomed(this, new TouchZoomEventArgs(newSpan.Length - oldSpan.Length, First, Second, moving));
            }
        }
    }
}
