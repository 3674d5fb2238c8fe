/*
 * Tracks touch contacts and packs them into event arguments for multi-touch gestures. TouchPoint
 * keeps a contact's integer position and a four-slot history in PrevPoints, with slot 0 the newest
 * earlier position; setting X then Y, or Y then X, builds one history entry, from which
 * PositionChanged and LastMoveDiff give the latest movement. The gesture classes share a base
 * holding both tracked points and the sender, adding an angle, zoom distance and scale, pan
 * offset, midpoint or inertia values.
 */
using System;
using System.Windows;

namespace IXVEVO.Helpers
{
    public struct TouchPoint
    {
        private int _x;
        private int _y;

        /// <summary>
        /// Copying the struct copies only this reference, so all copies share one history and a
        /// setter on any copy rewrites it; a default TouchPoint has no array and its X and Y
        /// setters throw.
        /// </summary>
        public Point[] PrevPoints;
        public int Id;
        public bool IsDown;
        public UIElement SourceElement;

        public TouchPoint(int x, int y, int id, UIElement source)
        {
            _x = x;
            _y = y;
            Id = id;
            SourceElement = source;
            IsDown = true;
            // Slot 0 starts at the initial position; the other three slots start at (0,0).
            PrevPoints = new Point[4];
            PrevPoints[0] = ToPoint();
        }
        public override bool Equals(object obj)
        {
            TouchPoint a = this;
            // A non-TouchPoint argument throws InvalidCastException and null throws
            // NullReferenceException rather than returning false; SourceElement is compared by
            // reference and PrevPoints is ignored.
            TouchPoint b = (TouchPoint)obj;
            if (a.Id == b.Id &&
                a.X == b.X &&
                a.Y == b.Y &&
                a.SourceElement == b.SourceElement &&
                a.IsDown == b.IsDown)
            {
                return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            TouchPoint a = this;
            // ANDing the hashes still gives equal points equal hashes; SourceElement must be
            // non-null here.
            return a.Id.GetHashCode() &
                a.X.GetHashCode() &
                a.Y.GetHashCode() &
                a.SourceElement.GetHashCode() &
                a.IsDown.GetHashCode();
        }
        public static bool operator ==(TouchPoint a, TouchPoint b)
        {
            if (a.Equals(b))
            {
                return true;
            }
            return false;
        }
        public static bool operator !=(TouchPoint a, TouchPoint b)
        {
            if (a.Equals(b))
            {
                return false;
            }
            return true;
        }
        public int X
        {
            get { return _x; }
            set
            {
                // Int32.MinValue in slot 0 marks an entry a Y update started, so its X half is
                // filled; otherwise a new entry holding the old X, with Y marked, is pushed.
                // Example: at (10,20), setting X to 15 pushes (10,MinValue), then setting Y to 25
                // completes it as (10,20).
                if (PrevPoints[0].X == Int32.MinValue)
                {
                    PrevPoints[0].X = _x;
                }
                else
                {
                    ArrayShift(PrevPoints, new Point(_x, Int32.MinValue));
                }
                _x = value;
            }
        }
        public int Y
        {
            get { return _y; }
            set
            {
                // Mirrors the X setter: completes an entry an X update started, or pushes
                // (MinValue, old Y) for the X half to fill.
                if (PrevPoints[0].Y == Int32.MinValue)
                {
                    PrevPoints[0].Y = _y;
                }
                else
                {
                    ArrayShift(PrevPoints, new Point(Int32.MinValue, _y));
                }
                _y = value;

            }
        }
        public Point PositionChanged
        {
            get
            {
                if (PrevPoints != null && PrevPoints.Length > 0)
                {
                    // Continuing the setter example, a contact now at (15,25) with newest entry
                    // (10,20) gives (5,5); if only one coordinate was set, the other half of slot
                    // 0 still holds Int32.MinValue.
                    return new Point(_x - PrevPoints[0].X, _y - PrevPoints[0].Y);
                }
                else
                {
                    return new Point(0, 0);
                }
            }
        }
        public Point ToPoint()
        {
            return new Point(X, Y);
        }
        /// <summary>
        /// Moves each element one slot toward the end, dropping the last, then stores the new one
        /// at index 0; each Point is boxed by the untyped Array calls.
        /// </summary>
        private static void ArrayShift(Array arr, object element)
        {
            for (int i = arr.Length - 1; i > 0; i--)
            {
                arr.SetValue(arr.GetValue(i - 1), i);
            }
            arr.SetValue(element, 0);
        }
        /// <summary>
        /// Same result as PositionChanged but without its null check, so it throws when PrevPoints
        /// is null.
        /// </summary>
        public Point LastMoveDiff
        {
            get
            {
                // Uses the current position and the newest stored position: current minus newest.
                return new Point(this._x - this.PrevPoints[0].X, this._y - this.PrevPoints[0].Y);
            }
        }
    }
    public class TouchGestureClass
    {
        public TouchPoint FirstPoint;
        public TouchPoint SecondPoint;
        public TouchPoint SenderPoint;
        public TouchGestureClass(TouchPoint p1, TouchPoint p2, TouchPoint sender)
        {
            FirstPoint = p1;
            SecondPoint = p2;
            SenderPoint = sender;
        }
    }
    public class TouchRotateEventArgs : TouchGestureClass
    {
        private double _angle;
        public double AngleChanged { get { return _angle; } }
        public TouchRotateEventArgs(double angle, TouchPoint p1, TouchPoint p2, TouchPoint sender)
            : base(p1, p2, sender)
        {
            _angle = angle;
        }
    }
    public class TouchZoomEventArgs : TouchGestureClass
    {
        public const int SCALE_REFERENCE = 250;
        private double _distance;
        private double _scale;
        public double DistanceChanged { get { return _distance; } }
        public double ScaleChanged { get { return _scale; } }
        public TouchZoomEventArgs(double distance, TouchPoint p1, TouchPoint p2, TouchPoint sender)
            : base(p1, p2, sender)
        {
            _distance = distance;
            // Scale is distance per 250 units, so a distance change of 125 gives 0.5 and a
            // negative distance a negative scale.
            _scale = distance / SCALE_REFERENCE;
        }
    }
    public class TouchPanEventArgs : TouchGestureClass
    {
        private Point _posChanged;
        public Point PositionChanged { get { return _posChanged; } }
        public TouchPanEventArgs(Point posChanged, TouchPoint p1, TouchPoint p2, TouchPoint sender)
            : base(p1, p2, sender)
        {
            _posChanged = posChanged;
        }
    }
    public class TouchDownEventArgs : TouchGestureClass
    {
        public TouchDownEventArgs(TouchPoint p1, TouchPoint p2, TouchPoint sender)
            : base(p1, p2, sender)
        { }
    }
    public class TouchMoveEventArgs : TouchGestureClass
    {
        private Point _midpoint;
        private Point _posChanged;
        public Point Midpoint { get { return _midpoint; } }
        public Point PositionChanged { get { return _posChanged; } }
        public TouchMoveEventArgs(TouchPoint p1, TouchPoint p2, TouchPoint sender, Point MoveDiff)
            : base(p1, p2, sender)
        {
            // X and Y are ints, so the division truncates: x values 3 and 4 give a midpoint x of
            // 3.
            _midpoint = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
            _posChanged = MoveDiff;
        }
    }
    public class TouchUpEventArgs : TouchGestureClass
    {
        private InertiaDetails _momentum;
        public InertiaDetails Momentum { get { return _momentum; } }
        public TouchUpEventArgs(TouchPoint p1, TouchPoint p2, TouchPoint sender, double inertiaAngle, double inertiaScale, Point inertiaMovement)
            : base(p1, p2, sender)
        {
            _momentum = new InertiaDetails(inertiaAngle, inertiaScale, inertiaMovement);
        }
    }
    public struct InertiaDetails
    {
        private double _angle;
        private double _scale;
        private Point _movement;
        public double Angle { get { return _angle; } }
        public double Scale { get { return _scale; } }
        public Point Movement { get { return _movement; } }
        public InertiaDetails(double angle, double scale, Point movement)
        {
            _angle = angle;
            _scale = scale;
            _movement = movement;
        }
        public override bool Equals(object obj)
        {
            InertiaDetails a = this;
            InertiaDetails b = (InertiaDetails)obj;
            // Doubles and Points are compared exactly, with no tolerance.
            if (a.Scale == b.Scale &&
                a.Angle == b.Angle &&
                a.Movement == b.Movement)
            {
                return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            InertiaDetails a = this;
            return a.Scale.GetHashCode() &
                a.Angle.GetHashCode() &
                a.Movement.GetHashCode();
        }
        public static bool operator ==(InertiaDetails a, InertiaDetails b)
        {
            if (a.Equals(b))
            {
                return true;
            }
            return false;
        }
        public static bool operator !=(InertiaDetails a, InertiaDetails b)
        {
            if (a.Equals(b))
            {
                return false;
            }
            return true;
        }
    }
}
