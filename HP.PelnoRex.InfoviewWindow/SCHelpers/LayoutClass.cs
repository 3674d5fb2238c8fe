using System;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    /// <summary>
    /// Small, Medium and Large follow the window size, Idle and Minimum a window shrunk to a few
    /// pixels, Interactive the host selecting the panel. The Show states are the ones apps derive
    /// from the host's AppEvent notifications.
    /// </summary>
    public enum LayoutState
    {
        Small,
        Medium,
        Large,
        Interactive,
        Idle,
        Minimum,
        ShowUpdateDragging,
        ShowUpdateNonDragging,
        ShowTouchPointOnly,
        ShowBothVirtualized
    }

    public class LayoutClass
    {
        public LayoutState State { get; set; }
        public bool Valid { get; set; }

        public override bool Equals(object obj)
        {
            LayoutClass other = obj as LayoutClass;
            return other != null && State == other.State && Valid == other.Valid;
        }

        public override int GetHashCode()
        {
            return State.GetHashCode() ^ Valid.GetHashCode();
        }
    }

    public class LayoutChangedArgs : EventArgs
    {
        public LayoutClass Layout { get; set; }

        public LayoutChangedArgs()
        {
            Layout = new LayoutClass();
        }
    }
}
