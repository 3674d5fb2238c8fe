/*
 * Runs the full-screen editor for one note, which may be a text, audio, video or photo note, on
 * top of the InkNote found in this control's template. Open or OpenNote loads a note into that
 * InkNote. They set up the pen settings, stationary and media sliders for the note's kind and keep
 * a snapshot of the starting state. From then on, events from the pen settings, the keyboard, the
 * sliders and the shared error dialog drive inking, typing, playback and confirmations. SaveNote
 * copies the editor state back into the NoteObject, renders a corkboard image, saves through
 * NoteClass, raises RefreshCorkboard and may email recipients; Cancel, DeleteNote and Close end
 * the session. PrintStart splits the note text into PrintLayout pages for a PrintUserControl
 * overlay. Note_Loaded must run before anything else, because it resolves every template part and
 * subscribes every handler, and Note_Unloaded removes those handlers again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Printing;
using BelreRio.DAL.Common;
using BelreRio.Objects;
using BelreRio.Classes;
using BelreRio.CommonControls;
using System.Timers;
using System.Threading;
using SD = System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using MivoNo.UserControls.WPF.Print;
using Microsoft.SDK.Samples.VistaBridge.Library.KnownFolders;
using Microsoft.Win32;
using Windows7.DesktopIntegration;

using System.Security.Principal;
using System.Management;

namespace BelreRio.Controls
{
    /// <summary>
    /// Interaction logic for Note.xaml
    /// </summary>
    public partial class Note : UserControl
    {
        private delegate void CallPrint(object obj);
        /// <summary>
        /// Signature of SetSlider, the private event that timer callbacks raise through the
        /// dispatcher so that slider updates always run on the UI thread.
        /// </summary>
        private delegate void setslider();

        /// <summary>
        /// Built lazily by ShowPrintControl and set back to null by ClosePrintControl once it has
        /// left main_grid. While it is non-null, the overlay exists and its four print events are
        /// subscribed through SetHandlesForPrintUserControl.
        /// </summary>
        public PrintUserControl uc_PrintUserControl = null;

        /// <summary>
        /// RefreshCorkboard hands the note's rendered image and data to the corkboard. It is raised
        /// after a successful save with IsTrashed false and after a successful delete with
        /// IsTrashed true; both calls pass true for IsSaved.
        /// </summary>
        public delegate void refreshCorkboard(ControlImage.ControlStructure Instance, bool IsSaved);
        public event refreshCorkboard RefreshCorkboard;
        /// <summary>
        /// Raised only through Dispatcher.Invoke, from timerPlay (whose Elapsed runs on a
        /// thread-pool thread) and from timerRewVideo. SetHandles attaches its single subscriber,
        /// Note_SetSlider.
        /// </summary>
        private event setslider SetSlider;

        /// <summary>
        /// Note data access: new IDs, save, delete and the stored email addresses per note.
        /// InitializeControls recreates it on every Loaded.
        /// </summary>
        NoteClass objNoteClass;
        /// <summary>
        /// Used only after a successful save, to persist the user's pen colour, pen size,
        /// background and font.
        /// </summary>
        UserClass objUserClass;
        public PenSettings uc_PenSettings;
        /// <summary>
        /// The InkNote named ctlInkNote in this control's template. Editing, saving, printing and
        /// mailing all read and write it, so most methods assume Loaded has already resolved it.
        /// </summary>
        private InkNote currentNote;
        /// <summary>
        /// Clone of the InkNote, taken by Open only for notes that already have an ID.
        /// </summary>
        private InkNote initialNote;
        private NotesStationary uc_NotesStationary;
        public ErrorMessage uc_ErrorControl;

        /// <summary>
        /// Polls the playback position while audio or video plays. As a System.Timers.Timer it
        /// fires Elapsed on a pool thread, at the default 100 ms interval since none is set, so
        /// every slider update it causes must be marshalled to the UI thread.
        /// </summary>
        System.Timers.Timer timerPlay;
        StackPanel spnlPenSettings;
        Grid grdAudioControl;
        Grid grdMain;
        MediaElement medeleVideo;
        TextBlock tblWriteNote;
        TextBlock tblEnterTitle;
        /// <summary>
        /// The hosting window. Its KeyDown and KeyUp are hooked so that a key pressed anywhere in
        /// the window can switch the note into text mode.
        /// </summary>
        Window wndThis;
        /// <summary>
        /// Hidden, wrapping text box that InitializeControls adds to grdMain with the same size as
        /// the note's text box. SetTextPerFont keeps its font and trimmed text in step with the
        /// note.
        /// </summary>
        TextBox txtBoxTestText;
        Grid grdVideoControl;
        Grid grdVideoContainer;
        TextBlock tblStationary;
        /// <summary>
        /// Last captured note text. Key-up and font changes store it, SetTextPerFont writes it back
        /// into the note's text box, Open and OpenNote prime it with the saved text, and Close
        /// clears it.
        /// </summary>
        string strtext;
        /// <summary>
        /// Dispatcher timer, so its Tick runs on the UI thread. It moves the video position back
        /// step by step while rewinding, because the MediaElement is paused during a rewind.
        /// </summary>
        DispatcherTimer timerRewVideo;
        Label lblAudioTime;
        Label lblAudioStartTime;
        Label lblVideoStartTime;
        CustomSlider sldrAudioSlider;
        StackPanel spnlAudioControl;
        CheckBox chkPlayAudio;
        Label lblVideoTime;
        CustomSlider sldrVideoSlider;
        Slider sldrVolume;
        Label lblVolumeText;
        Label lblVolumeShadowText;
        RadioButton rbtnFwdVideo;
        RadioButton rbtnRwdVideo;
        CheckBox chkPlay;
        Slider sldrVolumeAudio;
        Label lblAudioVolumeText;
        Label lblAudioVolumeShadowText;
        /// <summary>
        /// Set by SetPowerChange while the editor is visible. Clicking audio play clears it, and so
        /// does Close.
        /// </summary>
        private bool PowerModeChanged = false;
        /// <summary>
        /// Mail sender used by Sendmail for both recipient lists.
        /// </summary>
        BelreRio.Classes.MailToGoogle objSendMailClass = new BelreRio.Classes.MailToGoogle();
        /// <summary>
        /// Used by the stationary browser to check the Public Pictures subfolder path when no
        /// library path can be built.
        /// </summary>
        RestoreData objRestoreData = RestoreData.GetInstance(RestoreData.fileFilter.Images);

        /// <summary>
        /// Status handed to the mail sender. It is Add when a new note is saved, Update for an
        /// existing note and Delete after a successful delete. Close resets it to Update, and
        /// SaveEmails reads whatever value the last save left.
        /// </summary>
        BelreRio.Classes.SendMail.ObjectStatus
       objNoteStatus;

        /// <summary>
        /// Recipient lists, separated by ';' until Sendmail turns the separators into ','. The
        /// third field holds the path of the image file that SetMailAttachment renders and
        /// DeleteAttachment removes.
        /// </summary>
        string strMailToWithAttachment, strMailToWithoutAttachment, strAttachmentPath;
        public event editNoteClosed EditNoteClosed;
        public event PenSetttingEmailClicked onPenSetttingEmailClicked;
        public event RefreshStationary refreshStationary;
        public event ShowMessage ShowMessageEvent;
        public event OpenXPSDoc OpenXPSPrintDoc;
        public event createNewSmartLet CreateNewSmartLet;

        public delegate void OpenXPSDoc(string URL);
        public delegate void PenSetttingEmailClicked(bool boolMailBeSend);
        public delegate void RefreshStationary(List<NotesGenericType<int, bool>> _lstUpated);
        public delegate void ShowMessage(string Message, string MessageSmall, object sender, bool showOkay, bool showNo, bool showYes);
        public delegate void createNewSmartLet(ControlImage.ControlStructure Instance);
        public delegate void editNoteClosed();

        /// <summary>
        /// Clone of the NoteObject taken when editing starts. CompareCurrentNote measures the edits
        /// against it to decide whether an existing note's recipients need confirmation before
        /// mailing.
        /// </summary>
        BelreRio.Objects.NoteObject _objIntialNoteObject = null;
        /// <summary>
        /// The grdControlContainer grid. The print overlay is added to and removed from its
        /// children.
        /// </summary>
        Grid main_grid;
        public FileBrowser uc_FileBrowser = null;
        /// <summary>
        /// Playback speed step. It is 1 at normal speed; fast-forward cycles it through 2, 4 and 8
        /// and back to 1; rewind uses -1, -2, -4 and -8. Each rewind tick moves the position by 20
        /// × speedFactor ms, so at -2 a tick goes back 40 ms.
        /// </summary>
        private int speedFactor = 1;
        /// <summary>
        /// Base speed ratio. Fast-forward sets MediaElement.SpeedRatio to this value times
        /// speedFactor, and every reset puts both back to 1.
        /// </summary>
        private double speedRatio = 1.000000;

        /// <summary>
        /// Kind of the note being edited, copied from the NoteObject by Open and OpenNote before
        /// SetScreenHeading runs, because that method switches on it to choose the heading noun.
        /// </summary>
        public static readonly DependencyProperty InkNoteStateProperty = DependencyProperty.Register("InkNoteState", typeof(NoteObject.NoteType), typeof(Note));

        public NoteObject.NoteType InkNoteState
        {
            get
            {
                return (NoteObject.NoteType)this.GetValue(InkNoteStateProperty);
            }
            set
            {
                this.SetValue(InkNoteStateProperty, value);
            }
        }

        /// <summary>
        /// Function to timerVideoRew  ticks.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void timerRewVideo_Tick(object sender, EventArgs e)
        {
            // Moving the video while rewinding
            if (medeleVideo.Position > TimeSpan.Zero)
            {
                // speedFactor is negative while rewinding, so adding it moves backwards; at -4
                // each tick takes 80 ms off the position.
                medeleVideo.Position = medeleVideo.Position.Add(new TimeSpan(0, 0, 0, 0, 20 * speedFactor));
                // The tick already runs on the UI thread. Invoke returns only once Note_SetSlider
                // has moved the slider to the new position.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, SetSlider);
            }
            else
            {
                // At the start of the video the rewind ends: speed goes back to 1, the timer
                // stops, and SetPlayMode resets the player with play unchecked.
                speedFactor = 1;
                timerRewVideo.Stop();
                SetPlayMode();
            }
        }

        /// <summary>
        /// Template parts are resolved in Note_Loaded rather than here, because FindName on the
        /// template needs the template to be applied.
        /// </summary>
        public Note()
        {
            InitializeComponent();
            // Loaded and Unloaded can each fire more than once as the control joins and leaves the
            // visual tree. Each Loaded builds new timers and subscribes, and each Unloaded
            // unsubscribes.
            Loaded += new RoutedEventHandler(Note_Loaded);
            Unloaded += new RoutedEventHandler(Note_Unloaded);

        }

        #region Event Handles

        /// <summary>
        ///  Remove the event handle.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Note_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing matters most for the static FileBrowser and Common events. A static
            // event keeps its subscribers reachable, so without this it would keep calling this
            // instance after it has left the tree.
            SetHandles(false);
            SetHandlesForPrintUserControl(false);
        }

        /// <summary>
        /// Event to hide the please enter tile text block.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtboxLower_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged also fires when code sets the text, as Open does with the saved text, so
            // the title placeholder hides then as well.
            tblEnterTitle.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event to hide the write note text block.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbNote_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Hides the write-note placeholder as soon as the main text box changes, whether the
            // user or the code changed it.
            tblWriteNote.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event to handle the key typed in Iunk control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void wndThis_KeyUp(object sender, KeyEventArgs e)
        {
            // ImeProcessed keys belong to an input-method composition and are ignored. No key
            // affects the note while the print overlay is open.
            if (e.Key != Key.ImeProcessed && BelreRio.CommonControls.Common.IsPrintControlOpened == false)
            {
                // The note must be fully shown (opacity 1 and visible) with neither the email
                // panel nor the error dialog open; otherwise the key is left alone.
                Grid grdCtrlContainer = (Grid)this.Template.FindName("grdControlContainer", this);
                if (grdCtrlContainer.Opacity == 1 && grdCtrlContainer.IsVisible == true
                    && uc_PenSettings.IsEmailOpen == false && uc_ErrorControl.Visibility != System.Windows.Visibility.Visible)
                {
                    SetTextMode();
                    tblWriteNote.Visibility = Visibility.Hidden;
                    tblEnterTitle.Visibility = Visibility.Hidden;
                    // Captures the text after the key has taken effect, so that a later font
                    // change can write it back. Text notes keep their text in CtrNoteText and the
                    // other kinds in txtItem.
                    strtext = currentNote.Note.NoteState == NoteObject.NoteType.Text ? ((TextBox)currentNote.Template.FindName("CtrNoteText", currentNote)).Text : ((TextBox)currentNote.Template.FindName("txtItem", currentNote)).Text;
                }
            }
        }

        /// <summary>
        /// Event to handle the pen size set in the pensetting control
        /// </summary>
        /// <param name="size"></param>
        void uc_PenSettings_SetPenSize(double size)
        {
            // Does nothing when no note is loaded or the size is not positive. The size is also
            // kept in UserClass._PenSize, which ActivateInk applies again and SaveNote persists.
            if (currentNote != null)
            {
                if (size > 0)
                {
                    // Width and height are set alike, so the pen tip stays square or round, e.g.
                    // size 4 gives a 4 × 4 tip.
                    UserClass._PenSize = size;
                    currentNote.DefaultDrawingAttributes.Width = size;
                    currentNote.DefaultDrawingAttributes.Height = size;
                }
            }
        }

        /// <summary>
        /// Event to handle the key down event in Iunk control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wndThis_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.ImeProcessed && BelreRio.CommonControls.Common.IsPrintControlOpened == false)
            {
                Grid grdCtrlContainer = (Grid)this.Template.FindName("grdControlContainer", this);
                if (grdCtrlContainer.Opacity == 1 && grdCtrlContainer.IsVisible == true
                    && uc_PenSettings.IsEmailOpen == false && uc_ErrorControl.Visibility != System.Windows.Visibility.Visible)
                {
                    SetTextMode();
                    tblWriteNote.Visibility = Visibility.Hidden;
                    tblEnterTitle.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Event to respect the text checkedchanged from pensetting control
        /// </summary>
        void uc_PenSettings_SetTextMode()
        {
            SetTextMode();
        }

        /// <summary>
        /// Event to set the eraser properties to current note
        /// </summary>
        /// <param name="size"></param>
        void uc_PenSettings_SetEraser(double size)
        {

            if (currentNote != null)
            {
                // Switches to erasing whole strokes and gives all three canvases inside the note
                // (main, image and lower) the same square eraser; size 10 gives a 10 × 10
                // rectangle. Keyboard mode is turned off first so the eraser takes effect.
                InkCanvas inkCanvas = (InkCanvas)currentNote.Template.FindName("inkCanvas", currentNote);
                currentNote.IsKeyBoard = false;
                currentNote.EditingMode = System.Windows.Controls.InkCanvasEditingMode.EraseByStroke;
                inkCanvas.EraserShape = new RectangleStylusShape(size, size);
                InkCanvas inkCanvasImage = (InkCanvas)currentNote.Template.FindName("imageInkCanvas", currentNote);
                inkCanvasImage.EraserShape = new RectangleStylusShape(size, size);
                InkCanvas inkCanvasLower = (InkCanvas)currentNote.Template.FindName("inkCanvasLower", currentNote);
                inkCanvasLower.EraserShape = new RectangleStylusShape(size, size);
            }

        }

        /// <summary>
        /// Event to handle the font set in the pensetting control
        /// </summary>
        /// <param name="font"></param>
        void uc_PenSettings_SetFont(string font)
        {
            // Stored globally so that new notes and the saved user settings pick up the font even
            // when no note is loaded.
            UserClass._FontFamily = font;
            if (currentNote != null)
            {
                currentNote.FontType = Common.GetFontResource(font);
                if (currentNote.NoteText != null)
                {
                    // Captures the current note text before the new font is applied, so that
                    // SetTextPerFont can put the same text back.
                    strtext = strtext = currentNote.NoteText.ToString();
                }
            }
            // Invoke waits until SetTextPerFont has run. Background priority lets pending
            // higher-priority work, such as layout for the new font, finish first.
            this.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(SetTextPerFont));
        }

        /// <summary>
        /// Event to handle the font color in the pensetting control
        /// </summary>
        /// <param name="PenColor"></param>
        /// <param name="IfModeChange"></param>
        void uc_PenSettings_ActivateInk(System.Windows.Media.Color PenColor, bool IfModeChange)
        {
            // Color.ToString gives #AARRGGBB text, e.g. opaque red is #FFFF0000. SetTextMode, Open
            // and OpenNote parse this text back with ColorConverter.
            UserClass._PenColor = PenColor.ToString();
            if (currentNote != null)
            {
                // With IfModeChange the note leaves keyboard mode for inking. Without it only the
                // colour and size change, so typed text also takes the new colour.
                if (IfModeChange)
                {
                    currentNote.IsKeyBoard = false;
                    currentNote.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                }
                currentNote.DefaultDrawingAttributes.Width = UserClass._PenSize;
                currentNote.DefaultDrawingAttributes.Height = UserClass._PenSize;
                currentNote.DefaultDrawingAttributes.Color = PenColor;
                currentNote.NoteTextColor = new SolidColorBrush(PenColor);
            }

        }

        /// <summary>
        /// Event to handle the print object in the pensetting control.
        /// </summary>
        void uc_PenSettings_PrintObject()
        {

            this.Close();
        }

        /// <summary>
        /// Event to handle the cancel editing in the pensetting control.
        /// </summary>
        void uc_PenSettings_CancelObject()
        {
            this.Cancel();
        }

        /// <summary>
        /// Event to handle the save object in the pensetting settings
        /// </summary>

        void uc_PenSettings_SaveObject()
        {
            SaveNote();
        }

        /// <summary>
        /// Event to handle the print note in the pensetting settings
        /// </summary>
        void uc_PenSettings_PrintNote()
        {
            // The print path uses the live note: PrintStart copies currentNote and slices its text
            // box into pages.
            ShowPrintControl(currentNote);
        }

        public void ShowPrintControl(InkNote currentNote)
        {
            // This global flag blocks the window key handlers until ClosePrintControl clears it,
            // so typing cannot switch the note into text mode behind the overlay.
            BelreRio.CommonControls.Common.IsPrintControlOpened = true;
            if (uc_PrintUserControl == null)
            {
                // The overlay is built once per session and its four events are subscribed right
                // away. ClosePrintControl drops it, so the next print builds a new one.
                uc_PrintUserControl = new PrintUserControl(CultureInfo.CurrentUICulture, "IxneTec", Common.ApplicationIDForSmartCenter, Visibility.Collapsed);
                SetHandlesForPrintUserControl(true);
            }
            if (uc_PrintUserControl != null)
            {
                // The overlay spans rows 0–1 and columns 0–2 so that it covers the editor. The
                // Contains check stops it from being added twice.
                if (main_grid.Children.Contains(uc_PrintUserControl) == false)
                {
                    Grid.SetRow(uc_PrintUserControl, 0);
                    Grid.SetRowSpan(uc_PrintUserControl, 2);
                    Grid.SetColumn(uc_PrintUserControl, 0);
                    Grid.SetColumnSpan(uc_PrintUserControl, 3);
                    main_grid.Children.Add(uc_PrintUserControl);
                    main_grid.UpdateLayout();
                }
            }
            // PrintStart is queued at Background priority so the overlay is added and laid out
            // before any pages are built.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(PrintStart));
        }

        /// <summary>
        /// Event to handle the delete object in the pensetting control
        /// </summary>
        void uc_PenSettings_DeleteObject()
        {
            // The error control is shared by several prompts. Yes_Clicked treats any message other
            // than the stationary and note-updated prompts as this delete confirmation and calls
            // DeleteNote.
            uc_ErrorControl.Visibility = System.Windows.Visibility.Visible;
            //Confirmation message
            uc_ErrorControl.Open(FindResource("ERR_DeleteNote").ToString(), string.Empty, this, false, true, true);
            uc_ErrorControl.Focus();
            uc_ErrorControl.btnOk.Focus();
        }

        /// <summary>
        /// Event to handle the note loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Note_Loaded(object sender, RoutedEventArgs e)
        {
            // The template parts must be found before anything else. The four time labels then get
            // font size 10 for Japanese and Chinese UI languages and 12 for all others.
            InitializeControls();
            if (lblAudioStartTime != null)
            {
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja" ||
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh" ||
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh-cn")
                {
                    lblAudioStartTime.FontSize = 10;
                }
                else
                {
                    lblAudioStartTime.FontSize = 12;
                }
            }
            if (lblAudioTime != null)
            {
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja" ||
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh" ||
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh-cn")
                {
                    lblAudioTime.FontSize = 10;
                }
                else
                {
                    lblAudioTime.FontSize = 12;
                }
            }
            if (lblVideoStartTime != null)
            {
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja" ||
                   CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh" ||
                   CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh-cn")
                {
                    lblVideoStartTime.FontSize = 10;
                }
                else
                {
                    lblVideoStartTime.FontSize = 12;
                }
            }
            if (lblVideoTime != null)
            {
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja" ||
                   CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh" ||
                   CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh-cn")
                {
                    lblVideoTime.FontSize = 10;
                }
                else
                {
                    lblVideoTime.FontSize = 12;
                }
            }
        }


        /// <summary>
        /// Event to handle the set bacgkground in notes stationary
        /// </summary>
        /// <param name="Background"></param>
        void uc_NotesStationary_SetNoteBackground(String Background)
        {
            SetNoteBGImage(Background);
        }

        /// <summary>
        /// Event to display the controls for video during mouse enter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdVideoContainer_MouseEnter(object sender, MouseEventArgs e)
        {
            // The playback controls show only while the pointer is over the video area and hide
            // again when it leaves.
            grdVideoControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Event to display the controls for video during mouse leave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdVideoContainer_MouseLeave(object sender, MouseEventArgs e)
        {
            grdVideoControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event to handle the timer elapsed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerPlay_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the slider update is marshalled to the UI
            // thread. Invoke blocks that pool thread until the update is done.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, SetSlider);
        }

        /// <summary>
        /// Event to handle the media ended event in media control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void medeleVideo_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Playback reached the end: polling stops and SetPlayMode returns the player to the
            // start with play unchecked.
            timerPlay.Stop();
            SetPlayMode();
        }

        /// <summary>
        /// Event to handle the customslider value changed.
        /// </summary>
        private void Note_SetSlider()
        {
            // The media position is converted to ticks, the unit the audio and video sliders use
            // (their Maximum is the duration in ticks). Text and photo notes have no slider, so
            // nothing happens for them.
            if (currentNote.Note.NoteState == NoteObject.NoteType.Audio)
            {
                sldrAudioSlider.Value = Convert.ToDouble(medeleVideo.Position.Ticks);
                // The sheen is recomputed at DataBind priority, after the new slider value has
                // been applied.
                this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new ThreadStart(UpdateSheenEffect));
            }
            else if (currentNote.Note.NoteState == NoteObject.NoteType.Video)
            {
                sldrVideoSlider.Value = Convert.ToDouble(medeleVideo.Position.Ticks);
                this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new ThreadStart(UpdateSheenEffect));
            }
        }

        /// <summary>
        /// Event to handle the mouse down event in current note for text to hide the enter lower title text .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inkCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            tblWriteNote.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event to handle the mouse down event in current note for text to hide the enter lower title text .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inkCanvasLower_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            tblEnterTitle.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event to handle no for the confirmation message in uc_ErrorControl
        /// </summary>
        public void uc_ErrorControl_No_Clicked()
        {
            // The dialog is shared, so CompareString picks out which prompt was answered. A No to
            // any prompt other than the note-updated one only hides the dialog.
            uc_ErrorControl.Visibility = Visibility.Hidden;
            if (uc_ErrorControl.CompareString(FindResource("ERR_Note_Updated").ToString()) == true)
            {
                // From the smart center, No still sends the mail, or raises
                // onPenSetttingEmailClicked(true) when Common.IsSettingSetForNotes is false.
                if (Common.IsOpenedFromSmartCenter)
                {
                    if (Common.IsSettingSetForNotes)
                    {
                        Sendmail();
                    }
                    else
                    {
                        if (onPenSetttingEmailClicked != null)
                        {
                            onPenSetttingEmailClicked(true);
                        }
                    }
                }
                else
                {
                    // Outside the smart center, No drops the rendered attachment and closes the
                    // editor without sending any mail.
                    DeleteAttachment();
                    Close();
                }

            }
        }

        /// <summary>
        /// Event to handle yes for the confirmation message in uc_ErrorControl
        /// </summary>
        void uc_ErrorControl_Yes_Clicked()
        {
            // Yes to deleting stationary: it is removed, the default background is used for both
            // the note and the saved user setting, the picker reloads, and any change list goes to
            // the host.
            if (uc_ErrorControl.CompareString(FindResource("ERR_DeleteStationary").ToString()) == true)
            {
                List<NotesGenericType<int, bool>> _lstUpated = uc_NotesStationary.DeleteStationary();
                SetNoteBGImage(CommonDataFunctions.DefaultStationary);
                UserClass._NoteBackground = CommonDataFunctions.DefaultStationary;
                uc_NotesStationary.LoadSettings();
                // The host is told only about a non-empty list of changed stationary entries.
                if (_lstUpated != null && _lstUpated.Count > 0)
                {
                    if (refreshStationary != null)
                    {
                        refreshStationary(_lstUpated);
                    }
                }
            }
            else if (uc_ErrorControl.CompareString(FindResource("ERR_Note_Updated").ToString()) == true)
            {
                // Yes to the note-updated prompt sends the pending mails through Sendmail, or asks
                // the host to set up mail through onPenSetttingEmailClicked(true) when mail
                // settings are not set.
                if (Common.IsSettingSetForNotes)
                {
                    Sendmail();
                }
                else
                {
                    if (onPenSetttingEmailClicked != null)
                    {
                        onPenSetttingEmailClicked(true);
                    }
                }
            }
            else
            {
                // Any other prompt is the delete confirmation from uc_PenSettings_DeleteObject.
                DeleteNote();
            }
            uc_ErrorControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event to handle the value changed event in  the audio volume slider 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldrAudioVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The percentage labels are in the thumb's template, which sits inside the inner
            // slider's template. They are looked up on the first change and cached in the two
            // fields.
            if (lblAudioVolumeText == null)
            {
                if (sldrVolumeAudio != null)
                {
                    Thumb thumb = (Thumb)sldrVolumeAudio.Template.FindName("thumbVolume", sldrVolumeAudio);
                    lblAudioVolumeText = (Label)thumb.Template.FindName("PixelIndicatorText", thumb);
                    lblAudioVolumeShadowText = (Label)thumb.Template.FindName("PixelIndicatorShadowText", thumb);
                }
            }
            if (lblAudioVolumeText != null)
            {
                // A volume from 0 to 1 becomes a whole percent: 0.75 shows 75%. Convert.ToInt32
                // rounds halves to even, so 0.125 shows 12%.
                lblAudioVolumeText.Content = lblAudioVolumeShadowText.Content = Convert.ToInt32(e.NewValue * 100).ToString() + "%";
            }
            // The single MediaElement plays both audio and video, so this slider sets its volume
            // directly.
            medeleVideo.Volume = Convert.ToDouble(e.NewValue);
        }
        /// <summary>
        /// Thumb of the audio position slider, found on the first value change. Its drag events
        /// pause and resume audio.
        /// </summary>
        Thumb thumbAudio = null;

        /// <summary>
        /// Event to handle the value changed event in audio control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldrAudioSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // One-time hookup: the track's thumb is found and its drag events are subscribed, and
            // the cached thumb is reused after that.
            if (thumbAudio == null)
            {
                thumbAudio = ((Track)sldrAudioSlider.Template.FindName("PART_Track", sldrAudioSlider)).Thumb;
                if (thumbAudio != null)
                {
                    thumbAudio.DragStarted += new DragStartedEventHandler(thumbPlay_DragStarted);
                    thumbAudio.DragCompleted += new DragCompletedEventHandler(thumbPlay_DragCompleted);
                }
            }

            // Slider values are ticks. The first eight characters of the TimeSpan text are
            // hh:mm:ss for lengths under a day; e.g. 754,560,000 ticks is 00:01:15.4560000, shown
            // as 00:01:15.
            TimeSpan sliderVal = new TimeSpan((long)sldrAudioSlider.Value);
            Label lblValue = (Label)thumbAudio.Template.FindName("PixelIndicatorText", thumbAudio);
            Label lblShadowValue = (Label)thumbAudio.Template.FindName("PixelIndicatorShadowText", thumbAudio);
            lblValue.Content = sliderVal.ToString().Substring(0, 8);
            lblShadowValue.Content = sliderVal.ToString().Substring(0, 8);
        }

        /// <summary>
        /// Event to handle the drag complete event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void thumbPlay_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Only while audio is playing: the media seeks to the slider's position and both the
            // media and the position timer resume.
            if (chkPlayAudio.IsChecked.Value == true)
            {
                sldrAudioSlider.Value += e.HorizontalChange;
                medeleVideo.Position = new TimeSpan((long)sldrAudioSlider.Value);
                medeleVideo.Play();
                timerPlay.Start();
            }

        }

        /// <summary>
        /// Event to handle the drag start event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void thumbPlay_DragStarted(object sender, DragStartedEventArgs e)
        {

            // Pausing during the drag keeps timerPlay from overwriting the slider value while the
            // user moves the thumb.
            if (chkPlayAudio.IsChecked.Value == true)
            {
                medeleVideo.Pause();
                timerPlay.Stop();
            }
        }

        /// <summary>
        /// Event to hanlde the audio checkbox checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chkPlayAudio_Click(object sender, RoutedEventArgs e)
        {
            // Any exception here is swallowed, including one from the Uri constructor for an empty
            // or malformed VoiceFileName.
            try
            {
                if ((bool)chkPlayAudio.IsChecked)
                {
                    // The flag set by SetPowerChange is cleared. The source is reloaded below
                    // whether or not the flag was set.
                    if (PowerModeChanged)
                    {
                        PowerModeChanged = false;
                    }
                    // Setting Source to null before assigning it makes the MediaElement open the
                    // file again, even when the path has not changed.
                    medeleVideo.Source = null;
                    medeleVideo.Source = new Uri(currentNote.Note.VoiceFileName);
                    medeleVideo.Visibility = Visibility.Visible;
                    medeleVideo.SpeedRatio = speedRatio;
                    // The position is taken from the slider both before and after Play, so
                    // playback resumes where the slider stands.
                    medeleVideo.Position = new TimeSpan((long)sldrAudioSlider.Value);
                    medeleVideo.Play();
                    medeleVideo.Position = new TimeSpan((long)sldrAudioSlider.Value);
                    medeleVideo.Volume = sldrVolumeAudio.Value;
                    timerPlay.Start();
                }
                else
                {
                    // Unchecking pauses instead of stopping, so the position is kept for the next
                    // Play.
                    medeleVideo.Pause();
                    timerPlay.Stop();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Method to prepare the note for printing.
        /// </summary>
        private void PrintStart()
        {
            try
            {
                // Asks for a single-threaded apartment, which WPF visuals need. This method runs
                // on the dispatcher thread through BeginInvoke.
                Thread.CurrentThread.TrySetApartmentState(ApartmentState.STA);

                // Supplies the paper size that each page's Viewbox is fitted to.
                PrintObject printObj = new PrintObject();
                // A copy at unit ink scale. The loop replaces it with a fresh copy for each page.
                InkNote noteCopy = new InkNote(currentNote);
                noteCopy.InkNoteState = currentNote.InkNoteState;
                noteCopy.NoteType = currentNote.NoteType;
                noteCopy.TransformInk(0.0, 1, 1);
                // Each page copy is measured and arranged in this fixed 598 × 598 square before it
                // goes onto a PrintLayout.
                System.Windows.Size Printsize = new System.Windows.Size(598.0, 598.0);
                List<Visual> VisualToPrint = new List<Visual>();

                // Text notes print from CtrNoteText and the other kinds from txtItem. Lines here
                // are the box's displayed lines, so wrapped text counts one line per row shown.
                TextBox Textbox = (currentNote.Note.NoteState == NoteObject.NoteType.Text) ? (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote) : (TextBox)currentNote.Template.FindName("txtItem", currentNote);
                // The scroll offset is saved and the box scrolled to the top, so the first and
                // last visible line indices measure one screenful from the start. The offset is
                // restored after the measurement.
                double dblefirstVisibleLineOffset = Textbox.VerticalOffset;
                Textbox.ScrollToLine(0);
                currentNote.UpdateLayout();

                // Calculate the first and last visible lines
                int noOfLinesDisplayed = 0;
                // Pagination state: count is the line limit for the loop, lastCharacterIndex is
                // the first character not yet printed, and currentLine is the line where the
                // previous page stopped.
                int totalLines = 0;
                int currentLine = 0;
                int firstVisibleLine = 0;
                int lastVisibleLine = 0;
                int count = 0;
                int markerIndexInTextSearch = 0;
                int lastCharacterIndex = 0;
                int cChar = 0;
                int RemainingChars = 0;
                string strPageText = string.Empty;
                bool blnIsValidPage = true;
                bool blnIsSpaceStringInNote = true;
                Textbox.LayoutTransform = null;

                // A blank or whitespace-only note is marked as not valid, and the loop below
                // prints it as a single page without slicing any text.
                if (Textbox.Text.Trim() != string.Empty || Textbox.Text.Trim() != "")
                {
                    // A screenful showing a single line gives zero lines per page. The checks at
                    // the end of each pass then stop the loop early.
                    if (Textbox.GetLastVisibleLineIndex() == Textbox.GetFirstVisibleLineIndex())
                    {
                        noOfLinesDisplayed = 0;
                        count = Textbox.LineCount;
                    }
                    else
                    {
                        if (noteCopy.NoteType == NoteObject.NoteType.Text)
                        {
                            noOfLinesDisplayed = (Textbox.GetLastVisibleLineIndex() - Textbox.GetFirstVisibleLineIndex()) == 1 ? 1 : (Textbox.GetLastVisibleLineIndex() - Textbox.GetFirstVisibleLineIndex());
                            count = Textbox.LineCount;
                        }
                        else
                        {
                            // Other kinds keep spans of 1 or 2 as they are and take one off larger
                            // spans, so a span of 5 gives 4. Their line limit is one less than the
                            // line count.
                            noOfLinesDisplayed = (Textbox.GetLastVisibleLineIndex() - Textbox.GetFirstVisibleLineIndex()) == 1 ? 1 :
                                                        (Textbox.GetLastVisibleLineIndex() - Textbox.GetFirstVisibleLineIndex()) <= 2 ? (Textbox.GetLastVisibleLineIndex() - Textbox.GetFirstVisibleLineIndex()) :
                                                         (Textbox.GetLastVisibleLineIndex() - Textbox.GetFirstVisibleLineIndex()) - 1;
                            count = Textbox.LineCount - 1;
                        }
                    }
                }
                else
                {
                    blnIsValidPage = false;
                }
                // totalLines bounds every line index used below, and count decides when the loop
                // ends.
                totalLines = Textbox.LineCount;
                currentLine = 0;
                // The user's scroll position is restored once the measuring is done.
                Textbox.ScrollToVerticalOffset(dblefirstVisibleLineOffset);
                currentNote.UpdateLayout();
                int totalPages = 0;
                // Runs while currentLine is below count. A blank note enters with blnIsValidPage
                // false and leaves through the checks at the end of the loop.
                while (currentLine < count || blnIsValidPage == false)
                {
                    // Each page is a fresh copy of the live note, laid out in the fixed square
                    // before its text is replaced with the page's slice.
                    noteCopy = new InkNote(currentNote);

                    noteCopy.Measure(Printsize);
                    noteCopy.Arrange(new Rect(new Point(0, 0), Printsize));
                    noteCopy.UpdateLayout();

                    if (blnIsValidPage)
                    {
                        markerIndexInTextSearch = Textbox.Text.Length;
                        firstVisibleLine = (noteCopy.NoteType == NoteObject.NoteType.Text) ? currentLine == 0 ? 0 : currentLine : currentLine == 0 ? 0 : currentLine + 1;
                        // For the next character index  
                        if (firstVisibleLine + noOfLinesDisplayed + 1 >= totalLines)
                        {
                            // Near the end of the text the page stops at the last line instead of
                            // running past it.
                            lastVisibleLine = totalLines - 1;
                        }
                        else
                        {
                            lastVisibleLine = firstVisibleLine + noOfLinesDisplayed;
                        }

                        // After the first page, if the next line does not begin exactly at the
                        // first unprinted character, the page takes one more line, capped at the
                        // last line.
                        if (lastCharacterIndex != 0)
                        {
                            if (currentLine + 1 < totalLines)
                            {
                                if (Textbox.GetCharacterIndexFromLineIndex(currentLine + 1) != lastCharacterIndex)
                                {
                                    if (lastVisibleLine + 1 < totalLines)
                                    {
                                        lastVisibleLine = lastVisibleLine + 1;
                                    }
                                    else
                                    {
                                        lastVisibleLine = totalLines - 1;
                                    }
                                }
                            }
                            else
                            {
                                lastVisibleLine = totalLines - 1;
                            }
                        }
                        // cChar is the index of the page's last character, its line break
                        // included. The slice runs from lastCharacterIndex through cChar, capped
                        // at the end of the text.
                        cChar = Textbox.GetCharacterIndexFromLineIndex(lastVisibleLine) + Textbox.GetLineLength(lastVisibleLine) - 1;
                        RemainingChars = cChar - lastCharacterIndex + 1;
                        strPageText = Textbox.Text.Substring(lastCharacterIndex, Math.Min(markerIndexInTextSearch - lastCharacterIndex, RemainingChars));

                        noteCopy.NoteText = strPageText;
                        // The next page starts right after this page's last character.
                        lastCharacterIndex = cChar + 1;
                        // A whitespace-only slice clears the flag, so that page is not added
                        // below.
                        if (strPageText.TrimEnd() == "" || strPageText.TrimEnd() == string.Empty)
                        {
                            blnIsSpaceStringInNote = false;
                        }
                        else
                        {
                            blnIsSpaceStringInNote = true;
                        }

                        currentLine = firstVisibleLine + noOfLinesDisplayed;
                    }
                    // The copy takes the live box's font size and family, so the printed text uses
                    // the same font as the screen.
                    if (noteCopy.NoteType == NoteObject.NoteType.Text)
                    {
                        TextBox objTextBoxText = ((TextBox)noteCopy.Template.FindName("CtrNoteText", noteCopy));
                        objTextBoxText.FontSize = Textbox.FontSize;
                        objTextBoxText.FontFamily = Textbox.FontFamily;
                    }
                    else
                    {
                        TextBox objTextBoxText = ((TextBox)noteCopy.Template.FindName("txtItem", noteCopy));
                        objTextBoxText.FontSize = Textbox.FontSize;
                        objTextBoxText.FontFamily = Textbox.FontFamily;
                    }
                    noteCopy.UpdateLayout();
                    // The copy's placeholders are set to match the live note's, so a hint hidden
                    // on screen is also hidden on paper.
                    TextBlock tblTitle = (TextBlock)noteCopy.Template.FindName("tblEnterTitle", noteCopy);
                    TextBlock tblNote = (TextBlock)noteCopy.Template.FindName("tblWriteNote", noteCopy);
                    tblTitle.Visibility = tblEnterTitle.Visibility;
                    tblNote.Visibility = tblWriteNote.Visibility;

                    PrintLayout obj = new PrintLayout();
                    noteCopy.Arrange(new Rect(new Point(0, 0), Printsize));
                    noteCopy.UpdateLayout();
                    obj.spnlPrintContainer.Children.Add(noteCopy);
                    // Only the first page added shows the heading and the creation date and time;
                    // later pages collapse them.
                    if (totalPages == 0)
                    {
                        obj.tbHeading.Visibility = Visibility.Visible;
                        obj.tbDateText.Visibility = Visibility.Visible;
                        obj.brdDatetext.Visibility = Visibility.Visible;
                        obj.tbHeading.Text = FindResource("PRINT_Note").ToString();
                        obj.tbDateText.Text = FindResource("PRINT_Created").ToString() + " " + noteCopy.Note.NoteCreatedDate.ToLongDateString() + ", " + noteCopy.Note.NoteCreatedDate.ToLongTimeString();
                    }
                    else
                    {
                        obj.tbHeading.Visibility = System.Windows.Visibility.Collapsed;
                        obj.tbDateText.Visibility = System.Windows.Visibility.Collapsed;
                        obj.brdDatetext.Visibility = System.Windows.Visibility.Collapsed;
                        obj.tbHeading.Text = string.Empty;
                        obj.tbDateText.Text = string.Empty;
                    }
                    // Each page carries the Windows user name, passed through the two string
                    // helpers, and the time of printing.
                    string strUserName = CommonDataFunctions.ModifyString(System.Environment.UserName.ToString());
                    obj.tbUserName.Text = CommonDataFunctions.ModifyStringForPrint(strUserName);
                    obj.tbDate.Text = DateTime.Now.ToString();
                    // Page numbers start at 1 and count only the pages added so far.
                    obj.tbPagination.Text = Convert.ToString(totalPages + 1);

                    // prepare final printing controls for entery page.
                    System.Windows.Size pageSize = printObj.GetPapaerSize();
                    // The Viewbox is sized to the paper and holds the page, so the page layout is
                    // scaled to fit the paper.
                    Viewbox vb = new Viewbox();
                    vb.Measure(pageSize);
                    vb.Arrange(new Rect(0, 0, pageSize.Width, pageSize.Height));
                    vb.VerticalAlignment = VerticalAlignment.Top;
                    vb.HorizontalAlignment = HorizontalAlignment.Left;
                    vb.UpdateLayout();
                    vb.Child = obj;
                    obj.Arrange(new Rect(0, 0, pageSize.Width, pageSize.Height));
                    obj.UpdateLayout();

                    // Whitespace-only slices are skipped, so totalPages counts only the pages
                    // added.
                    if (blnIsSpaceStringInNote)
                    {
                        VisualToPrint.Add(obj);
                        totalPages = totalPages + 1;
                    }
                    // After the first page, a blank note or a one-line screenful sets count to 1
                    // and totalPages to 2, so the next pass reaches the break below. A blank note
                    // therefore prints exactly one page.
                    if (totalPages == 1)
                    {
                        if (blnIsValidPage == false || noOfLinesDisplayed == 0)
                        {
                            count = 1;
                            blnIsSpaceStringInNote = false;
                            totalPages = totalPages + 1;
                        }
                    }
                    else
                    {
                        // On later pages the same two cases stop the loop outright.
                        if (blnIsValidPage == false || noOfLinesDisplayed == 0)
                        {
                            break;
                        }
                    }
                }
                // The pages go to the overlay with two paper choices in 1/96-inch units: Letter at
                // 816 × 1056 (8.5 × 11 in) and A4 at about 793.70 × 1122.52 (210 × 297 mm).
                if (uc_PrintUserControl != null)
                {
                    uc_PrintUserControl.SetPrintContent(VisualToPrint, new List<PageMediaSize> { new PageMediaSize(PageMediaSizeName.NorthAmericaLetter, 816, 1056), new PageMediaSize(PageMediaSizeName.ISOA4, 793.7007874015748, 1122.5196850393702) });
                    uc_PrintUserControl.Show();
                }
            }

            catch (Exception ex)
            {
                // A failure is logged and shown in the error control.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                uc_ErrorControl.Visibility = System.Windows.Visibility.Visible;
                uc_ErrorControl.Open(ex.Message, this, true, false);
            }
            finally
            {
                // Runs in every case: a minimized or maximized main window is put back to Normal.
                if (System.Windows.Application.Current.MainWindow.WindowState != System.Windows.WindowState.Normal)
                {
                    System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
                }
            }
        }

        /// <summary>
        /// Method to Set the background image for clicked stationary.
        /// </summary>
        /// <param name="Background"></param>
        private void SetNoteBGImage(string Background)
        {
            // Resolves the stationary identifier to an image through CommonDataFunctions and shows
            // it behind the note.
            ImageSource source = null;
            source = CommonDataFunctions.GetImageSource(Background);
            currentNote.BGImage = source;
        }

        /// <summary>
        /// Method to Initialize the values for controls.
        /// </summary>
        private void InitializeControls()
        {
            // Everything here depends on named template parts. If one is missing, the resulting
            // exception is logged and the rest is skipped, SetHandles included.
            try
            {
                objNoteClass = new NoteClass();
                objUserClass = new UserClass();
                wndThis = Window.GetWindow(this);
                txtBoxTestText = new TextBox();
                // Each load makes new timers in place of those from the previous load.
                this.timerPlay = new System.Timers.Timer();
                spnlPenSettings = (StackPanel)Template.FindName("spnlPenSetting", this);
                uc_PenSettings = (PenSettings)Template.FindName("ctlPen", this);
                uc_ErrorControl = Template.FindName("uc_ErrorControl", this) as ErrorMessage;
                currentNote = (InkNote)Template.FindName("ctlInkNote", this);
                grdMain = (Grid)Template.FindName("grdMain", this);
                uc_NotesStationary = (NotesStationary)Template.FindName("ctlStationary", this);
                grdAudioControl = (Grid)Template.FindName("grdAudioControl", this);
                grdVideoControl = (Grid)Template.FindName("grdVideoControl", this);
                grdVideoContainer = (Grid)Template.FindName("grdVideoContainer", this);
                medeleVideo = (MediaElement)Template.FindName("medeleVideo", this);
                // The interval is 5 ms, and each tick moves the video by 20 × speedFactor ms.
                timerRewVideo = new DispatcherTimer();
                timerRewVideo.Interval = new TimeSpan(0, 0, 0, 0, 5);
                timerRewVideo.Tick += new EventHandler(timerRewVideo_Tick);
                // The position and volume sliders are nested: the named host's own template holds
                // the inner control ("sldr" or "sldrVolume") that the handlers work with.
                CustomSlider sldrVideoSliderHost = (CustomSlider)Template.FindName("sldrAudioSlider", this);
                sldrAudioSlider = (CustomSlider)sldrVideoSliderHost.Template.FindName("sldr", sldrVideoSliderHost);
                Slider sldrVolumeHost = (Slider)Template.FindName("sldrVolume", this);
                sldrVolume = (Slider)sldrVolumeHost.Template.FindName("sldrVolume", sldrVolumeHost);
                // Both volume sliders start at full volume (1.0).
                sldrVolume.Value = 1;
                CustomSlider sldrVideoHost = (CustomSlider)Template.FindName("sldrVideoSlider", this);
                if (sldrVideoHost != null)
                {
                    sldrVideoSlider = (CustomSlider)sldrVideoHost.Template.FindName("sldr", sldrVideoHost);
                }
                Slider sldrVolumeAudioHost = (Slider)Template.FindName("sldrVolumeAudio", this);
                sldrVolumeAudio = (Slider)sldrVolumeAudioHost.Template.FindName("sldrVolume", sldrVolumeAudioHost);
                sldrVolumeAudio.Value = 1;
                lblVideoTime = (Label)Template.FindName("lblVideoTime", this);
                lblAudioTime = (Label)Template.FindName("lblAudioTime", this);
                lblAudioStartTime = (Label)Template.FindName("lblAudioStartTime", this);
                lblVideoStartTime = (Label)Template.FindName("lblVideoStartTime", this);
                spnlAudioControl = (StackPanel)Template.FindName("spnlAudioControl", this);
                chkPlayAudio = (CheckBox)Template.FindName("chkPlayAudio", this);

                // The two placeholder hints are inside the InkNote's template, not this control's.
                if (currentNote.Template != null)
                {
                    tblEnterTitle = (TextBlock)currentNote.Template.FindName("tblEnterTitle", currentNote);
                    tblWriteNote = (TextBlock)currentNote.Template.FindName("tblWriteNote", currentNote);

                }
                // The hidden mirror box takes the size of the note's text box, if that box is
                // found.
                TextBox ctrlNoteText = (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote);
                if (ctrlNoteText != null)
                {
                    txtBoxTestText.Height = ctrlNoteText.Height;
                    txtBoxTestText.Width = ctrlNoteText.Width;
                }
                rbtnFwdVideo = (RadioButton)Template.FindName("rbtnFwd", this);
                rbtnRwdVideo = (RadioButton)Template.FindName("rbtnRewind", this);
                chkPlay = (CheckBox)Template.FindName("chkPlay", this);
                txtBoxTestText.TextWrapping = TextWrapping.Wrap;
                // The mirror box lives in grdMain but stays hidden.
                grdMain.Children.Add(txtBoxTestText);
                txtBoxTestText.Visibility = Visibility.Hidden;
                tblStationary = (TextBlock)Template.FindName("tblStationary", this);
                uc_FileBrowser = (FileBrowser)this.Template.FindName("uc_FileBrowser", this);
                // The print overlay is placed in this container.
                main_grid = (Grid)this.Template.FindName("grdControlContainer", this);
                // Handlers are attached last, after every part above has been found.
                SetHandles(true);
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Adds or removes the overlay's four handlers. Removing with a new delegate instance works
        /// because delegates compare equal by target and method. Nothing happens while the overlay
        /// is null.
        /// </summary>
        private void SetHandlesForPrintUserControl(bool ToSetHandle)
        {
            if (uc_PrintUserControl != null)
            {
                if (ToSetHandle)
                {
                    uc_PrintUserControl.PreviousButtonClicked += new RoutedEventHandler(uc_PrintUserControl_PreviousButtonClicked);
                    uc_PrintUserControl.ApplicationPrintingCancelled += new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCancelled);
                    uc_PrintUserControl.ApplicationPrintingCompleted += new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCompleted);
                    uc_PrintUserControl.ApplicationLaunchXPSDoc += new RoutedEventHandler(uc_PrintUserControl_ApplicationLaunchXPSDoc);
                }
                else
                {
                    uc_PrintUserControl.PreviousButtonClicked -= new RoutedEventHandler(uc_PrintUserControl_PreviousButtonClicked);
                    uc_PrintUserControl.ApplicationPrintingCancelled -= new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCancelled);
                    uc_PrintUserControl.ApplicationPrintingCompleted -= new RoutedEventHandler(uc_PrintUserControl_ApplicationPrintingCompleted);
                    uc_PrintUserControl.ApplicationLaunchXPSDoc -= new RoutedEventHandler(uc_PrintUserControl_ApplicationLaunchXPSDoc);
                }
            }
        }

        /// <summary>
        /// The overlay passes the XPS file path in OriginalSource. A non-empty path goes on to the
        /// host to open.
        /// </summary>
        void uc_PrintUserControl_ApplicationLaunchXPSDoc(object sender, RoutedEventArgs e)
        {
            string FilePath = (string)e.OriginalSource;
            if (FilePath != string.Empty)
            {
                if (OpenXPSPrintDoc != null)
                {
                    OpenXPSPrintDoc(FilePath);
                }
            }
        }

        /// <summary>
        /// Called from outside the control when the power mode changes. It only acts while the
        /// editor container is visible, and for audio notes it reloads the source by clearing and
        /// reassigning it.
        /// </summary>
        public void SetPowerChange()
        {
            Grid grdControlContainer = (Grid)this.Template.FindName("grdControlContainer", this);
            if (grdControlContainer != null)
            {
                if (grdControlContainer.Visibility == Visibility.Visible)
                {
                    PowerModeChanged = true;
                    if (currentNote.Note.NoteState == NoteObject.NoteType.Audio)
                    {
                        medeleVideo.Source = null;
                        medeleVideo.Source = new Uri(currentNote.Note.VoiceFileName);
                    }
                }
            }

        }

        /// <summary>
        /// Method to Set the font for the note text Box.
        /// </summary>

        private void SetTextPerFont()
        {
            try
            {
                // Writes strtext back into the active text box, then copies the box's font and
                // trimmed text into the hidden mirror box with the caret at the start.
                TextBox textbox = null;
                if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
                {
                    textbox = (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote);
                }
                else
                {
                    textbox = (TextBox)currentNote.Template.FindName("txtItem", currentNote);
                }
                txtBoxTestText.FontFamily = textbox.FontFamily;
                txtBoxTestText.FontSize = textbox.FontSize;
                // This restores the text captured before a font change.
                textbox.Text = strtext;
                txtBoxTestText.Text = textbox.Text.Trim();
                txtBoxTestText.CaretIndex = 0;
            }

            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }

        }

        /// <summary>
        /// Method to set the current note in text mode.
        /// </summary>
        private void SetTextMode()
        {
            // Puts the note into typing mode: the pen settings show text as selected, inking is
            // turned off, the text box for the note's kind gets focus, and the text colour follows
            // the current pen colour.
            try
            {
                if (currentNote != null)
                {
                    uc_PenSettings.SetTextChecked();
                    currentNote.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                    currentNote.IsKeyBoard = true;
                    TextBox textbox = null;
                    if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
                    {
                        textbox = (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote);
                    }
                    else
                    {
                        textbox = (TextBox)currentNote.Template.FindName("txtItem", currentNote);
                    }
                    textbox.Focusable = true;
                    // UserClass._PenColor holds #AARRGGBB text as written by ActivateInk, and
                    // ColorConverter parses it back into a Color.
                    currentNote.NoteTextColor = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString(UserClass._PenColor));
                    textbox.Focus();
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to set the player in play mode
        /// </summary>
        private void SetPlayMode()
        {
            // Resets the player after the media ends or a rewind reaches the start: speed back to
            // 1, media stopped and hidden, and the slider and sheen for the note's kind set to 0
            // with play unchecked.
            speedFactor = 1;
            medeleVideo.SpeedRatio = speedRatio = 1;
            medeleVideo.Stop();
            medeleVideo.Visibility = Visibility.Hidden;
            if (currentNote.Note.NoteState == NoteObject.NoteType.Audio)
            {
                chkPlayAudio.IsChecked = false;
                sldrAudioSlider.Visibility = Visibility.Visible;
                sldrAudioSlider.Value = sldrAudioSlider.SheenValue = 0;
            }
            else if (currentNote.Note.NoteState == NoteObject.NoteType.Video)
            {
                chkPlay.IsChecked = false;
                sldrVideoSlider.Visibility = Visibility.Visible;
                sldrVideoSlider.Value = sldrVideoSlider.SheenValue = 0;
            }
        }

        /// <summary>
        /// Method to set the window title name in edit mode. The title name depends on the type of note selected
        /// </summary>
        /// <param name="Note"></param>
        private void SetScreenHeading(NoteObject Note)
        {
            try
            {
                // New notes (ID 0) use the Add verb and saved notes the Edit verb. The verb keeps
                // a trailing space for the word orders below.
                string strVerb = Note.NoteID == 0 ? FindResource("Note_Add").ToString() + " " : FindResource("Note_Edit").ToString() + " ";
                string strNotetype = "";
                switch (this.InkNoteState)
                {
                    case NoteObject.NoteType.Text:
                        {
                            strNotetype = FindResource("Note").ToString();
                        } break;
                    case NoteObject.NoteType.Audio:
                        {
                            strNotetype = FindResource("Note_Audio").ToString();

                        } break;
                    case NoteObject.NoteType.Video:
                        {
                            strNotetype = FindResource("Note_Video").ToString();
                        } break;
                    case NoteObject.NoteType.Photo:
                        {
                            strNotetype = FindResource("Note_Photo").ToString();
                        } break;

                }
                // Word order depends on the UI culture. German, Dutch and Korean put the type
                // first ("Type Verb "), Japanese joins type and verb directly, Chinese joins verb
                // and type with no space, and all others read "Verb Type".
                if (CultureInfo.CurrentUICulture.Name.ToLower() == "de-de" || CultureInfo.CurrentUICulture.Name.ToLower() == "de-ch" || CultureInfo.CurrentUICulture.Name.ToLower() == "nl-be" || CultureInfo.CurrentUICulture.Name.ToLower() == "nl-nl" || CultureInfo.CurrentUICulture.Name.ToLower() == "ko-kr")
                    ((Label)Template.FindName("lblEditScreenHeading", this)).Content = strNotetype + " " + strVerb;
                else if (CultureInfo.CurrentUICulture.Name.ToLower() == "ja-jp")
                    ((Label)Template.FindName("lblEditScreenHeading", this)).Content = strNotetype + strVerb;
                else if (CultureInfo.CurrentUICulture.Name.ToLower() == "zh-cn" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-hk" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-tw")
                {
                    // For Chinese the verb is rebuilt without the trailing space.
                    strVerb = Note.NoteID == 0 ? FindResource("Note_Add").ToString() : FindResource("Note_Edit").ToString();

                    ((Label)Template.FindName("lblEditScreenHeading", this)).Content = strVerb + strNotetype;
                }
                else
                    ((Label)Template.FindName("lblEditScreenHeading", this)).Content = strVerb + strNotetype;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Method to set/unset the handles for events based on the Flag ToSetHandle
        /// </summary>
        /// <param name="ToSetHandle"></param>
        private void SetHandles(Boolean ToSetHandle)
        {
            // Adds or removes every handler this control uses, so the two branches should list the
            // same events. An exception part-way through is logged and leaves the remaining events
            // untouched.
            try
            {
                if (ToSetHandle)
                {
                    uc_PenSettings.SetFont += new PenSettings.setFont(uc_PenSettings_SetFont);
                    uc_PenSettings.ActivateInk += new PenSettings.activateInk(uc_PenSettings_ActivateInk);
                    uc_PenSettings.SetEraser += new PenSettings.setEraser(uc_PenSettings_SetEraser);
                    uc_PenSettings.SetTextMode += new PenSettings.setTextMode(uc_PenSettings_SetTextMode);
                    uc_PenSettings.SetPenSize += new PenSettings.changePenSize(uc_PenSettings_SetPenSize);
                    uc_PenSettings.DeleteObject += new PenSettings.deleteObject(uc_PenSettings_DeleteObject);
                    uc_PenSettings.SaveObject += new PenSettings.saveObject(uc_PenSettings_SaveObject);
                    uc_PenSettings.onEmailControlClicked += new PenSettings.EmailControlClicked(uc_PenSettings_onEmailControlClicked);
                    uc_PenSettings.CancelObject += new PenSettings.cancelObject(uc_PenSettings_CancelObject);
                    uc_PenSettings.PrintNote += new PenSettings.printObject(uc_PenSettings_PrintNote);
                    uc_NotesStationary.SetNoteBackground += new NotesStationary.setNoteBackground(uc_NotesStationary_SetNoteBackground);
                    timerPlay.Elapsed += new System.Timers.ElapsedEventHandler(timerPlay_Elapsed);
                    medeleVideo.MediaEnded += new RoutedEventHandler(medeleVideo_MediaEnded);
                    SetSlider += new setslider(Note_SetSlider);
                    sldrAudioSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrAudioSlider_ValueChanged);
                    sldrVideoSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrVideoSlider_ValueChanged);
                    chkPlayAudio.Click += new RoutedEventHandler(chkPlayAudio_Click);
                    sldrVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);
                    sldrVolumeAudio.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrAudioVolume_ValueChanged);
                    wndThis.KeyUp += new KeyEventHandler(wndThis_KeyUp);
                    wndThis.KeyDown += new KeyEventHandler(wndThis_KeyDown);
                    uc_ErrorControl.Yes_Clicked += new ErrorMessage.YesClicked(uc_ErrorControl_Yes_Clicked);
                    uc_ErrorControl.No_Clicked += new ErrorMessage.NoClicked(uc_ErrorControl_No_Clicked);
                    chkPlay.Click += new RoutedEventHandler(chkPlay_Click);
                    rbtnFwdVideo.Click += new RoutedEventHandler(rbtnFwdVideo_Click);
                    rbtnRwdVideo.Click += new RoutedEventHandler(rbtnRwdVideo_Click);
                    // The text boxes and canvases inside the InkNote template are each hooked only
                    // if they are found.
                    if (currentNote.Template != null)
                    {
                        TextBox ctrNoteText = (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote);
                        if (ctrNoteText != null)
                        {
                            ctrNoteText.TextChanged += new TextChangedEventHandler(tbNote_TextChanged);
                        }
                        TextBox txtItem = (TextBox)currentNote.Template.FindName("txtItem", currentNote);
                        if (txtItem != null)
                        {
                            txtItem.TextChanged += new TextChangedEventHandler(txtboxLower_TextChanged);
                        }
                        InkCanvas inkCanvas = (InkCanvas)currentNote.Template.FindName("inkCanvas", currentNote);
                        if (inkCanvas != null)
                        {
                            inkCanvas.PreviewMouseDown += new MouseButtonEventHandler(inkCanvas_PreviewMouseDown);
                            inkCanvas.MouseEnter += new MouseEventHandler(inkCanvas_MouseEnter);
                            inkCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(inkCanvas_MouseLeftButtonUp);
                        }
                        InkCanvas inkCanvasLower = (InkCanvas)currentNote.Template.FindName("inkCanvasLower", currentNote);
                        if (inkCanvasLower != null)
                        {
                            inkCanvasLower.PreviewMouseDown += new MouseButtonEventHandler(inkCanvasLower_PreviewMouseDown);
                            inkCanvasLower.MouseEnter += new MouseEventHandler(inkCanvasLower_MouseEnter);
                            inkCanvasLower.MouseLeftButtonUp += new MouseButtonEventHandler(inkCanvasLower_MouseLeftButtonUp);
                        }
                        InkCanvas imageInkCanvas = (InkCanvas)currentNote.Template.FindName("imageInkCanvas", currentNote);
                        if (imageInkCanvas != null)
                        {
                            imageInkCanvas.MouseEnter += new MouseEventHandler(imageInkCanvas_MouseEnter);
                            imageInkCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(imageInkCanvas_MouseLeftButtonUp);
                        }
                    }
                    grdVideoContainer.MouseLeave += new MouseEventHandler(grdVideoContainer_MouseLeave);
                    grdVideoContainer.MouseEnter += new MouseEventHandler(grdVideoContainer_MouseEnter);
                    tblStationary.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(tblStationary_PreviewMouseLeftButtonUp);
                    uc_NotesStationary.DeleteButtonClicked += new NotesStationary.deleteButtonClicked(uc_NotesStationary_DeleteButtonClicked);
                    ShowMessageEvent += new ShowMessage(Note_ShowMessageEvent);
                    // FileBrowser.OnCloseFileBrowser, FileBrowser.FileOk_Clicked and
                    // Common.HandleOkOnError are static events, reached through the type rather
                    // than an instance.
                    FileBrowser.OnCloseFileBrowser += new FileBrowser.CloseFileBrowser(FileBrowser_OnCloseFileBrowser);
                    FileBrowser.FileOk_Clicked += new FileBrowser.FileAdded(FileBrowser_FileOk_Clicked);
                    Common.HandleOkOnError += new Common.handleOkOnError(Common_HandleOkOnError);
                    // Touch manipulation feedback is handled here and suppressed.
                    this.ManipulationBoundaryFeedback += new EventHandler<System.Windows.Input.ManipulationBoundaryFeedbackEventArgs>(Note_ManipulationBoundaryFeedback);

                }
                else
                {
                    uc_PenSettings.SetFont -= new PenSettings.setFont(uc_PenSettings_SetFont);
                    uc_PenSettings.ActivateInk -= new PenSettings.activateInk(uc_PenSettings_ActivateInk);
                    uc_PenSettings.SetEraser -= new PenSettings.setEraser(uc_PenSettings_SetEraser);
                    uc_PenSettings.SetTextMode -= new PenSettings.setTextMode(uc_PenSettings_SetTextMode);
                    uc_PenSettings.SetPenSize -= new PenSettings.changePenSize(uc_PenSettings_SetPenSize);
                    uc_PenSettings.DeleteObject -= new PenSettings.deleteObject(uc_PenSettings_DeleteObject);
                    uc_PenSettings.SaveObject -= new PenSettings.saveObject(uc_PenSettings_SaveObject);
                    uc_PenSettings.CancelObject -= new PenSettings.cancelObject(uc_PenSettings_CancelObject);
                    uc_PenSettings.onEmailControlClicked -= new PenSettings.EmailControlClicked(uc_PenSettings_onEmailControlClicked);
                    uc_PenSettings.PrintNote -= new PenSettings.printObject(uc_PenSettings_PrintNote);
                    uc_NotesStationary.SetNoteBackground -= new NotesStationary.setNoteBackground(uc_NotesStationary_SetNoteBackground);
                    timerPlay.Elapsed -= new System.Timers.ElapsedEventHandler(timerPlay_Elapsed);
                    medeleVideo.MediaEnded -= new RoutedEventHandler(medeleVideo_MediaEnded);
                    SetSlider -= new setslider(Note_SetSlider);
                    sldrAudioSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrAudioSlider_ValueChanged);
                    sldrVideoSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrVideoSlider_ValueChanged);
                    chkPlayAudio.Click -= new RoutedEventHandler(chkPlayAudio_Click);
                    wndThis.KeyUp -= new KeyEventHandler(wndThis_KeyUp);
                    wndThis.KeyDown -= new KeyEventHandler(wndThis_KeyDown);
                    uc_ErrorControl.Yes_Clicked -= new ErrorMessage.YesClicked(uc_ErrorControl_Yes_Clicked);
                    uc_ErrorControl.No_Clicked -= new ErrorMessage.NoClicked(uc_ErrorControl_No_Clicked);
                    sldrVolume.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);
                    sldrVolumeAudio.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrAudioVolume_ValueChanged);
                    chkPlay.Click -= new RoutedEventHandler(chkPlay_Click);
                    rbtnFwdVideo.Click -= new RoutedEventHandler(rbtnFwdVideo_Click);
                    rbtnRwdVideo.Click -= new RoutedEventHandler(rbtnRwdVideo_Click);
                    // Removal reads the same parts from the InkNote template as the subscription
                    // branch did.
                    if (currentNote != null)
                    {
                        TextBox txtItem = (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote);
                        if (txtItem != null)
                        {
                            txtItem.TextChanged -= new TextChangedEventHandler(tbNote_TextChanged);
                        }
                        TextBox txtItem2 = (TextBox)currentNote.Template.FindName("txtItem", currentNote);
                        if (txtItem2 != null)
                        {
                            txtItem2.TextChanged -= new TextChangedEventHandler(txtboxLower_TextChanged);
                        }
                        InkCanvas inkCanvas = (InkCanvas)currentNote.Template.FindName("inkCanvas", currentNote);
                        if (inkCanvas != null)
                        {
                            inkCanvas.PreviewMouseDown -= new MouseButtonEventHandler(inkCanvas_PreviewMouseDown);
                            inkCanvas.MouseEnter -= new MouseEventHandler(inkCanvas_MouseEnter);
                            inkCanvas.MouseLeftButtonUp -= new MouseButtonEventHandler(inkCanvas_MouseLeftButtonUp);
                        }
                        InkCanvas inkCanvasLower = (InkCanvas)currentNote.Template.FindName("inkCanvasLower", currentNote);
                        if (inkCanvasLower != null)
                        {
                            inkCanvasLower.PreviewMouseDown -= new MouseButtonEventHandler(inkCanvasLower_PreviewMouseDown);
                            inkCanvasLower.MouseEnter -= new MouseEventHandler(inkCanvasLower_MouseEnter);
                            inkCanvasLower.MouseLeftButtonUp -= new MouseButtonEventHandler(inkCanvasLower_MouseLeftButtonUp);
                        }
                        InkCanvas imageInkCanvas = (InkCanvas)currentNote.Template.FindName("imageInkCanvas", currentNote);
                        if (imageInkCanvas != null)
                        {
                            imageInkCanvas.MouseEnter -= new MouseEventHandler(imageInkCanvas_MouseEnter);
                            imageInkCanvas.MouseLeftButtonUp -= new MouseButtonEventHandler(imageInkCanvas_MouseLeftButtonUp);
                        }
                    }
                    grdVideoContainer.MouseLeave -= new MouseEventHandler(grdVideoContainer_MouseLeave);
                    grdVideoContainer.MouseEnter -= new MouseEventHandler(grdVideoContainer_MouseEnter);
                    tblStationary.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(tblStationary_PreviewMouseLeftButtonUp);
                    uc_NotesStationary.DeleteButtonClicked -= new NotesStationary.deleteButtonClicked(uc_NotesStationary_DeleteButtonClicked);
                    ShowMessageEvent += new ShowMessage(Note_ShowMessageEvent);
                    ShowMessageEvent -= new ShowMessage(Note_ShowMessageEvent);
                    FileBrowser.OnCloseFileBrowser -= new FileBrowser.CloseFileBrowser(FileBrowser_OnCloseFileBrowser);
                    FileBrowser.FileOk_Clicked -= new FileBrowser.FileAdded(FileBrowser_FileOk_Clicked);
                    Common.HandleOkOnError -= new Common.handleOkOnError(Common_HandleOkOnError);
                    this.ManipulationBoundaryFeedback -= new EventHandler<System.Windows.Input.ManipulationBoundaryFeedbackEventArgs>(Note_ManipulationBoundaryFeedback);


                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Marking the event handled stops the window from showing the boundary bounce when a touch
        /// manipulation reaches its edge.
        /// </summary>
        void Note_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Event to handle the Ok click event on error control
        /// </summary>
        /// <param name="sender"></param>
        private void Common_HandleOkOnError(object sender)
        {
            // HandleOkOnError is a static event, so OK on any common error dialog also closes this
            // editor's print overlay.
            ClosePrintControl();
        }

        /// <summary>
        /// Closes the overlay, takes it out of the grid and drops the reference, so the next
        /// ShowPrintControl builds a new one. The flag that blocks key handling is cleared in every
        /// case.
        /// </summary>
        public void ClosePrintControl()
        {
            if (uc_PrintUserControl != null)
            {
                uc_PrintUserControl.Close();
                if (main_grid.Children.Contains(uc_PrintUserControl) == true)
                {
                    main_grid.Children.Remove(uc_PrintUserControl);
                    uc_PrintUserControl = null;
                    SetHandlesForPrintUserControl(false);
                    main_grid.UpdateLayout();
                }
            }
            BelreRio.CommonControls.Common.IsPrintControlOpened = false;
        }

        /// <summary>
        /// Event to handle the previous click from the printing control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void uc_PrintUserControl_PreviousButtonClicked(object sender, RoutedEventArgs e)
        {
            // Going back from the overlay ends printing in the same way as completing or
            // cancelling it.
            ClosePrintControl();
        }

        /// <summary>
        /// Event to handle the  printing operation has completed successfully .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void uc_PrintUserControl_ApplicationPrintingCompleted(object sender, RoutedEventArgs e)
        {
            // Printing finished: the overlay is closed and removed.
            ClosePrintControl();
        }

        /// <summary>
        /// Event to handle the print operation has been cancelled .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void uc_PrintUserControl_ApplicationPrintingCancelled(object sender, RoutedEventArgs e)
        {
            // Printing cancelled: the overlay is closed and removed.
            ClosePrintControl();
        }

        #region FileBrowser
        /// <summary>
        /// Event to handle the file browser close event.
        /// </summary>
        /// <param name="FilePath"></param>
        void FileBrowser_OnCloseFileBrowser(string FilePath)
        {
            try
            {
                // The text box was disabled when the browser opened, and it is re-enabled whether
                // or not a file was chosen.
                EnableTextBox();
                // A chosen path is stored globally and saved as stationary, and the background
                // stored in UserClass._NoteBackground is applied to the note again.
                if (FilePath != "" && FilePath != null)
                {
                    BelreRio.CommonControls.Common.strImagePath = FilePath;
                    uc_FileBrowser.SaveStationary(false);
                    SetNoteBGImage(UserClass._NoteBackground);
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to enable the text box.
        /// </summary>
        public void EnableTextBox()
        {
            // The usual rule applies: text notes type into CtrNoteText and the other kinds into
            // txtItem.
            TextBox textbox = null;
            if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
            {
                textbox = (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote);

            }
            else
            {
                textbox = (TextBox)currentNote.Template.FindName("txtItem", currentNote);
            }
            textbox.IsEnabled = true;
        }

        /// <summary>
        /// Method to disable the current text box.
        /// </summary>
        public void DisbleTextBox()
        {
            // Disables the same box that EnableTextBox enables, chosen by the same rule.
            TextBox textbox = null;
            if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
            {
                textbox = (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote);

            }
            else
            {
                textbox = (TextBox)currentNote.Template.FindName("txtItem", currentNote);
            }
            textbox.IsEnabled = false;
        }

        #endregion

        #region Mouse events setting cursor for Ink canvas..
        /// <summary>
        /// Event to handle the mouse up event in the inking canvas.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void imageInkCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button over the image canvas returns to ink mode, unless the note is
            // in typing or stroke-erasing mode.
            SetCursorForInking(e.LeftButton, false);
        }

        /// <summary>
        /// Event to set the cursor as inking, when the mouse enter the inking canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        void imageInkCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering passes on the live button state, so a press that began outside the canvas
            // does not start a stroke.
            SetCursorForInking(e.LeftButton, true);
        }

        /// <summary>
        /// Event to handle the mouse up event for lower ink canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void inkCanvasLower_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetCursorForInking(e.LeftButton, false);
        }

        /// <summary>
        /// Event to handle the mouse enter event for lower ink canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void inkCanvasLower_MouseEnter(object sender, MouseEventArgs e)
        {
            SetCursorForInking(e.LeftButton, true);
        }

        /// <summary>
        /// Event to handle the mouse up event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void inkCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetCursorForInking(e.LeftButton, false);
        }

        /// <summary>
        /// Event to handle the mouse enter event to ink canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void inkCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            SetCursorForInking(e.LeftButton, true);
        }
        #endregion
        /// <summary>
        /// Event to handle the show message from edit screen.
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="MessageSmall"></param>
        /// <param name="sender"></param>
        /// <param name="showOkay"></param>
        /// <param name="showNo"></param>
        /// <param name="showYes"></param>
        void Note_ShowMessageEvent(string Message, string MessageSmall, object sender, bool showOkay, bool showNo, bool showYes)
        {
            // Relays the request to the shared error control with its button choices.
            uc_ErrorControl.Open(Message, MessageSmall, sender, showOkay, showNo, showYes);
        }

        /// <summary>
        /// Event to handle the delete stationary clicked event 
        /// </summary>
        void uc_NotesStationary_DeleteButtonClicked()
        {
            // Yes_Clicked recognises this message and deletes the stationary.
            uc_ErrorControl.Open(FindResource("ERR_DeleteStationary").ToString(), string.Empty, this, false, true, true);
            uc_ErrorControl.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Event to handle the ok event in file browser.
        /// </summary>
        /// <param name="Image"></param>
        void FileBrowser_FileOk_Clicked(string Image)
        {
            // Adds the chosen image to the stationary list, then applies the background held in
            // UserClass._NoteBackground.
            uc_NotesStationary.AddStationary(Image);
            SetNoteBGImage(UserClass._NoteBackground);


        }

        /// <summary>
        /// Event for add image to stationary. Launches the file browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tblStationary_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Typing is blocked while the browser is open; FileBrowser_OnCloseFileBrowser
                // enables it again.
                DisbleTextBox();
                if (uc_FileBrowser != null)
                {
                    BelreRio.CommonControls.Common.IsBackgroundPhotoFileLoaded = true;
                    BelreRio.CommonControls.Common.boolIsFileBrowserLoadedFirstTime = true;
                    // Nothing happens while the browser is already showing.
                    if (this.uc_FileBrowser.Visibility == Visibility.Hidden)
                    {
                        this.uc_FileBrowser.Visibility = Visibility.Visible;
                        // The browser starts from the last background folder when one is
                        // remembered.
                        BelreRio.CommonControls.Common.FilePath = BelreRio.CommonControls.Common.BackgroundFilePath;
                        // When the digitizer flag is set, the library lookup is skipped and the
                        // remembered path or the fallback check is used directly.
                        if (!BelreRio.CommonControls.Common.IsHPTSDigitizerInUse)
                        {
                            if (!string.IsNullOrEmpty(BelreRio.CommonControls.Common.FilePath))
                            {
                                uc_FileBrowser.LoadFileBrowser(BelreRio.CommonControls.Common.FilePath);
                            }
                            else
                            {
                                //  New Vista Shell Code
                                try
                                {
                                    // With no remembered path, the browser starts in the Pictures
                                    // library's "HP PelnoRex" folder if it exists. Otherwise it
                                    // starts in the library itself.
                                    DirectoryInfo dirlib = new DirectoryInfo(KnownFolders.Libraries);
                                    // FilePath begins as just the Libraries folder's name, not a
                                    // full path. The library name and, if present, the subfolder
                                    // are then appended, e.g. Libraries\<library
                                    // name>\<subfolder>.
                                    BelreRio.CommonControls.Common.FilePath = dirlib.Name;

                                    FileInfo[] libfiles = dirlib.GetFiles();

                                    // Only the Pictures library definition file
                                    // (pictures.library-ms) is used, and the loop stops at it
                                    // whether or not it loads.
                                    foreach (FileInfo fi in libfiles)
                                    {
                                        if (Path.HasExtension(fi.ToString()) &&
                                            fi.ToString().ToLowerInvariant() == "pictures.library-ms")
                                        {

                                            ShellLibrary shellLibrary = ShellLibrary.Load(fi.FullName, false); // get existing shell library


                                            if (shellLibrary != null)
                                            {
                                                BelreRio.CommonControls.Common.FilePath += Path.DirectorySeparatorChar + shellLibrary.Name;
                                                DirectoryInfo diLs = new DirectoryInfo(BelreRio.CommonControls.Common.FilePath + Path.DirectorySeparatorChar + "HP PelnoRex");
                                                string localDefaultSavePath = shellLibrary.DefaultSaveFolder +
                                                    Path.DirectorySeparatorChar + "HP PelnoRex";
                                                string parent;
                                                // The subfolder is added only when it exists under
                                                // the library's default save folder; otherwise
                                                // FilePath stays at the library.
                                                if (Directory.Exists(localDefaultSavePath) == false)
                                                {
                                                    parent = localDefaultSavePath.Substring(0, localDefaultSavePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                                                }
                                                else
                                                {
                                                    BelreRio.CommonControls.Common.FilePath += Path.DirectorySeparatorChar + "HP PelnoRex";
                                                }



                                            }
                                            break;
                                        }
                                    }

                                }
                                catch
                                {
                                    // Pictures library does not exist.
                                    string strBackgroundFileName = CommonDataFunctions.ModifyString(Environment.GetEnvironmentVariable("PUBLIC") + Path.DirectorySeparatorChar + "Pictures" + Path.DirectorySeparatorChar + "HP PelnoRex");
                                    String strFileNameBackground = CommonDataFunctions.ModifyStringForPrint(strBackgroundFileName);
                                    objRestoreData.CheckIfFilePathExists(strFileNameBackground);
                                }
                                // The browser opens on whatever path was built, including the
                                // Libraries-only name when no Pictures library file was found.
                                uc_FileBrowser.LoadFileBrowser(BelreRio.CommonControls.Common.FilePath);
                            }
                        }
                        else
                        {
                            // With the digitizer flag set, a remembered path is still used first.
                            if (!string.IsNullOrEmpty(BelreRio.CommonControls.Common.FilePath))
                            {
                                uc_FileBrowser.LoadFileBrowser(BelreRio.CommonControls.Common.FilePath);
                            }
                            else
                            {
                                // With no remembered path, the Public Pictures subfolder is
                                // checked through objRestoreData before the browser loads.
                                string strBackgroundFileName = CommonDataFunctions.ModifyString(Environment.GetEnvironmentVariable("PUBLIC") + Path.DirectorySeparatorChar + "Pictures" + Path.DirectorySeparatorChar + "HP PelnoRex");
                                String strFileNameBackground = CommonDataFunctions.ModifyStringForPrint(strBackgroundFileName);
                                objRestoreData.CheckIfFilePathExists(strFileNameBackground);
                                uc_FileBrowser.LoadFileBrowser(BelreRio.CommonControls.Common.FilePath);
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

        /// <summary>
        /// Method to handle the inking canvas cursor.
        /// </summary>
        /// <param name="ButtonState"></param>
        /// <param name="ResetCursor"></param>
        private void SetCursorForInking(MouseButtonState ButtonState, bool ResetCursor)
        {
            // Applies only while inking, so typing and stroke-erasing modes are left alone.
            // Entering with the button held sets None, so that press draws nothing; entering with
            // it released, or releasing it, restores Ink.
            if (!currentNote.IsKeyBoard && currentNote.EditingMode != InkCanvasEditingMode.EraseByStroke)
            {
                if (ResetCursor)
                {
                    if (ButtonState == MouseButtonState.Released)
                    {
                        currentNote.EditingMode = InkCanvasEditingMode.Ink;
                    }
                    else
                    {
                        currentNote.EditingMode = InkCanvasEditingMode.None;
                    }
                }
                else
                {
                    currentNote.EditingMode = InkCanvasEditingMode.Ink;
                }
            }
        }

        /// <summary>
        /// Method to Open the current note.
        /// </summary>
        /// <param name="obj"></param>
        public void Open(object obj)
        {
            // Starts an editing session for a NoteObject: takes a snapshot, shows the editor, sets
            // up pen settings, stationary and media for the note's kind, fills defaults for a new
            // note (ID 0), loads strokes and text into the InkNote, and renders the mail
            // attachment in advance for a saved note.
            try
            {
                #region WR
                Common.SetFocus(false);
                #endregion
                BelreRio.CommonControls.Common.IsRemovedFromSmartCenter = false;
                // obj must be a NoteObject; anything else throws, and the catch passes the
                // exception to Common.HandleError.
                BelreRio.Objects.NoteObject objNote = (BelreRio.Objects.NoteObject)obj;
                Common.IsNoteInEditMode = true;
                Common.IsInEditMode = true;
                // The clone is the baseline that CompareCurrentNote checks against at save time.
                _objIntialNoteObject = objNote.Clone() as NoteObject;
                this.Visibility = Visibility.Visible;
                this.Focus();
                currentNote = (InkNote)Template.FindName("ctlInkNote", this);
                currentNote.SetBinding();
                if (tblWriteNote != null)
                {
                    if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ru")
                    {
                        // The write-note hint uses one font for Russian and another for all other
                        // languages.
                        tblWriteNote.FontFamily = ((FontFamily)this.FindResource("NoirDecoLightFontFamily"));
                    }
                    else
                    {
                        tblWriteNote.FontFamily = ((FontFamily)this.FindResource("Segoe Script"));
                    }
                }
                // Runs the open animation on the control container.
                Storyboard objet_StoryBoardWindow = (Storyboard)this.FindResource("OnOpenWindowClick");
                objet_StoryBoardWindow.Begin((Grid)Template.FindName("grdControlContainer", this), true);
                // Set before SetScreenHeading, which switches on it.
                InkNoteState = objNote.NoteState;
                currentNote.TransformInk(0.0, 1, 1);
                if (objNote.NoteState == NoteObject.NoteType.Text)
                {
                    // Text notes sit 32 units in from the left and other kinds have no margin.
                    // SetMailAttachment and SetNoteImage restore these same margins after
                    // rendering.
                    currentNote.Margin = new Thickness(32, 0, 0, 0);
                }
                else
                {
                    currentNote.Margin = new Thickness(0);
                }
                currentNote.UpdateLayout();
                // The pen settings hide their email control for text notes.
                Boolean showEmailControl = objNote.NoteState == NoteObject.NoteType.Text ? false : true;
                uc_PenSettings.LoadSettings(EmailControl.EmailForObject.Note, objNote.NoteID, objNote.NoteFont, showEmailControl, objNote.NoteTextColor);
                uc_PenSettings.DisableDone = false;
                uc_PenSettings.SaveFileText = string.Empty;
                uc_PenSettings.ShowEmail = true;
                uc_PenSettings.DisablePrint = false;
                // A stored background becomes the current stationary before the picker loads its
                // settings.
                if (objNote.NoteBGColor != null)
                {
                    UserClass._NoteBackground = objNote.NoteBGColor;
                    uc_NotesStationary.LoadSettings();
                }
                uc_NotesStationary.Open();
                // The picker's layout is refreshed at Input priority, after the work already
                // queued.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(uc_NotesStationary.UpdateLayout));

                // Moves the pointer to a fixed point inside the editor, converted to screen
                // pixels: (600, 550) for text and audio notes, (600, 570) for video and photo
                // notes.
                Point ptPoint = this.PointToScreen(new Point(600, 550));
                System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));
                if (objNote.NoteState == NoteObject.NoteType.Audio)
                {
                    ptPoint = this.PointToScreen(new Point(600, 550));
                    System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));
                    uc_PenSettings.SaveFileText = FindResource("Note_uc_PenSettings_SaveMusic").ToString();
                    uc_PenSettings.ShowEmail = false;
                    uc_PenSettings.DisablePrint = true;
                    // The audio loads muted. Its stored duration sets the slider maximum in ticks
                    // and the hh:mm:ss labels; e.g. 2 minutes is 1,200,000,000 ticks, shown as
                    // 00:02:00.
                    if (objNote.VoiceFileName.Trim() != string.Empty)
                    {
                        medeleVideo.Source = new Uri(objNote.VoiceFileName);
                        medeleVideo.Volume = 0;
                        TimeSpan counter = objNote.AudioDuration;
                        currentNote.AudioTimeHeading = FindResource("Note_Audio_Duration").ToString();
                        currentNote.AudioTimeText = counter.ToString().Substring(0, 8);
                        sldrAudioSlider.Maximum = Convert.ToDouble(counter.Ticks);
                        lblAudioTime.Content = counter.ToString().Substring(0, 8);
                    }
                }
                else if (objNote.NoteState == NoteObject.NoteType.Video)
                {
                    ptPoint = this.PointToScreen(new Point(600, 570));
                    System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));
                    uc_PenSettings.ShowEmail = false;
                    uc_PenSettings.DisablePrint = true;
                    uc_PenSettings.SaveFileText = FindResource("Note_uc_PenSettings_SaveVideo").ToString();
                    // The video loads at the video volume slider's level, and its stored duration
                    // sets the slider range and the time label.
                    if (objNote.VideoFileName.Trim() != string.Empty)
                    {
                        medeleVideo.Source = new Uri(objNote.VideoFileName);
                        medeleVideo.Volume = sldrVolume.Value;
                        TimeSpan counter = objNote.VideoDuration;
                        sldrVideoSlider.Maximum = Convert.ToDouble(counter.Ticks);
                        lblVideoTime.Content = counter.ToString().Substring(0, 8);
                    }
                }
                else if (objNote.NoteState == NoteObject.NoteType.Photo)
                {
                    ptPoint = this.PointToScreen(new Point(600, 570));
                    System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));
                }
                // The note is made active before its data is loaded.
                currentNote.InkNoteState = InkNote.NoteState.Active;
                SetScreenHeading(objNote);

                // A new note takes its defaults from the current user settings: author, creator,
                // the user's stationary (text notes only), font, colour, creation time, a random
                // corkboard position and the smart-center link.
                if (objNote.NoteID == 0)
                {
                    objNote.AuthorName = CommonDataFunctions.ModifyString(System.Environment.UserName);
                    objNote.NoteCreatedByUser = CommonDataFunctions.familyID;
                    objNote.NoteBGColor = objNote.NoteState == NoteObject.NoteType.Text ? UserClass._NoteBackground : objNote.NoteBGColor;
                    objNote.NoteFont = UserClass._FontFamily;
                    objNote.NoteTextColor = UserClass._PenColor;
                    objNote.NoteCreatedDate = System.DateTime.Now;
                    double PosX = 0;
                    double PosY = 0;
                    CommonDataFunctions.GetRandomPosition(out PosX, out PosY);
                    objNote.PositionX = PosX;
                    objNote.PositionY = PosY;
                    if (BelreRio.CommonControls.Common.IsNewNoteOpenedFromSmartCenter)
                    {
                        objNote.IsSmartLetExists = true;
                    }
                    objNote.SmartLetNoteID = BelreRio.CommonControls.Common.NewSmartLetNoteID;
                }
                currentNote.Note = objNote;
                currentNote.Note.NoteBGColor = objNote.NoteBGColor;
                currentNote.IsSmartLetExists = currentNote.Note.IsSmartLetExists = objNote.IsSmartLetExists;
                // The strokes go into new collections, so adding or removing strokes on the canvas
                // does not change the NoteObject's own collection objects. A null source gives an
                // empty collection.
                StrokeCollection objStrokeCollection = new StrokeCollection();
                if (objNote.StrokeCollections != null)
                {
                    objStrokeCollection.Add(objNote.StrokeCollections);
                }
                currentNote.Strokes = objStrokeCollection;
                objStrokeCollection = new StrokeCollection();
                if (objNote.ImageStrokes != null)
                {
                    objStrokeCollection.Add(objNote.ImageStrokes);
                }
                currentNote.ImageStrokes = objStrokeCollection;

                // For audio notes with Common.IsRemoveImageStroke set and no image strokes, the
                // image canvas uses the very same collection as the main strokes.
                if (currentNote.Note.NoteState == NoteObject.NoteType.Audio)
                {
                    if (Common.IsRemoveImageStroke)
                    {
                        if (currentNote.ImageStrokes.Count == 0)
                        {
                            currentNote.ImageStrokes = currentNote.Strokes;
                        }
                    }
                }
                if (currentNote.Note.ImageFileName != null)
                {
                    if (currentNote.Note.ImageFileName.Trim() != string.Empty)
                    {
                        currentNote.NoteImage = CommonDataFunctions.GetNoteImageSource(currentNote.Note.ImageFileName);
                    }
                }
                // A video with no image file shows a placeholder image from the application's
                // resources.
                if (objNote.NoteState == NoteObject.NoteType.Video && string.IsNullOrEmpty(currentNote.Note.ImageFileName))
                {
                    currentNote.NoteImage = CommonDataFunctions.GetNoteImageSource(new Uri("pack://application:,,,/Images/Dummy_Image.png"));
                }
                currentNote.Note.PositionX = objNote.PositionX;
                currentNote.Note.PositionY = objNote.PositionY;
                currentNote.BGImage = CommonDataFunctions.GetImageSource(currentNote.Note.NoteBGColor);
                // SmartLetNoteID comes from the global smart-center value for new and saved notes
                // alike.
                currentNote.Note.SmartLetNoteID = BelreRio.CommonControls.Common.NewSmartLetNoteID;
                // strtext is primed with the saved text, so SetTextPerFont puts it into the text
                // box.
                strtext = currentNote.NoteText = objNote.NoteText;

                SetTextPerFont();

                // The text is scrolled to the top with the caret at the start, unless the box has
                // no lines.
                TextBox currentTexbox = currentNote.Note.NoteState == NoteObject.NoteType.Text ? (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote) : (TextBox)currentNote.Template.FindName("txtItem", currentNote);
                if (currentTexbox != null)
                {
                    if (currentTexbox.LineCount > 0)
                    {
                        currentTexbox.ScrollToLine(0);
                        currentTexbox.CaretIndex = 0;
                        currentNote.UpdateLayout();
                    }
                }

                currentNote.NoteType = objNote.NoteState;
                currentNote.DefaultDrawingAttributes.Color = (Color)ColorConverter.ConvertFromString(UserClass._PenColor);
                currentNote.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                currentNote.IsStrokeImageDisplayed = false;
                currentNote.IsKeyBoard = false;
                currentNote.FontType = Common.GetFontResource(objNote.NoteFont);
                // Lays out the editor for the note's kind.
                SetMediaControls();
                // The placeholders show only for new notes: the write-note hint for text notes and
                // the enter-title hint for the other kinds. Saved notes collapse them.
                if (objNote.NoteState == NoteObject.NoteType.Text)
                {
                    tblEnterTitle.Visibility = Visibility.Hidden;
                    tblWriteNote.Visibility = objNote.NoteID == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    tblWriteNote.Visibility = Visibility.Hidden;
                    tblEnterTitle.Visibility = objNote.NoteID == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                // Saved notes (ID above 0) get a clone of the InkNote, and the mail attachment is
                // rendered now into strAttachmentPath.
                if (currentNote.Note.NoteID > 0)
                {
                    initialNote = new InkNote();
                    initialNote = currentNote.Clone() as InkNote;
                    SetMailAttachment();
                }
            }
            catch (Exception ex)
            {
                Common.HandleError(ex, this);
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to set the controls on body of note based on type of note.
        /// </summary>
        private void SetMediaControls()
        {
            try
            {
                // Grid placement by kind. Text notes sit in column 1 beside the stationary picker.
                // Audio, video and photo notes span columns 0–1, aligned left, with the stationary
                // hidden and only their own player shown.
                switch (currentNote.Note.NoteState)
                {
                    case NoteObject.NoteType.Text:
                        uc_NotesStationary.Visibility = Visibility.Visible;
                        Grid.SetColumn(currentNote, 1);
                        Grid.SetColumnSpan(currentNote, 1);
                        grdAudioControl.Visibility = Visibility.Hidden;
                        grdVideoContainer.Visibility = Visibility.Hidden;
                        break;
                    case NoteObject.NoteType.Audio:
                        uc_NotesStationary.Visibility = Visibility.Hidden;
                        Grid.SetColumn(currentNote, 0);
                        Grid.SetColumnSpan(currentNote, 2);
                        currentNote.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        grdAudioControl.Visibility = Visibility.Visible;
                        grdVideoContainer.Visibility = Visibility.Hidden;
                        break;

                    case NoteObject.NoteType.Video:
                        uc_NotesStationary.Visibility = Visibility.Hidden;
                        Grid.SetColumn(currentNote, 0);
                        Grid.SetColumnSpan(currentNote, 2);
                        currentNote.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        grdAudioControl.Visibility = Visibility.Hidden;
                        grdVideoContainer.Visibility = Visibility.Visible;
                        break;

                    case NoteObject.NoteType.Photo:
                        uc_NotesStationary.Visibility = Visibility.Hidden;
                        Grid.SetColumn(currentNote, 0);
                        Grid.SetColumnSpan(currentNote, 2);
                        currentNote.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        grdAudioControl.Visibility = Visibility.Hidden;
                        grdVideoContainer.Visibility = Visibility.Hidden;
                        break;
                }

            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to delete the files associated with note.
        /// </summary>
        private void DeleteFiles()
        {
            try
            {
                // For each media path the field is emptied before the file is deleted, and a
                // missing file is skipped. An exception stops the remaining deletions and is
                // logged.
                if (currentNote.Note.VoiceFileName != null)
                {
                    if (currentNote.Note.VoiceFileName.Trim() != string.Empty)
                    {
                        string strFilepath = currentNote.Note.VoiceFileName;
                        currentNote.Note.VoiceFileName = string.Empty;
                        if (File.Exists(strFilepath))
                        {
                            File.Delete(strFilepath);
                        }
                    }
                }
                if (currentNote.Note.ImageFileName != null)
                {
                    if (currentNote.Note.ImageFileName.Trim() != string.Empty)
                    {
                        string strFilepath = currentNote.Note.ImageFileName;
                        // The note stops showing its image before the image file is deleted.
                        currentNote.NoteImage = null;
                        currentNote.Note.ImageFileName = string.Empty;
                        if (File.Exists(strFilepath))
                        {
                            File.Delete(strFilepath);
                        }
                    }
                }
                if (currentNote.Note.VideoFileName != null)
                {
                    if (currentNote.Note.VideoFileName.Trim() != string.Empty)
                    {
                        string strFilepath = currentNote.Note.VideoFileName;
                        currentNote.Note.VideoFileName = string.Empty;
                        if (File.Exists(strFilepath))
                        {
                            File.Delete(strFilepath);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to cancel edit mode of notes.
        /// </summary>
        public void Cancel()
        {
            // A note that was never saved (ID 0) has its media files deleted. A saved note keeps
            // its files and is only cleared from the editor.
            if (currentNote.Note.NoteID == 0)
            {
                DeleteFiles();
            }
            else
            {
                currentNote.Clear();
            }
            // The smart-center flags are reset after closing, so the next note starts without a
            // smart-center link.
            DeleteAttachment();
            this.Close();
            BelreRio.CommonControls.Common.IsNewNoteOpenedFromSmartCenter = false;
            BelreRio.CommonControls.Common.NewSmartLetNoteID = 0;
        }

        /// <summary>
        /// Method to set the Video to play mode
        /// </summary>
        private void RewindVideo()
        {
            // Play stays checked, so a thumb drag resumes the rewind. The media is paused and
            // polling stopped because the rewind timer moves the position itself.
            chkPlay.IsChecked = true;
            medeleVideo.Pause();
            timerPlay.Stop();
            timerRewVideo.Start();
        }

        /// <summary>
        /// Method to close the current note.
        /// </summary>
        public void Close()
        {
            try
            {
                // Resets the session state: mail lists and status, captured text, inking, audio
                // and video playback, both timers, stationary, sliders and player toggles. It then
                // plays the close animation and raises EditNoteClosed.
                Common.IsNoteInEditMode = false;
                strAttachmentPath = string.Empty;
                strMailToWithAttachment = string.Empty;
                strMailToWithoutAttachment = string.Empty;
                objNoteStatus = SendMail.ObjectStatus.Update;
                strtext = string.Empty;
                DisableInking();
                chkPlayAudio.IsChecked = false;
                sldrAudioSlider.Visibility = Visibility.Visible;
                sldrAudioSlider.Value = sldrAudioSlider.SheenValue = 0;
                speedFactor = 1;
                medeleVideo.SpeedRatio = speedRatio = 1;
                // Clearing Source unloads the media file from the player.
                medeleVideo.Source = null;
                medeleVideo.Stop();
                timerPlay.Stop();
                timerRewVideo.Stop();
                medeleVideo.Visibility = Visibility.Hidden;
                uc_NotesStationary.Close();
                Storyboard objet_StoryBoardWindow = (Storyboard)this.FindResource("OnCloseWindowClick");
                objet_StoryBoardWindow.Begin((Grid)Template.FindName("grdControlContainer", this), true);
                // The host hears about the close while the close animation is running.
                if (EditNoteClosed != null)
                {
                    EditNoteClosed();
                }

                if (uc_ErrorControl != null)
                {
                    uc_ErrorControl.Visibility = System.Windows.Visibility.Hidden;
                }

                if (sldrVideoSlider != null)
                {
                    sldrVideoSlider.Visibility = Visibility.Visible;
                    sldrVideoSlider.Value = sldrVideoSlider.SheenValue = 0;
                }
                rbtnFwdVideo.IsChecked = false;
                rbtnFwdVideo.IsChecked = false;
                rbtnRwdVideo.IsChecked = false;
                ((CheckBox)Template.FindName("chkMute", this)).IsChecked = false;
                chkPlay.IsChecked = false;
                ((CheckBox)Template.FindName("chkMuteAudio", this)).IsChecked = false;
                PowerModeChanged = false;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
            ((CheckBox)Template.FindName("chkMute", this)).IsChecked = false;
            // These two resets run even when an exception skipped the ones above.
            chkPlay.IsChecked = false;
        }

        /// <summary>
        /// Method to build the note from various controls
        /// </summary>
        private void GetNoteObject()
        {
            try
            {
                // Copies the editor state into currentNote.Note. SaveNote runs this before
                // rendering, saving and CompareCurrentNote, all of which read the fields it fills.
                currentNote.Note.NoteBGColor = UserClass._NoteBackground;
                currentNote.Note.AuthorName = CommonDataFunctions.ModifyString(System.Environment.UserName);
                currentNote.Note.NoteUpdatedDate = System.DateTime.Now;
                currentNote.Note.NoteLastEditedByUser = CommonDataFunctions.familyID;
                currentNote.Note.NoteState = currentNote.NoteType;
                string strTextItem = string.Empty;
                if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
                {
                    strTextItem = ((TextBox)currentNote.Template.FindName("CtrNoteText", currentNote)).Text;
                }
                else
                {
                    strTextItem = ((TextBox)currentNote.Template.FindName("txtItem", currentNote)).Text;
                }
                currentNote.Note.NoteText = currentNote.NoteText = strTextItem;
                // The font name is the part after '#' in the font source; e.g.
                // ".../#Futura-Condensed-Normal" gives Futura-Condensed-Normal, which is stored as
                // Futura. Without a '#', IndexOf returns -1 and the whole source is kept.
                string FontName = currentNote.FontType.Source.Substring(currentNote.FontType.Source.IndexOf("#") + 1);
                currentNote.Note.NoteFont = FontName == "Futura-Condensed-Normal" ? "Futura" : FontName;
                currentNote.Note.StrokeCollections = currentNote.Strokes;
                currentNote.Note.ImageStrokes = currentNote.ImageStrokes;

                currentNote.Note.NoteTextColor = currentNote.NoteTextColor.ToString();
                // A scale of 0 or 0.28 is stored as 0.630, and any other value is kept.
                currentNote.Note.ScaleX = (currentNote.Note.ScaleX == 0 || currentNote.Note.ScaleX == 0.28) ? 0.630 : currentNote.Note.ScaleX;
                currentNote.Note.ScaleY = (currentNote.Note.ScaleY == 0 || currentNote.Note.ScaleY == 0.28) ? 0.630 : currentNote.Note.ScaleY;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to identify if the note has been updated
        /// </summary>
        /// <returns></returns>
        private bool CompareCurrentNote()
        {
            // Returns true when a text or photo note differs from the snapshot. Audio and video
            // notes, a missing snapshot or an exception all give false. It reads currentNote.Note,
            // so GetNoteObject must run first.
            try
            {
                if (_objIntialNoteObject != null)
                {
                    if (_objIntialNoteObject.NoteState == NoteObject.NoteType.Text || _objIntialNoteObject.NoteState == NoteObject.NoteType.Photo)
                    {
                        string strTextItem = string.Empty;
                        int i;
                        if (_objIntialNoteObject.NoteState == NoteObject.NoteType.Text)
                        {
                            // For text notes a changed background counts as a change.
                            if (_objIntialNoteObject.NoteBGColor != null)
                            {
                                if (_objIntialNoteObject.NoteBGColor != currentNote.Note.NoteBGColor)
                                {
                                    return true;
                                }
                            }
                            strTextItem = string.Empty;
                            strTextItem = ((TextBox)currentNote.Template.FindName("CtrNoteText", currentNote)).Text;
                            if (_objIntialNoteObject.NoteText != null)
                            {
                                if (strTextItem.CompareTo(_objIntialNoteObject.NoteText) != 0)
                                {
                                    return true;
                                }
                            }

                            // Font and colour count only when the note has text.
                            if (!string.IsNullOrEmpty(strTextItem))
                            {
                                if (_objIntialNoteObject.NoteFont != null)
                                {
                                    if (currentNote.Note.NoteFont.CompareTo(_objIntialNoteObject.NoteFont) != 0)
                                        return true;
                                }
                                if (_objIntialNoteObject.NoteTextColor != null)
                                {
                                    if (currentNote.Note.NoteTextColor.CompareTo(_objIntialNoteObject.NoteTextColor) != 0)
                                        return true;
                                }
                            }
                            // Strokes differ when their counts differ or when a stroke at the same
                            // index fails Equals. If either collection is null, strokes are not
                            // compared.
                            if (_objIntialNoteObject.StrokeCollections != null && currentNote.Note.StrokeCollections != null)
                            {
                                if (_objIntialNoteObject.StrokeCollections.Count != currentNote.Note.StrokeCollections.Count)
                                {
                                    return true;
                                }
                                for (i = 0; i < currentNote.Note.StrokeCollections.Count; i++)
                                {
                                    if (!currentNote.Note.StrokeCollections[i].Equals(_objIntialNoteObject.StrokeCollections[i]))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Photo notes compare the lower text, font, colour, ink strokes and
                            // image strokes, but not the background.
                            strTextItem = string.Empty;
                            strTextItem = ((TextBox)currentNote.Template.FindName("txtItem", currentNote)).Text;
                            if (_objIntialNoteObject.NoteText != null)
                            {
                                if (strTextItem.CompareTo(_objIntialNoteObject.NoteText) != 0)
                                {
                                    return true;
                                }
                            }

                            if (!string.IsNullOrEmpty(strTextItem))
                            {
                                if (_objIntialNoteObject.NoteFont != null)
                                {
                                    if (currentNote.Note.NoteFont.CompareTo(_objIntialNoteObject.NoteFont) != 0)
                                        return true;
                                }
                                if (_objIntialNoteObject.NoteTextColor != null)
                                {
                                    if (currentNote.Note.NoteTextColor.CompareTo(_objIntialNoteObject.NoteTextColor) != 0)
                                        return true;
                                }
                            }

                            if (_objIntialNoteObject.StrokeCollections != null && currentNote.Note.StrokeCollections != null)
                            {
                                if (_objIntialNoteObject.StrokeCollections.Count != currentNote.Note.StrokeCollections.Count)
                                {
                                    return true;
                                }
                                for (i = 0; i < currentNote.Note.StrokeCollections.Count; i++)
                                {
                                    if (!currentNote.Note.StrokeCollections[i].Equals(_objIntialNoteObject.StrokeCollections[i]))
                                        return true;
                                }
                            }

                            // Image strokes are compared by count and then index by index, like
                            // the ink strokes.
                            if (_objIntialNoteObject.ImageStrokes != null && currentNote.Note.ImageStrokes != null)
                            {
                                if (_objIntialNoteObject.ImageStrokes.Count != currentNote.Note.ImageStrokes.Count)
                                    return true;
                                for (i = 0; i < currentNote.Note.ImageStrokes.Count; i++)
                                {
                                    if (!currentNote.Note.ImageStrokes[i].Equals(_objIntialNoteObject.ImageStrokes[i]))
                                        return true;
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
            return false;
        }

        /// <summary>
        /// Method to Disable the inking(highlighters) in current note.
        /// </summary>
        private void DisableInking()
        {
            // Turning editing off stops both inking and erasing on the note.
            currentNote.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
        }

        /// <summary>
        /// Method to Delete the current note.
        /// </summary>
        private void DeleteNote()
        {
            try
            {
                // DeletedNote receives the three media paths and the ID. Only when it succeeds is
                // the mail status set to Delete and the corkboard told the note is trashed.
                DisableInking();
                Boolean successdelete = objNoteClass.DeletedNote(currentNote.Note.VideoFileName, currentNote.Note.ImageFileName, currentNote.Note.VoiceFileName, currentNote.Note.NoteID);
                if (successdelete)
                {
                    // Marks any later mail about this note as a deletion.
                    objNoteStatus = SendMail.ObjectStatus.Delete;
                    currentNote.Clear();
                    if (RefreshCorkboard != null)
                    {
                        ControlImage.ControlStructure objControlStruct = new ControlImage.ControlStructure();
                        objControlStruct.ControlImageSource = currentNote.NoteStrokeImage;
                        objControlStruct.ObjectInstance = currentNote.Note;
                        objControlStruct.ID = currentNote.Note.NoteID;
                        // Mark the note as trashed
                        objControlStruct.IsTrashed = currentNote.Note.IsTrashed = true;
                        objControlStruct.IsSmartLetExists = currentNote.Note.IsSmartLetExists;
                        RefreshCorkboard(objControlStruct, true);
                    }
                }
                // The attachment is removed and the editor closes whether or not the delete
                // succeeded.
                DeleteAttachment();

                Close();
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to Save the note file to my documents.
        /// </summary>
        private void SaveNoteFileInMyDocuments()
        {
            try
            {
                string strLocalPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                if (currentNote.NoteType == NoteObject.NoteType.Audio)
                {
                    string strDocFolderName = Path.GetFileName(strLocalPath).ToLower().Contains("my")
                                                ? strLocalPath.Replace(Path.GetFileName(strLocalPath), "My Music")
                                                : strLocalPath.Replace(Path.GetFileName(strLocalPath), "Music");
                    string fileName = Path.GetFileName(currentNote.Note.VoiceFileName);
                    // On a name clash the current file time is appended, so rec.wma becomes
                    // rec_<filetime>.wma; if that exists too, _123 is added after the file time.
                    string strPath = strDocFolderName + "\\" + fileName;
                    if (File.Exists(strPath))
                    {
                        string _fileName = Path.GetFileNameWithoutExtension(fileName);
                        string _extention = Path.GetExtension(fileName).TrimStart('.');
                        strPath = strDocFolderName + "\\" + _fileName + "_" + DateTime.Now.ToFileTime() + "." + _extention;
                        if (File.Exists(strPath))
                        {
                            strPath = strDocFolderName + "\\" + _fileName + "_" + DateTime.Now.ToFileTime() + "_123." + _extention;
                        }
                    }
                    if (!Directory.Exists(strDocFolderName))
                    {
                        Directory.CreateDirectory(strDocFolderName);
                    }
                    // The copy is taken by file name from the application's audio folder, not from
                    // the note's stored path.
                    System.IO.File.Copy(CommonDataFunctions.AudioPath + "\\" + fileName, strPath);
                }
                else if (currentNote.NoteType == NoteObject.NoteType.Video)
                {
                    string strDocFolderName = Path.GetFileName(strLocalPath).ToLower().Contains("my")
                                             ? strLocalPath.Replace(Path.GetFileName(strLocalPath), "My Videos")
                                             : strLocalPath.Replace(Path.GetFileName(strLocalPath), "Videos");
                    string fileName = Path.GetFileName(currentNote.Note.VideoFileName);
                    string strPath = strDocFolderName + "\\" + fileName;
                    if (File.Exists(strPath))
                    {
                        string _fileName = Path.GetFileNameWithoutExtension(fileName);
                        string _extention = Path.GetExtension(fileName).TrimStart('.');
                        strPath = strDocFolderName + "\\" + _fileName + "_" + DateTime.Now.ToFileTime() + "." + _extention;
                        if (File.Exists(strPath))
                        {
                            strPath = strDocFolderName + "\\" + _fileName + "_" + DateTime.Now.ToFileTime() + "_123." + _extention;
                        }
                    }
                    if (!Directory.Exists(strDocFolderName))
                    {
                        Directory.CreateDirectory(strDocFolderName);
                    }
                    System.IO.File.Copy(CommonDataFunctions.VideosPath + "\\" + fileName, strPath);
                }
                else if (currentNote.NoteType == NoteObject.NoteType.Photo)
                {
                    // Photos go to My Pictures or Pictures by the same rule and are re-encoded as
                    // JPEG, so the target always ends in .jpg whatever the source type.
                    string strDocFolderName = Path.GetFileName(strLocalPath).ToLower().Contains("my") ? strLocalPath.Replace(Path.GetFileName(strLocalPath), "My Pictures") : strLocalPath.Replace(Path.GetFileName(strLocalPath), "Pictures");

                    string fileName = Path.GetFileName(currentNote.Note.ImageFileName);
                    string _fnm = Path.GetFileNameWithoutExtension(currentNote.Note.ImageFileName);
                    string strPath = strDocFolderName + "\\" + _fnm + ".jpg";
                    if (File.Exists(strPath))
                    {
                        string _fileName = Path.GetFileNameWithoutExtension(fileName);
                        string _extention = Path.GetExtension(fileName);
                        _extention = "jpg";
                        strPath = strDocFolderName + "\\" + _fileName + "_" + DateTime.Now.ToFileTime() + "." + _extention;
                        if (File.Exists(strPath))
                        {
                            strPath = strDocFolderName + "\\" + _fileName + "_" + DateTime.Now.ToFileTime() + "_123." + _extention;
                        }
                    }

                    if (!Directory.Exists(strDocFolderName))
                    {
                        Directory.CreateDirectory(strDocFolderName);
                    }

                    // The image is read from the application's images folder by file name and
                    // written as one JPEG frame.
                    JpegBitmapEncoder objJpegBitmapEncoder = new JpegBitmapEncoder();
                    objJpegBitmapEncoder.Frames.Add(BitmapFrame.Create(new Uri(CommonDataFunctions.ImagesPath + "\\" + fileName)));

                    using (FileStream fs = System.IO.File.Create(strPath))
                    {
                        objJpegBitmapEncoder.Save(fs);
                    }
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to get attachement for email.
        /// </summary>
        private void SetMailAttachment()
        {
            try
            {
                // Renders the note at 0.68 scale with temporary margins, stores the rendered
                // file's path in strAttachmentPath, then restores scale 1, the Active state and
                // the usual margins. A failure is logged and leaves the path as it was.
                Thickness deafultMargin = currentNote.Margin;
                if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
                {
                    currentNote.Margin = new Thickness(-98, -41, 10, -15);
                }
                else
                {
                    currentNote.Margin = new Thickness(0, -40, -20, -15);
                }
                currentNote.TransformInk(0.0, 0.68, 0.68);
                currentNote.UpdateLayout();
                // The rendered file's path is kept until DeleteAttachment removes the file or
                // Sendmail or Close clears the path.
                strAttachmentPath = Common.GetBitMapForMailAttachment(currentNote);
                currentNote.InkNoteState = InkNote.NoteState.Active;
                currentNote.TransformInk(0.0, 1, 1);
                if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
                {
                    currentNote.Margin = new Thickness(32, 0, 0, 0);
                }
                else
                {
                    currentNote.Margin = new Thickness(0);
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void SetNoteImage()
        {
            try
            {
                // Follows the same pattern as SetMailAttachment at 0.444 scale with margins per
                // kind, rendering the corkboard image of the note.
                Thickness deafultMargin = currentNote.Margin;
                if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
                {
                    currentNote.Margin = new Thickness(-98, -40, -10, -10);
                }
                else if (currentNote.Note.NoteState == NoteObject.NoteType.Audio)
                {
                    currentNote.Margin = new Thickness(-2.5, -40, -20, -15);
                }
                else if (currentNote.Note.NoteState == NoteObject.NoteType.Video)
                {
                    currentNote.Margin = new Thickness(-2, -40, -20, -15);
                }
                else
                {
                    currentNote.Margin = new Thickness(0, -40, -20, -15);
                }
                currentNote.TransformInk(0.0, 0.444, 0.444);
                currentNote.UpdateLayout();
                // The stroke image becomes both the corkboard image and the note's stored
                // ImageFromStroke.
                currentNote.NoteStrokeImage = currentNote.Note.ImageFromStroke = currentNote.GetStrokeImage();
                currentNote.InkNoteState = InkNote.NoteState.Active;
                currentNote.TransformInk(0.0, 1, 1);
                if (currentNote.Note.NoteState == NoteObject.NoteType.Text)
                {
                    currentNote.Margin = new Thickness(32, 0, 0, 0);
                }
                else
                {
                    currentNote.Margin = new Thickness(0);
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Method to Save the current note.
        /// </summary>
        public void SaveNote()
        {
            // Saves the note and ends the session, either directly or through a confirmation
            // prompt.
            Common.IsNoteInEditMode = false;
            DisableInking();
            objNoteStatus = BelreRio.Classes.SendMail.ObjectStatus.Update;

            if (currentNote.Note.NoteID == 0)
            {
                // A new note gets mail status Add, a fresh ID and a name built from it, so ID 42
                // is named Note42.
                objNoteStatus = BelreRio.Classes.SendMail.ObjectStatus.Add;
                currentNote.Note.NoteID = objNoteClass.GetNewNoteID();
                currentNote.Note.NoteName = "Note" + currentNote.Note.NoteID;
                currentNote.CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
                tblWriteNote.Visibility = Visibility.Collapsed;
                tblEnterTitle.Visibility = Visibility.Collapsed;
                Common.IsNoteSaved = true;
            }
            currentNote.NoteCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(currentNote.Note);
            TextBox txtBoxText = currentNote.Note.NoteState == NoteObject.NoteType.Text ? (TextBox)currentNote.Template.FindName("CtrNoteText", currentNote) : (TextBox)currentNote.Template.FindName("txtItem", currentNote);
            // The text is scrolled to the top so the rendered image shows the start of the text.
            if (txtBoxText != null)
            {
                if (txtBoxText.LineCount > 0)
                {
                    txtBoxText.ScrollToLine(0);
                    txtBoxText.CaretIndex = 0;
                    currentNote.UpdateLayout();
                }
            }
            // Order matters: the NoteObject is filled in before its image is rendered and before
            // NoteClass saves it.
            GetNoteObject();//to prepare the object before saving
            SetNoteImage();//to set the Image source for the control on note. this will set image on to image controls.
            // A note removed from the smart center loses its smart-center link before it is saved.
            if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter == true)
            {
                currentNote.Note.IsSmartLetExists = false;
            }
            objNoteClass.CurrentNote = currentNote.Note;
            Boolean success = objNoteClass.SaveNote();
            // When the save fails, none of the block below runs: only the smart-center flags are
            // reset and the editor stays open.
            if (success == true)
            {
                // The pen size is written with en-US formatting so it always uses a dot, e.g. 2.5
                // rather than 2,5.
                objUserClass.SaveUserNoteColorSettings(CommonDataFunctions.familyID, UserClass._PenColor, Convert.ToString(UserClass._PenSize, new CultureInfo("en-US")), UserClass._NoteBackground, UserClass._FontFamily);
                if (currentNote.NoteType != NoteObject.NoteType.Text)
                {
                    if (uc_PenSettings.IfSaveInMyDoc() == true)
                        SaveNoteFileInMyDocuments();
                }
                currentNote.Clear();
                #region
                if (RefreshCorkboard != null)
                {
                    ControlImage.ControlStructure objControlStruct = new ControlImage.ControlStructure();
                    objControlStruct.ControlImageSource = currentNote.NoteStrokeImage;
                    objControlStruct.ObjectInstance = currentNote.Note;
                    objControlStruct.ID = currentNote.Note.NoteID;
                    objControlStruct.CreatedDurationText = currentNote.NoteCreatedDurationText;
                    objControlStruct.IsTrashed = false;
                    if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter == true)
                    {
                        objControlStruct.IsSmartLetExists = false;
                    }
                    else
                    {
                        objControlStruct.IsSmartLetExists = currentNote.Note.IsSmartLetExists;
                    }
                    // A new smart-center file is requested first when the global flag asks for
                    // one. The flag and the note's SmartLetNoteID are then cleared before the
                    // corkboard refresh.
                    if (BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded == true)
                    {
                        if (CreateNewSmartLet != null)
                        {
                            CreateNewSmartLet(objControlStruct);
                        }
                    }
                    objNoteClass.CurrentNote.SmartLetNoteID = 0;
                    BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded = false;
                    RefreshCorkboard(objControlStruct, true);
                    BelreRio.CommonControls.Common.IsRemovedFromSmartCenter = false;
                }
                #endregion

                #region
                // The stored recipients are split into selected and unselected and joined with
                // ';'. For example, a (selected) with b and c (unselected) gives "a" and "b;c".
                List<EmailObject> lstEmail = new List<EmailObject>();
                lstEmail = objNoteClass.GetEmailAddresses(currentNote.Note.NoteID);
                string selectedListItems = string.Empty;
                string unselectedListItems = string.Empty;
                if (lstEmail != null)
                {
                    if (lstEmail.Count > 0)
                    {
                        for (int i = 0; i < lstEmail.Count; i++)
                        {
                            if (lstEmail[i].IsSelected)
                            {
                                selectedListItems += lstEmail[i].Content + ";";
                            }
                            else
                            {
                                unselectedListItems += lstEmail[i].Content + ";";
                            }
                        }
                        if (selectedListItems.Length > 0)
                        {
                            selectedListItems = selectedListItems.Substring(0, selectedListItems.Length - 1);
                        }
                        if (unselectedListItems.Length > 0)
                        {
                            unselectedListItems = unselectedListItems.Substring(0, unselectedListItems.Length - 1);
                        }
                    }
                }
                string mailToList = string.Empty;
                string mailToListWithAttchement = string.Empty;
                // The pen settings supply the current recipients, one list with the attachment and
                // one without. The recipients are saved before any mail goes out.
                List<EmailObject> _objlstEmail = uc_PenSettings.GetSelectedEmailAddress(out mailToList, out mailToListWithAttchement);
                strMailToWithAttachment = mailToListWithAttchement;
                strMailToWithoutAttachment = mailToList;
                if (_objlstEmail != null)
                {
                    objNoteClass.SaveEmailaddress(_objlstEmail, currentNote.Note.NoteID);
                }
                #endregion
                // With any recipient, the old attachment is dropped first. A new note is mailed at
                // once; a saved note asks for confirmation only if its content or recipient lists
                // changed, and otherwise just closes. With no recipients the editor simply closes.
                if (strMailToWithAttachment.Trim() != string.Empty || strMailToWithoutAttachment.Trim() != string.Empty)
                {
                    DeleteAttachment();
                    if (objNoteStatus != SendMail.ObjectStatus.Add)
                    {
                        // Stored selected recipients are compared with the with-attachment list
                        // and stored unselected ones with the without-attachment list.
                        if (CompareCurrentNote() || (selectedListItems != strMailToWithAttachment) || (unselectedListItems != strMailToWithoutAttachment))
                        {
                            if (!string.IsNullOrEmpty(strMailToWithAttachment))
                            {
                                SetMailAttachment();
                            }
                            uc_ErrorControl.Open(FindResource("ERR_Note_Updated").ToString(), FindResource("ERR_Note_Confirmation").ToString(), this, false, true, true);
                            uc_ErrorControl.Visibility = System.Windows.Visibility.Visible;
                            // Returns before the smart-center flags at the end are reset; the Yes
                            // or No handler finishes the save.
                            return;
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else if (objNoteStatus == SendMail.ObjectStatus.Add)
                    {
                        // A new note is mailed at once, with a fresh attachment rendered only if
                        // someone is to receive it.
                        if (!string.IsNullOrEmpty(strMailToWithAttachment))
                        {
                            SetMailAttachment();
                        }
                        Sendmail();
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    // With no recipients the attachment from Open is removed before closing.
                    DeleteAttachment();
                    Close();
                }
            }
            // Reached after every branch except the confirmation prompt.
            BelreRio.CommonControls.Common.IsNewNoteOpenedFromSmartCenter = false;
            BelreRio.CommonControls.Common.NewSmartLetNoteID = 0;
        }

        /// <summary>
        /// Handles recipients like the end of SaveNote, but for lists passed in by the caller. When
        /// a saved note has changed, it mails straight away (or raises onPenSetttingEmailClicked)
        /// instead of asking. The currentNote parameter supplies only the ID; CompareCurrentNote
        /// and the attachment use the editor's own note and objNoteStatus.
        /// </summary>
        public void SaveEmails(NoteObject currentNote, List<EmailObject> lstEmail, string mailToList, string MailToWithAttchmentList)
        {
            List<EmailObject> _lstEmail = new List<EmailObject>();
            _lstEmail = objNoteClass.GetEmailAddresses(currentNote.NoteID);
            string selectedListItems = string.Empty;
            string unselectedListItems = string.Empty;
            if (_lstEmail != null)
            {
                if (_lstEmail.Count > 0)
                {
                    for (int i = 0; i < _lstEmail.Count; i++)
                    {
                        if (_lstEmail[i].IsSelected)
                        {
                            selectedListItems += _lstEmail[i].Content + ";";
                        }
                        else
                        {
                            unselectedListItems += _lstEmail[i].Content + ";";
                        }
                    }
                    if (selectedListItems.Length > 0)
                    {
                        selectedListItems = selectedListItems.Substring(0, selectedListItems.Length - 1);
                    }
                    if (unselectedListItems.Length > 0)
                    {
                        unselectedListItems = unselectedListItems.Substring(0, unselectedListItems.Length - 1);
                    }
                }
            }
            // The caller's lists replace the pending recipient lists that Sendmail reads.
            strMailToWithAttachment = MailToWithAttchmentList;
            strMailToWithoutAttachment = mailToList;
            if (lstEmail != null)
            {
                objNoteClass.SaveEmailaddress(lstEmail, currentNote.NoteID);
            }
            if (strMailToWithAttachment.Trim() != string.Empty || strMailToWithoutAttachment.Trim() != string.Empty)
            {
                DeleteAttachment();
                if (objNoteStatus != SendMail.ObjectStatus.Add)
                {
                    // Change detection is the same as in SaveNote: content edits or a difference
                    // between the stored and current recipient lists.
                    if (CompareCurrentNote() || (selectedListItems != strMailToWithAttachment) || (unselectedListItems != strMailToWithoutAttachment))
                    {
                        if (!string.IsNullOrEmpty(strMailToWithAttachment))
                        {
                            SetMailAttachment();
                        }
                        // Mail goes out directly when mail settings exist; otherwise the host is
                        // asked to set them up.
                        if (Common.IsSettingSetForNotes)
                        {
                            Sendmail();
                        }
                        else
                        {
                            if (onPenSetttingEmailClicked != null)
                            {
                                onPenSetttingEmailClicked(true);
                            }
                        }
                        return;
                    }
                    else
                    {
                        Close();
                    }
                }
                else if (objNoteStatus == SendMail.ObjectStatus.Add)
                {
                    if (!string.IsNullOrEmpty(strMailToWithAttachment))
                    {
                        SetMailAttachment();
                    }
                    Sendmail();
                }
                else
                {
                    Close();
                }
            }
            else
            {
                DeleteAttachment();
                Close();
            }
        }
        /// <summary>
        /// Method to send the Email
        /// </summary>
        public void Sendmail()
        {
            try
            {
                // The recipient lists switch from ';' to ',' separators, so "a@x;b@y" becomes
                // "a@x,b@y".
                strMailToWithAttachment = strMailToWithAttachment.Replace(";", ",");
                strMailToWithoutAttachment = strMailToWithoutAttachment.Replace(";", ",");
                if (!string.IsNullOrEmpty(strMailToWithAttachment))
                {
                    // Recipients on the with-attachment list get the rendered image file, and the
                    // others get the same message without it.
                    objSendMailClass.SendEmail(strMailToWithAttachment, currentNote.Note, objNoteStatus, SendMail.ObjectType.Note, strAttachmentPath);
                }
                if (!string.IsNullOrEmpty(strMailToWithoutAttachment))
                {
                    objSendMailClass.SendEmail(strMailToWithoutAttachment, currentNote.Note, objNoteStatus, SendMail.ObjectType.Note, string.Empty);
                }
                strAttachmentPath = string.Empty;
                Close();
            }
            catch (Exception ex)
            {
                // A sending failure is logged and the editor stays open.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// The email button in the pen settings tells the host with false; the save-time paths pass
        /// true.
        /// </summary>
        private void uc_PenSettings_onEmailControlClicked()
        {
            if (onPenSetttingEmailClicked != null)
            {
                onPenSetttingEmailClicked(false);
            }
        }

        /// <summary>
        /// Method to open the email control on notes
        /// </summary>
        /// <param name="Visible"></param>
        /// <param name="boolShowEmailControl"></param>
        public void OpenNoteControl(Visibility Visible, bool boolShowEmailControl)
        {
            // Shows or hides the editor. The email control is shown only when the editor is made
            // visible with boolShowEmailControl set.
            try
            {
                this.Visibility = Visible;
                if (Visible == Visibility.Visible)
                {
                    if (boolShowEmailControl)
                    {
                        uc_PenSettings.SetEmailControlVisible(Visibility.Visible);
                    }
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Removes the rendered attachment file if a path is set and the file still exists. The
        /// path itself is kept.
        /// </summary>
        public void DeleteAttachment()
        {
            if (strAttachmentPath != string.Empty)
            {
                if (File.Exists(strAttachmentPath))
                    File.Delete(strAttachmentPath);
            }
        }

        /// <summary>
        /// Video volume uses the same cached label lookup and percent display as the audio volume
        /// slider.
        /// </summary>
        void sldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (lblVolumeText == null)
            {
                if (sldrVolume != null)
                {
                    Thumb thumb = (Thumb)sldrVolume.Template.FindName("thumbVolume", sldrVolume);
                    lblVolumeText = (Label)thumb.Template.FindName("PixelIndicatorText", thumb);
                    lblVolumeShadowText = (Label)thumb.Template.FindName("PixelIndicatorShadowText", thumb);
                }
            }
            if (lblVolumeText != null)
            {
                lblVolumeText.Content = lblVolumeShadowText.Content = Convert.ToInt32(e.NewValue * 100).ToString() + "%";
            }
            medeleVideo.Volume = Convert.ToDouble(e.NewValue);
        }
        /// <summary>
        /// Thumb of the video position slider, found and hooked on the first value change.
        /// </summary>
        Thumb thumb = null;
        private void sldrVideoSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (thumb == null)
            {
                thumb = ((Track)sldrVideoSlider.Template.FindName("PART_Track", sldrVideoSlider)).Thumb;
                if (thumb != null)
                {
                    thumb.DragStarted += new DragStartedEventHandler(thumb_DragStarted);
                    thumb.DragCompleted += new DragCompletedEventHandler(thumb_DragCompleted);
                }
            }

            // The label shows the hh:mm:ss part of the tick value, as on the audio slider.
            TimeSpan sliderVal = new TimeSpan((long)sldrVideoSlider.Value);
            if (thumb != null)
            {
                Label lblValue = (Label)thumb.Template.FindName("PixelIndicatorText", thumb);
                Label lblShadowValue = (Label)thumb.Template.FindName("PixelIndicatorShadowText", thumb);
                lblValue.Content = sliderVal.ToString().Substring(0, 8);
                lblShadowValue.Content = sliderVal.ToString().Substring(0, 8);
            }
        }

        /// <summary>
        /// After a drag while playing, the video seeks to the slider. A positive speed resumes
        /// normal playback and polling; a negative one restarts the rewind timer.
        /// </summary>
        void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (chkPlay.IsChecked.Value == true)
            {
                sldrVideoSlider.Value += e.HorizontalChange;
                medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);
                if (speedFactor > 0)
                {
                    medeleVideo.Play();
                    timerPlay.Start();
                }
                else
                {
                    timerRewVideo.Start();
                }
            }
        }

        /// <summary>
        /// Both timers stop during the drag, so neither moves the slider under the thumb.
        /// </summary>
        void thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (chkPlay.IsChecked.Value == true)
            {
                medeleVideo.Pause();
                timerPlay.Stop();
                timerRewVideo.Stop();
            }
        }

        /// <summary>
        /// Play always returns to normal speed and cancels any rewind. It plays from the slider
        /// position at the video volume.
        /// </summary>
        void chkPlay_Click(object sender, RoutedEventArgs e)
        {
            speedFactor = 1;
            if (chkPlay.IsChecked.Value == true)
            {
                medeleVideo.Visibility = Visibility.Visible;
                medeleVideo.Volume = sldrVolume.Value;
                medeleVideo.SpeedRatio = speedRatio = 1;
                medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);
                medeleVideo.Play();
                timerPlay.Start();
                timerRewVideo.Stop();

            }
            else
            {
                medeleVideo.Pause();
                timerPlay.Stop();
                timerRewVideo.Stop();
            }
        }
        /// <summary>
        /// Each click steps the speed 1→2→4→8→1, and any other value (a rewind speed) goes to 1.
        /// The video plays muted at speedRatio × speedFactor from the slider position, moved on by
        /// speedFactor ticks.
        /// </summary>
        void rbtnFwdVideo_Click(object sender, RoutedEventArgs e)
        {
            chkPlay.IsChecked = true;
            timerRewVideo.Stop();
            medeleVideo.Pause();
            timerPlay.Stop();
            if (speedFactor == 1)
            {
                speedFactor = 2;
            }
            else if (speedFactor == 2)
            {
                speedFactor = 4;
            }
            else if (speedFactor == 4)
            {
                speedFactor = 8;
            }
            else
            {
                speedFactor = 1;
            }
            medeleVideo.Visibility = Visibility.Visible;
            medeleVideo.Volume = 0;
            // The slider is in ticks, so this nudge is at most 8 ticks (0.8 µs).
            sldrVideoSlider.Value += speedFactor;
            medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);
            medeleVideo.SpeedRatio = speedRatio * speedFactor;
            medeleVideo.Play();
            timerPlay.Start();
        }
        /// <summary>
        /// While already rewinding, each click doubles the speed (-1→-2→-4→-8) and -8 wraps to -1;
        /// the running rewind timer uses the new value on its next tick. From forward play or a
        /// stop, it starts rewinding at -1 from the slider position.
        /// </summary>
        void rbtnRwdVideo_Click(object sender, RoutedEventArgs e)
        {
            if (speedFactor < 1)
            {
                if (speedFactor > -8)
                {
                    speedFactor = speedFactor * 2;
                }
                else
                {
                    speedFactor = -1;
                }
            }
            else
            {
                speedFactor = -1;
                medeleVideo.Visibility = Visibility.Visible;
                medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);
                RewindVideo();
            }
        }

        /// <summary>
        /// Method to update the sheen effect
        /// </summary>
        private void UpdateSheenEffect()
        {
            // The sheen is the slider's rendered width scaled by value over maximum. A width of
            // 400 with a maximum of 600,000,000 ticks (60 s) and a value of 150,000,000 (15 s)
            // gives 100.
            if (currentNote.Note.NoteState == NoteObject.NoteType.Video)
            {
                sldrVideoSlider.SheenValue = sldrVideoSlider.RenderSize.Width / sldrVideoSlider.Maximum * sldrVideoSlider.Value;
            }
            else
            {
                sldrAudioSlider.SheenValue = sldrAudioSlider.RenderSize.Width / sldrAudioSlider.Maximum * sldrAudioSlider.Value;
            }
        }

        /// <summary>
        /// Method to open the Current Note.
        /// </summary>
        /// <param name="Note"></param>
        public void OpenNote(InkNote Note)
        {
            // Works like Open, but starts from an InkNote already on the corkboard. Its NoteObject
            // becomes the editor's note, its background name comes from the image URI, its drawing
            // attributes are reused, and the canvas strokes are pushed back to their bindings.
            try
            {
                Common.SetFocus(false);
                BelreRio.CommonControls.Common.IsRemovedFromSmartCenter = false;
                Common.IsNoteInEditMode = true;
                Common.IsInEditMode = true;
                // Snapshot for CompareCurrentNote, taken before anything is changed.
                _objIntialNoteObject = Note.Note.Clone() as NoteObject;
                this.Visibility = Visibility.Visible;
                this.Focus();
                currentNote = (InkNote)Template.FindName("ctlInkNote", this);
                currentNote.SetBinding();
                if (tblWriteNote != null)
                {
                    if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ru")
                    {
                        tblWriteNote.FontFamily = ((FontFamily)this.FindResource("NoirDecoLightFontFamily"));
                    }
                    else
                    {
                        tblWriteNote.FontFamily = ((FontFamily)this.FindResource("Segoe Script"));
                    }
                }
                Storyboard objet_StoryBoardWindow = (Storyboard)this.FindResource("OnOpenWindowClick");
                objet_StoryBoardWindow.Begin((Grid)Template.FindName("grdControlContainer", this), true);
                InkNoteState = Note.Note.NoteState;
                currentNote.TransformInk(0.0, 1, 1);
                if (Note.Note.NoteState == NoteObject.NoteType.Text)
                {
                    currentNote.Margin = new Thickness(32, 0, 0, 0);
                }
                else
                {
                    currentNote.Margin = new Thickness(0);
                }
                currentNote.UpdateLayout();
                SetMediaControls();
                Boolean showEmailControl = Note.Note.NoteState == NoteObject.NoteType.Text ? false : true;
                uc_PenSettings.LoadSettings(EmailControl.EmailForObject.Note, Note.Note.NoteID, Note.Note.NoteFont, showEmailControl, Note.Note.NoteTextColor);
                uc_PenSettings.ShowEmail = true;
                uc_PenSettings.DisableDone = false;
                uc_PenSettings.DisablePrint = false;
                uc_PenSettings.SaveFileText = string.Empty;
                if (Note.BGImage != null)
                {
                    // The stationary name is the text after the last '/' of the image's string
                    // form, e.g. ".../bg/Paper2.png" gives Paper2.png.
                    UserClass._NoteBackground = Note.BGImage.ToString().Substring(Note.BGImage.ToString().LastIndexOf("/") + 1);
                    uc_NotesStationary.LoadSettings();
                }
                uc_NotesStationary.Open();

                Point ptPoint = this.PointToScreen(new Point(600, 550));
                System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));

                if (Note.Note.NoteState == NoteObject.NoteType.Video)
                {
                    ptPoint = this.PointToScreen(new Point(600, 570));
                    System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));
                    uc_PenSettings.ShowEmail = false;
                    uc_PenSettings.DisablePrint = true;
                    uc_PenSettings.SaveFileText = FindResource("Note_uc_PenSettings_SaveVideo").ToString();
                    if (Note.Note.VideoFileName.Trim() != string.Empty)
                    {
                        medeleVideo.Source = new Uri(Note.Note.VideoFileName);
                        medeleVideo.Volume = sldrVolume.Value;
                        TimeSpan counter = Note.Note.VideoDuration;
                        sldrVideoSlider.Maximum = Convert.ToDouble(counter.Ticks);
                        lblVideoTime.Content = counter.ToString().Substring(0, 8);
                    }
                }
                if (Note.Note.NoteState == NoteObject.NoteType.Audio)
                {
                    ptPoint = this.PointToScreen(new Point(600, 550));
                    System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));
                    uc_PenSettings.ShowEmail = false;
                    uc_PenSettings.DisablePrint = true;
                    uc_PenSettings.SaveFileText = FindResource("Note_uc_PenSettings_SaveMusic").ToString();
                    if (Note.Note.VoiceFileName.Trim() != string.Empty)
                    {
                        medeleVideo.Source = new Uri(Note.Note.VoiceFileName);
                        medeleVideo.Volume = sldrVolumeAudio.Value;
                        TimeSpan counter = Note.Note.AudioDuration;
                        currentNote.AudioTimeHeading = FindResource("Note_Audio_Duration").ToString();
                        currentNote.AudioTimeText = counter.ToString().Substring(0, 8);
                        sldrAudioSlider.Maximum = Convert.ToDouble(counter.Ticks);
                        lblAudioTime.Content = counter.ToString().Substring(0, 8);
                    }
                }
                if (Note.Note.NoteState == NoteObject.NoteType.Photo)
                {
                    ptPoint = this.PointToScreen(new Point(600, 570));
                    System.Windows.Forms.Cursor.Position = new SD.Point(Convert.ToInt32(ptPoint.X), Convert.ToInt32(ptPoint.Y));
                    uc_PenSettings.SaveFileText = FindResource("Note_uc_PenSettings_SavePictures").ToString();
                }

                currentNote.InkNoteState = InkNote.NoteState.Active;
                SetScreenHeading(Note.Note);

                // A new note gets the same defaults as in Open, except that the user name is
                // stored without ModifyString.
                if (Note.Note.NoteID == 0)
                {
                    Note.Note.AuthorName = System.Environment.UserName;
                    Note.Note.NoteCreatedByUser = CommonDataFunctions.familyID;
                    Note.Note.NoteBGColor = Note.Note.NoteState == NoteObject.NoteType.Text ? UserClass._NoteBackground : Note.Note.NoteBGColor;
                    Note.Note.NoteFont = UserClass._FontFamily;
                    Note.Note.NoteTextColor = UserClass._PenColor;
                    Note.Note.NoteCreatedDate = System.DateTime.Now;
                    double PosX = 0;
                    double PosY = 0;
                    CommonDataFunctions.GetRandomPosition(out PosX, out PosY);
                    Note.Note.PositionX = PosX;
                    Note.Note.PositionY = PosY;
                    if (BelreRio.CommonControls.Common.IsNewNoteOpenedFromSmartCenter)
                    {
                        Note.Note.IsSmartLetExists = true;
                    }
                    Note.Note.SmartLetNoteID = BelreRio.CommonControls.Common.NewSmartLetNoteID;
                }
                currentNote.Note = Note.Note;
                currentNote.Note.NoteBGColor = Note.Note.NoteBGColor;
                currentNote.Note.SmartLetNoteID = Note.Note.SmartLetNoteID;
                currentNote.Note.IsSmartLetExists = Note.Note.IsSmartLetExists;
                StrokeCollection objStrokeCollection = new StrokeCollection();
                if (Note.Note.StrokeCollections != null)
                {
                    objStrokeCollection.Add(Note.Note.StrokeCollections);
                }
                currentNote.Strokes = objStrokeCollection;
                objStrokeCollection = new StrokeCollection();
                if (Note.Note.ImageStrokes != null)
                {
                    objStrokeCollection.Add(Note.Note.ImageStrokes);
                }
                currentNote.ImageStrokes = objStrokeCollection;
                // Audio notes with no image strokes use the main stroke collection, here without
                // the IsRemoveImageStroke check that Open makes.
                if (currentNote.Note.NoteState == NoteObject.NoteType.Audio)
                {
                    if (currentNote.ImageStrokes.Count == 0)
                    {
                        currentNote.ImageStrokes = currentNote.Strokes;
                    }
                }
                if (currentNote.Note.ImageFileName != null)
                {
                    if (currentNote.Note.ImageFileName.Trim() != string.Empty)
                    {
                        currentNote.NoteImage = CommonDataFunctions.GetNoteImageSource(currentNote.Note.ImageFileName);
                    }
                }
                if (Note.Note.NoteState == NoteObject.NoteType.Video && string.IsNullOrEmpty(currentNote.Note.ImageFileName))
                {
                    currentNote.NoteImage = CommonDataFunctions.GetNoteImageSource(new Uri("pack://application:,,,/Images/Dummy_Image.png"));
                }
                currentNote.Note.PositionX = Note.Note.PositionX;
                currentNote.Note.PositionY = Note.Note.PositionY;

                currentNote.BGImage = CommonDataFunctions.GetImageSource(currentNote.Note.NoteBGColor);
                // strtext is primed from the source note's text so SetTextPerFont writes it into
                // the text box.
                strtext = currentNote.NoteText = Note.NoteText;
                SetTextPerFont();
                // The kind is written back to the source InkNote as well.
                currentNote.NoteType = Note.NoteType = Note.Note.NoteState;
                // The source note's drawing attributes object is reused and then recoloured with
                // the current pen colour.
                currentNote.DefaultDrawingAttributes = Note.DefaultDrawingAttributes;
                currentNote.DefaultDrawingAttributes.Color = (Color)ColorConverter.ConvertFromString(UserClass._PenColor);
                currentNote.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                currentNote.FontType = Common.GetFontResource(Note.Note.NoteFont);
                currentNote.IsStrokeImageDisplayed = false;
                currentNote.IsKeyBoard = false;
                // Pushes the freshly set strokes to the binding sources of both canvases.
                BindStrokes();
                if (Note.Note.NoteState == NoteObject.NoteType.Text)
                {
                    tblEnterTitle.Visibility = Visibility.Hidden;
                    tblWriteNote.Visibility = Note.Note.NoteID == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    tblWriteNote.Visibility = Visibility.Hidden;
                    tblEnterTitle.Visibility = Note.Note.NoteID == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                // Saved notes get their mail attachment rendered now.
                if (Note.Note.NoteID > 0)
                {
                    SetMailAttachment();
                }
            }
            catch (Exception ex)
            {
                // Errors here go only to Common.HandleError.
                Common.HandleError(ex, this);
            }
        }

        private void BindStrokes()
        {
            // Pushes the strokes on the main and image canvases back to their binding sources with
            // UpdateSource. A canvas without a Strokes binding gives a null expression, and the
            // exception that follows is logged.
            try
            {
                InkCanvas inkCanvas = (InkCanvas)currentNote.Template.FindName("inkCanvas", currentNote);
                BindingExpression objNoteBindingExpression = inkCanvas.GetBindingExpression(InkCanvas.StrokesProperty);
                objNoteBindingExpression.UpdateSource();

                InkCanvas imageInkCanvas = (InkCanvas)currentNote.Template.FindName("imageInkCanvas", currentNote);
                BindingExpression objNoteStrokesBindingExpression = imageInkCanvas.GetBindingExpression(InkCanvas.StrokesProperty);
                objNoteStrokesBindingExpression.UpdateSource();
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
