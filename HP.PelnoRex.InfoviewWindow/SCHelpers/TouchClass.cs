using System;
using System.Windows;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    public enum TouchState
    {
        Down,
        Up,
        Move,
        Panning
    }

    /// <summary>
    /// One two-finger touch from the host: the state and both points. Two touches are equal when
    /// all their values are equal, which lets repeats be dropped.
    /// </summary>
    public class TouchClass
    {
        public Point FirstPoint { get; set; }
        public Point SecondPoint { get; set; }
        public TouchState State { get; set; }
        public bool Valid { get; set; }

        public override bool Equals(object obj)
        {
            TouchClass other = obj as TouchClass;
            return other != null && State == other.State && Valid == other.Valid
                && FirstPoint == other.FirstPoint && SecondPoint == other.SecondPoint;
        }

        public override int GetHashCode()
        {
            return State.GetHashCode() ^ FirstPoint.GetHashCode() ^ (SecondPoint.GetHashCode() << 1);
        }
    }

    public class TouchEventArgs : EventArgs
    {
        public TouchClass Touch { get; set; }

        /// <summary>
        /// The host packs one point in each parameter, x in the low word and y in the high word,
        /// both signed 16-bit: wParam holds the first point and lParam the second.
        /// </summary>
        public TouchEventArgs(TouchState state, IntPtr wParam, IntPtr lParam)
        {
            Touch = new TouchClass();
            Touch.State = state;
            Touch.FirstPoint = ToPoint(wParam);
            Touch.SecondPoint = ToPoint(lParam);
            Touch.Valid = true;
        }

        private static Point ToPoint(IntPtr param)
        {
            long value = param.ToInt64();
            return new Point((short)(value & 0xFFFF), (short)((value >> 16) & 0xFFFF));
        }
    }
}
