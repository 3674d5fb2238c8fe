/*
 * Event data that carries one app notification, a TsMinimizeStates value or an
 * AppInteractiveStates value to event handlers. Each non-default constructor fills only the field
 * named by its argument and leaves the others at their "none" defaults. LargeMode and LargeWindow
 * are never set by a constructor, so a sender must assign them through their setters.
 */
using System;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    public class AppEventArgs : EventArgs
    {
        public AppNotification Notification { get; set; }
        public bool LargeMode { get; set; }
        /// <summary>
        /// Window handle for large mode; IntPtr.Zero means no window has been given.
        /// </summary>
        public IntPtr LargeWindow { get; set; }
        public TsMinimizeStates TsMinimizeState { get; set; }
        public AppInteractiveStates AppInteractiveState { get; set; }

        /// <summary>
        /// Every field holds its default, so a handler sees AppNotification.None and both states as
        /// None.
        /// </summary>
        public AppEventArgs()
        {
            Notification = AppNotification.None;
            LargeMode = false;
            LargeWindow = IntPtr.Zero;
            TsMinimizeState = TsMinimizeStates.None;
            AppInteractiveState = AppInteractiveStates.None;
        }

        public AppEventArgs(AppNotification n)
        {
            Notification = n;
            LargeMode = false;
            LargeWindow = IntPtr.Zero;
            TsMinimizeState = TsMinimizeStates.None;
            AppInteractiveState = AppInteractiveStates.None;
        }

        public AppEventArgs(TsMinimizeStates state)
        {
            Notification = AppNotification.None;
            LargeMode = false;
            LargeWindow = IntPtr.Zero;
            TsMinimizeState = state;
            AppInteractiveState = AppInteractiveStates.None;
        }

        public AppEventArgs(AppInteractiveStates state)
        {
            Notification = AppNotification.None;
            LargeMode = false;
            LargeWindow = IntPtr.Zero;
            TsMinimizeState = TsMinimizeStates.None;       
            AppInteractiveState = state;
        }
    }
}
