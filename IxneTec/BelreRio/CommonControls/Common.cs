/*
 * Holds application-wide state and helpers that the controls share. Screens read and write the
 * static flags and paths to coordinate what is open, loaded or being edited. Static events let
 * host code react to cancel, error, focus and scrolling requests, and the raise helpers invoke
 * each event only when it has a subscriber, so a call with nothing attached does nothing. The
 * other methods render a WPF visual into a bitmap of fixed or given size, sometimes saving it as
 * JPEG; they also pick a culture-appropriate font from application resources, validate email text
 * and apply a scale transform. All members are static, so one copy is shared by every caller in
 * the process.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media.Effects;

using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Automation.Peers;
using System.Globalization;

namespace BelreRio.CommonControls
{
    public static class Common
    {
        public static string CurrentLoadedView;
        
        /// <summary>
        /// Set once, when the class is first used, to the clock time at that moment; it does not
        /// follow the current time afterwards.
        /// </summary>
        public static DateTime CurrentNavDate = DateTime.Now;
    
        public static Boolean IfControlsLoaded = true;
      
        public static Boolean IsEmailControlOpen = false;
        public static Boolean IsMemoryFlushOn = true;
     
        public static Boolean IsHPTSDigitizerInUse = true;
       
        public static Boolean IsInteractiveLayout = false;
       
        public static Boolean IsInteractiveViewLoaded = false;

        public static Boolean IsPrinterSettingVisible = false;
       
        public static Boolean hasFileBrowserTreeViewScrolled = false;
       
        public static String FilePath = String.Empty;
       
        public static Boolean boolIsFileBrowserLoadedFirstTime = false;
        public static Boolean IsVideoFileLoaded = false;
        public static Boolean IsPhotoFileLoaded = false;
        public static Boolean IsBackgroundPhotoFileLoaded = false;
        public static Boolean IsAudioFileLoaded = false;
       
        public static String BackgroundFilePath = String.Empty;
       
        public static String PhotoFilePath = String.Empty;
      
        public static String VideoFilePath = String.Empty;
      
        public static String AudioFilePath = String.Empty;
       
        public static Boolean IsSelectionChange = false;
       
        public static Boolean IsNoteInEditMode = false;
        public static Boolean IsListInEditMode = false;
        public static Boolean IsListDoneEnable = false;
        public static Boolean IsVideoScreenOpened = false;
        public static Boolean IsAudioScreenOpened = false;
        public static Boolean IsOpenedFromSmartCenter = false;
        public static String FilePathofToLaunchFromSmartCenter = String.Empty;
        public static String FilePathofToDeleteFromSmartCenter = String.Empty;
        public static Boolean IsFileBrowserOpened = false;
        public static Boolean IsPrintControlOpened = false;
        public static string ApplicationIDForSmartCenter = "f572aad0-8de8-4d2a-8947-5911ea8a8d65"; 
        public static bool IsNoCamAvailable;
        public static bool IsRemoveImageStroke;
        public static double HeightofListItemForSmartlet =  0;
        public static double WidthofListItemForSmartlet = 0;
        public static bool IsSmartletCapable;
        public static Boolean IsNoteSaved = false;
        public static Boolean IsMagnetChecked = false;
        public static Boolean IsRemovedFromSmartCenter = false;
        public static Boolean IsInEditMode = false;
        public static Boolean IsSmartLetFileDeletedFromApp = false;
        public static Boolean IsNewNoteOpenedFromSmartCenter = false;
        public static Boolean IsNewSmartLetFileNeeded = false;
        public static Int32 NewSmartLetNoteID = 0;
        public static Boolean IsToDoLoistDeleted = false;

        private static object _EventInEditMode;
        static DateTime _CurrentEditEventDate = DateTime.Now;
        private static bool _isSettingSetForNotes = false;
        public static bool IsSettingSetForNotes { get {return _isSettingSetForNotes;} set {_isSettingSetForNotes = value;} }
        public static int MultiTouchID1;
        public static int MultiTouchID2;
        public static String MappedFilePath;
        public static string strImagePath;
        public static System.Windows.Controls.Grid gridAudio;
        public static System.Windows.Controls.Grid gridVideo;
        /// <summary>
        /// Delegate types for the static events below; the SetFocus, RaiseCancelEvent, HandleError
        /// and HandleOkForError methods invoke them with the matching arguments.
        /// </summary>
        public delegate void CancelEvent();
        public delegate void EnableDisableScrolling(bool flag);
        public delegate void raiseError(Exception ex, object sender);
        public delegate void handleOkOnError(object sender);
        public delegate void setFocus(Boolean SetFocus);

        public static event CancelEvent OnCancelEvent;

        public static event EnableDisableScrolling onEnableDisableScrolling;

        /// <summary>
        /// This field is public, so assigning it directly skips the property setter and raises no
        /// scrolling notification.
        /// </summary>
        public static bool _isEventResizingActive;
        /// <summary>
        /// Setting this property also tells onEnableDisableScrolling subscribers to do the opposite
        /// with scrolling: true turns scrolling off and false turns it back on.
        /// </summary>
        public static bool IsEventResizingActive
        {
            get
            {
                return _isEventResizingActive;
            }

            // The notification goes out on every assignment, even when the value is unchanged, so
            // handlers must tolerate repeated calls with the same flag.
            set
            {
                _isEventResizingActive = value;
                if (value)
                {                 
                    // The event is null when nothing has subscribed, and invoking it then would
                    // throw NullReferenceException.
                    if (onEnableDisableScrolling != null)
                        onEnableDisableScrolling(false);
                }
                else
                {
                    if (onEnableDisableScrolling != null)
                        onEnableDisableScrolling(true);
                }
            }
        }

        public static event raiseError RaiseError;

        public static event handleOkOnError HandleOkOnError;

        public static event setFocus OnSetFocus;

        /// <summary>
        /// Raising global event to set or remove the focus
        /// </summary>
        /// <param name="SetFocus"></param>
        public static void SetFocus(bool SetFocus)
        {
            if (OnSetFocus != null)
                OnSetFocus(SetFocus);
        }

        /// <summary>
        /// Returns the FontFamilyResource based on the language of application.
        /// </summary>
        /// <returns></returns>
        public static FontFamily GetFontResource(string FontName)
        {
            // Only Japanese and Korean (matched by two-letter code) and the zh-CN, zh-HK and zh-TW
            // cultures take this path; zh-SG or en-US, for example, fall to the last branch and
            // look up FontName directly.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-cn" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-hk" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-tw" || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ko")
            {
                // The comparison ignores case, but the key passed on is FontName exactly as given,
                // so "ARIAL" looks for a resource keyed "ARIAL".
                if (FontName.ToLower() == "arial" || FontName.ToLower() == "futura" || FontName.ToLower() == "segoe script")
                {
                    return (FontFamily)Application.Current.FindResource(FontName);
                }
                else
                {
                    // In these cultures every other font name is replaced by the shared culture
                    // font resource; FindResource throws if the key is not found, and the cast
                    // throws if the resource is not a FontFamily.
                    return (FontFamily)Application.Current.FindResource("CurrentCultureFontFamily");
                }
            }
            else
            {
                 return (FontFamily)Application.Current.FindResource(FontName);
            }
        }
        /// <summary>
        /// Raising global Cancel event that has to handled by applications using this component
        /// </summary>
        public static void RaiseCancelEvent()
        {
            if (OnCancelEvent != null)
                OnCancelEvent();
        }

        /// <summary>
        /// Raising Global error event that has to be handled by Applications using this component
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="sender"></param>
        public static void HandleError(Exception ex, object sender)
        {
            // Nothing is logged or rethrown here, so if no handler is attached the exception is
            // silently dropped.
            if (RaiseError != null)
                RaiseError(ex, sender);
        }

        /// <summary>
        /// Raising Global event to handle the error throwing control
        /// </summary>
        /// <param name="sender"></param>
        public static void HandleOkForError(object sender)
        {
            if (HandleOkOnError != null)
                HandleOkOnError(sender);
        }

        /// <summary>
        /// This function returns bitmap of size 260 by 260
        /// </summary>
        /// <param name="Visual"></param>
        /// <returns></returns>
        public static RenderTargetBitmap GetBitMapFromVisual(Visual Visual)
        {
            // The surface is a fixed 260 by 260 pixels, so visual content outside that area is cut
            // off and a smaller visual leaves the rest transparent.
            RenderTargetBitmap bmp = new RenderTargetBitmap(260, 260, 0, 0, PixelFormats.Pbgra32);
            bmp.Render(Visual);
            return bmp;
        }

        /// <summary>
        /// This function returns bitmap of the given size and saves it as a jpeg file
        /// </summary>
        /// <param name="Visual"></param>
        /// <returns></returns>
        public static RenderTargetBitmap GetBitMapFromVisualForSmartlet(Visual Visual, double Width, double Height, string strPath)
        {
            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even value, so
            // a width of 260.5 gives 260 pixels and 261.5 gives 262.
            RenderTargetBitmap bmp = new RenderTargetBitmap(Convert.ToInt32(Width), Convert.ToInt32(Height), 0, 0, PixelFormats.Pbgra32);
            bmp.Render(Visual);

            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            // Any failure creating or writing the file is swallowed, so the caller still gets the
            // rendered bitmap but cannot tell whether strPath was written.
            try
            {
                using (Stream stm = File.Create(strPath))
                {
                    encoder.Save(stm);
                }
            }
            catch
            { }
            return bmp;
        }

        /// <summary>
        /// Renders the same way as GetBitMapFromVisual but at caller-chosen pixel dimensions, and
        /// writes no file.
        /// </summary>
        public static RenderTargetBitmap GetTargetBitmapBySize(Visual Visual, int Width, int Height)
        {
            RenderTargetBitmap bmp = new RenderTargetBitmap(Width, Height, 0, 0, PixelFormats.Pbgra32);
            bmp.Render(Visual);
            return bmp;
        }

        public static string GetBitMapForMailAttachment(Visual Visual)
        {
            // Renders at 400 by 400 pixels, larger than the 260-pixel square from
            // GetBitMapFromVisual.
            RenderTargetBitmap bmp = new RenderTargetBitmap(400, 400, 0, 0, PixelFormats.Pbgra32);
            bmp.Render(Visual);

            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            // The file name is the current UTC time in 100-nanosecond ticks, and File.Create
            // overwrites an existing file, so two calls within the same tick write to the same
            // path.
            string FullFile = BelreRio.DAL.Common.CommonDataFunctions.ImagesPath + "\\" + DateTime.Now.ToFileTimeUtc() + ".jpg";
            // Unlike the Smartlet variant, this method does not catch I/O errors, so they
            // propagate to the caller.
            using (Stream stm = File.Create(FullFile))
            {
                encoder.Save(stm);
            }
            return FullFile;
        }

        public static bool ValidateEmail(string Email)
        {
            Regex regEmail;
            Match m;
            regEmail = new Regex("^.[\\S]+@[\\S][^\\.].*\\.[a-z]{2,}$");
            // Lower-casing first lets the [a-z] ending also match upper-case input; a null Email
            // throws NullReferenceException here.
            m = regEmail.Match(Email.ToLowerInvariant());
            if (m.Success)
                return true;
            else
                return false;
        }

        /// <summary>
        /// To Transform the User Control to particular Scale
        /// </summary>
        /// <param name="Visual"></param>
        public static void TransformInk(UIElement Visual,double XScale,double YScale)
        {
            try
            {
                // Zero on either axis becomes 0.28, so TransformInk(v, 0, 0.5) scales by 0.28
                // horizontally and 0.5 vertically; negative values pass through unchanged and
                // mirror the element.
                if (XScale == 0)
                    XScale = 0.28;
                if (YScale == 0)
                    YScale = 0.28;
                // The zero translation comes first, then the scale, and the group replaces any
                // RenderTransform already on the element; a render transform changes drawing only,
                // not layout size.
                TransformGroup tg = new TransformGroup();
                TranslateTransform translateTransform1 = new TranslateTransform();
                translateTransform1.X = 0;
                translateTransform1.Y = 0;
                tg.Children.Add(translateTransform1);
                ScaleTransform Scale = new ScaleTransform();
                Scale.ScaleX = XScale;
                Scale.ScaleY = YScale;
                tg.Children.Add(Scale);
                Visual.RenderTransform = tg;
            }
            catch (Exception ex)
            {
                // Errors, including one from a null Visual, are logged here rather than thrown to
                // the caller.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
