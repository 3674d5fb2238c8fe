/*
 * Connects a WPF window to a host that talks to it through registered window messages and a shared
 * theme file, and republishes what it learns as events and resource values. Each constructor runs
 * SmartCenterCreate and defers the rest to SourceInitialized, because the window handle exists
 * only then. SourceInitialized installs WndProc, starts a watcher on Theme.xml, listens for size
 * and display changes, subscribes the built-in handlers chosen by the flags, and pushes a first
 * theme and layout. Every OnPre* method compares the new value with the last one it raised, so
 * handlers run only on a real change. Message and Request write XML files on a thread-pool thread,
 * and Closed undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using System.Windows.Media;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using IXVEVO.PelnoRex.Library.SCHelpers;
using TouchInfo = IXVEVO.PelnoRex.Library.SCHelpers.AppNotifyMessages;
using TraceInfo = IXVEVO.PelnoRex.Library.TRACE;

namespace IXVEVO.PelnoRex.Library
{
    /// <summary>
    /// Instance state lives on one window; the handlers here write into that window's Resources and
    /// into the application's merged dictionaries.
    /// </summary>
    public class SmartCenter
    {
        /// <summary>
        /// Target of every per-window resource write; its Dispatcher is used to bring file-watcher
        /// callbacks back onto the UI thread.
        /// </summary>
        Window _window;
        /// <summary>
        /// Read only once, in _window_SourceInitialized, to decide which built-in handlers to
        /// subscribe; changing it later has no effect.
        /// </summary>
        ResourceEvents _flags;
        /// <summary>
        /// Captured in _window_SourceInitialized and reused in _window_Closed so the same
        /// HwndSource gets its hook removed.
        /// </summary>
        IntPtr _hWnd;

        /// <summary>
        /// Created in _window_SourceInitialized and disposed in _window_Closed.
        /// </summary>
        FileSystemWatcher _watcher;
        /// <summary>
        /// These three are created in _window_SourceInitialized; OnPreThemeChanged, OnMessage and
        /// OnRequest use them, so those paths rely on that handler having run first.
        /// </summary>
        XmlSerializer _themeserializer;
        XmlSerializer _messageserializer;
        XmlSerializer _requestserializer;

        /// <summary>
        /// Registered message IDs for the host's touch messages, set in SmartCenterCreate and
        /// compared against msg in WndProc.
        /// </summary>
        uint RM_LBUTTONDOWN;
        uint RM_LBUTTONUP;
        uint RM_MOUSEMOVE;

        /// <summary>
        /// Registered IDs for host notifications, matched in OnPreAppEvent; they stay zero if
        /// SmartCenterCreate returns early, but then the hook is never installed.
        /// </summary>
        uint RM_APPATTACHED;
        uint RM_APPVISUALOFFSCREEN;
        uint RM_APPVISUALONSCREEN;
        uint RM_SMARTCENTERHOMEVIEW;
        uint RM_SMARTCENTERLARGEVIEW;
        uint RM_TSMINIMIZEDSTATE;
        uint RM_APPINTERACTIVESTATE;

        /// <summary>
        /// Last values raised, used by the OnPre* methods for change detection; SmartCenterCreate
        /// seeds them with fresh instances, so the first comparison is against a default object.
        /// </summary>
        TouchClass _touchmessage;
        ThemeClass _thememessage;
        LayoutClass _layoutmessage;

        /// <summary>
        /// A SmartCenter without a window can't be made, since every path needs _window.
        /// </summary>
        private SmartCenter()
        {
        }

        /// <summary>
        /// Level "0" is TraceLevel.Off, so the verbose and info traces in WndProc print only when
        /// configuration raises the "SC" switch.
        /// </summary>
        private static TraceSwitch _traceSwitch = 
            new TraceSwitch("SC", "SmartCenter tracing", "0");

        /// <summary>
        /// Tablet gesture query message and its result flags; WndProc combines three of them into
        /// its reply.
        /// </summary>
        public class TabletConstants
        {
            public static readonly uint WM_TABLET_QUERYSYSTEMGESTURESTATUS = 0x2CC;
            public static readonly uint TABLET_DISABLE_PRESSANDHOLD = 0x00000001;    // disables press and hold (right-click) gesture
            public static readonly uint TABLET_DISABLE_PENTAPFEEDBACK = 0x00000008;     // disables UI feedback on pen up (waves)
            public static readonly uint TABLET_DISABLE_PENBARRELFEEDBACK = 0x00000010;  // disables UI feedback on pen button down (circle)
            public static readonly uint TABLET_DISABLE_TOUCHUIFORCEON = 0x00000100; // forces the on state of touch UI
            public static readonly uint TABLET_DISABLE_TOUCHUIFORCEOFF = 0x00000200; // forces the off state of touch UI
            public static readonly uint TABLET_DISABLE_TOUCHSWITCH = 0x00008000;    // disables the on off state of touch UI
            public static readonly uint TABLET_DISABLE_FLICKS = 0x00010000; // disables pen flicks (back, forward, drag down, drag up)
            public static readonly uint TABLET_ENABLE_FLICKSONCONTEXT = 0x00020000; // enables pen flicks in context (runtime only, no global setting)
            public static readonly uint TABLET_ENABLE_FLICKLEARNINGMODE = 0x00040000; // enables pen flicks learning mode (runtime only, no global setting)
            public static readonly uint TABLET_DISABLE_SMOOTHSCROLLING = 0x00080000; // disables smooth scrolling in Internet Explorer
            public static readonly uint TABLET_DISABLE_FLICKFALLBACKKEYS = 0x00100000; // disables flick -> keystroke fallback for apps like MS-Word
        }

        /// <summary>
        /// Session-end messages and lParam bits; WndProc acts only when the ENDSESSION_CLOSEAPP bit
        /// is set.
        /// </summary>
        public class RestartManagerConstants
        {
            public static readonly uint WM_QUERYENDSESSION = 0x0011;
            public static readonly uint WM_ENDSESSION = 0x0016;
            public static readonly uint ENDSESSION_CLOSEAPP = 0x00000001;
            public static readonly uint ENDSESSION_LOGOFF = 0x80000000;
        }

        #region Various constants...

        /// <summary>
        /// P/Invoke wrappers for reading and writing a window's extended style, used only by
        /// HideFromAltTab.
        /// </summary>
        private class AWINDOWPOS
        {
            private const string User32 = "user32.dll";
            public static readonly int GWL_EXSTYLE = -20;
            public static readonly int WS_EX_TOOLWINDOW = 0x00000080;

            [DllImport(User32, EntryPoint = "GetWindowLong")]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport(User32, EntryPoint = "SetWindowLong")]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }

        /// <summary>
        /// Each bit turns on one built-in handler in _window_SourceInitialized; All is
        /// 0x1|0x2|0x4|0x8 = 0xF, so it enables all four.
        /// </summary>
        [FlagsAttribute]
        public enum ResourceEvents
        {
            None = 0x0,
            Touch = 0x1,
            Theme = 0x2,
            Layout = 0x4,
            Dictionary = 0x8,
            All = 0xF
        }

        #endregion

        /// <summary>
        /// Reads the extended style and ORs in WS_EX_TOOLWINDOW, keeping existing bits; for example
        /// 0x100 becomes 0x180. Tool windows are left out of the Alt+Tab list.
        /// </summary>
        private void HideFromAltTab(Window window)
        {
            var wndHelper = new WindowInteropHelper(window);

            int exStyle = AWINDOWPOS.GetWindowLong(wndHelper.Handle, AWINDOWPOS.GWL_EXSTYLE);

            AWINDOWPOS.SetWindowLong(wndHelper.Handle, AWINDOWPOS.GWL_EXSTYLE, exStyle | AWINDOWPOS.WS_EX_TOOLWINDOW);
        }

        /// <summary>
        /// The built-in handlers subscribe to these same events according to _flags, so outside
        /// subscribers run alongside them; AppEvent has no built-in handler.
        /// </summary>
        public event EventHandler<TouchEventArgs> TouchEvent;
        public event EventHandler<LayoutChangedArgs> LayoutChanged;
        public event EventHandler<ThemeChangedArgs> ThemeChanged;
        public event EventHandler<ThemeChangedArgs> DictionaryChanged;
        public event EventHandler<AppEventArgs> AppEvent;

        /// <summary>
        /// Enables every built-in resource handler; the Loaded hook is attached after setup so
        /// HideFromAltTab runs once the window has a handle.
        /// </summary>
        public SmartCenter(Window window)
        {
            _window = window;
            _flags = ResourceEvents.All;
            SmartCenterCreate();
            window.Loaded += new RoutedEventHandler(window_Loaded);
        }

        /// <summary>
        /// Uses the sender rather than _window; both refer to the window the handler was attached
        /// to.
        /// </summary>
        void window_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = sender as Window;
            HideFromAltTab( window);
        }

        /// <summary>
        /// Same as the other constructor, but only the handlers whose bits are set in flags get
        /// subscribed later.
        /// </summary>
        public SmartCenter(Window window, ResourceEvents flags)
        {
            _window = window;
            _flags = flags;
            SmartCenterCreate();
            window.Loaded += new RoutedEventHandler(window_Loaded);
        }

        /// <summary>
        /// Opens the trace log, gates on the command line, registers message IDs and seeds the
        /// change-detection caches before waiting for the window handle.
        /// </summary>
        private void SmartCenterCreate()
        {
            TraceInfo.InitializeLogFile(Assembly.GetExecutingAssembly().GetName().Name);

            // send stays true unless some argument, the executable path included, compares equal
            // to "chromeless"; without one the application is asked to shut down and no hook,
            // watcher or message IDs are set up.
            bool send = true;

            foreach (string arg in Environment.GetCommandLineArgs())
                if (arg.CompareTo("chromeless") == 0)
                    send = false;

            if (send)
            {
                Application.Current.Shutdown();
                return;
            }

            // Loads the assembly by its full name when it can be found; any failure is swallowed
            // so the rest of setup goes on.
            try
            {
                Assembly.Load("LUZHP,Version=2.0.0.0,Culture=neutral,PublicKeyToken=5b744bac3e20de8f,processorArchitecture=MSIL");
            }
            catch
            {
            }

            // IDs come from TouchInfo.RegisterWindowMessage: three from fixed strings for touch
            // input and four from names held in TouchInfo.
            RM_LBUTTONDOWN = TouchInfo.RegisterWindowMessage("98c417a0-2fef-11dc-a000-001a6b408264");
            RM_LBUTTONUP = TouchInfo.RegisterWindowMessage("98c417a1-2fef-11dc-a000-001a6b408264");
            RM_MOUSEMOVE = TouchInfo.RegisterWindowMessage("98c4179f-2fef-11dc-a000-001a6b408264");

            RM_APPATTACHED = TouchInfo.RegisterWindowMessage(TouchInfo.MessageAppAttached);
            RM_APPVISUALOFFSCREEN = TouchInfo.RegisterWindowMessage(TouchInfo.MessageAppVisualOffScreen);
            RM_APPVISUALONSCREEN = TouchInfo.RegisterWindowMessage(TouchInfo.MessageAppVisualOnScreen);
            RM_SMARTCENTERHOMEVIEW = TouchInfo.RegisterWindowMessage(TouchInfo.MessageSmartCenterHomeView);
            RM_SMARTCENTERLARGEVIEW = TouchInfo.RegisterWindowMessage(TouchInfo.MessageSmartCenterLargeView);
            RM_TSMINIMIZEDSTATE = TouchInfo.RegisterWindowMessage(TouchInfo.MessageTsMinimizedState);
            RM_APPINTERACTIVESTATE = TouchInfo.RegisterWindowMessage(TouchInfo.MessageAppInteractiveState);

            // Baseline objects for the equality checks in OnPreTouchEvent, OnPreThemeChanged and
            // OnPreLayoutChanged.
            _touchmessage = new TouchClass();
            _thememessage = new ThemeClass();
            _layoutmessage = new LayoutClass();

            // The HWND needed for the hook is only available after SourceInitialized, so the rest
            // of setup waits for that event.
            _window.SourceInitialized += new EventHandler(_window_SourceInitialized);
        }

        /// <summary>
        /// Runs once per window: it unsubscribes itself, installs the hook and watchers, then
        /// raises the first theme and layout.
        /// </summary>
        void _window_SourceInitialized(object sender, EventArgs e)
        {
            _window.Closed += new EventHandler(_window_Closed);
            // A freshly built delegate removes the earlier one because delegates compare equal
            // when target and method match.
            _window.SourceInitialized -= new EventHandler(_window_SourceInitialized);

            _themeserializer = new XmlSerializer(typeof(Theme));
            _messageserializer = new XmlSerializer(typeof(Message));
            _requestserializer = new XmlSerializer(typeof(Request));

            // WndProc now sees every message for this window before WPF's default handling.
            _hWnd = new WindowInteropHelper(_window).Handle;
            HwndSource hwndSource = HwndSource.FromHwnd(_hWnd);
            hwndSource.AddHook(new HwndSourceHook(WndProc));

            string path;
            // Builds the Themes folder path under LocalApplicationData and creates it;
            // CreateDirectory does nothing if the folder exists, and the loop repeats until Exists
            // confirms it.
            do { path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Hewlett-Packard\PelnoRex\SmartCenter 2.0" + Path.DirectorySeparatorChar + @"Themes"; Directory.CreateDirectory(path); } while (!Directory.Exists(path));

            // Watches only Theme.xml in that folder for last-write changes. One save can raise
            // Changed more than once; the equality check in OnPreThemeChanged drops the repeats.
            _watcher = new FileSystemWatcher();
            _watcher.Path = path;
            _watcher.IncludeSubdirectories = false;
            _watcher.Filter = "Theme.xml";
            _watcher.NotifyFilter = NotifyFilters.LastWrite;
            _watcher.Changed += new FileSystemEventHandler(_watcher_Changed);
            _watcher.EnableRaisingEvents = true;

            // SystemEvents.DisplaySettingsChanged is static and holds this object until removed,
            // which _window_Closed does.
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            _window.SizeChanged += new SizeChangedEventHandler(_window_SizeChanged);

            // Each built-in handler is added only if its bit is in _flags; with Touch cleared,
            // touch messages still raise TouchEvent, but window resources aren't touched.
            if ((_flags & ResourceEvents.Touch) == ResourceEvents.Touch)
                TouchEvent += new EventHandler<TouchEventArgs>(SmartCenter_TouchEvent);

            if ((_flags & ResourceEvents.Theme) == ResourceEvents.Theme)
                ThemeChanged += new EventHandler<ThemeChangedArgs>(SmartCenter_ThemeChanged);

            if ((_flags & ResourceEvents.Dictionary) == ResourceEvents.Dictionary)
                DictionaryChanged += new EventHandler<ThemeChangedArgs>(SmartCenter_DictionaryChanged);

            if ((_flags & ResourceEvents.Layout) == ResourceEvents.Layout)
                LayoutChanged += new EventHandler<LayoutChangedArgs>(SmartCenter_LayoutChanged);

            // Pushes the current file and size right away; the layout call passes plain EventArgs,
            // so the tiny-size Idle and Minimum rules don't apply on this first pass.
            OnPreThemeChanged(this, new FileSystemEventArgs(WatcherChangeTypes.Changed, string.Empty, string.Empty));
            OnPreLayoutChanged(this, new EventArgs());
        }

        /// <summary>
        /// Clears every handler from LayoutChanged, ThemeChanged and TouchEvent, outside
        /// subscribers included, then detaches from the window, display events, watcher and hook
        /// and closes the log.
        /// </summary>
        void _window_Closed(object sender, EventArgs e)
        {
            _window.Closed -= new EventHandler(_window_Closed);

            if (LayoutChanged != null)
            {
                // GetInvocationList returns a snapshot array, so removing handlers inside the loop
                // doesn't disturb the iteration.
                Delegate[] handlers = LayoutChanged.GetInvocationList();
                foreach (EventHandler<LayoutChangedArgs> handler in handlers)
                    LayoutChanged -= handler;
            }

            if (ThemeChanged != null)
            {
                Delegate[] handlers = ThemeChanged.GetInvocationList();
                foreach (EventHandler<ThemeChangedArgs> handler in handlers)
                    ThemeChanged -= handler;
            }

            if (TouchEvent != null)
            {
                Delegate[] handlers = TouchEvent.GetInvocationList();
                foreach (EventHandler<TouchEventArgs> handler in handlers)
                    TouchEvent -= handler;
            }

            _window.SizeChanged -= new SizeChangedEventHandler(_window_SizeChanged);
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);

            // The handler is removed before Dispose so no further change callbacks reach
            // OnPreThemeChanged.
            _watcher.Changed -= new FileSystemEventHandler(_watcher_Changed);

            _watcher.Dispose();

            // RemoveHook matches the new delegate to the one added earlier by target and method.
            HwndSource hwndSource = HwndSource.FromHwnd(_hWnd);
            hwndSource.RemoveHook(new HwndSourceHook(WndProc));
            TraceInfo.CloseLogFile();
        }

        /// <summary>
        /// Checks run in a fixed order: the three touch IDs, then host notifications through
        /// OnPreAppEvent, then the tablet gesture query, then the two session-end messages.
        /// Anything else returns zero with handled false.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (_traceSwitch.TraceVerbose)
            {
                Trace.WriteLine("WndProc msg: " + msg);
            }

            // Reset at the start so messages this method doesn't claim continue to other hooks and
            // default processing.
            handled = false;

            // msg is int and the IDs are uint; C# widens both to long, so the comparison is
            // numeric. Touch messages are marked handled so nothing further processes them.
            if (msg == RM_LBUTTONDOWN)
            {
                OnPreTouchEvent(this, new TouchEventArgs(TouchState.Down, wParam, lParam));
                handled = true;
            }
            else if (msg == RM_LBUTTONUP)
            {
                OnPreTouchEvent(this, new TouchEventArgs(TouchState.Up, wParam, lParam));
                handled = true;
            }
            else if (msg == RM_MOUSEMOVE)
            {
                OnPreTouchEvent(this, new TouchEventArgs(TouchState.Move, wParam, lParam));
                handled = true;
            }
            else if (OnPreAppEvent(msg, wParam))
            {
                // Host notifications stay unhandled so the app's own hooks see them too.
            }
            else if (msg == TabletConstants.WM_TABLET_QUERYSYSTEMGESTURESTATUS)
            {
                // Returns 0x10000 | 0x1 | 0x200 = 0x10201, the gesture-status flags this window
                // reports: flicks and press-and-hold disabled, plus the touch-UI force-off bit.
                IntPtr returnval = new IntPtr(TabletConstants.TABLET_DISABLE_FLICKS | TabletConstants.TABLET_DISABLE_PRESSANDHOLD | TabletConstants.TABLET_DISABLE_TOUCHUIFORCEOFF);
                handled = true;
                return returnval;
            }
            else if (msg == RestartManagerConstants.WM_QUERYENDSESSION)
            {
                // Logs lParam in hex when the switch is at Info or above.
                if (_traceSwitch.TraceInfo)
                {
                    Trace.WriteLine(String.Format("lParam: 0x{0:x}", lParam));
                }

                // Only queries carrying ENDSESSION_CLOSEAPP (bit 0x1) are answered, with 1, a
                // nonzero reply agreeing to end; other queries fall through to the zero return at
                // the end.
                if (((uint)lParam & RestartManagerConstants.ENDSESSION_CLOSEAPP) != 0)
                {
                    if (_traceSwitch.TraceInfo)
                    {
                        string name = Assembly.GetExecutingAssembly().GetName().Name;
                        Trace.WriteLine(name + ": WM_QUERYENDSESSION, ENDSESSION_CLOSEAPP");
                    }

                    IntPtr returnval = new IntPtr(1);
                    return returnval;
                }
            }
            else if (msg == RestartManagerConstants.WM_ENDSESSION)
            {
                if (_traceSwitch.TraceInfo)
                {
                    Trace.WriteLine(String.Format("lParam: 0x{0:x}", lParam));
                }

                // The shutdown happens only when ENDSESSION_CLOSEAPP is set; logoff or shutdown
                // without that bit leaves the app running here.
                if (((uint)lParam & RestartManagerConstants.ENDSESSION_CLOSEAPP) != 0)
                {
                    if (_traceSwitch.TraceInfo)
                    {
                        string name = Assembly.GetExecutingAssembly().GetName().Name;
                        Trace.WriteLine(name + ": WM_ENDSESSION, ENDSESSION_CLOSEAPP");
                    }

                    // Asks the WPF application to exit, after the trace line when Info tracing is
                    // on.
                    Application.Current.Shutdown();
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Turns the host's registered notifications into AppEvent; returns false for any other
        /// message. wParam is nonzero for Selected and Minimized, and holds the large window's
        /// handle in the large-view notice.
        /// </summary>
        private bool OnPreAppEvent(int msg, IntPtr wParam)
        {
            // Registered IDs are positive, so the cast keeps the value and lets it compare with
            // the uint fields.
            uint id = (uint)msg;
            AppEventArgs e;

            // A selected panel sets the cached layout to Interactive without the size check; on
            // deselection the cache differs from any size-based state, so OnPreLayoutChanged
            // always raises a fresh layout. The layout event fires before AppEvent.
            if (id == RM_APPINTERACTIVESTATE)
            {
                e = new AppEventArgs(wParam != IntPtr.Zero ? AppInteractiveStates.Selected : AppInteractiveStates.Unselected);
                e.Notification = AppNotification.PanelState;

                // A selected panel is the Interactive layout; deselecting it goes back to the
                // size-based layout.
                if (e.AppInteractiveState == AppInteractiveStates.Selected)
                {
                    LayoutChangedArgs layoutchange = new LayoutChangedArgs();
                    layoutchange.Layout.State = LayoutState.Interactive;
                    layoutchange.Layout.Valid = true;
                    _layoutmessage = layoutchange.Layout;
                    OnLayoutChanged(this, layoutchange);
                }
                else
                {
                    OnPreLayoutChanged(this, new EventArgs());
                }
            }
            else if (id == RM_TSMINIMIZEDSTATE)
            {
                // A nonzero wParam means Minimized; zero means None.
                e = new AppEventArgs(wParam != IntPtr.Zero ? TsMinimizeStates.Minimized : TsMinimizeStates.None);
                e.Notification = AppNotification.MinimizeState;
            }
            else if (id == RM_APPVISUALOFFSCREEN)
                e = new AppEventArgs(AppNotification.SchedulerInvisible);
            else if (id == RM_APPVISUALONSCREEN)
                e = new AppEventArgs(AppNotification.SchedulerVisible);
            else if (id == RM_APPATTACHED)
                e = new AppEventArgs(AppNotification.LargeWindow);
            else if (id == RM_SMARTCENTERLARGEVIEW)
            {
                // Only the large-view notice sets LargeMode and carries a handle; the home-view
                // notice raises the same notification with those left at their defaults.
                e = new AppEventArgs(AppNotification.LargeWindowOnOff);
                e.LargeMode = true;
                e.LargeWindow = wParam;
            }
            else if (id == RM_SMARTCENTERHOMEVIEW)
                e = new AppEventArgs(AppNotification.LargeWindowOnOff);
            else
                return false;

            // Returns true for any matched ID, with or without subscribers, so WndProc skips its
            // later checks and leaves these messages unhandled.
            if (AppEvent != null)
                AppEvent(this, e);
            return true;
        }

        /// <summary>
        /// Drops a touch event that Equals reports as the same as the last one raised, such as two
        /// identical move messages in a row; WndProc still marks those handled.
        /// </summary>
        private void OnPreTouchEvent(object sender, TouchEventArgs e)
        {
            if (!e.Touch.Equals(_touchmessage))
            {
                _touchmessage = e.Touch;
                OnTouchEvent(sender, e);
            }
        }

        /// <summary>
        /// Subclasses can override this to intercept touch events before subscribers see them.
        /// </summary>
        protected virtual void OnTouchEvent(object sender, TouchEventArgs e)
        {
            if (TouchEvent != null)
                TouchEvent(sender, e);
        }

        /// <summary>
        /// Publishes touch state as window resources, so DynamicResource references in XAML update:
        /// Down and Move make TouchVisibility Visible, and Up collapses it. Both points are stored
        /// on every event, Up included.
        /// </summary>
        void SmartCenter_TouchEvent(object sender, TouchEventArgs e)
        {
            Visibility visibility = Visibility.Collapsed;
            System.Windows.Point point1 = new System.Windows.Point();
            System.Windows.Point point2 = new System.Windows.Point();

            if (e.Touch.State != TouchState.Up)
            {
                visibility = Visibility.Visible;
            }

            // These assignments replace the placeholder points created above.
            point1 = e.Touch.FirstPoint;
            point2 = e.Touch.SecondPoint;

            _window.Resources["TouchVisibility"] = visibility;
            _window.Resources["TouchPoint1"] = point1;
            _window.Resources["TouchPoint2"] = point2;
        }

        /// <summary>
        /// Watcher callbacks arrive off the UI thread; Dispatcher.Invoke runs OnPreThemeChanged on
        /// the window's thread and blocks the watcher thread until it finishes, which the resource
        /// writes need.
        /// </summary>
        private void _watcher_Changed(object sender, FileSystemEventArgs e)
        {
            _window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler<FileSystemEventArgs>(OnPreThemeChanged), sender, e);
        }

        /// <summary>
        /// Reads the theme straight from the fixed path rather than from e, so the first call with
        /// empty arguments works the same. A missing or locked file (IOException), bad XML
        /// (InvalidOperationException) or a bad color string (FormatException) each skips the step
        /// that sets Valid to true.
        /// </summary>
        private void OnPreThemeChanged(object sender, FileSystemEventArgs e)
        {
            ThemeChangedArgs themechange = new ThemeChangedArgs();

            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Hewlett-Packard\PelnoRex\SmartCenter 2.0" + Path.DirectorySeparatorChar + @"Themes" + Path.DirectorySeparatorChar + @"Theme.xml";

            try
            {
                // FileShare.ReadWrite lets the file open while another process still has it open
                // for writing.
                using (StreamReader streamreader = new StreamReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    try
                    {
                        Theme theme = (Theme)_themeserializer.Deserialize(streamreader);

                        try
                        {
                            // ConvertFromString accepts forms such as "#FF0051A9" or color names.
                            // If an earlier color parses and a later one throws, the earlier
                            // fields stay set but Valid isn't set to true.
                            themechange.Theme.PrimaryForegroundColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(theme.PrimaryForegroundColor);
                            themechange.Theme.PrimaryBackgroundColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(theme.PrimaryBackgroundColor);
                            themechange.Theme.SecondaryForegroundColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(theme.SecondaryForegroundColor);
                            themechange.Theme.SecondaryBackgroundColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(theme.SecondaryBackgroundColor);

                            themechange.Theme.Valid = true;
                        }
                        catch (FormatException)
                        {
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
            catch (IOException)
            {
            }

            // A rewrite that leaves all four colors and the validity the same raises nothing; a
            // real change raises ThemeChanged first, then DictionaryChanged, with the same
            // arguments.
            if (!themechange.Theme.Equals(_thememessage))
            {
                _thememessage = themechange.Theme;
                OnThemeChanged(sender, themechange);
                OnDictionaryChanged(sender, themechange);
            }
        }

        /// <summary>
        /// Subclasses can override this to intercept theme changes.
        /// </summary>
        protected virtual void OnThemeChanged(object sender, ThemeChangedArgs e)
        {
            if (ThemeChanged != null)
                ThemeChanged(sender, e);
        }

        /// <summary>
        /// Same arguments as ThemeChanged; the built-in handler rebuilds the application-wide
        /// dictionary from them.
        /// </summary>
        protected virtual void OnDictionaryChanged(object sender, ThemeChangedArgs e)
        {
            if (DictionaryChanged != null)
                DictionaryChanged(sender, e);
        }

        /// <summary>
        /// Writes the four theme colors and a set of derived colors into window resources. In each
        /// Fade and Shade key the repeated byte matches the numeric argument: ColorBase33000000
        /// uses 51 (0x33), ColorBaseFF454545 uses 69 (0x45).
        /// </summary>
        void SmartCenter_ThemeChanged(object sender, ThemeChangedArgs e)
        {
            _window.Resources["PrimaryForegroundColor"] = e.Theme.PrimaryForegroundColor;
            _window.Resources["PrimaryBackgroundColor"] = e.Theme.PrimaryBackgroundColor;
            _window.Resources["SecondaryForegroundColor"] = e.Theme.SecondaryForegroundColor;
            _window.Resources["SecondaryBackgroundColor"] = e.Theme.SecondaryBackgroundColor;

            // Fades of the primary background, then shades between background and foreground, then
            // fades of the foreground, all taken from the two primary colors.
            _window.Resources["ColorBase00000000"] = ColorUtilities.Fade(e.Theme.PrimaryBackgroundColor, 0);
            _window.Resources["ColorBase33000000"] = ColorUtilities.Fade(e.Theme.PrimaryBackgroundColor, 51);
            _window.Resources["ColorBaseFF000000"] = e.Theme.PrimaryBackgroundColor;
            _window.Resources["ColorBaseFF111111"] = ColorUtilities.Shade(e.Theme.PrimaryBackgroundColor, e.Theme.PrimaryForegroundColor, 17);
            _window.Resources["ColorBaseFF222222"] = ColorUtilities.Shade(e.Theme.PrimaryBackgroundColor, e.Theme.PrimaryForegroundColor, 34);
            _window.Resources["ColorBaseFF333333"] = ColorUtilities.Shade(e.Theme.PrimaryBackgroundColor, e.Theme.PrimaryForegroundColor, 51);
            _window.Resources["ColorBaseFF454545"] = ColorUtilities.Shade(e.Theme.PrimaryBackgroundColor, e.Theme.PrimaryForegroundColor, 69);
            _window.Resources["ColorBaseFF545454"] = ColorUtilities.Shade(e.Theme.PrimaryBackgroundColor, e.Theme.PrimaryForegroundColor, 84);
            _window.Resources["ColorBaseFF999999"] = ColorUtilities.Shade(e.Theme.PrimaryBackgroundColor, e.Theme.PrimaryForegroundColor, 153);
            _window.Resources["ColorBaseFFFFFFFF"] = e.Theme.PrimaryForegroundColor;
            _window.Resources["ColorBase66FFFFFF"] = ColorUtilities.Fade(e.Theme.PrimaryForegroundColor, 102);
            _window.Resources["ColorBase44FFFFFF"] = ColorUtilities.Fade(e.Theme.PrimaryForegroundColor, 68);
            _window.Resources["ColorBase33FFFFFF"] = ColorUtilities.Fade(e.Theme.PrimaryForegroundColor, 51);
            _window.Resources["ColorBase26FFFFFF"] = ColorUtilities.Fade(e.Theme.PrimaryForegroundColor, 38);
            _window.Resources["ColorBase16FFFFFF"] = ColorUtilities.Fade(e.Theme.PrimaryForegroundColor, 22);
            _window.Resources["ColorBase00FFFFFF"] = ColorUtilities.Fade(e.Theme.PrimaryForegroundColor, 0);

            // Converted once, and every Blend below works from this HSL value of the secondary
            // background.
            ColorUtilities.HSLColor hsl = ColorUtilities.ToHSL(e.Theme.SecondaryBackgroundColor);

            // The Blend argument pairs here match those in SmartCenter_DictionaryChanged; for
            // example (255, 84) feeds both ColorBaseFF0051A9 and NoirProgressFillColor1, so
            // changing one side without the other makes them differ.
            _window.Resources["ColorBase260051A9"] = ColorUtilities.Fade(ColorUtilities.Blend(hsl, 255, 84), 38);
            _window.Resources["ColorBaseFF0051A9"] = ColorUtilities.Blend(hsl, 255, 84);
            _window.Resources["ColorBaseFF002446"] = ColorUtilities.Blend(hsl, 255, 35);
            _window.Resources["ColorBaseFF004190"] = ColorUtilities.Blend(hsl, 255, 72);
            _window.Resources["ColorBaseFF004AAF"] = ColorUtilities.Blend(hsl, 255, 88);
            _window.Resources["ColorBaseFF0072FF"] = ColorUtilities.Blend(hsl, 255, 128);
            _window.Resources["ColorBaseFF032753"] = ColorUtilities.Blend(hsl, 237, 43);
            _window.Resources["ColorBaseFF0E2B4E"] = ColorUtilities.Blend(hsl, 177, 46);
            _window.Resources["ColorBaseFF1A549B"] = ColorUtilities.Blend(hsl, 182, 90);
            _window.Resources["ColorBaseFF3A444E"] = ColorUtilities.Blend(hsl, 37, 68);
            _window.Resources["ColorBaseFF3A88D7"] = ColorUtilities.Blend(hsl, 169, 136);
            _window.Resources["ColorBaseFF9DC9F7"] = ColorUtilities.Blend(hsl, 217, 202);
            _window.Resources["ColorBaseFFC0D3E5"] = ColorUtilities.Blend(hsl, 106, 210);
            _window.Resources["ColorBaseFFE3ECF7"] = ColorUtilities.Blend(hsl, 142, 237);
            _window.Resources["ColorBaseFFBFDEFF"] = ColorUtilities.Blend(hsl, 255, 223);
            _window.Resources["ColorBaseFF0049AD"] = ColorUtilities.Blend(hsl, 255, 86);
            _window.Resources["ColorBaseFF041C36"] = ColorUtilities.Blend(hsl, 220, 29);
            _window.Resources["ColorBaseFF071A2F"] = ColorUtilities.Blend(hsl, 189, 27);
            _window.Resources["ColorBaseFF204873"] = ColorUtilities.Blend(hsl, 144, 74);
        }

        /// <summary>
        /// Builds a new dictionary of colors, brushes and a focus style from the theme and swaps it
        /// into Application.Current.Resources.MergedDictionaries. It replaces the earlier one
        /// rather than stacking copies, so every window in the app sees the change.
        /// </summary>
        void SmartCenter_DictionaryChanged(object sender, ThemeChangedArgs e)
        {
            ColorUtilities.HSLColor hsl = ColorUtilities.ToHSL(e.Theme.SecondaryBackgroundColor);

            // These two are fixed and don't follow the theme: fully transparent black and opaque
            // black.
            Color NoirTransparent = (Color)ColorConverter.ConvertFromString("#00000000");
            Color NoirButtonMouseOverGradientStartColor = (Color)ColorConverter.ConvertFromString("#FF000000");
            // Same value as the ColorBase260051A9 window resource: the (255, 84) blend faded by
            // 38.
            Color NoirProgressFillColor2 = ColorUtilities.Fade(ColorUtilities.Blend(hsl, 255, 84), 38);
            Color NoirProgressFillColor1 = ColorUtilities.Blend(hsl, 255, 84);
            Color NoirButtonMouseOverGradientEndColor = ColorUtilities.Blend(hsl, 255, 35);
            Color NoirButtonFocusStartColor = ColorUtilities.Blend(hsl, 255, 72);
            Color NoirRadioMouseDownGradientStartColor = ColorUtilities.Blend(hsl, 255, 88);
            Color NoirInsertionHintBackgroundColor = ColorUtilities.Blend(hsl, 255, 128);
            Color NoirRadioMouseDownGradientEndColor = ColorUtilities.Blend(hsl, 237, 43);
            Color NoirInsertionHintStrokeColor = ColorUtilities.Blend(hsl, 177, 46);
            Color NoirButtonFocusEndColor = ColorUtilities.Blend(hsl, 182, 90);
            Color NoirHaloColor = ColorUtilities.Blend(hsl, 37, 68);
            Color NoirControlCheckboxStrokeColor = ColorUtilities.Blend(hsl, 169, 136);
            Color NoirControlCheckboxFillEndColor = ColorUtilities.Blend(hsl, 217, 202);
            Color NoirToolTipForegroundColor = ColorUtilities.Blend(hsl, 106, 210);
            Color NoirControlCheckboxFillStartColor = ColorUtilities.Blend(hsl, 142, 237);
            Color NoirMediaPlateStatusColor = ColorUtilities.Blend(hsl, 255, 223);
            Color NoirButtonMouseDownGradientStartColor = ColorUtilities.Blend(hsl, 255, 86);
            Color NoirButtonMouseDownGradientEndColor = ColorUtilities.Blend(hsl, 220, 29);
            // These four pairs, (255, 59), (157, 70), (151, 118) and (250, 50), are used only in
            // this dictionary and have no matching window resource.
            Color NoirVolumeControlButtonBorderFillColor = ColorUtilities.Blend(hsl, 255, 59);
            Color NoirListBoxSelectedStrokeStartColor = ColorUtilities.Blend(hsl, 157, 70);
            Color NoirListBoxSelectedStrokeEndColor = ColorUtilities.Blend(hsl, 151, 118);
            Color NoirListBoxSelectedBackgroundStartColor = ColorUtilities.Blend(hsl, 250, 50);
            Color NoirListBoxSelectedBackgroundEndColor = ColorUtilities.Blend(hsl, 255, 86);
            // Same arguments as the ColorBaseFF071A2F and ColorBaseFF204873 window resources.
            Color ClockMainBackgroundColor = ColorUtilities.Blend(hsl, 189, 27);
            Color ClockStrokeBackgroundColor = ColorUtilities.Blend(hsl, 144, 74);

            // BeginInit and EndInit bracket the additions so the dictionary is set up in one
            // batch.
            ResourceDictionary NoirResourceDictionary = new ResourceDictionary();
            NoirResourceDictionary.BeginInit();

            string id;

            id = "ThemeDictionaryMerged";
            // Marker entry found by the search below; it lets the next theme change find and
            // replace this dictionary.
            NoirResourceDictionary.Add(id, true);

            id = "NoirTransparent";
            // Add throws on a duplicate key, so each id below must be unique within this
            // dictionary.
            NoirResourceDictionary.Add(id, NoirTransparent);
            id = "NoirButtonMouseOverGradientStartColor";
            NoirResourceDictionary.Add(id, NoirButtonMouseOverGradientStartColor);
            id = "NoirProgressFillColor2";
            NoirResourceDictionary.Add(id, NoirProgressFillColor2);
            id = "NoirProgressFillColor1";
            NoirResourceDictionary.Add(id, NoirProgressFillColor1);
            id = "NoirButtonMouseOverGradientEndColor";
            NoirResourceDictionary.Add(id, NoirButtonMouseOverGradientEndColor);
            id = "NoirButtonFocusStartColor";
            NoirResourceDictionary.Add(id, NoirButtonFocusStartColor);
            id = "NoirRadioMouseDownGradientStartColor";
            NoirResourceDictionary.Add(id, NoirRadioMouseDownGradientStartColor);
            id = "NoirInsertionHintBackgroundColor";
            NoirResourceDictionary.Add(id, NoirInsertionHintBackgroundColor);
            id = "NoirRadioMouseDownGradientEndColor";
            NoirResourceDictionary.Add(id, NoirRadioMouseDownGradientEndColor);
            id = "NoirInsertionHintStrokeColor";
            NoirResourceDictionary.Add(id, NoirInsertionHintStrokeColor);
            id = "NoirButtonFocusEndColor";
            NoirResourceDictionary.Add(id, NoirButtonFocusEndColor);
            id = "NoirHaloColor";
            NoirResourceDictionary.Add(id, NoirHaloColor);
            id = "NoirControlCheckboxStrokeColor";
            NoirResourceDictionary.Add(id, NoirControlCheckboxStrokeColor);
            id = "NoirControlCheckboxFillEndColor";
            NoirResourceDictionary.Add(id, NoirControlCheckboxFillEndColor);
            id = "NoirToolTipForegroundColor";
            NoirResourceDictionary.Add(id, NoirToolTipForegroundColor);
            id = "NoirControlCheckboxFillStartColor";
            NoirResourceDictionary.Add(id, NoirControlCheckboxFillStartColor);
            id = "NoirMediaPlateStatusColor";
            NoirResourceDictionary.Add(id, NoirMediaPlateStatusColor);
            id = "NoirButtonMouseDownGradientStartColor";
            NoirResourceDictionary.Add(id, NoirButtonMouseDownGradientStartColor);
            id = "NoirButtonMouseDownGradientEndColor";
            NoirResourceDictionary.Add(id, NoirButtonMouseDownGradientEndColor);
            id = "NoirVolumeControlButtonBorderFillColor";
            NoirResourceDictionary.Add(id, NoirVolumeControlButtonBorderFillColor);
            id = "NoirListBoxSelectedStrokeStartColor";
            NoirResourceDictionary.Add(id, NoirListBoxSelectedStrokeStartColor);
            id = "NoirListBoxSelectedStrokeEndColor";
            NoirResourceDictionary.Add(id, NoirListBoxSelectedStrokeEndColor);
            id = "NoirListBoxSelectedBackgroundStartColor";
            NoirResourceDictionary.Add(id, NoirListBoxSelectedBackgroundStartColor);
            id = "NoirListBoxSelectedBackgroundEndColor";
            NoirResourceDictionary.Add(id, NoirListBoxSelectedBackgroundEndColor);

            id = "NoirHaloBrush";
            // Solid brushes wrap the colors computed above; each holds its color value as it was
            // when built.
            NoirResourceDictionary.Add(id, new SolidColorBrush(NoirHaloColor));
            id = "NoirMediaPlateStatusBrush";
            NoirResourceDictionary.Add(id, new SolidColorBrush(NoirMediaPlateStatusColor));
            id = "NoirToolTipForegroundBrush";
            NoirResourceDictionary.Add(id, new SolidColorBrush(NoirToolTipForegroundColor));
            id = "NoirControlCheckboxStrokeBrush";
            NoirResourceDictionary.Add(id, new SolidColorBrush(NoirControlCheckboxStrokeColor));
            id = "NoirInsertionHintStrokeBrush";
            NoirResourceDictionary.Add(id, new SolidColorBrush(NoirInsertionHintStrokeColor));
            id = "NoirInsertionHintBackgroundBrush";
            NoirResourceDictionary.Add(id, new SolidColorBrush(NoirInsertionHintBackgroundColor));
            id = "NoirVolumeControlButtonBorderFillBrush";
            NoirResourceDictionary.Add(id, new SolidColorBrush(NoirVolumeControlButtonBorderFillColor));

            // These two "Color" keys hold SolidColorBrush objects, not Color values, and a
            // consumer has to use them as brushes.
            id = "ClockMainBackgroundColor";
            NoirResourceDictionary.Add(id, new SolidColorBrush(ClockMainBackgroundColor));
            id = "ClockStrokeBackgroundColor";
            NoirResourceDictionary.Add(id, new SolidColorBrush(ClockStrokeBackgroundColor));

            // Diagonal focus gradient from (0,0) to (1,1): solid start color up to 0.4, a blend
            // from 0.4 to 0.6, then solid end color to 1.
            GradientStop colors41 = new GradientStop(NoirButtonFocusStartColor, 0);
            GradientStop colors40 = new GradientStop(NoirButtonFocusStartColor, 0.4);
            GradientStop colors39 = new GradientStop(NoirButtonFocusEndColor, 0.6);
            GradientStop colors38 = new GradientStop(NoirButtonFocusEndColor, 1);
            GradientStopCollection gsc37 = new GradientStopCollection();
            gsc37.Add(colors41);
            gsc37.Add(colors40);
            gsc37.Add(colors39);
            gsc37.Add(colors38);
            System.Windows.Media.LinearGradientBrush brush37 = new System.Windows.Media.LinearGradientBrush(gsc37, new Point(0, 0), new Point(1, 1));
            id = "NoirButtonFocusBrush";
            NoirResourceDictionary.Add(id, brush37);

            // Horizontal progress fill: blends Fill1 into Fill2 over the first 70%, then the
            // transparent stop at the same 0.7 offset gives a hard edge, leaving the last 30%
            // clear.
            GradientStop colors33 = new GradientStop(NoirProgressFillColor1, 0);
            GradientStop colors32 = new GradientStop(NoirProgressFillColor2, 0.7);
            GradientStop colors31 = new GradientStop(NoirTransparent, 0.7);
            GradientStopCollection gsc10 = new GradientStopCollection();
            gsc10.Add(colors33);
            gsc10.Add(colors32);
            gsc10.Add(colors31);
            System.Windows.Media.LinearGradientBrush brush10 = new System.Windows.Media.LinearGradientBrush(gsc10, new Point(0, 0), new Point(1, 0));
            id = "NoirProgressFillBrush";
            NoirResourceDictionary.Add(id, brush10);

            // Vertical gradient, start color at the top and end color at the bottom.
            GradientStop colors21 = new GradientStop(NoirControlCheckboxFillStartColor, 0);
            GradientStop colors22 = new GradientStop(NoirControlCheckboxFillEndColor, 1);
            GradientStopCollection gsc4 = new GradientStopCollection();
            gsc4.Add(colors21);
            gsc4.Add(colors22);
            System.Windows.Media.LinearGradientBrush brush4 = new System.Windows.Media.LinearGradientBrush(gsc4, new Point(0, 0), new Point(0, 1));
            id = "NoirControlCheckboxFillBrush";
            NoirResourceDictionary.Add(id, brush4);

            // The mouse-over gradient starts at fixed opaque black, so only its lower end follows
            // the theme.
            GradientStop colors1 = new GradientStop(NoirButtonMouseOverGradientStartColor, 0);
            GradientStop colors2 = new GradientStop(NoirButtonMouseOverGradientEndColor, 1);
            GradientStopCollection gsc1 = new GradientStopCollection();
            gsc1.Add(colors1);
            gsc1.Add(colors2);
            System.Windows.Media.LinearGradientBrush brush1 = new System.Windows.Media.LinearGradientBrush(gsc1, new Point(0, 0), new Point(0, 1));
            id = "NoirButtonMouseOverGradient";
            NoirResourceDictionary.Add(id, brush1);

            // Vertical gradient for the pressed button state, both ends themed.
            GradientStop colors3 = new GradientStop(NoirButtonMouseDownGradientStartColor, 0);
            GradientStop colors4 = new GradientStop(NoirButtonMouseDownGradientEndColor, 1);
            GradientStopCollection gsc2 = new GradientStopCollection();
            gsc2.Add(colors3);
            gsc2.Add(colors4);
            System.Windows.Media.LinearGradientBrush brush2 = new System.Windows.Media.LinearGradientBrush(gsc2, new Point(0, 0), new Point(0, 1));
            id = "NoirButtonMouseDownGradient";
            NoirResourceDictionary.Add(id, brush2);

            // With the first stop at 0.5, the inner half of the radius is solid start color and
            // only the outer half blends to the end color.
            GradientStop colors5 = new GradientStop(NoirRadioMouseDownGradientStartColor, 0.5);
            GradientStop colors6 = new GradientStop(NoirRadioMouseDownGradientEndColor, 1);
            GradientStopCollection gsc3 = new GradientStopCollection();
            gsc3.Add(colors5);
            gsc3.Add(colors6);
            System.Windows.Media.RadialGradientBrush brush3 = new System.Windows.Media.RadialGradientBrush(gsc3);
            id = "NoirRadioMouseDownGradient";
            NoirResourceDictionary.Add(id, brush3);

            GradientStop colors37 = new GradientStop(NoirListBoxSelectedStrokeStartColor, 0);
            GradientStop colors43 = new GradientStop(NoirListBoxSelectedStrokeEndColor, 1);
            GradientStopCollection gsc6 = new GradientStopCollection();
            gsc6.Add(colors37);
            gsc6.Add(colors43);
            // Endpoints lie slightly outside the box, so the visible part runs from about
            // 0.065/1.162 ≈ 5.6% to 1.065/1.162 ≈ 91.7% of the ramp, never reaching either pure
            // end color.
            System.Windows.Media.LinearGradientBrush brush6 = new System.Windows.Media.LinearGradientBrush(gsc6, new Point(0.5, -0.065), new Point(0.5, 1.097));
            id = "NoirListBoxSelectedStrokeGradient";
            NoirResourceDictionary.Add(id, brush6);
            
            // Uses the same stretched endpoints as the stroke gradient above.
            GradientStop colors44 = new GradientStop(NoirListBoxSelectedBackgroundStartColor, 0);
            GradientStop colors45 = new GradientStop(NoirListBoxSelectedBackgroundEndColor, 1);
            GradientStopCollection gsc7 = new GradientStopCollection();
            gsc7.Add(colors44);
            gsc7.Add(colors45);
            System.Windows.Media.LinearGradientBrush brush7 = new System.Windows.Media.LinearGradientBrush(gsc7, new Point(0.5, -0.065), new Point(0.5, 1.097));
            id = "NoirListBoxSelectedBackgroundGradient";
            NoirResourceDictionary.Add(id, brush7);

            // Focus template parsed at runtime; its stroke uses DynamicResource
            // NoirButtonFocusBrush, so it resolves through normal lookup. Margin -2 draws the
            // rounded rectangle 2 units outside the element.
            string strMarkup18 = @"<ControlTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" >
                <Border>
                    <Rectangle Margin=""-2""      Stroke=""{DynamicResource NoirButtonFocusBrush}""      StrokeThickness=""2""      RadiusX=""7""      RadiusY=""7""      SnapsToDevicePixels=""True""/>
                </Border>
            </ControlTemplate>";

            // XamlReader.Load returns an object, cast here to ControlTemplate; markup that doesn't
            // parse would throw from this handler.
            XmlTextReader xtr18 = new XmlTextReader(new StringReader(strMarkup18));
            ControlTemplate ctl18 = (ControlTemplate)XamlReader.Load(xtr18);

            // A style for Control whose only setter replaces Template with the parsed focus
            // template.
            Setter setter = new Setter();
            setter.Property = Control.TemplateProperty;
            setter.Value = ctl18;
            Style stl18 = new Style(typeof(Control));
            stl18.Setters.Add(setter);

            id = "NoirButtonFocusVisual";
            NoirResourceDictionary.Add(id, stl18);

            // After EndInit the dictionary is complete and ready to merge.
            NoirResourceDictionary.EndInit();
 
            // Finds the first merged dictionary that holds the marker key; index stays -1 if none
            // has it, as on the first theme change.
            int index = -1;
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
                if (Application.Current.Resources.MergedDictionaries[i].Contains("ThemeDictionaryMerged"))
                {
                    index = i;
                    break;
                }

            // Replacing by index keeps the dictionary's position; appending puts it last, where it
            // takes precedence over earlier merged dictionaries with the same keys.
            if (index >= 0)
                Application.Current.Resources.MergedDictionaries[index] = NoirResourceDictionary;
            else
                Application.Current.Resources.MergedDictionaries.Add(NoirResourceDictionary);
        }

        /// <summary>
        /// Passes the SizeChangedEventArgs through, so the tiny-size Idle and Minimum rules in
        /// OnPreLayoutChanged can apply.
        /// </summary>
        private void _window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnPreLayoutChanged(sender, e);
        }

        /// <summary>
        /// Display changes go through with plain EventArgs, so only the scale thresholds decide the
        /// state.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            OnPreLayoutChanged(sender, e);
        }

        /// <summary>
        /// scale is the window's larger side divided by the primary screen's larger side. On a
        /// 1920×1080 screen a 1400×900 window gives 1400/1920 ≈ 0.729, which is Large; 800×600
        /// gives 0.417, Medium; 300×200 gives 0.156, Small. A window with zero actual size scores
        /// 0, Small.
        /// </summary>
        private void OnPreLayoutChanged(object sender, EventArgs e)
        {
            LayoutChangedArgs layoutchange = new LayoutChangedArgs();

            double scale = System.Math.Max(_window.ActualWidth, _window.ActualHeight) /
                  System.Math.Max(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

            // Scales from gatewaythreshold upward are Large and scales at or below smallthreshold
            // are Small; both bounds are inclusive.
            const double gatewaythreshold = 0.68295;
            const double smallthreshold = 0.18;

            if (scale >= gatewaythreshold)
            {
                layoutchange.Layout.State = LayoutState.Large;
                layoutchange.Layout.Valid = true;
            }
            else if ((scale <= smallthreshold))
            {
                layoutchange.Layout.State = LayoutState.Small;
                layoutchange.Layout.Valid = true;
            }
            else
            {
                layoutchange.Layout.State = LayoutState.Medium;
                layoutchange.Layout.Valid = true;
            }

            // Only size-change events can override the scale result. Both sides under 3 means Idle
            // (2×2); both sides from 3 to 10 means Minimum (5×8); mixed sizes such as 2×8 keep the
            // scale-based state.
            if (e.GetType () == typeof (SizeChangedEventArgs))
            {
                SizeChangedEventArgs s = e as SizeChangedEventArgs;
                if ((s.NewSize.Height < 3) && (s.NewSize.Width < 3))
                {
                    layoutchange.Layout.State = LayoutState.Idle;
                    layoutchange.Layout.Valid = true;
                }
                else if ((s.NewSize.Width >= 3) && (s.NewSize.Height >= 3)
                    && (s.NewSize.Width <= 10) && (s.NewSize.Height <= 10))
                {
                    layoutchange.Layout.State = LayoutState.Minimum;
                    layoutchange.Layout.Valid = true;
                }
            }

            // Raises only when the state or validity differs from the last layout raised,
            // including the Interactive layout set by OnPreAppEvent.
            if(!layoutchange.Layout.Equals(_layoutmessage))
            {
                _layoutmessage = layoutchange.Layout;
                OnLayoutChanged(sender, layoutchange);
            }
        }

        /// <summary>
        /// Subclasses can override this to intercept layout changes.
        /// </summary>
        protected virtual void OnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (LayoutChanged != null)
            {
                LayoutChanged(sender, e);
            }
        }

        /// <summary>
        /// Medium is the default visible layout. Small shows only the small layout and Large only
        /// the large one; every other state, Idle, Minimum and Interactive included, leaves the
        /// medium layout visible.
        /// </summary>
        void SmartCenter_LayoutChanged(object sender, LayoutChangedArgs e)
        {
            Visibility SmallLayoutVisibility = System.Windows.Visibility.Collapsed;
            Visibility MediumLayoutVisibility = System.Windows.Visibility.Visible;
            Visibility LargeLayoutVisibility = System.Windows.Visibility.Collapsed;

            if (e.Layout.State == LayoutState.Small)
            {
                SmallLayoutVisibility = System.Windows.Visibility.Visible;
                MediumLayoutVisibility = System.Windows.Visibility.Collapsed;
            }
            else if (e.Layout.State == LayoutState.Large)
            {
                MediumLayoutVisibility = System.Windows.Visibility.Collapsed;
                LargeLayoutVisibility = System.Windows.Visibility.Visible;
            }

            _window.Resources["LayoutVisibilitySmall"] = SmallLayoutVisibility;
            _window.Resources["LayoutVisibilityMedium"] = MediumLayoutVisibility;
            _window.Resources["LayoutVisibilityLarge"] = LargeLayoutVisibility;

            // IdleMode and MinimumMode are set independently of the three visibility keys and are
            // both false outside those two states.
            bool idle = false;
            bool minimum = false;

            if (e.Layout.State == LayoutState.Idle)
            {
                idle = true;
            }

            if (e.Layout.State == LayoutState.Minimum)
            {
                minimum = true;
            }

            _window.Resources["IdleMode"] = idle;
            _window.Resources["MinimumMode"] = minimum;
        }

        /// <summary>
        /// Runs on a thread-pool thread from Message. It makes sure the Messages folder exists,
        /// then picks a random name: GetRandomFileName gives a name such as "x1y2z3w4.abc", whose
        /// extension is swapped for ".xml", retrying while that file exists.
        /// </summary>
        private void OnMessage(object sender, MessageEventArgs e)
        {
            string path;
            do { path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Hewlett-Packard\PelnoRex\SmartCenter 2.0" + Path.DirectorySeparatorChar + @"Messages"; Directory.CreateDirectory(path); } while (!Directory.Exists(path));

            string directory = path + Path.DirectorySeparatorChar;
            string temppath = directory + Path.GetRandomFileName();
            String messagepath = directory + Path.GetFileNameWithoutExtension(temppath) + ".xml";

            while (File.Exists(messagepath))
            {
                temppath = directory + Path.GetRandomFileName();
                messagepath = directory + Path.GetFileNameWithoutExtension(temppath) + ".xml";
            }

            try
            {
                // Creates the file, overwriting rather than appending, with UTF-16
                // (Encoding.Unicode) text. IO and serialization failures are swallowed, so the
                // caller isn't told when a message wasn't written.
                using (StreamWriter streamwriter = new StreamWriter(messagepath, false, Encoding.Unicode))
                {
                    // Copies the four fields from the event's message into the serializable
                    // Message type.
                    Message msg = new Message();

                    msg.Expiration = e.Message.Expiration;
                    msg.Icon = e.Message.Icon;
                    msg.Title = e.Message.Title;
                    msg.Text = e.Message.Text;

                    try
                    {
                        _messageserializer.Serialize(streamwriter, msg);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Returns at once; the file is written later on a pool thread, and nothing signals the
        /// caller when it is done.
        /// </summary>
        public void Message(object sender, MessageEventArgs e)
        {
            EventHandler<MessageEventArgs> d = new EventHandler<MessageEventArgs>(OnMessage);
            d.BeginInvoke(sender, e, new AsyncCallback(MessageCallback), d);
        }

        /// <summary>
        /// AsyncState carries the same delegate, so EndInvoke completes the call it started and any
        /// exception thrown in OnMessage surfaces here.
        /// </summary>
        static void MessageCallback(IAsyncResult ar)
        {
            EventHandler<MessageEventArgs> d = (EventHandler<MessageEventArgs>)ar.AsyncState;
            d.EndInvoke(ar);
        }

        /// <summary>
        /// Same steps as OnMessage but in the Requests folder: an unused random .xml name, UTF-16
        /// text, and IO and serialization failures swallowed.
        /// </summary>
        private void OnRequest(object sender, RequestEventArgs e)
        {
            string path;
            do { path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + @"Hewlett-Packard\PelnoRex\SmartCenter 2.0" + Path.DirectorySeparatorChar + @"Requests"; Directory.CreateDirectory(path); } while (!Directory.Exists(path));

            string directory = path + Path.DirectorySeparatorChar;
            string temppath = directory + Path.GetRandomFileName();
            String messagepath = directory + Path.GetFileNameWithoutExtension(temppath) + ".xml";

            while (File.Exists(messagepath))
            {
                temppath = directory + Path.GetRandomFileName();
                messagepath = directory + Path.GetFileNameWithoutExtension(temppath) + ".xml";
            }

            try
            {
                using (StreamWriter streamwriter = new StreamWriter(messagepath, false, Encoding.Unicode))
                {
                    Request msg = new Request();

                    // Only the Action field is carried into the serialized Request.
                    msg.Action = e.Message.Action;

                    try
                    {
                        _requestserializer.Serialize(streamwriter, msg);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Returns at once; the request file is written later on a pool thread.
        /// </summary>
        public void Request(object sender, RequestEventArgs e)
        {
            EventHandler<RequestEventArgs> d = new EventHandler<RequestEventArgs>(OnRequest);
            d.BeginInvoke(sender, e, new AsyncCallback(RequestCallback), d);
        }

        /// <summary>
        /// Ends the asynchronous call with the delegate passed as state; exceptions from OnRequest
        /// not caught there surface here.
        /// </summary>
        static void RequestCallback(IAsyncResult ar)
        {
            EventHandler<RequestEventArgs> d = (EventHandler<RequestEventArgs>)ar.AsyncState;
            d.EndInvoke(ar);
        }
    }
}
