using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Windows.Shell;
using BelreRio.Controls;
using SmartCenter_Hosted_Application;


namespace SmartCenter_Hosted_Application {
    public partial class WindowMain : IXVEVO.PelnoRex.Library.InfoviewWindow {
        
        private const int WM_SIZE = 0x0005;

        private const int WM_MOVE = 0x0003;

        private const int WM_WINDOWPOSCHANGED = 0x0047;

        public const string registerwindowmessage_wm_interactiveViewOffScreen = "A0D1CAA6-0D54-4d1e-B4E1-61770C166264";

        private BelreRio.CommonControls.RestoreData restoreDataFiles = BelreRio.CommonControls.RestoreData.GetInstance(BelreRio.CommonControls.RestoreData.fileFilter.Notes);

        private int Touch1ID = 0;

        private int Touch2ID = 0;
        
        private const int WM_TIMECHANGE = 0x001E;

        private bool isMouseMoveOn = false;

        private uint RM_INTERACTIVEVIEWOFFSCREEN;

        private System.IntPtr windowHandle = System.IntPtr.Zero;

        private float dpiValueX = 96;

        private float dpiValueY = 96;

        protected IXVEVO.PelnoRex.Library.SmartCenter TheSmartCenter;
        private MultiTouch objMultiTouch;
        private System.Windows.Point Touch1;
        private System.Windows.Point Touch2;
        private System.Windows.Point PreviousTouch1;
        private System.Windows.Point PreviousTouch2;
        private IXVEVO.PelnoRex.Library.SCHelpers.TouchClass objTouchClass;
        private bool boolIsLargeViewLoaded = false;
        public static System.Windows.Threading.DispatcherTimer _timerWatch = null;
        private event MediumLayoutHandler MediumLayoutUpdate;
        private event SmallLayoutHandler SmallLayoutUpdate;
        private event TwoTouchPanHandler TwoTouchPan;
        private event TwoTouchZoomHandler TwoTouchZoom;
        private event UpdateXMLOnPanningWithScalingHandler UpdateXMLOnPanningWithScaling;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetProp(System.IntPtr hWnd, string lpString, System.IntPtr hData);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool GetSystemMetrics(int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
        public static extern uint RegisterWindowMessage(string lpString);
        
        /// <summary>
        /// WindowMain Constructor
        /// </summary>
        public WindowMain() {
            try {
                InitializeComponent();
                BelreRio.CommonControls.Common.IsSmartletCapable = IXVEVO.PelnoRex.Library.SCHelpers.SmartCenterVersionSupport.IsSmartletCapable;
                if (BelreRio.CommonControls.Common.IsSmartletCapable)
                {
                    if (restoreDataFiles != null)
                    {
                        restoreDataFiles.AddFileWatcherForSmartlet();
                        restoreDataFiles.AddFileWatcherOnRemovalOfSmartlet();
                    }
                }


                RM_INTERACTIVEVIEWOFFSCREEN = RegisterWindowMessage(registerwindowmessage_wm_interactiveViewOffScreen);
                CheckApplicationInstances();
                TheSmartCenter = new IXVEVO.PelnoRex.Library.SmartCenter(this, IXVEVO.PelnoRex.Library.SmartCenter.ResourceEvents.Layout | IXVEVO.PelnoRex.Library.SmartCenter.ResourceEvents.Theme);
                SmartCenterSupport.LayoutChanged += new EventHandler<IXVEVO.PelnoRex.Library.SCHelpers.LayoutChangedArgs>(SmartCenterSupport_LayoutChanged);
                SmartCenterSupport.DictionaryChanged += new EventHandler<IXVEVO.PelnoRex.Library.SCHelpers.ThemeChangedArgs>(SmartCenterSupport_DictionaryChanged);
                TheSmartCenter.TouchEvent += new EventHandler<IXVEVO.PelnoRex.Library.SCHelpers.TouchEventArgs>(TheSmartCenter_TouchEvent);
                Dispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);
                Loaded += new RoutedEventHandler(WindowMain_Loaded);
                Unloaded += new RoutedEventHandler(WindowMain_Unloaded);
            }
            catch (Exception ex) {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
            
          
        }

        private void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
        }

        private void WindowMain_Unloaded(object sender, RoutedEventArgs e)
        {
            restoreDataFiles.LaunchAppFromSmartlet-=new BelreRio.CommonControls.RestoreData.LaunchAppFromSmartletHandler(restoreDataFiles_LaunchAppFromSmartlet);
        }

        private void WindowMain_PreviewStylusMove(object sender, System.Windows.Input.StylusEventArgs e)
        {
            Point CurrTouch = e.GetPosition(this);
            try
            {
                if (e.StylusDevice.InAir != true)
                {
                    if (Touch1ID == 0)
                        Touch1ID = BelreRio.CommonControls.Common.MultiTouchID1 = e.StylusDevice.Id;
                    else if (Touch2ID == 0 && Touch1ID != e.StylusDevice.Id)
                    {
                        MultiTouch.IsMultiTouchOn = true;
                        Touch2ID = BelreRio.CommonControls.Common.MultiTouchID2 = e.StylusDevice.Id;
                    }
                    if (Touch1ID == e.StylusDevice.Id)
                        Touch1 = CurrTouch;
                    else if (Touch2ID == e.StylusDevice.Id)
                        Touch2 = CurrTouch;
                    if (Touch1ID != 0 && Touch2ID != 0)
                    {
                        objTouchClass = new IXVEVO.PelnoRex.Library.SCHelpers.TouchClass();
                        objTouchClass.FirstPoint = Touch1;
                        objTouchClass.SecondPoint = Touch2;
                        objTouchClass.State = IXVEVO.PelnoRex.Library.SCHelpers.TouchState.Panning;
                        objTouchClass.Valid = true;
                        if ((Math.Abs(PreviousTouch1.Y - Touch1.Y) >= 1.0) || (Math.Abs(PreviousTouch2.Y - Touch2.Y) >= 1.0))
                        {
                            doMultiTouch(objTouchClass);
                            PreviousTouch1 = Touch1;
                            PreviousTouch2 = Touch2;
                        }
                    }
                    else
                    {
                        if (!isMouseMoveOn)
                        {
                            isMouseMoveOn = true;
                            UIElement Touched = CheckValidControlsOnMultiTouch(e.OriginalSource as UIElement);
                            largeLayout.uc_Corkboard.DoMouseDown(Touched, e.GetPosition(Touched));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void WindowMain_StylusDown(object sender, System.Windows.Input.StylusDownEventArgs e)
        {
            try
            {
                Point CurrTouch = e.GetPosition(this);
                if (Touch1ID == 0)
                {
                    MultiTouch.FirstTouchedControl = null;
                    MultiTouch.SecondTouchedControl = null;
                    Touch1ID = MultiTouch.StylusID = BelreRio.CommonControls.Common.MultiTouchID1 = e.StylusDevice.Id;
                }
                else if (Touch2ID == 0 && Touch1ID != e.StylusDevice.Id)
                {
                    MultiTouch.IsMultiTouchOn = true;
                    Touch2ID = BelreRio.CommonControls.Common.MultiTouchID2 = e.StylusDevice.Id;
                }
                if (Touch1ID == e.StylusDevice.Id)
                    Touch1 = CurrTouch;
                else if (Touch2ID == e.StylusDevice.Id)
                    Touch2 = CurrTouch;
                if (Touch1ID != 0 && Touch2ID != 0)
                {
                    objTouchClass = new IXVEVO.PelnoRex.Library.SCHelpers.TouchClass();
                    objTouchClass.FirstPoint = Touch1;
                    objTouchClass.SecondPoint = Touch2;
                    objTouchClass.State = IXVEVO.PelnoRex.Library.SCHelpers.TouchState.Down;
                    objTouchClass.Valid = true;
                    PreviousTouch1 = Touch1;
                    PreviousTouch2 = Touch2;
                    doMultiTouch(objTouchClass);
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void WindowMain_StylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            try
            {
                if (Touch1ID != 0 && Touch2ID != 0)
                {
                    objTouchClass = new IXVEVO.PelnoRex.Library.SCHelpers.TouchClass();
                    objTouchClass.State = IXVEVO.PelnoRex.Library.SCHelpers.TouchState.Up;
                    objTouchClass.FirstPoint = Touch1;
                    objTouchClass.SecondPoint = Touch2;
                    objTouchClass.Valid = true;
                    doMultiTouch(objTouchClass);
                }
                if (Touch1ID == 0 && Touch2ID == 0)
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (System.Threading.ThreadStart)SetMultitouchStaus);
                Touch1ID = 0; Touch2ID = 0;
                isMouseMoveOn = false;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void SetMultitouchStaus()
        {
            try
            {
                MultiTouch.IsMultiTouchOn = false;
                MultiTouch.IfMultiTouchUsed = false;
                MultiTouch.StylusID = 0;
                MultiTouch.FirstTouchedControl = null;
                MultiTouch.SecondTouchedControl = null;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void SmartCenterSupport_LayoutChanged(object sender, IXVEVO.PelnoRex.Library.SCHelpers.LayoutChangedArgs e)
        {
            try
            {
                largeLayout.CloseSpinner();
                if (largeLayout.uc_EditNote != null)
                {
                    if (largeLayout.uc_EditNote.uc_FileBrowser != null)
                    {
                        if (largeLayout.uc_EditNote.uc_FileBrowser.Visibility == Visibility.Visible)
                        {
                            BelreRio.CommonControls.Common.IsBackgroundPhotoFileLoaded = true;
                        }
                    }
                }
                if (e.Layout.State == IXVEVO.PelnoRex.Library.SCHelpers.LayoutState.Small)
                {
                    BelreRio.CommonControls.Common.IsInteractiveLayout = false;
                    boolIsLargeViewLoaded = false;
                    largeLayout.Visibility = Visibility.Hidden;
                    largeLayout.HideVideoWindow();
                    smallLayout.UpdateNotesAge();
                    smallLayout.Visibility = Visibility.Visible;
                    mediumLayout.Visibility = Visibility.Hidden;
                }
                else if (e.Layout.State == IXVEVO.PelnoRex.Library.SCHelpers.LayoutState.Medium)
                {
                    BelreRio.CommonControls.Common.IsInteractiveLayout = false;
                    boolIsLargeViewLoaded = false;
                    largeLayout.Visibility = Visibility.Hidden;
                    largeLayout.HideVideoWindow();
                    mediumLayout.UpdateNotesAge();
                    smallLayout.Visibility = Visibility.Hidden;
                    mediumLayout.Visibility = Visibility.Visible;
                }
                else if (e.Layout.State == IXVEVO.PelnoRex.Library.SCHelpers.LayoutState.Interactive)
                {
                    BelreRio.CommonControls.Common.IsInteractiveLayout = true;
                    boolIsLargeViewLoaded = false;
                    largeLayout.Visibility = Visibility.Visible;
                    largeLayout.SetSettingsButtonMargin();
                    interactiveLayout.Visibility = Visibility.Hidden;
                    smallLayout.Visibility = Visibility.Hidden;
                    mediumLayout.Visibility = Visibility.Hidden;
                }
                else if (e.Layout.State == IXVEVO.PelnoRex.Library.SCHelpers.LayoutState.Large)
                {
                    BelreRio.CommonControls.Common.IsInteractiveLayout = false;
                    boolIsLargeViewLoaded = true;
                    largeLayout.Visibility = Visibility.Visible;
                    largeLayout.UpdateNotesAge();
                    largeLayout.RefreshSettingsScreen();
                    largeLayout.SetSettingsButtonMargin();
                    smallLayout.Visibility = Visibility.Hidden;
                    mediumLayout.Visibility = Visibility.Hidden;
                }
                else
                    largeLayout.HideVideoWindow();
                if (BelreRio.CommonControls.Common.IsMemoryFlushOn)
                    MemoryManagement.FlushMemory();
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
       }

        private void TheSmartCenter_TouchEvent(object sender, IXVEVO.PelnoRex.Library.SCHelpers.TouchEventArgs e)
        {
            doMultiTouch(e.Touch);
        }

        private void SmartCenterSupport_DictionaryChanged(object sender, IXVEVO.PelnoRex.Library.SCHelpers.ThemeChangedArgs e)
        {
            InitializeComponent();

            // Blend colors programmatically

            IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.HSLColor hsl = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.ToHSL(e.Theme.SecondaryBackgroundColor);
            Color NoirThemeConvertedColor = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 255, 86);
            Color NoirButtonFocusBrush = (Color)ColorConverter.ConvertFromString("#FF000000");
            Color NoirButtonMouseOverGradientColor = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 255, 35);
            Color NoirButtonMouseDownGradient1 = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 255, 86);
            Color NoirButtonMouseDownGradient2 = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 220, 29);
            Color NoirRadioMouseDownGradient1 = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 255, 72);
            Color NoirRadioMouseDownGradient2 = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 182, 90);
            Color NoirRadioMouseDownGradient3 = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 255, 88);
            Color NoirRadioMouseDownGradient4 = IXVEVO.PelnoRex.Library.SCHelpers.ColorUtilities.Blend(hsl, 237, 43);

            ResourceDictionary temp = new ResourceDictionary();
            temp.BeginInit();
            temp.Add("NoirThemeBrush", new SolidColorBrush(NoirThemeConvertedColor));

            GradientStop g1 = new GradientStop(NoirRadioMouseDownGradient1, 0);
            GradientStop g2 = new GradientStop(NoirRadioMouseDownGradient1, 0.4);
            GradientStop g3 = new GradientStop(NoirRadioMouseDownGradient2, 0.6);
            GradientStop g4 = new GradientStop(NoirRadioMouseDownGradient2, 1.0);

            GradientStopCollection gStops = new GradientStopCollection();
            gStops.Add(g1);
            gStops.Add(g2);
            gStops.Add(g3);
            gStops.Add(g4);

            LinearGradientBrush lgb = new LinearGradientBrush(gStops, new Point(0.0, 0.0), new Point(1.0, 1.0));
            temp.Add("NoirButtonFocusBrush", lgb);

            g1 = new GradientStop(NoirButtonFocusBrush, 0);
            g2 = new GradientStop(NoirButtonMouseOverGradientColor, 1.0);

            gStops = new GradientStopCollection();
            gStops.Add(g1);
            gStops.Add(g2);

            lgb = new LinearGradientBrush(gStops, new Point(0.0, 0.0), new Point(0.0, 1.0));
            temp.Add("NoirButtonMouseOverGradient", lgb);

            g1 = new GradientStop(NoirButtonMouseDownGradient1, 0);
            g2 = new GradientStop(NoirButtonMouseDownGradient2, 1.0);

            gStops = new GradientStopCollection();
            gStops.Add(g1);
            gStops.Add(g2);

            lgb = new LinearGradientBrush(gStops, new Point(0.0, 0.0), new Point(0.0, 1.0));
            temp.Add("NoirButtonMouseDownGradient", lgb);

            g1 = new GradientStop(NoirRadioMouseDownGradient3, 0.5);
            g2 = new GradientStop(NoirRadioMouseDownGradient4, 1.0);

            gStops = new GradientStopCollection();
            gStops.Add(g1);
            gStops.Add(g2);

            RadialGradientBrush rgb = new RadialGradientBrush(gStops);
            temp.Add("NoirRadioMouseDownGradient", rgb);

            temp.EndInit();
            // Add the resource dictionary generated by the Library code after the InfoView theme has been selected
            Application.Current.Resources.MergedDictionaries.Add(temp);
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (largeLayout != null)
                {
                    RadioButton radVideoEnable = (RadioButton)(largeLayout.MainNavigationButtons as RadioButtonsControl).Template.FindName("Video", largeLayout.MainNavigationButtons as RadioButtonsControl);
                    if (radVideoEnable != null)
                    {
                        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Hewlett-Packard\PelnoRex\Notes");
                        if (rk != null)
                        {
                            string value = rk.GetValue("DisableVideo").Equals(null) ? string.Empty : rk.GetValue("DisableVideo").ToString();
                            if (value != string.Empty && value == "1")
                            {
                                radVideoEnable.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                radVideoEnable.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            radVideoEnable.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch
            {
                ((RadioButton)(largeLayout.MainNavigationButtons as RadioButtonsControl).Template.FindName("Video", largeLayout.MainNavigationButtons as RadioButtonsControl)).Visibility = Visibility.Visible;
            }
            objMultiTouch = new MultiTouch(this);
            this.Title = ((string)FindResource("AU_tblHP"));
            bool restoreAllDataFilesAvailable = false, restoreUserDataFileAvailable = false;
            try
            {
                System.Drawing.Graphics gfx = System.Drawing.Graphics.FromHwnd(((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(Window.GetWindow(this))).Handle);
                dpiValueX = gfx.DpiX;
                dpiValueY = gfx.DpiY;
                restoreAllDataFilesAvailable = restoreDataFiles.CheckAllDataFiles();
                restoreUserDataFileAvailable = restoreDataFiles.CheckUserDataFile();
                if (restoreAllDataFilesAvailable && restoreUserDataFileAvailable)
                {
                    largeLayout.LargeLayoutUpdated += new LargeLayout.LargeLayoutUpdatedHandler(largeLayout_LargeLayoutUpdated);
                    MediumLayoutUpdate += new MediumLayoutHandler(WindowMain_MediumLayoutUpdate);
                    SmallLayoutUpdate += new SmallLayoutHandler(WindowMain_SmallLayoutUpdate);
                    TwoTouchPan += new TwoTouchPanHandler(WindowMain_TwoTouchPan);
                    TwoTouchZoom += new TwoTouchZoomHandler(WindowMain_TwoTouchZoom);
                    restoreDataFiles.DataRestored += new BelreRio.CommonControls.RestoreData.DataRestoreHandler(restoreDataFiles_DataRestored);
                    Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(this.SystemEvents_PowerModeChanged);
                    Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(this.SystemEvents_SessionSwitch);
                    this.MouseMove += new System.Windows.Input.MouseEventHandler(WindowMain_MouseMove);
                    this.StylusMove += new System.Windows.Input.StylusEventHandler(WindowMain_StylusMove);
                    this.PreviewMouseDown += new MouseButtonEventHandler(WindowMain_PreviewMouseDown);
                    largeLayout.uc_Setting.SourceLinkClicked += new BelreRio.Controls.NotesSetting.LinkClicked(uc_Setting_SourceLinkClicked);
                    largeLayout.uc_EditNote.OpenXPSPrintDoc += new BelreRio.Controls.Note.OpenXPSDoc(uc_EditNote_OpenXPSPrintDoc);
                    largeLayout.uc_EditList.OpenXPSPrintDoc += new BelreRio.Controls.List.OpenXPSDoc(uc_EditList_OpenXPSPrintDoc);
                    this.MouseLeave += new MouseEventHandler(WindowMain_MouseLeave);

                    if (_timerWatch == null)
                    {
                        _timerWatch = new System.Windows.Threading.DispatcherTimer();
                        _timerWatch.Interval = new TimeSpan(0, 0, 0, 1);
                        _timerWatch.Tick += new EventHandler(_timerWatch_Tick);
                    }
                    System.Windows.Interop.WindowInteropHelper interopHelper = new System.Windows.Interop.WindowInteropHelper(this);

                    System.Windows.Interop.HwndSource hwndSource = System.Windows.Interop.HwndSource.FromHwnd(interopHelper.Handle);

                    if (hwndSource != null)
                    {
                        windowHandle = hwndSource.Handle;
                        hwndSource.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));
                    }
                    Thread thdCheckMultiTouch = new Thread(checkMultiTouch);
                    thdCheckMultiTouch.Start();

                    if (BelreRio.CommonControls.Common.IsSmartletCapable)
                    {
                        restoreDataFiles.LaunchAppFromSmartlet += new BelreRio.CommonControls.RestoreData.LaunchAppFromSmartletHandler(restoreDataFiles_LaunchAppFromSmartlet);
                        restoreDataFiles.ChangeAppAfterSmartletDeletion += new BelreRio.CommonControls.RestoreData.ChangeAppAfterSmartletDeletionHandler(restoreDataFiles_ChangeAppAfterSmartletDeletion);
                        if (System.IO.Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetLaunchNotesPath))
                        {
                            string[] LaunchAppFiles = System.IO.Directory.GetFiles(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetLaunchNotesPath);
                            foreach (string fileLaunchNotes in LaunchAppFiles)
                            {
                                if (System.IO.Path.GetExtension(fileLaunchNotes).ToLower() == ".xml")
                                {
                                    restoreDataFiles.LaunchNotes(fileLaunchNotes);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void restoreDataFiles_ChangeAppAfterSmartletDeletion(string AppID, string NoteType)
        {
            object[] arg = new object[2] { AppID, NoteType };
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ParameterizedThreadStart(largeLayout.ChangeAppAfterSmartletDeletion), arg);
        }

        private void restoreDataFiles_LaunchAppFromSmartlet(string AppID,string NoteType,string NoteState)
        {
            object[] arg = new object[3]{AppID,NoteType,NoteState};
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ParameterizedThreadStart(largeLayout.LaunchNotesFromSmartlet), arg);
        }

        private void WindowMain_MouseLeave(object sender, MouseEventArgs e)
        {
           try
            {
               if (largeLayout.uc_Corkboard != null && LargeLayout.IsCorkboardOnFocus)
                {
                   largeLayout.uc_Corkboard.lstGridDisplay.DetachWrapPanelContent(true);
                   largeLayout.uc_Corkboard.ClearLine();
                   largeLayout.uc_Corkboard.CreateRectangle();                    
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void _timerWatch_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new System.Threading.ThreadStart(CheckWhetherWebcamToBeReleased));
        }

        private void CheckWhetherWebcamToBeReleased()
        {
            double positon = this.Left;
            if (Math.Abs(positon) < ((30000f / dpiValueX) * 96))
            {
                //(this.ActualWidth * 3) / 4 = 75%, (this.ActualWidth * 15) / 100 = 15%
                if ((positon + ((this.ActualWidth * 3) / 4)) < 0 || (((double)SystemParameters.VirtualScreenWidth) - ((this.ActualWidth * 15) / 100)) < positon)
                {
                    largeLayout.HideVideoWindow();
                    if (largeLayout.uc_EditNote.uc_FileBrowser.Visibility == Visibility.Visible)
                    {
                        BelreRio.CommonControls.Common.IsBackgroundPhotoFileLoaded = true;
                    }
                }
            }
        }

        private void WindowMain_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (System.Threading.ThreadStart)SetMultitouchStaus);
        }

        private void uc_EditList_OpenXPSPrintDoc(string URL)
        {
            RequestOpenURL(URL);
        }

        private void uc_EditNote_OpenXPSPrintDoc(string URL)
        {
            RequestOpenURL(URL);
        }

        private void uc_Setting_SourceLinkClicked()
        {
            RequestOpenURL("http://directshownet.sourceforge.net");
        }

        private void WindowMain_StylusMove(object sender, System.Windows.Input.StylusEventArgs e)
        {
            try
            {
                if (e.Device is MouseDevice)
                {
                    return;
                }
                else
                {
                    Point pointOnCorkBoard = e.GetPosition(largeLayout.uc_Corkboard);
                    if (!(pointOnCorkBoard.Y > 50.0 && pointOnCorkBoard.X > 50.0 && pointOnCorkBoard.X < largeLayout.uc_Corkboard.RenderSize.Width - 50
                        && pointOnCorkBoard.Y < largeLayout.uc_Corkboard.RenderSize.Height - 50))
                    {
                        if (largeLayout.uc_Corkboard != null && LargeLayout.IsCorkboardOnFocus)
                        {
                            largeLayout.uc_Corkboard.ClearLine();
                            largeLayout.uc_Corkboard.CreateRectangle();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void WindowMain_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (e.StylusDevice != null)
                {
                    return;
                }
                else
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        Point pointOnCorkBoard = e.GetPosition(largeLayout.uc_Corkboard);
                        if (!(pointOnCorkBoard.Y > 50.0 && pointOnCorkBoard.X > 50.0 && pointOnCorkBoard.X < largeLayout.uc_Corkboard.RenderSize.Width - 50
                            && pointOnCorkBoard.Y < largeLayout.uc_Corkboard.RenderSize.Height - 50))
                        {
                            if (largeLayout.uc_Corkboard != null && LargeLayout.IsCorkboardOnFocus)
                            {
                                largeLayout.uc_Corkboard.ClearLine();
                                largeLayout.uc_Corkboard.CreateRectangle();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void WindowMain_TwoTouchZoom(double NewScale, double NewPan, Point FirstPoint, Point SecondPoint)
        {
            try
            {
                objMultiTouch.TwoTouchPanWithScalling(NewScale, NewPan, FirstPoint, SecondPoint);
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void WindowMain_TwoTouchPan(double NewScale, double NewPan, Point NewPoint)
        {
            try
            {
                objMultiTouch.TwoTouchPan(NewScale, NewPan, NewPoint);
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }

        }

        private void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            largeLayout.CancelOnPowerChange();
        }

        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                largeLayout.CancelOnPowerChange();
            }
        }

        private void restoreDataFiles_DataRestored()
        {
            RefreshViewOnDataRestore();
        }

        private void WindowMain_SmallLayoutUpdate()
        {
            smallLayout.DisplayTodo();
        }

        private void WindowMain_MediumLayoutUpdate()
        {
            mediumLayout.DisplayTodo();
        }

        private void largeLayout_LargeLayoutUpdated()
        {
            Thread thdLargeLayoutUpdated = new Thread(UpdateLargeLayout);
            thdLargeLayoutUpdated.SetApartmentState(ApartmentState.STA);
            thdLargeLayoutUpdated.Start();
        }

        private void UpdateLargeLayout()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, MediumLayoutUpdate);
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, SmallLayoutUpdate);
            if (BelreRio.CommonControls.Common.IsMemoryFlushOn)
                MemoryManagement.FlushMemory();
        }

        private void CheckApplicationInstances()
        {
            int applicationInstancesCount = 0;
            System.Diagnostics.Process procCurrent = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] procList = System.Diagnostics.Process.GetProcessesByName(procCurrent.ProcessName);
            if (procList.Length > 1)
            {
                foreach (System.Diagnostics.Process tempProc in procList)
                {
                    int id = tempProc.Id;
                    try
                    {
                        System.Management.ObjectQuery oQuery = new System.Management.ObjectQuery("Select * from Win32_Process Where ProcessID = '" + id + "'");

                        System.Management.ManagementObjectSearcher oSearcher = new System.Management.ManagementObjectSearcher(oQuery);

                        if (oSearcher.Get().Count > 0)
                        {
                            foreach (System.Management.ManagementObject oReturn in oSearcher.Get())
                            {
                                String[] oOwner = new String[1];

                                oReturn.InvokeMethod("GetOwner", oOwner);

                                String User = oOwner[0];
                                if (User == System.Environment.UserName)
                                {
                                    applicationInstancesCount++;
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                    if (applicationInstancesCount > 1)
                    {
                        break;
                    }
                }
                if (applicationInstancesCount > 1)
                {
                    Application.Current.Shutdown();
                }
            }
            string[] strArguments = System.Environment.GetCommandLineArgs();
            foreach (string str in strArguments)
            {
                if (str.CompareTo("memory") == 0)
                    BelreRio.CommonControls.Common.IsMemoryFlushOn = true;
            }

        }

        private System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            handled = false;
            switch (msg)
            {
                case WM_MOVE:
                case WM_SIZE:
                case WM_WINDOWPOSCHANGED:
                    break;
                case WM_TIMECHANGE:
                    // May the dates and groups have already been updated, but not the UI
                    mediumLayout.DisplayTodo();
                    break;
                default:
                    break;
            }
            if (msg == RM_INTERACTIVEVIEWOFFSCREEN)
            {
                largeLayout.HideVideoWindow();
                if (largeLayout.uc_EditNote.uc_FileBrowser.Visibility == Visibility.Visible)
                {
                    BelreRio.CommonControls.Common.IsBackgroundPhotoFileLoaded = true;
                }
            }
            return IntPtr.Zero;
        }

        private void RequestOpenURL(string URL)
        {
            try
            {
                IXVEVO.PelnoRex.Library.SCHelpers.RequestEventArgs rea = new IXVEVO.PelnoRex.Library.SCHelpers.RequestEventArgs();
                rea.Message = new IXVEVO.PelnoRex.Library.SCHelpers.RequestClass();

                // URL VALIDITY CHECK
                Uri temp;
                Uri.TryCreate(URL, UriKind.RelativeOrAbsolute, out temp);

                rea.Message.Action = temp.AbsoluteUri;
                rea.Message.Valid = true;
                SmartCenterSupport.Request(this, rea);
            }
            catch (Exception ex)
            {
                BelreRio.CommonControls.Common.HandleError(ex, this);
            }            
        }

        private void doMultiTouch(IXVEVO.PelnoRex.Library.SCHelpers.TouchClass Touch)
        {
            MultiTouch.IsMultiTouchOn = MultiTouch.IfMultiTouchUsed = true;
            double NewTheta = objMultiTouch.FindAngleBetween(Touch.FirstPoint, Touch.SecondPoint), NewDist = objMultiTouch.FindDistance(Touch.FirstPoint, Touch.SecondPoint), NewPan = objMultiTouch.FindDistance(objMultiTouch.PrevMouseLoc, Touch.FirstPoint), ScaleFactor;
            if (MultiTouch.FirstTouchedControl == null && MultiTouch.SecondTouchedControl == null)
            {
                MultiTouch.FirstTouchedControl = CheckValidControlsOnMultiTouch(this.InputHitTest(Touch.FirstPoint) as UIElement);
                MultiTouch.SecondTouchedControl = CheckValidControlsOnMultiTouch(this.InputHitTest(Touch.SecondPoint) as UIElement);
            }
            switch (Touch.State)
            {
                case IXVEVO.PelnoRex.Library.SCHelpers.TouchState.Down:
                    objMultiTouch.PrevTheta = NewTheta;
                    objMultiTouch.OldScaleDist = objMultiTouch.PrevScaleDist = NewDist;
                    objMultiTouch.OldPanDist = objMultiTouch.PrevPanDist = NewPan;
                    objMultiTouch.OldMouseLoc = objMultiTouch.PrevMouseLoc = objMultiTouch.OldMouseLocForZoom = Touch.FirstPoint;
                    objMultiTouch.PrevMouseLocForSecondPoint = Touch.SecondPoint;
                    objMultiTouch.IsZoomActive = false;
                    break;
                case IXVEVO.PelnoRex.Library.SCHelpers.TouchState.Up:
                    if (BelreRio.CommonControls.Common.IsHPTSDigitizerInUse)
                    {
                        MultiTouch.IsMultiTouchOn = false;
                        MultiTouch.IfMultiTouchUsed = false;
                    }
                    if (MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Scaling && MultiTouch.FirstTouchedControl != null)
                    {

                        ScaleFactor = objMultiTouch.GetScaleFactor(MultiTouch.FirstTouchedControl, NewDist);
                        largeLayout.uc_Corkboard.SaveObjectLocationSize(MultiTouch.FirstTouchedControl, ScaleFactor, Canvas.GetLeft(MultiTouch.FirstTouchedControl), Canvas.GetTop(MultiTouch.FirstTouchedControl));
                    }
                    else if (MultiTouch.CurrentGesture == MultiTouch.TouchGesture.PanningWithScaling)
                    {
                        foreach (UIElement childControl in largeLayout.uc_Corkboard.cnvDisplay.Children)
                        {
                            if (childControl is ControlImage.ControlStructure || childControl is BelreRio.Controls.ToDoList)
                            {
                                ScaleFactor = ((childControl.RenderTransform as TransformGroup).Children[1] as ScaleTransform).ScaleX;
                                largeLayout.uc_Corkboard.SaveObjectLocationSize(childControl, ScaleFactor, Canvas.GetLeft(childControl), Canvas.GetTop(childControl));
                            }
                        }
                    }
                    else if (MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Panning)
                    {
                        foreach (UIElement childControl in largeLayout.uc_Corkboard.cnvDisplay.Children)
                        {
                            if (childControl is ControlImage.ControlStructure || childControl is BelreRio.Controls.ToDoList)
                                largeLayout.uc_Corkboard.SaveObjectLocationSize(childControl, 0, Canvas.GetLeft(childControl), Canvas.GetTop(childControl));
                        }
                    }
                    objMultiTouch.ResetTouchVariables();
                    break;
                default:
                    if (BelreRio.Controls.Corkboard.IsCrumpleStarted)
                        break;
                    if (MultiTouch.FirstTouchedControl != null && MultiTouch.FirstTouchedControl is BelreRio.Controls.ToDoList && ((MultiTouch.FirstTouchedControl as BelreRio.Controls.ToDoList).ToDoListState == BelreRio.Controls.ToDoList.ListState.Active))
                        break;
                    if (Math.Abs(objMultiTouch.PrevTheta - NewTheta) > 0.5)
                        objMultiTouch.PrevTheta = NewTheta;
                    MultiTouch.IsMultiTouchOn = true;
                    if (((!MultiTouch.IsMultiTouchOnTwoControls) || (MultiTouch.FirstTouchedControl == MultiTouch.SecondTouchedControl)) &&
                        (MultiTouch.FirstTouchedControl != null && !(MultiTouch.FirstTouchedControl is BelreRio.Controls.Corkboard)) &&
                        (MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Idle || MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Scaling || MultiTouch.CurrentGesture == MultiTouch.TouchGesture.PanningWithScaling) &&
                        (Math.Abs(NewDist - objMultiTouch.PrevScaleDist) > 2.0))
                    {
                        if (!(MultiTouch.FirstTouchedControl is BelreRio.Controls.Corkboard))
                        {
                            if (largeLayout.uc_Corkboard.lstVisualsHit.Count < 2)
                            {
                                if (!LargeLayout.IsCorkboardOnFocus)
                                    break;
                                if (largeLayout.uc_Corkboard.lstVisualsHit.Count == 0)
                                {
                                    largeLayout.uc_Corkboard.RemoveDragOnScaleStart();
                                    objMultiTouch.TwoTouchScale(NewDist);
                                }
                                else
                                {
                                    bool isSelected = false;
                                    UIElement tempControl = largeLayout.uc_Corkboard.lstVisualsHit[0] as UIElement;
                                    if (tempControl is ControlImage.ControlStructure)
                                        isSelected = (tempControl as ControlImage.ControlStructure).IsSelectedOnCorkboard;
                                    else if (tempControl is BelreRio.Controls.ToDoList)
                                        isSelected = (tempControl as BelreRio.Controls.ToDoList).IsSelectedOnCorkboard;
                                    if (!isSelected)
                                    {
                                        largeLayout.uc_Corkboard.RemoveDragOnScaleStart();
                                        objMultiTouch.TwoTouchScale(NewDist);
                                    }
                                }
                            }
                        }
                    }
                    else if (((MultiTouch.FirstTouchedControl is ControlImage.ControlStructure || MultiTouch.FirstTouchedControl is BelreRio.Controls.ToDoList) && (MultiTouch.SecondTouchedControl is ControlImage.ControlStructure || MultiTouch.SecondTouchedControl is BelreRio.Controls.ToDoList))
                             && (MultiTouch.FirstTouchedControl != MultiTouch.SecondTouchedControl)
                             && (MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Idle || MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Scaling) &&
                             (Math.Abs(NewDist - objMultiTouch.PrevScaleDist) > 1.0)
                             ||
                            ((MultiTouch.FirstTouchedControl is BelreRio.Controls.Corkboard)
                             && (MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Idle || MultiTouch.CurrentGesture == MultiTouch.TouchGesture.Panning)))
                    {
                        if (MultiTouch.FirstTouchedControl is BelreRio.Controls.Corkboard)
                        {
                            largeLayout.uc_Corkboard.ClearSelectedPoints();
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (TwoTouchPanHandler)TwoTouchPan, NewDist, NewPan, Touch.FirstPoint);
                        }
                    }
                    objMultiTouch.PrevMouseLoc = Touch.FirstPoint;
                    objMultiTouch.PrevMouseLocForSecondPoint = Touch.SecondPoint;
                    break;
            }
        }

        private void checkMultiTouchDispatcher()
        {
            try
            {
                IxneTec.MultiTouch.CheckMultitouch objCheckMultiTouch = new IxneTec.MultiTouch.CheckMultitouch();
                if (!objCheckMultiTouch.checkDigitizer())
                {
                    BelreRio.CommonControls.Common.IsHPTSDigitizerInUse = true;
                }
                else
                {
                    BelreRio.CommonControls.Common.IsHPTSDigitizerInUse = false;
                    System.Windows.Interop.WindowInteropHelper ih = new System.Windows.Interop.WindowInteropHelper(this);
                    SetProp(ih.Handle, "MicrosoftTabletPenServiceProperty", new IntPtr(Convert.ToInt32("01000000", 16)));
                    this.PreviewStylusDown += new StylusDownEventHandler(WindowMain_StylusDown);
                    this.PreviewStylusMove += new StylusEventHandler(WindowMain_PreviewStylusMove);
                    this.StylusUp += new StylusEventHandler(WindowMain_StylusUp);
                }
            }
            catch (Exception ex)
            {
                BelreRio.CommonControls.Common.HandleError(ex, this);
            }
        }

        private void checkMultiTouch()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (System.Threading.ThreadStart)checkMultiTouchDispatcher);
        }

        private void RefreshViewOnDataRestore()
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, MediumLayoutUpdate);
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, SmallLayoutUpdate);
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(largeLayout.LoadCorkboard));
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private delegate void TwoTouchPanHandler(double NewScale, double NewPan, Point NewPoint);

        private delegate void TwoTouchZoomHandler(double NewScale, double NewPan, Point FirstPoint, Point SecondPoint);

        private delegate void UpdateXMLOnPanningWithScalingHandler(double Scale);

        private delegate void MediumLayoutHandler();

        private delegate void SmallLayoutHandler();

        public static UIElement CheckValidControlsOnMultiTouch(UIElement control)
        {
            while (control != null)
            {
                if (!((control is BelreRio.Controls.ToDoList)||(control is  ControlImage.ControlStructure) || (control is BelreRio.Controls.Corkboard) || (control is System.Windows.Shapes.Rectangle)))
                {
                    try
                    {
                        control = (UIElement)System.Windows.Media.VisualTreeHelper.GetParent(control);
                    }
                    catch
                    {
                        return control;
                    }
                }
                else
                    return control;
            }
            return control;
        }
    }
}
