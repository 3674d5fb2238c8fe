/*
 * Declares the Win32 call and the fixed strings used to get window message ids that other
 * processes can share.
 */
using System.Runtime.InteropServices;

// Class providing external interface for notify messages
namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    public class AppNotifyMessages
    {
        /// <summary>
        /// Any process that registers the same string in the same session gets the same id back. A
        /// zero return means failure, and the cause can be read with Marshal.GetLastWin32Error
        /// because SetLastError is set.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        public const string MessageAppAttached = "38EA258B-FC18-452B-9ACB-F9AFF559E90A";
        public const string MessageAppVisualOffScreen = "A0D1CAA6-0D54-4d1e-B4E1-61770C166264";
        public const string MessageAppVisualOnScreen = "BB3B073F-84B9-4dc5-A839-1A74E76BDD4C";
        public const string MessageSmartCenterHomeView = "D3AA6DE7-4EB8-410D-B7C6-D19BD2F59032";
        public const string MessageSmartCenterLargeView = "12B83DE1-AC57-4B7E-AB93-2AEC16E17DBE";
        public const string MessageTsMinimizedState = "38E0AC82-08B8-4FEC-84A2-F6ABA2E89E82";
        public const string MessageAppInteractiveState = "380AC88B-D300-451A-9397-26F89C2A44A4";
    }
}
