/*
 * Runs a webcam photo and video note screen. It lists capture devices, previews them, takes
 * snapshots or timed recordings (optionally after a countdown), and reviews takes with play,
 * fast-forward, rewind and volume controls; it can also import a video or photo through the file
 * browser. Template parts are looked up on Loaded, their handlers attached by SetHandles and
 * detached on Unloaded. Open must run before any capture, because the note ID it reserves names
 * every temp and saved file. Done copies media to final names and raises OpenEditNote; Cancel
 * stops capture and deletes recorded temps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Media;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Media.Animation;
using System.IO;
using System.Runtime.InteropServices;

using BelreRio.Objects;
using BelreRio.Classes;
using BelreRio.CommonControls;
using BelreRio.DAL.Common;

using DirectShowLib;
using DexterLib;

namespace BelreRio.Controls
{
    /// <summary>
    /// Interaction logic for VideoNote.xaml
    /// </summary>
    public partial class VideoNote : UserControl
    {
        #region "Delegates Declaration"

        /// <summary>
        /// Raised by SaveNote with the finished NoteObject, after Close has already hidden this
        /// screen and raised VideoClosed, so a subscriber can open the new note for editing.
        /// </summary>
        public delegate void openEdit(NoteObject VideoNote);
        public event openEdit OpenEditNote;

        /// <summary>
        /// Private event wired to VideoNote_SetSlider in SetHandles; timer callbacks pass it to
        /// Dispatcher.Invoke so the slider is only ever written on the UI thread.
        /// </summary>
        private delegate void setslider();
        private event setslider SetSlider;

        /// <summary>
        /// When raised, VideoNote_EndRecording runs StopNote, ending the take just like the Stop
        /// button; it is attached and detached together with the other handlers in SetHandles.
        /// </summary>
        private delegate void endRecording();
        private event endRecording EndRecording;

        /// <summary>
        /// Raised by Close and by StartCloseAnimationAfterCancel right after the close storyboard
        /// begins, so subscribers hear about both the save path and the cancel path.
        /// </summary>
        public delegate void videoClosed();
        public event videoClosed VideoClosed;
        #endregion

        #region "Properties"
        //Time Span of Video
        TimeSpan tsVideoTime;
        /// <summary>
        /// Shared restore-data instance for the Videos filter; OpenFileBrowser hands it a public
        /// Videos or Pictures path to check when no previously browsed folder can be used.
        /// </summary>
        RestoreData objRestoreData = RestoreData.GetInstance(RestoreData.fileFilter.Videos);

        /// <summary>
        /// Note ID reserved by Open through GetNewNoteID; every temp and final file name is built
        /// from it, for example Image_42.bmp, Video_42_3.wmv and Video_42.wmv for ID 42.
        /// </summary>
        int intNewNoteID = 0;
        NoteClass objNoteClass;
        /// <summary>
        /// Counter appended to temp video names and post-incremented on each recording or video
        /// import, so successive takes get distinct files, e.g. Video_42_1.wmv then Video_42_2.wmv.
        /// Being static, it keeps counting across every instance of this control for the life of
        /// the process.
        /// </summary>
        static int tempFileExt = 1;
        /// <summary>
        /// Static slot for the final video path: SaveNote resets it to empty, and the static
        /// DeleteFile writes each path it tries here and returns the last one.
        /// </summary>
        static string videoFileName = string.Empty;
        /// <summary>
        /// Playback direction and multiplier. Forward presses cycle 1, 2, 4, 8 and use it as a
        /// speed ratio; rewind uses -1, -2, -4, -8, and each rewind timer tick moves the position
        /// by 20 ms times this value.
        /// </summary>
        int speedFactor = 1;
        double speedRatio = 1;
        Grid grdVideoPlaybackControls;
        Grid grdProgressBar;
        Button btnCancel;
        Button btnDone;
        Button btnRecord;
        Button btnSnap;
        Button btnStop;
        Button btnRetake;
        Button btnRecordAgain;
        /// <summary>
        /// Thumb of the playback slider, looked up on the first ValueChanged and then kept, so its
        /// drag start and end events can pause and resume playback.
        /// </summary>
        Thumb thumb = null;
        /// <summary>
        /// Tells sbCountDown_Completed what the countdown was for: true ends in StartRecording,
        /// false in ClickPhoto. RecordVideo sets it to true, CaptureSnap to false.
        /// </summary>
        bool IsVideoCaptured = false;
        bool boolIsPlaying = false;
        NoteObject.NoteType _noteType;
        /// <summary>
        /// Guards DeleteVideoFiles, which removes the capture object's video and bitmap files only
        /// while this is true. RecordVideo and a video import set it; Open clears it.
        /// </summary>
        bool HasRecordedVideo = false;
        /// <summary>
        /// When false, the next combo SelectionChanged is ignored and the flag flips back to true.
        /// Code sets it to false before assigning cmbWebcam.SelectedValue itself, so that
        /// programmatic choice neither restarts the camera nor opens the file browser.
        /// </summary>
        bool toSetWebcam = true;
        /// <summary>
        /// Handle of the host window's HwndSource, given to the capture object as
        /// PreviewControlhandle in Open so the native preview window belongs to this window.
        /// </summary>
        IntPtr handle;
        HPCapture vidcap;
        RichTextBox rtbHelpText;
        ComboBox cmbWebcam;
        Canvas cnvPreview;
        Image imgSnap;
        StackPanel spnlMediaButtons;
        System.Windows.Controls.MediaElement medeleVideo;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, here at its default 100 ms
        /// interval, which is why timerPlay_Elapsed goes through the dispatcher before touching the
        /// slider.
        /// </summary>
        System.Timers.Timer timerPlay = new System.Timers.Timer();
        DateTime dtStartVideo;
        CustomSlider sldrVideoSlider;
        Slider sldrVolume;
        CheckBox chk3Sec;
        ProgressBar progRecordVideo;
        Label lblVideoTime;
        Label lblVideoStartTime;
        BeginStoryboard bsVideoProgress;
        Storyboard sbProgress;
        CheckBox chkPlay;
        RadioButton rbtnRewind;
        RadioButton rbtnFwd;
        Label lblVolumeText;
        Label lblVolumeShadowText;
        /// <summary>
        /// Set when the open storyboard starts and cleared in sb_Completed; while it is true,
        /// SetVideoSettings leaves the native video window where it is, and sb_Completed places it
        /// once the animation ends.
        /// </summary>
        bool IsWebCamWindoaAnimationinProgress = false;
        Storyboard sbCountDown;
        System.Windows.Window wndControl;
        /// <summary>
        /// Top-left corner for the native video window relative to the host window.
        /// ResizeVideoWindow writes it as a side effect, and each caller passes it on to
        /// vidcap.ResizeVideoWindow right after.
        /// </summary>
        System.Windows.Point NewLocationforVideoWindow;
        Grid grdSnapshotRecordVideoBtnContainer;
        Grid grdCancelDoneBtnContainer;
        /// <summary>
        /// Dispatcher timer that drives rewind: instead of playing backwards, each tick moves the
        /// media position by a negative step and pushes the new position to the slider.
        /// </summary>
        DispatcherTimer timerRewVideo;
        public ErrorMessage uc_ErrorMessage;
        Grid grdSnapshotMainGrid;
        TextBlock tbl321Text;
        Rectangle rectBackground;
        UserObject objUser;
        UserClass objUserClass;
        public FileBrowser uc_FileBrowser;
        Grid grdVideoFilebrowserContainer;
        TextBlock tblFileName;
        Button btnChange;
        TextBlock tblNoCamAvailable;
        /// <summary>
        /// Path of the imported video's copy in the videos folder; DeleteTempFiles removes it, and
        /// SaveNote copies it to the final name.
        /// </summary>
        string strVideoFile;
        /// <summary>
        /// Path of the current bitmap or photo: the snapshot target Image_{id}.bmp, an imported
        /// photo copy, or the thumbnail taken from an imported video.
        /// </summary>
        string strPhotoFile;
        ContentPresenter ContentSite;

        #endregion

        #region "User Actions"

        /// <summary>
        /// Template parts do not exist until the template is applied, so lookups and handler wiring
        /// wait for Loaded, and Unloaded undoes the wiring.
        /// </summary>
        public VideoNote()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(VideoNote_Loaded);
            this.Unloaded += new RoutedEventHandler(VideoNote_Unloaded);
        }

        private void VideoNote_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching matters most for FileBrowser.OnCloseFileBrowserVideoNote, a static event:
            // until this handler is removed, the event keeps this control reachable and would
            // still call into it.
            SetHandles(false);
        }

        private void VideoNote_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // InitializeControls has to run first, because the font adjustments below work on
            // labels and the help text box it looks up from the template.
            InitializeControls();

            if (lblVideoStartTime != null)
            {
                // Japanese or Chinese user-interface cultures get a font size of 9 for the
                // start-time label instead of 14, presumably to fit wider glyphs; the end-time
                // label below gets the same rule.
                if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja"
                                || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh"
                                || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh-cn")
                {

                    lblVideoStartTime.FontSize = 9;
                }
                else
                {

                    lblVideoStartTime.FontSize = 14;
                }
            }

            if (lblVideoTime != null)
            {
                // Same language rule as the start label: size 9 for Japanese or Chinese, 14
                // otherwise.
                if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja"
                                || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh"
                                || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "zh-cn")
                {

                    lblVideoTime.FontSize = 9;
                }
                else
                {

                    lblVideoTime.FontSize = 14;
                }
            }

            // For the listed cultures, checked by two-letter code or, for Portugal, by full
            // culture name, the countdown digits drop from 100 to 90 and the help text from 14 to
            // 13.
            if (tbl321Text != null)
            {
                //localization;added ja,it,pt-pt
                if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "el"
                     || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "de"
                     || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ru"
                     || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja"
                     || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "it"
                     || System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower() == "pt-pt"
                     || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja")
                {

                    tbl321Text.FontSize = 90;
                    rtbHelpText.FontSize = 13;
                }
                else
                {

                    tbl321Text.FontSize = 100;
                    rtbHelpText.FontSize = 14;
                }
            }
        }

        public void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //to force item to lose focus
            Common.SetFocus(true);

            // The main window's _timerWatch, started by Open, is stopped before cancelling;
            // Cancel(true, true) then closes capture, deletes recorded temps and plays the close
            // animation.
            if (SmartCenter_Hosted_Application.WindowMain._timerWatch.IsEnabled)
            {
                SmartCenter_Hosted_Application.WindowMain._timerWatch.Stop();
            }
            Cancel(true, true);
            // Marks the screen as closed for code elsewhere that checks
            // Common.IsVideoScreenOpened; Open sets it back to true.
            Common.IsVideoScreenOpened = false;
        }

        private void btnSnap_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CaptureSnap();
        }

        private void btnRecord_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RecordVideo();
        }

        private void btnStop_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            StopNote();
        }

        private void btnRetake_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Retake puts the screen back in take-a-photo state: the Cancel caption is restored,
            // Retake gives way to Snap, the snapshot is discarded, and OpenPreview(false) restarts
            // the preview placed over the preview area at once rather than parked off-screen.
            btnCancel.Content = FindResource("Common_btnCancel").ToString();
            btnRetake.Visibility = Visibility.Collapsed;
            btnSnap.Visibility = Visibility.Visible;
            imgSnap.Visibility = Visibility.Hidden;
            imgSnap.Source = null;
            OpenPreview(false);
            //take another snap.
            GetSnapHelpTextForTakeAPhoto();
        }

        private void btnDone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //to force item to lose focus
            Common.SetFocus(true);

            // Same _timerWatch stop as Cancel; SaveNote then copies the media to final names,
            // closes this screen and raises OpenEditNote.
            if (SmartCenter_Hosted_Application.WindowMain._timerWatch.IsEnabled)
            {
                SmartCenter_Hosted_Application.WindowMain._timerWatch.Stop();
            }
            SaveNote();
            Common.IsVideoScreenOpened = false;
        }

        private void btnRecordAgain_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // RecordVideo starts a new take, after the countdown if the box is ticked; the
            // progress bar replaces the playback slider and Done stays disabled until StopNote
            // enables it again.
            RecordVideo();
            grdProgressBar.Visibility = Visibility.Visible;
            progRecordVideo.Visibility = Visibility.Visible;
            sldrVideoSlider.Visibility = Visibility.Hidden;
            grdVideoPlaybackControls.Visibility = Visibility.Hidden;
            btnDone.IsEnabled = false;
        }

        private void medeleVideo_MediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            // When playback reaches the end, the poll timer stops and SetPlayMode returns to the
            // stopped review state at position zero, hiding the media element so the thumbnail
            // shows again.
            timerPlay.Stop();
            SetPlayMode();
        }

        private void VideoNote_EndRecording()
        {
            StopNote();
        }

        private void timerPlay_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread; Invoke blocks it until VideoNote_SetSlider has
            // finished on the UI thread.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, SetSlider);
        }

        private void sldrVideoSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The thumb sits inside the slider template's PART_Track, so it can only be found once
            // the template is applied; the first value change does the lookup and hooks the drag
            // events once.
            if (thumb == null)
            {
                thumb = ((System.Windows.Controls.Primitives.Track)(sldrVideoSlider.Template.FindName("PART_Track", sldrVideoSlider))).Thumb;
                if (thumb != null)
                {
                    thumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(thumb_DragStarted);
                    thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumb_DragCompleted);
                }
            }

            // Slider values are media positions in ticks. Example: 650,000,000 ticks is 65
            // seconds, whose TimeSpan text begins "00:01:05"; taking the first eight characters
            // keeps hh:mm:ss and drops any fraction, so "00:01:05.5000000" also shows as
            // "00:01:05".
            TimeSpan tspanTemp = new TimeSpan((long)sldrVideoSlider.Value);
            Label lblVideoTimeThumb = (Label)thumb.Template.FindName("PixelIndicatorText", thumb);
            Label lblVideoTimeShadowText = (Label)thumb.Template.FindName("PixelIndicatorShadowText", thumb);

            string VideoTime = tspanTemp.ToString().Substring(0, 8);

            lblVideoTimeThumb.Content = VideoTime;
            lblVideoTimeShadowText.Content = VideoTime;
        }

        private void VideoNote_SetSlider()
        {
            // Copies the media position in ticks into the slider, which raises
            // sldrVideoSlider_ValueChanged to refresh the thumb label; the sheen update is queued
            // at DataBind priority so it runs after the new value has been applied.
            sldrVideoSlider.Value = Convert.ToDouble(medeleVideo.Position.Ticks);
            this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new ThreadStart(UpdateSheenEffect));
        }

        private void sldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // On the first call the label fields are still null: the code looks in the volume
            // slider's own template for a nested slider also named sldrVolume, keeps that one in
            // the field, and reads the two labels from its thumb's template. Later calls reuse
            // them.
            if (lblVolumeText == null)
            {
                sldrVolume = (Slider)sldrVolume.Template.FindName("sldrVolume", sldrVolume);

                if (sldrVolume != null)
                {
                    Thumb thumbVolume = (Thumb)sldrVolume.Template.FindName("thumbVolume", sldrVolume);

                    if (thumbVolume != null)
                    {
                        lblVolumeText = (Label)thumbVolume.Template.FindName("PixelIndicatorText", thumbVolume);
                        lblVolumeShadowText = (Label)thumbVolume.Template.FindName("PixelIndicatorShadowText", thumbVolume);
                    }
                }
            }

            if (lblVolumeText != null)
            {
                // The value runs from 0 to 1 and is shown as a whole percent, e.g. 0.75 becomes
                // "75%"; the label and its shadow copy get the same text.
                lblVolumeText.Content = lblVolumeShadowText.Content = Convert.ToInt32(e.NewValue * 100) + "%";
            }
            // MediaElement.Volume also takes 0 to 1, so the slider value passes straight through.
            medeleVideo.Volume = Convert.ToDouble(e.NewValue);
        }

        private void vidcap_OnRecordinglimitReached()
        {
            // The capture object raises this when its RecordingLimit, set to 120 in
            // InitializeControls, is reached; the take ends exactly as if Stop had been pressed.
            StopNote();
        }

        void thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Acts only in play mode: the drag distance is added to the slider, the media seeks
            // there, then forward playback resumes with the poll timer if speedFactor is positive,
            // or the rewind timer takes over if it is negative.
            if (chkPlay.IsChecked.Value)
            {
                sldrVideoSlider.Value = sldrVideoSlider.Value + (e.HorizontalChange);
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

        void thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Everything pauses while the thumb is dragged so neither timer moves the slider under
            // the user's hand.
            if (chkPlay.IsChecked.Value)
            {
                medeleVideo.Pause();
                timerPlay.Stop();
                timerRewVideo.Stop();
            }
        }

        private void rbtnFwd_Click(object sender, RoutedEventArgs e)
        {
            // Fast-forward switches to play mode with sound muted and both timers stopped before
            // the new speed is applied.
            chkPlay.IsChecked = true;
            medeleVideo.Visibility = Visibility.Visible;
            medeleVideo.Volume = 0;
            medeleVideo.Pause();
            timerPlay.Stop();
            timerRewVideo.Stop();

            // Each press steps 1→2→4→8→1; any other value, including a negative rewind factor,
            // starts over at 1.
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

            // The slider is nudged by speedFactor ticks and the media seeks to it, then plays at
            // speedRatio times speedFactor, e.g. ratio 1 and factor 4 gives SpeedRatio 4.
            sldrVideoSlider.Value = sldrVideoSlider.Value + (speedFactor);
            medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);
            medeleVideo.SpeedRatio = speedRatio * speedFactor;
            medeleVideo.Play();
            timerPlay.Start();
        }

        private void rbtnRewind_Click(object sender, RoutedEventArgs e)
        {
            // A negative factor means rewind is already running: presses double its size
            // -1→-2→-4→-8, and the next press after -8 wraps to -1. The running timer picks up the
            // new value on its next tick.
            if (speedFactor < 1)
            {
                if (speedFactor > -8)
                {
                    speedFactor *= 2;
                }
                else
                {
                    speedFactor = -1;
                }
            }
            else
            {
                // From forward or stopped, the first press starts rewinding at -1 from the slider
                // position; RewindVideo pauses playback and starts timerRewVideo.
                speedFactor = -1;

                medeleVideo.Visibility = Visibility.Visible;
                medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);

                RewindVideo();
            }
        }

        private void chkPlay_Click(object sender, RoutedEventArgs e)
        {
            // Any play or pause click resets the speed to 1, ending fast-forward or rewind.
            speedFactor = 1;

            if (chkPlay.IsChecked.Value)
            {
                medeleVideo.Visibility = Visibility.Visible;
                // Play restores the volume from the slider, which fast-forward had muted, resets
                // the speed ratio and seeks to the slider position before starting the poll timer.
                medeleVideo.Volume = sldrVolume.Value;
                medeleVideo.SpeedRatio = speedRatio = 1;
                medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);

                medeleVideo.Play();

                timerPlay.Start();
                timerRewVideo.Stop();
                boolIsPlaying = true;
            }
            else
            {
                // Pause stops both timers so the slider stays where it is.
                medeleVideo.Pause();
                timerPlay.Stop();
                timerRewVideo.Stop();
            }
        }

        private void wndControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Tracks host window resizes: the size and place of the preview area are recomputed
            // from the layout and handed to the native video window. Nothing happens while no
            // native video window exists.
            if (vidcap.videoWinforhp != null)
            {
                Size videowindowSizeNew = ResizeVideoWindow(e.NewSize);
                vidcap.ResizeVideoWindow((int)NewLocationforVideoWindow.X, (int)NewLocationforVideoWindow.Y, (int)videowindowSizeNew.Width, (int)videowindowSizeNew.Height);
            }
        }

        private void sbCountDown_Completed(object sender, EventArgs e)
        {
            // End of the countdown: the capture buttons are enabled again and the action that
            // started the countdown is completed, chosen by IsVideoCaptured.
            sbCountDown.Stop(grdCancelDoneBtnContainer);
            grdSnapshotRecordVideoBtnContainer.IsEnabled = true;

            if (IsVideoCaptured)
            {
                StartRecording();
            }
            else
            {
                ClickPhoto();
            }
        }

        private void timerRewVideo_Tick(object sender, EventArgs e)
        {
            // Each tick moves the position by 20 × speedFactor milliseconds, e.g. -4 moves back 80
            // ms every 5 ms tick, and pushes it to the slider.
            if (medeleVideo.Position > TimeSpan.Zero)
            {
                medeleVideo.Position = medeleVideo.Position.Add(new TimeSpan(0, 0, 0, 0, 20 * speedFactor));
                this.Dispatcher.Invoke(DispatcherPriority.Normal, SetSlider);
            }
            else
            {
                // Reaching zero resets the speed, stops the rewind timer and returns to the
                // stopped review state through SetPlayMode.
                speedFactor = 1; 
                timerRewVideo.Stop(); //To stop playing the video from the end
                SetPlayMode();
            }
        }

        void medeleVideo_MediaOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            // The slider range becomes the media duration in ticks; media without a known duration
            // leaves the earlier maximum in place.
            if (medeleVideo.NaturalDuration.HasTimeSpan)
            {
                sldrVideoSlider.Maximum = Convert.ToDouble(medeleVideo.NaturalDuration.TimeSpan.Ticks);
            }
        }

        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // After an error is acknowledged, the combo box is enabled so another source can be
            // picked, while the visible capture buttons stay disabled because the preview did not
            // start.
            CloseErrorMessage();
            cmbWebcam.IsEnabled = true;

            if (btnSnap.Visibility == Visibility.Visible)
            {
                btnSnap.IsEnabled = false;
            }

            if (btnRecord.Visibility == Visibility.Visible)
            {
                btnRecord.IsEnabled = false;
            }

            if (btnStop.Visibility == Visibility.Visible)
            {
                btnStop.IsEnabled = false;
            }
        }

        #endregion

        #region "Events"
        private void cmbWebcam_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Entries are plain strings: camera names plus two localized entries for a video file
            // and a photo file. The file entries stop playback and preview, set the matching
            // Common flag and open the file browser; a camera name becomes the capture device and
            // restarts capture through SetVideoSettings.
            try
            {
                if (toSetWebcam)
                {
                    if (cmbWebcam.SelectedValue != null)
                    {
                        string SelectedCam = Convert.ToString(cmbWebcam.SelectedValue);

                        if (SelectedCam == this.FindResource("Video_ext_Video").ToString())
                        {
                            medeleVideo.Stop();
                            timerPlay.Stop();
                            medeleVideo.Source = null;
                            medeleVideo.Visibility = Visibility.Collapsed;
                            bsVideoProgress.Storyboard.Stop(grdProgressBar);
                            imgSnap.Source = null;
                            imgSnap.Visibility = Visibility.Hidden;
                            grdVideoFilebrowserContainer.Visibility = Visibility.Visible;
                            grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Hidden;
                            btnChange.Content = this.FindResource("Video_ChangeVideo").ToString();
                            // Capture is shut and the native video window hidden so it cannot
                            // cover the file browser.
                            vidcap.CloseInterfaces();
                            if (vidcap.videoWinforhp != null)
                            {
                                vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
                            }
                            vidcap.Visibility = Visibility.Collapsed;

                            Common.IsVideoFileLoaded = true;
                            Common.IsPhotoFileLoaded = false;
                            Common.IsAudioFileLoaded = false;
                            Common.IsBackgroundPhotoFileLoaded = false;
                            // Clearing FilePath lets OpenFileBrowser start from the remembered
                            // video or photo folder or from a default.
                            Common.FilePath = string.Empty;

                            OpenFileBrowser(true);
                        }
                        else if (SelectedCam == this.FindResource("Video_ext_Photo").ToString())
                        {
                            medeleVideo.Stop();
                            timerPlay.Stop();
                            medeleVideo.Source = null;
                            medeleVideo.Visibility = Visibility.Collapsed;
                            bsVideoProgress.Storyboard.Stop(grdProgressBar);
                            imgSnap.Source = null;
                            imgSnap.Visibility = Visibility.Hidden;
                            grdVideoFilebrowserContainer.Visibility = Visibility.Visible;
                            grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Hidden;
                            btnChange.Content = this.FindResource("Video_ChangePhoto").ToString();
                            vidcap.CloseInterfaces();
                            if (vidcap.videoWinforhp != null)
                            {
                                vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
                            }

                            Common.IsPhotoFileLoaded = true;
                            Common.IsVideoFileLoaded = false;
                            Common.IsAudioFileLoaded = false;
                            Common.IsBackgroundPhotoFileLoaded = false;
                            Common.FilePath = string.Empty;

                            OpenFileBrowser(false);
                        }
                        else
                        {
                            // A camera was chosen: all file flags are cleared and the capture
                            // buttons come back in place of the file panel.
                            Common.IsPhotoFileLoaded = false;
                            Common.IsVideoFileLoaded = false;
                            Common.IsAudioFileLoaded = false;
                            Common.IsBackgroundPhotoFileLoaded = false;
                            grdVideoFilebrowserContainer.Visibility = Visibility.Hidden;
                            grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Visible;
                            grdProgressBar.Visibility = Visibility.Hidden;

                            // The device must be set before SetVideoSettings restarts capture,
                            // since the restart uses vidcap.DefaultCam.
                            SetSelectedCam(SelectedCam);
                            SetVideoSettings();
                        }
                    }
                }
                else
                {
                    // Swallows the one selection change that follows a programmatic SelectedValue
                    // assignment, and re-arms the handler.
                    toSetWebcam = true;
                }
            }
            catch (Exception ex)
            {
                // On any failure the native video window is hidden first, so the error panel shown
                // next is not covered by it.
                if (vidcap.videoWinforhp != null)
                {
                    vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
                }
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                ShowError(ex.Message);
            }
        }

        private void grdSnapshotMainGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Playback controls appear only on hover, only once recording has finished (progress
            // bar collapsed), and only when a camera exists or a video file is loaded.
            if (Common.IsNoCamAvailable == false || Common.IsVideoFileLoaded == true)
            {
                if (progRecordVideo.Visibility == Visibility.Collapsed)
                {
                    Grid grdVideoPlaybackControls = (Grid)this.Template.FindName("grdVideoPlaybackControls", this);
                    grdVideoPlaybackControls.Visibility = Visibility.Hidden;
                }
            }
        }

        private void grdSnapshotMainGrid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Common.IsNoCamAvailable == false || Common.IsVideoFileLoaded == true)
            {
                if (progRecordVideo.Visibility == Visibility.Collapsed)
                {
                    Grid grdVideoPlaybackControls = (Grid)this.Template.FindName("grdVideoPlaybackControls", this);
                    grdVideoPlaybackControls.Visibility = Visibility.Visible;
                }
            }
        }

        private void cmbWebcam_DropDownOpened(object sender, EventArgs e)
        {
            // Clearing the selection each time the list opens means that choosing the entry that
            // was already selected still raises SelectionChanged; the null SelectedValue produced
            // here is skipped by the handler.
            cmbWebcam.SelectedIndex = -1;
        }

        private void btnChange_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Change discards the current media and reopens the browser for the same kind of file
            // as the selected entry; unlike SelectionChanged it does not clear Common.FilePath, so
            // the browser reopens in the last folder.
            medeleVideo.Stop();
            timerPlay.Stop();
            medeleVideo.Source = null;
            medeleVideo.Visibility = Visibility.Collapsed;
            bsVideoProgress.Storyboard.Stop(grdProgressBar);
            imgSnap.Source = null;
            imgSnap.Visibility = Visibility.Hidden;
            grdVideoFilebrowserContainer.Visibility = Visibility.Visible;
            grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Hidden;

            string SelectedCam = Convert.ToString(cmbWebcam.SelectedValue);

            if (SelectedCam == this.FindResource("Video_ext_Video").ToString())
            {
                vidcap.CloseInterfaces();
                if (vidcap.videoWinforhp != null)
                {
                    vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
                }
                vidcap.Visibility = Visibility.Collapsed;

                Common.IsVideoFileLoaded = true;
                Common.IsPhotoFileLoaded = false;
                Common.IsAudioFileLoaded = false;
                Common.IsBackgroundPhotoFileLoaded = false;

                OpenFileBrowser(true);
            }
            else if (SelectedCam == this.FindResource("Video_ext_Photo").ToString())
            {
                vidcap.CloseInterfaces();
                if (vidcap.videoWinforhp != null)
                {
                    vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
                }

                Common.IsPhotoFileLoaded = true;
                Common.IsVideoFileLoaded = false;
                Common.IsAudioFileLoaded = false;
                Common.IsBackgroundPhotoFileLoaded = false;

                OpenFileBrowser(false);
            }
        }

        private void FileBrowser_OnCloseFileBrowserVideoNote(string FilePath)
        {
            try
            {
                // Reached through the static file-browser event, with the chosen path or an empty
                // path when the browser closed without a choice. Which branch runs depends on the
                // flag set by the combo box or the Change button.
                bool IsImportFail = false;

                if (!String.IsNullOrEmpty(FilePath))
                {
                    if (Common.IsVideoFileLoaded)
                    {
                        // An imported video counts like a recording for DeleteVideoFiles and sets
                        // the note type to a recorded note.
                        HasRecordedVideo = true;
                        Common.strImagePath = FilePath;
                        tblFileName.Text = " " + Common.strImagePath;
                        // Earlier temp copies are removed first, so each import leaves a single
                        // video copy and thumbnail.
                        DeleteTempFiles();
                        _noteType = NoteObject.NoteType.record;
                        string strExtn = System.IO.Path.GetExtension(FilePath).Trim().ToLowerInvariant();
                        // Example: ID 42, counter 3 and a source ending ".MP4 " becomes
                        // VideosPath\Video_42_3.mp4, since the extension is trimmed and
                        // lower-cased; an existing file of that name is overwritten.
                        strVideoFile = DAL.Common.CommonDataFunctions.VideosPath + "\\Video_" + intNewNoteID.ToString() + "_" + (tempFileExt++).ToString() + strExtn;
                        System.IO.File.Copy(FilePath, strVideoFile, true);
                        FileAttributes attrib = System.IO.File.GetAttributes(FilePath);
                        // When the source is hidden or marked for archive, the copy's attributes
                        // are reset to Normal.
                        if ((System.IO.File.GetAttributes(FilePath) & FileAttributes.Hidden) == FileAttributes.Hidden || (System.IO.File.GetAttributes(FilePath) & FileAttributes.Archive) == FileAttributes.Archive)
                        {
                            System.IO.File.SetAttributes(strVideoFile, FileAttributes.Normal);
                        }

                        // MediaPlayer opens media asynchronously, so the thread sleeps 2 seconds
                        // before NaturalDuration is read further down.
                        MediaPlayer mediaPlayer = new MediaPlayer();
                        mediaPlayer.Open(new System.Uri(FilePath));

                        System.Threading.Thread.Sleep(2000);
                        // The thumbnail name is the copy's name with its extension replaced, e.g.
                        // Video_42_3.mp4 becomes Video_42_3.bmp.
                        strPhotoFile = strVideoFile.Replace(strExtn, ".bmp");

                        //To extract an image from a video file
                        try
                        {
                            DexterLib.MediaDetClass mediaDet;
                            DirectShowLib.AMMediaType aMMediaType;

                            // The frame written as thumbnail is taken at StreamLength, the
                            // stream's end time, sized to the current preview area from
                            // ResizeVideoWindow.
                            if (openVideoStream(strVideoFile, out mediaDet, out aMMediaType))
                            {
                                int nStreamLength = (int)mediaDet.StreamLength;
                                Size videoSize = ResizeVideoWindow(new Size(wndControl.RenderSize.Width, wndControl.RenderSize.Height));
                                mediaDet.WriteBitmapBits(nStreamLength, (int)videoSize.Width, (int)videoSize.Height, strPhotoFile);
                            }
                        }
                        catch
                        {
                            // If extraction throws, a placeholder image is shown and strPhotoFile
                            // is blanked, so SaveNote later stores no thumbnail for this note.
                            imgSnap.Source = CommonDataFunctions.GetNoteImageSource(new System.Uri("pack://application:,,,/Images/Dummy_Image.png"));
                            strPhotoFile = string.Empty;
                            IsImportFail = true;
                        }

                        try
                        {
                            // Without a known duration the import stops with an error shown in the
                            // still-open file browser; an exception while reading the duration is
                            // ignored and leaves tsVideoTime unchanged.
                            if (mediaPlayer.NaturalDuration.HasTimeSpan)
                            {
                                tsVideoTime = mediaPlayer.NaturalDuration.TimeSpan;
                            }
                            else
                            {
                                uc_FileBrowser.ShowError(this.FindResource("ERR_MediaNotImported").ToString());
                                return;
                            }
                        }
                        catch { }

                        // Slider range and end label come from the duration, e.g. 45 seconds gives
                        // 450,000,000 ticks and "00:00:45".
                        sldrVideoSlider.Maximum = tsVideoTime.Ticks;
                        lblVideoTime.Content = tsVideoTime.ToString().Substring(0, 8);
                        uc_FileBrowser.Close();
                        GetVideoReviewText();
                        grdProgressBar.Visibility = Visibility.Visible;
                        if (!IsImportFail)
                        {
                            // The extracted thumbnail is shown only when extraction succeeded;
                            // otherwise the placeholder set above stays.
                            imgSnap.Source = CommonDataFunctions.GetNoteImageSource(strPhotoFile);
                        }
                        imgSnap.Visibility = Visibility.Visible;
                        tblNoCamAvailable.Visibility = Visibility.Hidden;
                        System.IO.FileSystemInfo fileInfo = new System.IO.FileInfo(strVideoFile);
                        if (fileInfo != null)
                        {
                            fileInfo.Refresh();
                        }

                        // The media element plays the copy in the videos folder; SetPlayMode then
                        // puts the controls into the stopped review state at position zero.
                        medeleVideo.Source = new System.Uri(strVideoFile);
                        btnDone.IsEnabled = true;
                        SetPlayMode();
                        // The combo presenter shows the selected file entry's text, and the native
                        // video window is realigned with the preview area.
                        ContentSite.Content = cmbWebcam.SelectedValue.ToString();
                        Size videowindowSizeNew = ResizeVideoWindow(new Size(wndControl.RenderSize.Width, wndControl.RenderSize.Height));
                        vidcap.ResizeVideoWindow((int)NewLocationforVideoWindow.X, (int)NewLocationforVideoWindow.Y, (int)videowindowSizeNew.Width, (int)videowindowSizeNew.Height);
                    }
                    else if (Common.IsPhotoFileLoaded)
                    {
                        // Photo import: the selected path is recorded and shown, older temp files
                        // are removed, and the note type becomes an image note.
                        Common.strImagePath = FilePath;
                        tblFileName.Text = " " + Common.strImagePath;
                        DeleteTempFiles();
                        _noteType = NoteObject.NoteType.image;
                        btnDone.IsEnabled = true;
                        vidcap.capturingMod = HPCapture.CapturingMod.Snapshot;
                        string strExtn = System.IO.Path.GetExtension(FilePath).Trim().ToLowerInvariant();
                        // Copy name example: ID 42 and a ".JPG" source gives
                        // ImagesPath\Image_42.jpg; a missing source shows an error and leaves the
                        // browser open.
                        strPhotoFile = DAL.Common.CommonDataFunctions.ImagesPath + "\\Image_" + intNewNoteID.ToString() + strExtn;
                        if (!System.IO.File.Exists(FilePath))
                        {
                            uc_FileBrowser.ShowError(this.FindResource("ERR_PathNotFound").ToString());
                            return;
                        }
                        System.IO.File.Copy(FilePath, strPhotoFile, true);
                        // After the copy the thread waits 2 seconds, then closes the browser and
                        // shows the copied photo with the photo help text.
                        System.Threading.Thread.Sleep(2000);
                        uc_FileBrowser.Close();
                        imgSnap.Visibility = Visibility.Visible;
                        imgSnap.Source = CommonDataFunctions.GetNoteImageSource(strPhotoFile);
                        tblNoCamAvailable.Visibility = Visibility.Hidden;
                        GetSnapHelpText();
                        cmbWebcam.IsEnabled = true;
                        ContentSite.Content = cmbWebcam.SelectedValue.ToString();
                        grdProgressBar.Visibility = Visibility.Hidden;
                        progRecordVideo.Visibility = Visibility.Hidden;
                        grdVideoPlaybackControls.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // An empty path means the browser closed without a file: the screen returns to
                    // camera mode, the default webcam is reselected with the combo handler
                    // suppressed, and capture restarts.
                    grdVideoFilebrowserContainer.Visibility = Visibility.Hidden;
                    grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Visible;
                    grdProgressBar.Visibility = Visibility.Hidden;

                    //set the toSetWebcam flag to false before modifying the cmbWebcam.SelectedValue
                    toSetWebcam = false;
                    GetAvailableCams();
                    cmbWebcam.SelectedValue = UserClass._DefaultWebcam;
                    SetVideoSettings();
                    GetMainHelpText();
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        private void sbLensCover_Completed(object sender, EventArgs e)
        {
            // When the lens-cover storyboard completes, the close animation runs and VideoClosed
            // is raised.
            StartCloseAnimationAfterCancel();
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            // The open animation is over: the native video window, parked off-screen by
            // OpenPreview(true), is now placed over the preview area.
            IsWebCamWindoaAnimationinProgress = false;

            //Set the Video Window Visibility
            Size videowindowSizeNew = ResizeVideoWindow(new Size(wndControl.RenderSize.Width, wndControl.RenderSize.Height));
            vidcap.ResizeVideoWindow((int)NewLocationforVideoWindow.X, (int)NewLocationforVideoWindow.Y, (int)videowindowSizeNew.Width, (int)videowindowSizeNew.Height);
        }
        #endregion

        #region "Regular Methods"

        private void InitializeControls()
        {
            // Creates the capture and data objects and looks up every named template part;
            // SetHandles and GetAvailableCams depend on those parts, so they run at the end.
            vidcap = new HPCapture();
            // When this limit is reached the capture object raises OnRecordinglimitReached, which
            // ends the take.
            vidcap.RecordingLimit = 120;
            objNoteClass = new NoteClass();
            objUserClass = new UserClass();
            objUser = new UserObject();
            sbCountDown = (Storyboard)this.FindResource("StoryboardWebcamCountIn");
            // The countdown storyboard resource is cloned so the Completed handler added in
            // SetHandles belongs to this instance's copy only.
            sbCountDown = sbCountDown.Clone();

            wndControl = Window.GetWindow(this);

            timerPlay = new System.Timers.Timer();

            btnCancel = (Button)this.Template.FindName("btnCancel", this);
            btnDone = (Button)this.Template.FindName("btnDone", this);
            btnRecord = (Button)this.Template.FindName("btnRecordVideo", this);
            btnSnap = (Button)this.Template.FindName("btnTakeSnapshot", this);
            btnStop = (Button)this.Template.FindName("btnStopRecording", this);
            btnRetake = (Button)this.Template.FindName("btnReTakeSnapshot", this);
            btnRecordAgain = (Button)this.Template.FindName("btnRecordAgain", this);
            grdVideoPlaybackControls = (Grid)this.Template.FindName("grdVideoPlaybackControls", this);
            grdProgressBar = (Grid)this.Template.FindName("grdProgressBar", this);
            cnvPreview = (Canvas)this.Template.FindName("cnvPreview", this);
            imgSnap = (Image)this.Template.FindName("imgSnap", this);
            spnlMediaButtons = (StackPanel)this.Template.FindName("evnspnlButtonContainer", this);
            medeleVideo = (System.Windows.Controls.MediaElement)this.Template.FindName("medeleVideo", this);
            rbtnFwd = (RadioButton)this.Template.FindName("rbtnFwd", this);
            rbtnRewind = (RadioButton)this.Template.FindName("rbtnRewind", this);
            grdSnapshotRecordVideoBtnContainer = (Grid)this.Template.FindName("grdSnapshotRecordVideoBtnContainer", this);
            grdCancelDoneBtnContainer = (Grid)this.Template.FindName("grdCancelDoneBtnContainer", this);
            cmbWebcam = (ComboBox)this.Template.FindName("cmbWebcam", this);
            tbl321Text = this.Template.FindName("tbl321Text", this) as TextBlock;
            rectBackground = (Rectangle)this.Template.FindName("rectBackground", this);

            // The named slider part wraps an inner CustomSlider named "sldr" inside its own
            // template; the inner one is the slider playback drives, and it starts hidden along
            // with the progress area.
            CustomSlider sldr = ((CustomSlider)this.Template.FindName("sldrVideoSlider", this));
            if (sldr != null)
            {
                if (sldrVideoSlider == null)
                {
                    sldrVideoSlider = ((CustomSlider)sldr.Template.FindName("sldr", sldr));
                    sldrVideoSlider.Visibility = Visibility.Hidden;
                    grdProgressBar.Visibility = Visibility.Hidden;
                }
            }
            uc_ErrorMessage = (ErrorMessage)this.Template.FindName("uc_Error", this);
            progRecordVideo = (ProgressBar)this.Template.FindName("progRecordVideo", this);
            sldrVolume = (Slider)this.Template.FindName("sldrVolume", this);
            chk3Sec = (CheckBox)this.Template.FindName("chk3Sec", this);
            lblVideoTime = (Label)this.Template.FindName("lblVideoTime", this);
            lblVideoStartTime = (Label)this.Template.FindName("lblVideoStartTime", this);
            rtbHelpText = (RichTextBox)this.Template.FindName("rtbHelpText", this);

            // Reads the host window's handle, which needs the window to be presented; that holds
            // once Loaded has fired.
            handle = ((HwndSource)PresentationSource.FromVisual(Window.GetWindow(this))).Handle;
            chkPlay = (System.Windows.Controls.CheckBox)this.Template.FindName("chkPlay", this);
            // Builds the recording progress animation: the progress bar's Value goes from its
            // current value to 100 over 2 minutes, matching the "00:02:00" end label.
            // StartRecording begins it; StopNote, Cancel paths and source changes stop it.
            bsVideoProgress = new BeginStoryboard();
            sbProgress = new Storyboard();
            Duration duration = new Duration(new TimeSpan(0, 2, 0));
            DoubleAnimation doubleanimation = new DoubleAnimation(100, duration);
            Storyboard.SetTargetName(doubleanimation, progRecordVideo.Name);
            Storyboard.SetTargetProperty(doubleanimation, new PropertyPath(System.Windows.Controls.Primitives.RangeBase.ValueProperty));
            sbProgress.Children.Add(doubleanimation);
            bsVideoProgress.Storyboard = sbProgress;
            GetMainHelpText();
            // Playback starts at full volume.
            medeleVideo.Volume = 1;

            // Created only once, so repeated Loaded events keep the same rewind timer; a tick
            // every 5 ms steps rewind by 20 × speedFactor ms.
            if (timerRewVideo == null)
            {
                timerRewVideo = new DispatcherTimer();
                timerRewVideo.Interval = new TimeSpan(0, 0, 0, 0, 5);
            }
            grdSnapshotMainGrid = (Grid)this.Template.FindName("grdContainer", this);
            uc_FileBrowser = (FileBrowser)this.Template.FindName("uc_FileBrowser", this);
            grdVideoFilebrowserContainer = (Grid)this.Template.FindName("grdVideoFilebrowserContainer", this);
            tblFileName = (TextBlock)this.Template.FindName("tblFileName", this);
            btnChange = (Button)this.Template.FindName("btnChange", this);
            // The loader grid is published through Common.gridVideo for code outside this control.
            Common.gridVideo = (Grid)this.Template.FindName("grdLoderContainerVideo", this);
            tblNoCamAvailable = (TextBlock)this.Template.FindName("tblNoCamAvailable", this);
            // ContentSite is the combo box's content presenter; text written here shows the
            // current source even while no item is selected, which happens whenever the list is
            // opened.
            ContentSite = (ContentPresenter)cmbWebcam.Template.FindName("ContentSite", cmbWebcam);
            SetHandles(true);
            GetAvailableCams();
            //localization
            btnDone.Content = this.FindResource("Common_btnDone").ToString();
        }

        public void CloseErrorMessage()
        {
            uc_ErrorMessage.Visibility = Visibility.Collapsed;
        }

        private void OpenFileBrowser(bool IsVideoLoaded)
        {
            // Only acts while the browser is hidden. The start folder is the remembered video or
            // photo folder; failing that, without the digitizer flag, the matching Windows library
            // is looked up; if that fails, a public Videos or Pictures path is passed to
            // objRestoreData. The browser then loads whatever Common.FilePath holds.
            try
            {
                if (uc_FileBrowser != null)
                {
                    Common.boolIsFileBrowserLoadedFirstTime = true;
                    if (uc_FileBrowser.Visibility == Visibility.Hidden)
                    {
                        if (IsVideoLoaded)
                        {
                            Common.FilePath = Common.VideoFilePath;
                        }
                        else
                        {
                            Common.FilePath = Common.PhotoFilePath;
                        }
                        uc_FileBrowser.Visibility = Visibility.Visible;

                        //To retain the last browsed folder
                        //localization: Media types of windows 7
                        if (Common.IsHPTSDigitizerInUse == false)
                        {
                            if (!string.IsNullOrEmpty(Common.FilePath))
                            {
                                uc_FileBrowser.LoadFileBrowser(Common.FilePath);
                            }
                            else
                            {
                                //If no previous file exists; start from the Windows 7 library folder
                                try
                                {
                                    // Common.FilePath starts as the Libraries folder's own name
                                    // and has the matching library's name appended once its
                                    // .library-ms file is found.
                                    DirectoryInfo dirInfo = new DirectoryInfo(Microsoft.SDK.Samples.VistaBridge.Library.KnownFolders.KnownFolders.Libraries);
                                    Common.FilePath = dirInfo.Name;
                                    FileInfo[] arrFiles = dirInfo.GetFiles();
                                    foreach (FileInfo fiLesR in arrFiles)
                                    {
                                        if (IsVideoLoaded)
                                        {
                                            if (System.IO.Path.HasExtension(fiLesR.ToString()))
                                            {
                                                // Names are compared in lower case, so any casing
                                                // matches, and the loop stops at the first match.
                                                if (fiLesR.ToString().ToLowerInvariant() == "videos.library-ms")
                                                {
                                                    Windows7.DesktopIntegration.ShellLibrary lib = Windows7.DesktopIntegration.ShellLibrary.Load(fiLesR.FullName, false);

                                                    if (lib != null)
                                                    {
                                                        Common.FilePath += System.IO.Path.DirectorySeparatorChar + lib.Name;
                                                        DirectoryInfo di = new DirectoryInfo(Common.FilePath);
                                                        String path = lib.DefaultSaveFolder;
                                                        if (!System.IO.Directory.Exists(path))
                                                        {
                                                            String dis = path.Substring(0, path.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (System.IO.Path.HasExtension(fiLesR.ToString()))
                                            {
                                                if (fiLesR.ToString().ToLowerInvariant() == "pictures.library-ms")
                                                {
                                                    Windows7.DesktopIntegration.ShellLibrary lib = Windows7.DesktopIntegration.ShellLibrary.Load(fiLesR.FullName, false);

                                                    if (lib != null)
                                                    {
                                                        Common.FilePath += System.IO.Path.DirectorySeparatorChar + lib.Name;
                                                        DirectoryInfo di = new DirectoryInfo(Common.FilePath + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex");
                                                        // For pictures a fixed subfolder is appended to the
                                                        // path only when it exists under the library's
                                                        // default save folder.
                                                        String path = lib.DefaultSaveFolder + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex";
                                                        if (!System.IO.Directory.Exists(path))
                                                        {
                                                            String dis = path.Substring(0, path.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                                                        }
                                                        else
                                                        {
                                                            Common.FilePath += System.IO.Path.DirectorySeparatorChar + "HP PelnoRex";
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    // If the library lookup throws, the public folder for the
                                    // media type is built from the PUBLIC environment variable and
                                    // passed to objRestoreData; the browser then loads
                                    // Common.FilePath as it stands.
                                    string strPath = string.Empty;

                                    if (IsVideoLoaded)
                                    {
                                        strPath = CommonDataFunctions.ModifyString(System.Environment.GetEnvironmentVariable("PUBLIC") + System.IO.Path.DirectorySeparatorChar + "Videos"); 
                                    }
                                    else
                                    {
                                        strPath = CommonDataFunctions.ModifyString(System.Environment.GetEnvironmentVariable("PUBLIC") + System.IO.Path.DirectorySeparatorChar
                                                        + "Pictures" + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex");
                                    }

                                    string ModifiedPath = BelreRio.DAL.Common.CommonDataFunctions.ModifyStringForPrint(strPath);
                                    objRestoreData.CheckIfFilePathExists(ModifiedPath);
                                }
                                uc_FileBrowser.LoadFileBrowser(Common.FilePath);
                            }
                        }
                        else
                        {
                            // With the digitizer flag set the library lookup is skipped and the
                            // public folder path is used directly.
                            if (!string.IsNullOrEmpty(Common.FilePath))
                            {
                                uc_FileBrowser.LoadFileBrowser(Common.FilePath);
                            }
                            else
                            {
                                string strPath = string.Empty;

                                if (IsVideoLoaded)
                                {
                                    strPath = CommonDataFunctions.ModifyString(System.Environment.GetEnvironmentVariable("PUBLIC") + System.IO.Path.DirectorySeparatorChar + "Videos"); 
                                }
                                else
                                {
                                    strPath = CommonDataFunctions.ModifyString(System.Environment.GetEnvironmentVariable("PUBLIC") + System.IO.Path.DirectorySeparatorChar
                                                    + "Pictures" + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex");
                                }

                                string ModifiedPath = BelreRio.DAL.Common.CommonDataFunctions.ModifyStringForPrint(strPath);

                                objRestoreData.CheckIfFilePathExists(ModifiedPath);
                                uc_FileBrowser.LoadFileBrowser(Common.FilePath);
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

        private void ShowError(string message)
        {
            uc_ErrorMessage.Visibility = Visibility.Visible;
            // Shows the error panel over this control with the given message.
            uc_ErrorMessage.Open(message, this, true, false);
        }

        private void SetHandles(bool Sethandle)
        {
            // Attaches (true) or detaches (false) all handlers as one set. Removing with fresh
            // delegate instances works because delegates compare equal by target and method, so
            // both lists must name the same handlers or one would stay attached.
            if (Sethandle)
            {
                btnCancel.Click += new System.Windows.RoutedEventHandler(btnCancel_Click);
                btnRecord.Click += new System.Windows.RoutedEventHandler(btnRecord_Click);
                btnSnap.Click += new System.Windows.RoutedEventHandler(btnSnap_Click);
                btnStop.Click += new System.Windows.RoutedEventHandler(btnStop_Click);
                btnRetake.Click += new System.Windows.RoutedEventHandler(btnRetake_Click);
                btnDone.Click += new System.Windows.RoutedEventHandler(btnDone_Click);
                btnRecordAgain.Click += new System.Windows.RoutedEventHandler(btnRecordAgain_Click);
                medeleVideo.MediaEnded += new System.Windows.RoutedEventHandler(medeleVideo_MediaEnded);
                medeleVideo.MediaOpened += new RoutedEventHandler(medeleVideo_MediaOpened);
                timerPlay.Elapsed += new ElapsedEventHandler(timerPlay_Elapsed);
                sldrVideoSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrVideoSlider_ValueChanged);
                sldrVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);
                vidcap.OnRecordinglimitReached += new HPCapture.RecordinglimitReached(vidcap_OnRecordinglimitReached);
                chkPlay.Click += new System.Windows.RoutedEventHandler(chkPlay_Click);
                rbtnRewind.Click += new System.Windows.RoutedEventHandler(rbtnRewind_Click);
                rbtnFwd.Click += new System.Windows.RoutedEventHandler(rbtnFwd_Click);
                SetSlider += new VideoNote.setslider(VideoNote_SetSlider);
                EndRecording += new VideoNote.endRecording(VideoNote_EndRecording);
                wndControl.SizeChanged += new System.Windows.SizeChangedEventHandler(wndControl_SizeChanged);
                sbCountDown.Completed += new EventHandler(sbCountDown_Completed);
                cmbWebcam.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(cmbWebcam_SelectionChanged);
                cmbWebcam.DropDownOpened += new EventHandler(cmbWebcam_DropDownOpened);
                // The error panel's OK button is wired here so acknowledging an error runs
                // btnOk_Click.
                uc_ErrorMessage.btnOk.Click += new System.Windows.RoutedEventHandler(btnOk_Click);
                timerRewVideo.Tick += new EventHandler(timerRewVideo_Tick);
                grdSnapshotMainGrid.MouseEnter += new System.Windows.Input.MouseEventHandler(grdSnapshotMainGrid_MouseEnter);
                grdSnapshotMainGrid.MouseLeave += new System.Windows.Input.MouseEventHandler(grdSnapshotMainGrid_MouseLeave);
                // Subscribing through the class name means this is a static event shared by every
                // VideoNote; detaching in Unloaded ends this instance's subscription.
                FileBrowser.OnCloseFileBrowserVideoNote += new FileBrowser.CloseFileBrowserVideoNote(FileBrowser_OnCloseFileBrowserVideoNote);
                btnChange.Click += new System.Windows.RoutedEventHandler(btnChange_Click);
            }
            else
            {
                btnCancel.Click -= new System.Windows.RoutedEventHandler(btnCancel_Click);
                btnRecord.Click -= new System.Windows.RoutedEventHandler(btnRecord_Click);
                btnSnap.Click -= new System.Windows.RoutedEventHandler(btnSnap_Click);
                btnStop.Click -= new System.Windows.RoutedEventHandler(btnStop_Click);
                btnRetake.Click -= new System.Windows.RoutedEventHandler(btnRetake_Click);
                btnDone.Click -= new System.Windows.RoutedEventHandler(btnDone_Click);
                btnRecordAgain.Click -= new System.Windows.RoutedEventHandler(btnRecordAgain_Click);
                medeleVideo.MediaEnded -= new System.Windows.RoutedEventHandler(medeleVideo_MediaEnded);
                medeleVideo.MediaOpened -= new RoutedEventHandler(medeleVideo_MediaOpened);
                timerPlay.Elapsed -= new ElapsedEventHandler(timerPlay_Elapsed);
                sldrVideoSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrVideoSlider_ValueChanged);
                sldrVolume.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);
                vidcap.OnRecordinglimitReached -= new HPCapture.RecordinglimitReached(vidcap_OnRecordinglimitReached);
                chkPlay.Click -= new System.Windows.RoutedEventHandler(chkPlay_Click);
                rbtnRewind.Click -= new System.Windows.RoutedEventHandler(rbtnRewind_Click);
                rbtnFwd.Click -= new System.Windows.RoutedEventHandler(rbtnFwd_Click);
                SetSlider -= new VideoNote.setslider(VideoNote_SetSlider);
                EndRecording -= new VideoNote.endRecording(VideoNote_EndRecording);
                wndControl.SizeChanged -= new System.Windows.SizeChangedEventHandler(wndControl_SizeChanged);
                sbCountDown.Completed -= new EventHandler(sbCountDown_Completed);
                cmbWebcam.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(cmbWebcam_SelectionChanged);
                cmbWebcam.DropDownOpened -= new EventHandler(cmbWebcam_DropDownOpened);
                uc_ErrorMessage.btnOk.Click -= new System.Windows.RoutedEventHandler(btnOk_Click);
                timerRewVideo.Tick -= new EventHandler(timerRewVideo_Tick);
                grdSnapshotMainGrid.MouseEnter -= new System.Windows.Input.MouseEventHandler(grdSnapshotMainGrid_MouseEnter);
                grdSnapshotMainGrid.MouseLeave -= new System.Windows.Input.MouseEventHandler(grdSnapshotMainGrid_MouseLeave);
                FileBrowser.OnCloseFileBrowserVideoNote -= new FileBrowser.CloseFileBrowserVideoNote(FileBrowser_OnCloseFileBrowserVideoNote);
                btnChange.Click -= new System.Windows.RoutedEventHandler(btnChange_Click);
            }
        }

        public void CloseVideo()
        {
            // Public way for a host to stop capture and hide the native video window without
            // closing this screen or raising events.
            vidcap.CloseInterfaces();
            if (null != vidcap.videoWinforhp)
            {
                vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
            }
        }

        private static bool openVideoStream(string videoFile, out DexterLib.MediaDetClass mediaDet, out DirectShowLib.AMMediaType aMMediaType)
        {
            // Opens the file with the DirectShow editing MediaDet object. If it reports any output
            // stream, stream 0 is selected and true is returned with a fresh media type marked as
            // video; with no streams, the COM object is released, mediaDet becomes null and false
            // is returned.
            mediaDet = new DexterLib.MediaDetClass();
            mediaDet.Filename = videoFile;
            int num3 = mediaDet.OutputStreams;
            for (int i = 0; i < num3; i++)
            {
                mediaDet.CurrentStream = i;
                aMMediaType = new DirectShowLib.AMMediaType();
                aMMediaType.majorType = DirectShowLib.MediaType.Video;
                return true;
            }
            Marshal.ReleaseComObject(mediaDet);
            mediaDet = null;
            aMMediaType = new DirectShowLib.AMMediaType();
            return false;
        }

        private void SetVideoSettings()
        {
            // The screen counts as the capture screen when Snap or Record is visible with its
            // initial caption; captions are compared against the localized resources, so the check
            // follows the current language.
            bool IsPhotoScreen = (btnSnap.Visibility == Visibility.Visible && btnSnap.Content.ToString() == (string)FindResource("VS_TakeSnapshot")) || (btnRecord.Visibility == Visibility.Visible && btnRecord.Content.ToString() == (string)FindResource("VS_RecordVideo")) ? true : false;

            if (IsPhotoScreen == true || Common.IsVideoFileLoaded == true || Common.IsPhotoFileLoaded == true)
            {
                // Capture screen or imported file: restart the snapshot preview on the current
                // device, writing snapshots to Image_{id}.bmp.
                vidcap.capturingMod = HPCapture.CapturingMod.Snapshot;
                vidcap.BmpFileName = CommonDataFunctions.ImagesPath + "\\Image_" + intNewNoteID.ToString() + ".bmp";
                strPhotoFile = CommonDataFunctions.ImagesPath + "\\Image_" + intNewNoteID.ToString() + ".bmp";
                vidcap.CloseInterfaces();
                // The interfaces are closed and 500 ms allowed to pass before preview restarts on
                // the newly chosen device.
                System.Threading.Thread.Sleep(500);
                vidcap.StartRecording();
                if (IsWebCamWindoaAnimationinProgress == false)
                {
                    Size videowindowSizeNew = ResizeVideoWindow(new Size(wndControl.RenderSize.Width, wndControl.RenderSize.Height));
                    vidcap.ResizeVideoWindow((int)NewLocationforVideoWindow.X, (int)NewLocationforVideoWindow.Y, (int)videowindowSizeNew.Width, (int)videowindowSizeNew.Height);
                }

                //To enable the active buttons
                if (btnSnap.Visibility == Visibility.Visible)
                {
                    btnSnap.IsEnabled = true;
                }

                if (btnRecord.Visibility == Visibility.Visible)
                {
                    btnRecord.IsEnabled = true;
                }

                if (Common.IsVideoFileLoaded == true || Common.IsPhotoFileLoaded == true)
                {
                    // With an imported file and no camera, every capture and playback part is
                    // hidden and the no-camera text shown; with a camera, Snap and Record come
                    // back.
                    if (Common.IsNoCamAvailable)
                    {
                        tblNoCamAvailable.Visibility = Visibility.Visible;
                        grdVideoFilebrowserContainer.Visibility = Visibility.Hidden;
                        grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Hidden;
                        grdProgressBar.Visibility = Visibility.Hidden;
                        grdVideoPlaybackControls.Visibility = Visibility.Hidden;
                        medeleVideo.Stop();
                        timerPlay.Stop();
                        medeleVideo.Source = null;
                        medeleVideo.Visibility = Visibility.Collapsed;
                        bsVideoProgress.Storyboard.Stop(grdProgressBar);

                        imgSnap.Source = null;
                        imgSnap.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        btnSnap.Visibility = Visibility.Visible;
                        btnRetake.Visibility = Visibility.Collapsed;
                        btnRecordAgain.Visibility = Visibility.Collapsed;
                        btnRecord.Visibility = Visibility.Visible;
                        btnRetake.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // Stop visible means a recording was running when the device changed, so a new
                // take starts on the new device with the recording layout.
                bool IsVideoScreen = (btnStop.Visibility == Visibility.Visible) ? true : false;
                if (IsVideoScreen)
                {
                    RecordVideo();
                    grdProgressBar.Visibility = System.Windows.Visibility.Visible;
                    progRecordVideo.Visibility = Visibility.Visible;
                    sldrVideoSlider.Visibility = System.Windows.Visibility.Hidden;
                    grdVideoPlaybackControls.Visibility = Visibility.Hidden;
                    btnDone.IsEnabled = false;
                    btnStop.IsEnabled = true;
                }
            }

            // Review state after an imported file (Record Again or Retake showing their review
            // captions): preview restarts and the capture buttons return, or the no-camera message
            // shows.
            if (((btnRecordAgain.Visibility == Visibility.Visible && btnRecordAgain.Content.ToString() == (string)FindResource("VR_RecordAgain")) || (btnRetake.Visibility == Visibility.Visible && btnRetake.Content.ToString() == (string)FindResource("SR_ReviewSnapshot"))) && (Common.IsVideoFileLoaded == true || Common.IsPhotoFileLoaded == true))
            {
                vidcap.capturingMod = HPCapture.CapturingMod.Snapshot;
                vidcap.BmpFileName = CommonDataFunctions.ImagesPath + "\\Image_" + intNewNoteID.ToString() + ".bmp";
                strPhotoFile = CommonDataFunctions.ImagesPath + "\\Image_" + intNewNoteID.ToString() + ".bmp";
                vidcap.CloseInterfaces();
                vidcap.StartRecording();

                //Set the Video Window Visibility
                if (IsWebCamWindoaAnimationinProgress == false)
                {
                    Size videowindowSizeNew = ResizeVideoWindow(new Size(wndControl.RenderSize.Width, wndControl.RenderSize.Height));
                    vidcap.ResizeVideoWindow((int)NewLocationforVideoWindow.X, (int)NewLocationforVideoWindow.Y, (int)videowindowSizeNew.Width, (int)videowindowSizeNew.Height);
                }

                if (Common.IsNoCamAvailable)
                {
                    tblNoCamAvailable.Visibility = Visibility.Visible;
                    grdVideoFilebrowserContainer.Visibility = Visibility.Hidden;
                    grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Hidden;
                    grdProgressBar.Visibility = Visibility.Hidden;
                    grdVideoPlaybackControls.Visibility = Visibility.Hidden;
                    medeleVideo.Stop();
                    timerPlay.Stop();
                    medeleVideo.Source = null;
                    medeleVideo.Visibility = Visibility.Collapsed;
                    bsVideoProgress.Storyboard.Stop(grdProgressBar);

                    imgSnap.Source = null;
                    imgSnap.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnSnap.Visibility = Visibility.Visible;
                    btnRetake.Visibility = Visibility.Collapsed;
                    btnRecordAgain.Visibility = Visibility.Collapsed;
                    btnRecord.Visibility = Visibility.Visible;
                    btnRetake.Visibility = Visibility.Collapsed;
                }
            }
        }

        private Size ResizeVideoWindow_Old(Size NewSize)
        {
            // Fits the window into a 1440×816 reference frame and scales fixed pixel offsets.
            // Example: a 1440×816 window has the same ratio (about 1.765), so the else branch
            // runs, giving size 555×417 and location (415, 36).
            double noteHorStart = 555;  // These values are in Pixels
            double noteVerStart = 417;
            double noteLeftStart = 415;
            double deltaY = 36; //Shifting of Y-axis without scaling
            double wndRatio = System.Convert.ToDouble(NewSize.Width) / System.Convert.ToDouble(NewSize.Height);
            double imgWidth = 1440; //Native resolution of a high end camera
            double imgHeight = 816;
            double imgRatio = imgWidth / imgHeight;
            Size NewVideoSize = new Size();
            Size NewVideoOffset = new Size();

            // Windows wider than 1440:816 are height-limited: the video height equals the window
            // height and the location's Y is fixed at 24.
            if (wndRatio > imgRatio)
            {
                NewVideoSize.Height = NewSize.Height;
                NewVideoSize.Width = NewVideoSize.Height * imgRatio;
                NewVideoOffset.Width = System.Convert.ToInt32(noteHorStart * NewVideoSize.Width / imgWidth);
                NewVideoOffset.Height = System.Convert.ToInt32(NewVideoOffset.Width * noteVerStart / noteHorStart);
                NewLocationforVideoWindow.X = System.Convert.ToInt32(noteLeftStart * NewSize.Width / imgWidth) + ((NewSize.Width - NewVideoSize.Width) / 4);
                NewLocationforVideoWindow.Y = 24;
            }
            else
            {
                NewVideoSize.Width = NewSize.Width;
                NewVideoSize.Height = NewVideoSize.Width / imgRatio;
                NewVideoOffset.Height = System.Convert.ToInt32(noteVerStart * NewVideoSize.Height / imgHeight);
                NewVideoOffset.Width = System.Convert.ToInt32(NewVideoOffset.Height * noteHorStart / noteVerStart);
                NewLocationforVideoWindow.X = System.Convert.ToInt32(noteLeftStart * NewSize.Width / imgWidth) + ((NewSize.Width - NewVideoSize.Width) / 4);
                NewLocationforVideoWindow.Y = System.Convert.ToInt32(NewSize.Height * deltaY / imgHeight);
            }

            return NewVideoOffset;
        }

        private Size ResizeVideoWindow(Size NewSize)
        {
            // Example: a 1920×1080 window has ratio 1.778, above 1.765, so the height-limited
            // branch runs with a video size of about 1906×1080.
            double noteHorStart = 555;  // These values are in Pixels
            double noteVerStart = 417;

            double noteHorStart1 = 402;
            double deltaY = 12;
            double imgWidth1 = 1440; //Native resolution of a high end camera
            double imgHeight1 = 816;

            double wndRatio = System.Convert.ToDouble(NewSize.Width) / System.Convert.ToDouble(NewSize.Height);
            double imgWidth = 1440; //Native resolution of a high end camera
            double imgHeight = 816;
            double imgRatio = imgWidth / imgHeight;
            float dpiX = 96;
            float dpiY = 96;
            // DPI is read from the host window, with 96 kept if that fails.
            try
            {
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(((System.Windows.Interop.HwndSource)(System.Windows.PresentationSource.FromVisual(System.Windows.Window.GetWindow(this)))).Handle);
                dpiX = graphics.DpiX;
                dpiY = graphics.DpiY;
            }
            catch (Exception )
            {
            }

            Size NewVideoSize = new Size();
            Size NewVideoOffset = new Size();

            if (wndRatio > imgRatio)
            {
                NewVideoSize.Height = NewSize.Height;
                NewVideoSize.Width = NewVideoSize.Height * imgRatio;
                NewVideoOffset.Width = System.Convert.ToInt32(noteHorStart * NewVideoSize.Width / imgWidth);
                NewVideoOffset.Height = System.Convert.ToInt32(NewVideoOffset.Width * noteVerStart / noteHorStart);
                NewLocationforVideoWindow.X = System.Convert.ToInt32(noteHorStart1 * NewSize.Width / imgWidth1) + ((NewSize.Width - NewVideoSize.Width) / 4);
                NewLocationforVideoWindow.Y = System.Convert.ToInt32(NewSize.Height * deltaY / imgHeight1) + ((NewSize.Height - NewVideoSize.Height) / 4);
            }
            else
            {
                NewVideoSize.Width = NewSize.Width;
                NewVideoSize.Height = NewVideoSize.Width / imgRatio;
                NewVideoOffset.Height = (noteVerStart * NewVideoSize.Height / imgHeight);
                NewVideoOffset.Width = NewVideoOffset.Height * noteHorStart / noteVerStart;
                NewLocationforVideoWindow.X = (noteHorStart1 * NewSize.Width / imgWidth1) + ((NewSize.Width - NewVideoSize.Width) / 4);
                NewLocationforVideoWindow.Y = (NewSize.Height * deltaY / imgHeight1) + ((NewSize.Height - NewVideoSize.Height) / 4);
            }

            // The returned size and NewLocationforVideoWindow end up taken from the screen: the
            // size is rectBackground's on-screen width and height, and the location is imgSnap's
            // top-left minus the host window's top-left. These replace the ratio-based values
            // computed above.
            var VideoUPleft = imgSnap.PointToScreen(new Point(0, 0));
            var ParentUpleft = Window.GetWindow(this).PointToScreen(new Point(0, 0));

            var ActualSize = rectBackground.RenderSize;
            var videoBounds1 = rectBackground.PointToScreen(new Point(0, 0));
            var videoBounds2 = rectBackground.PointToScreen(new Point(ActualSize.Width, ActualSize.Height));
            // Measuring both corners through PointToScreen gives the size in device pixels, the
            // same units the native video window is positioned in.
            double height = videoBounds2.Y - videoBounds1.Y;
            double width = videoBounds2.X - videoBounds1.X;

            NewVideoOffset.Height = height;
            NewVideoOffset.Width = width;
            NewLocationforVideoWindow.X = VideoUPleft.X - ParentUpleft.X;
            NewLocationforVideoWindow.Y = VideoUPleft.Y - ParentUpleft.Y;

            return NewVideoOffset;
        }

        /// <summary>
        /// Displays the help text for the video and snapshot screens
        /// </summary>

        private void GetSnapHelpText()
        {
            // Three paragraphs: keep the photo; change the photo (after an import) or retake
            // (after a snapshot); cancel. Assigning a new Document replaces any earlier help text.
            FlowDocument flowDoc = new FlowDocument();
            Run runKeepPhoto = new Run();
            Paragraph paragraph = new Paragraph();

            // Creating Keep Photo text
            runKeepPhoto = new Run(rtbHelpText.FindResource("SR_ReviewPhotoToKeep").ToString());
            paragraph = new Paragraph();
            paragraph.Inlines.Add(runKeepPhoto);
            flowDoc.Blocks.Add(paragraph);

            if (Common.IsPhotoFileLoaded)
            {
                runKeepPhoto = new Run(rtbHelpText.FindResource("Video_HelpTextchangePhoto").ToString());
            }
            else
            {
                runKeepPhoto = new Run(rtbHelpText.FindResource("SR_ReviewPhotoToRetake").ToString());
            }
            paragraph = new Paragraph();
            paragraph.Inlines.Add(runKeepPhoto);
            flowDoc.Blocks.Add(paragraph);

            // Creating Cancel Text
            runKeepPhoto = new Run(rtbHelpText.FindResource("Video_CancelAudio").ToString());
            paragraph = new Paragraph();
            paragraph.Inlines.Add(runKeepPhoto);
            flowDoc.Blocks.Add(paragraph);

            rtbHelpText.Document = flowDoc;
        }

        private void GetSnapHelpTextForTakeAPhoto()
        {
            // Two paragraphs shown after Retake while the preview runs again.
            FlowDocument flowDoc = new FlowDocument();
            Run runKeepPhoto = new Run();
            Paragraph paragraph = new Paragraph();

            // Creating Keep Photo text
            runKeepPhoto = new Run(rtbHelpText.FindResource("SR_ReviewPhotoToKeep").ToString());
            paragraph = new Paragraph();
            paragraph.Inlines.Add(runKeepPhoto);
            flowDoc.Blocks.Add(paragraph);

            runKeepPhoto = new Run(rtbHelpText.FindResource("SR_ReviewPhotoToTakeRetake").ToString());
            paragraph = new Paragraph();
            paragraph.Inlines.Add(runKeepPhoto);
            flowDoc.Blocks.Add(paragraph);

            rtbHelpText.Document = flowDoc;
        }

        private void GetVideoProgressText()
        {
            FlowDocument flowDoc = new FlowDocument();
            Paragraph paragraph = new Paragraph();

            //Getting the resource string
            string keyVal = this.FindResource("VP_RecordFinished").ToString();
            string stopRecordingMessage = this.FindResource("Media_Stop_Recording").ToString();

            int start = keyVal.ToLower().IndexOf(stopRecordingMessage.ToLower(), 0);
            // Matching ignores case; no match, or a match at index 0, shows the whole text plain.
            if (start > 0)
            {
                int strlen = keyVal.Length;
                string str1 = keyVal.Substring(0, start);

                int strlen2 = stopRecordingMessage.Length;

                string str2 = keyVal.Substring(start, strlen2);
                string str3 = keyVal.Substring(start + strlen2, strlen - (start + strlen2));

                Run str = new Run(str1);
                paragraph.Inlines.Add(str);

                Bold stopRecord = new Bold(new Run(str2));
                paragraph.Inlines.Add(stopRecord);

                Run estr = new Run(str3);
                paragraph.Inlines.Add(estr);
            }
            else
            {
                Run hstr = new Run(keyVal);
                paragraph.Inlines.Add(hstr);
            }

            flowDoc.Blocks.Add(paragraph);
            rtbHelpText.Document = flowDoc;
        }

        private void GetVideoReviewText()
        {
            // Review help: keep the video; change the video (after an import) or record again
            // (after a take); cancel.
            FlowDocument flowDoc = new FlowDocument();
            Run runKeepVideo = new Run();
            Paragraph paragraph = new Paragraph();

            // Creating Keep Video text
            runKeepVideo = new Run(rtbHelpText.FindResource("VR_KeepVideoText").ToString());
            paragraph.Inlines.Add(runKeepVideo);
            flowDoc.Blocks.Add(paragraph);

            paragraph = new Paragraph();

            // Creating Cancel Re-record text
            if (Common.IsVideoFileLoaded)
            {
                runKeepVideo = new Run(rtbHelpText.FindResource("Video_HelpTextchangeVideo").ToString());
            }
            else
            {
                runKeepVideo = new Run(rtbHelpText.FindResource("VR_RecordAgainText").ToString());
            }
            paragraph.Inlines.Add(runKeepVideo);
            flowDoc.Blocks.Add(paragraph);

            // To Create Cancel text
            paragraph = new Paragraph();
            runKeepVideo = new Run(rtbHelpText.FindResource("VR_CancelText").ToString());
            paragraph.Inlines.Add(runKeepVideo);
            flowDoc.Blocks.Add(paragraph);

            rtbHelpText.Document = flowDoc;
        }

        private void GetMainHelpText()
        {
            // The bold title always shows; the camera and countdown paragraphs only when a camera
            // exists; the closing help paragraph always.
            FlowDocument flowDoc = new FlowDocument();
            Run runKeepPhoto = new Run();
            Paragraph paragraph = new Paragraph();
            Bold boldRun = new Bold(new Run(rtbHelpText.FindResource("VS_Title").ToString()));
            paragraph = new Paragraph();
            paragraph.Inlines.Add(boldRun);
            flowDoc.Blocks.Add(paragraph);

            if (Common.IsNoCamAvailable == false)
            {
                // To create Help text
                paragraph = new Paragraph();
                runKeepPhoto = new Run(rtbHelpText.FindResource("VS_HelpText").ToString());
                paragraph.Inlines.Add(runKeepPhoto);
                flowDoc.Blocks.Add(paragraph);

                paragraph = new Paragraph();
                runKeepPhoto = new Run(rtbHelpText.FindResource("VS_DelayHelpText").ToString());
                paragraph.Inlines.Add(runKeepPhoto);
                flowDoc.Blocks.Add(paragraph);
            }

            // To create Help text
            paragraph = new Paragraph();
            runKeepPhoto = new Run(rtbHelpText.FindResource("Video_HelpText1").ToString());
            paragraph.Inlines.Add(runKeepPhoto);
            flowDoc.Blocks.Add(paragraph);
            rtbHelpText.Document = flowDoc;
        }
        #endregion

        #region "Private Methods"

        private void RewindVideo()
        {
            // Rewind starts paused at the slider position with play mode on; timerRewVideo then
            // steps the position back tick by tick.
            chkPlay.IsChecked = true;
            medeleVideo.Position = new TimeSpan((long)sldrVideoSlider.Value);
            medeleVideo.Pause();
            timerPlay.Stop();
            timerRewVideo.Start();
        }

        private void UpdateSheenEffect()
        {
            // Sheen width in pixels is proportional to progress. Example: slider width 400,
            // Maximum 600,000,000 ticks (60 s) and Value 150,000,000 give 100.
            sldrVideoSlider.SheenValue = sldrVideoSlider.RenderSize.Width / sldrVideoSlider.Maximum * sldrVideoSlider.Value;
        }

        private void ResetControls()
        {
            // Puts the screen back in its initial capture state: hides the file browser and its
            // error layers, stops the countdown and progress animations, clears media and
            // snapshot, resets buttons, captions and help text.
            if (uc_FileBrowser.Visibility == System.Windows.Visibility.Visible)
            {
                uc_FileBrowser.Visibility = System.Windows.Visibility.Hidden;
                uc_FileBrowser.uc_ErrorMessageControl.Visibility = System.Windows.Visibility.Hidden;
                uc_FileBrowser.ErrorTransparentBG.Visibility = System.Windows.Visibility.Hidden;
            }
            tblNoCamAvailable.Visibility = Visibility.Collapsed;
            grdVideoFilebrowserContainer.Visibility = Visibility.Hidden;
            grdSnapshotRecordVideoBtnContainer.Visibility = System.Windows.Visibility.Visible;
            sbCountDown.Stop(grdCancelDoneBtnContainer);
            progRecordVideo.Visibility = System.Windows.Visibility.Visible;
            bsVideoProgress.Storyboard.Stop(grdProgressBar);
            sldrVideoSlider.Visibility = Visibility.Hidden;
            grdProgressBar.Visibility = Visibility.Hidden;
            CheckBox chkMute = (CheckBox)this.Template.FindName("chkMute", this);
            chkMute.IsChecked = false;
            // The end label goes back to the 2-minute recording length shown before a take.
            lblVideoTime.Content = "00:02:00";
            grdVideoPlaybackControls.Visibility = Visibility.Hidden;
            btnDone.IsEnabled = false;
            btnRetake.Visibility = System.Windows.Visibility.Collapsed;
            btnSnap.Visibility = System.Windows.Visibility.Visible;
            btnStop.IsEnabled = true;
            btnStop.Visibility = Visibility.Collapsed;
            btnRecord.Visibility = System.Windows.Visibility.Visible;
            btnRecordAgain.Visibility = System.Windows.Visibility.Collapsed;
            imgSnap.Source = null;
            imgSnap.Visibility = Visibility.Hidden;
            medeleVideo.Source = null;
            medeleVideo.Visibility = Visibility.Collapsed;
            chkPlay.IsChecked = false;
            rbtnFwd.IsChecked = false;
            rbtnRewind.IsChecked = false;

            //Video help text
            GetMainHelpText();
            grdSnapshotRecordVideoBtnContainer.IsEnabled = true;
            btnCancel.Content = this.FindResource("Common_btnCancel").ToString();
            cmbWebcam.IsEnabled = true;
            uc_ErrorMessage.Visibility = Visibility.Collapsed;
            btnSnap.IsEnabled = true;
            btnRecord.IsEnabled = true;
            // GetAvailableCams only picks a fallback device while DefaultCam is null, so clearing
            // it here lets the next listing choose again.
            vidcap.DefaultCam = null;
        }

        /// <summary>
        /// This function hides the video window when page is switched to either Edit or Configure screen.
        /// </summary>
        public bool HideVideoWindow()
        {
            // Returns false before the controls are looked up. Otherwise it cancels and returns
            // true when nothing is worth keeping (no playback slider, nothing playing and no
            // Retake button) or when the file browser is open; a finished take or snapshot keeps
            // the screen and returns false.
            if (grdVideoPlaybackControls != null)
            {
                if ((sldrVideoSlider.Visibility != System.Windows.Visibility.Visible && !boolIsPlaying &&
                        btnRetake.Visibility != System.Windows.Visibility.Visible) ||
                         uc_FileBrowser.Visibility == System.Windows.Visibility.Visible)
                {
                    // Cancel with IsCancelClicked false, as opposed to the Cancel button's true.
                    Cancel(true, false);
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        private void DeleteVideoFiles()
        {
            // Removes the capture object's video and bitmap files, only after a recording or video
            // import; the paths are cleared, so a second call finds nothing to delete.
            if (HasRecordedVideo == true)
            {
                if (vidcap != null)
                {
                    if (vidcap.VideoFileName != null)
                    {
                        if (vidcap.VideoFileName.Trim() != string.Empty)
                        {
                            if (File.Exists(vidcap.VideoFileName))
                            {
                                File.Delete(vidcap.VideoFileName);
                            }
                            vidcap.VideoFileName = string.Empty;
                        }
                    }
                }
                if (vidcap.BmpFileName != null)
                {
                    if (vidcap.BmpFileName.Trim() != string.Empty)
                    {
                        if (File.Exists(vidcap.BmpFileName))
                        {
                            File.Delete(vidcap.BmpFileName);
                        }
                        vidcap.BmpFileName = string.Empty;
                    }
                }
            }
        }

        private void DeleteTempFiles()
        {
            // Removes the imported copies and clears their paths; any exception is swallowed, so a
            // file that cannot be deleted does not stop the import or save that called this.
            try
            {
                if (strVideoFile != null)
                {
                    if (strVideoFile.Trim() != string.Empty)
                    {
                        if (File.Exists(strVideoFile))
                        {
                            File.Delete(strVideoFile);
                        }
                        strVideoFile = string.Empty;
                    }
                }

                if (strPhotoFile != null)
                {
                    if (strPhotoFile.Trim() != string.Empty)
                    {
                        if (File.Exists(strPhotoFile))
                        {
                            File.Delete(strPhotoFile);
                        }
                        strPhotoFile = string.Empty;
                    }
                }
            }
            catch
            {
            }
        }


        public void Cancel(bool BmpCaptureRequired, bool IsCancelClicked)
        {
            // Teardown runs only while the control container is visible, meaning the screen is
            // open; BmpCaptureRequired is handed to the capture object before its interfaces
            // close.
            Grid grdControlContainer = (Grid)this.Template.FindName("grdControlContainer", this);
            if (grdControlContainer != null)
            {
                if (grdControlContainer.Visibility == Visibility.Visible)
                {
                    if (vidcap != null)
                    {
                        vidcap.BmpCaptureRequired = BmpCaptureRequired;
                        vidcap.CloseInterfaces();
                    }
                    DeleteVideoFiles();
                    if (grdSnapshotRecordVideoBtnContainer != null)
                    {
                        grdSnapshotRecordVideoBtnContainer.IsEnabled = false;
                    }
                    // Stopping the countdown keeps sbCountDown_Completed from taking a photo or
                    // starting a recording after the screen has closed.
                    if (sbCountDown != null)
                    {
                        sbCountDown.Stop(grdCancelDoneBtnContainer);
                    }
                    if (medeleVideo != null)
                    {
                        medeleVideo.Stop();
                    }
                    StartCloseAnimationAfterCancel();
                }
            }

            // The Common import flags are cleared in every case, even when the screen was not
            // open.
            Common.IsVideoFileLoaded = false;
            Common.IsPhotoFileLoaded = false;
            Common.IsAudioFileLoaded = false;
            Common.IsBackgroundPhotoFileLoaded = false;
        }

        private void StartCloseAnimationAfterCancel()
        {
            // Plays the shared close storyboard on the control container and raises VideoClosed;
            // unlike Close, it does not touch capture or this control's visibility.
            Storyboard sb;
            Grid LoderContainer3;
            sb = ((Storyboard)this.FindResource("OnCloseWindowClick"));
            LoderContainer3 = (Grid)this.Template.FindName("grdControlContainer", this);
            sb.Begin(LoderContainer3, true);

            if (VideoClosed != null)
            {
                VideoClosed();
            }
        }

        private void ClickPhoto()
        {
            // Switches to the photo-review layout, writes the current frame to BmpFileName (set
            // earlier by OpenPreview or SetVideoSettings) and shows it; closing the interfaces
            // afterwards ends the live preview.
            _noteType = NoteObject.NoteType.image;
            btnSnap.Visibility = Visibility.Collapsed;
            btnDone.IsEnabled = true;
            btnRecord.Visibility = Visibility.Collapsed;
            btnRetake.Visibility = Visibility.Visible;
            vidcap.capturingMod = HPCapture.CapturingMod.Snapshot;
            vidcap.CaptureToImg();
            imgSnap.Visibility = Visibility.Visible;
            imgSnap.Source = CommonDataFunctions.GetNoteImageSource(vidcap.BmpFileName);
            vidcap.CloseInterfaces();
            GetSnapHelpText();
            cmbWebcam.IsEnabled = true;
        }

        private void CaptureSnap()
        {
            // With the countdown box ticked, the buttons are disabled and the countdown starts,
            // and sbCountDown_Completed later calls ClickPhoto; otherwise the photo is taken at
            // once. The source list stays locked until the photo is taken.
            IsVideoCaptured = false;
            cmbWebcam.IsEnabled = false;
            if (chk3Sec.IsChecked.Value)
            {
                grdSnapshotRecordVideoBtnContainer.IsEnabled = false;
                btnDone.IsEnabled = false;
                btnCancel.Content = this.FindResource("Common_btnCancel").ToString();
                sbCountDown.Begin(grdCancelDoneBtnContainer, true);
            }
            else
            {
                ClickPhoto();
            }
        }

        private void SetPlayMode()
        {
            // Stopped review state: slider, sheen and position at zero, speed 1, progress bar
            // collapsed, media element stopped and hidden so the thumbnail shows. Volume is set to
            // 1 only while the volume labels have not been found, that is, before the volume
            // slider was first moved.
            if (lblVolumeText == null)
            {
                sldrVolume.Value = 1;
            }
            chkPlay.IsChecked = false;
            sldrVideoSlider.Visibility = Visibility.Visible;
            // The progress area moves up 50 units so the playback slider sits in place of the
            // progress bar; StartRecording uses -30 for the recording layout.
            grdProgressBar.Margin = new Thickness(0, -50, 0, 0);
            sldrVideoSlider.SheenValue = sldrVideoSlider.Value = 0;
            speedFactor = 1;
            medeleVideo.SpeedRatio = speedRatio = 1;
            medeleVideo.Position = new TimeSpan(0);
            speedFactor = 1;
            progRecordVideo.Visibility = Visibility.Collapsed;
            boolIsPlaying = false;
            medeleVideo.Stop();
            medeleVideo.Visibility = Visibility.Collapsed;
        }

        public void Open()
        {
            try
            {
                //to apply the setting focus method to VideoNote screen
                Common.SetFocus(false);
                Common.IsVideoScreenOpened = true;

                if (!SmartCenter_Hosted_Application.WindowMain._timerWatch.IsEnabled)
                {
                    SmartCenter_Hosted_Application.WindowMain._timerWatch.Start();
                }
                this.Visibility = Visibility.Visible;
                Storyboard sb;
                Grid grdControlContainer;
                // A fresh clone per Open carries this call's Completed handler, so handlers do not
                // pile up on the shared resource across openings.
                sb = ((Storyboard)this.FindResource("OnOpenWindowClick")).Clone();
                sb.Completed += new EventHandler(sb_Completed);
                grdControlContainer = (Grid)this.Template.FindName("grdControlContainer", this);
                sb.Begin(grdControlContainer, true);
                IsWebCamWindoaAnimationinProgress = true;

                ResetControls();
                // Every file name from here on depends on this ID, so it must be reserved before
                // any preview or capture starts.
                intNewNoteID = objNoteClass.GetNewNoteID();
                HasRecordedVideo = false;
                vidcap.PreviewControlhandle = handle;
                grdCancelDoneBtnContainer.IsEnabled = true;
                chk3Sec.IsEnabled = true;
                btnCancel.IsEnabled = true;
                btnDone.IsEnabled = false;
                // Suppresses the SelectionChanged that the assignment of the default webcam two
                // lines down would raise.
                toSetWebcam = false;
                GetAvailableCams();
                cmbWebcam.SelectedValue = UserClass._DefaultWebcam;
                OpenPreview(true);
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                Common.HandleError(ex, this);
            }
        }

        /// <summary>
        /// Sets the Selected HP TS Camera
        /// </summary>
        /// <param name="SelectedCam">Selected Cam Name</param>
        private void SetSelectedCam(string SelectedCam)
        {
            if (vidcap != null)
            {
                // Device names are compared trimmed and case-insensitively; the first match
                // becomes the capture device, and no match leaves the previous device in place.
                DirectShowLib.DsDevice[] arrCameraDevices = vidcap.GetAllVideoDevices();

                foreach (DirectShowLib.DsDevice cam in arrCameraDevices)
                {
                    //Get the Default Cam
                    if (cam.Name.Trim().ToLower() == SelectedCam.Trim().ToLower())
                    {
                        vidcap.DefaultCam = cam;
                        ContentSite.Content = vidcap.DefaultCam.Name;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Available Cameras
        /// </summary>
        private void GetAvailableCams()
        {
            if (vidcap != null)
            {
                // Rebuilds the list with USB devices only (DevicePath containing "usb" in any
                // case), followed by the video-file and photo-file entries. The device used is the
                // saved default if listed, else the first USB device, else device 0, and that name
                // is written back as the default.
                cmbWebcam.Items.Clear();
                ContentSite.Content = "";

                DirectShowLib.DsDevice[] arrCameraDevices = vidcap.GetAllVideoDevices();

                objUser = objUserClass.GetUserDetails(CommonDataFunctions.familyID);

                if (arrCameraDevices != null)
                {
                    if (arrCameraDevices.Length > 0)
                    {
                        // With no saved default, device 0's name becomes the default before the
                        // list is filled.
                        if (UserClass._DefaultWebcam == string.Empty)
                        {
                            UserClass._DefaultWebcam = arrCameraDevices[0].Name;
                            ContentSite.Content = UserClass._DefaultWebcam;
                        }

                        DirectShowLib.DsDevice UsbCamDevice = null;

                        for (int i = 0; i < arrCameraDevices.Length; i++)
                        {
                            string pinfo = ((DirectShowLib.DsDevice)arrCameraDevices.GetValue(i)).Name;
                            if (((DirectShowLib.DsDevice)arrCameraDevices.GetValue(i)).DevicePath.ToLowerInvariant().Contains("usb"))
                            {
                                // Only the first USB device added to the list is kept as the
                                // fallback.
                                if (cmbWebcam.Items.Count == 0)
                                {
                                    UsbCamDevice = (DirectShowLib.DsDevice)arrCameraDevices.GetValue(i);
                                }
                                cmbWebcam.Items.Add(pinfo);

                                if (pinfo == UserClass._DefaultWebcam)
                                {
                                    vidcap.DefaultCam = ((DirectShowLib.DsDevice)arrCameraDevices.GetValue(i));
                                    ContentSite.Content = ((DirectShowLib.DsDevice)arrCameraDevices.GetValue(i)).Name;
                                }
                            }
                        }

                        if (vidcap.DefaultCam == null)
                        {
                            if (UsbCamDevice != null)
                            {
                                vidcap.DefaultCam = UsbCamDevice;
                                ContentSite.Content = UsbCamDevice.Name;
                                UserClass._DefaultWebcam = ContentSite.Content.ToString();
                            }
                            else
                            {
                                vidcap.DefaultCam = ((DirectShowLib.DsDevice)arrCameraDevices.GetValue(0));
                                ContentSite.Content = ((DirectShowLib.DsDevice)arrCameraDevices.GetValue(0)).Name;
                                UserClass._DefaultWebcam = ContentSite.Content.ToString();
                            }
                        }

                        Common.IsNoCamAvailable = false;
                    }
                }

                // With no devices, the no-camera message shows, the capture buttons hide, the
                // localized "select source" text becomes the displayed default, and the combo
                // handler is re-armed.
                if (!(arrCameraDevices.Length > 0))
                {
                    toSetWebcam = true;
                    tblNoCamAvailable.Visibility = Visibility.Visible;
                    ContentSite.Content = this.FindResource("Video_SelectSource").ToString();
                    UserClass._DefaultWebcam = ContentSite.Content.ToString();
                    Common.IsNoCamAvailable = true;
                    grdSnapshotRecordVideoBtnContainer.Visibility = Visibility.Hidden;
                }

                // The two file entries always come after the cameras, so Items[0] is the first USB
                // camera when one exists.
                cmbWebcam.Items.Add(this.FindResource("Video_ext_Video").ToString());
                cmbWebcam.Items.Add(this.FindResource("Video_ext_Photo").ToString());

                // set first time only
                if (arrCameraDevices == null)
                {
                    if (vidcap.DefaultCam == null)
                    {
                        UserClass._DefaultWebcam = cmbWebcam.Items[0].ToString();
                        ContentSite.Content = UserClass._DefaultWebcam;
                    }
                }
            }//end if videocapture
        }

        private void OpenPreview(bool ToResizeWindow)
        {
            try
            {
                // Starts the snapshot preview writing to Image_{id}.bmp. With true, the native
                // window is moved to the far corner of the virtual screen at zero size, out of
                // sight during the open animation; with false, it is placed over the preview area
                // at once.
                vidcap.capturingMod = HPCapture.CapturingMod.Snapshot;
                vidcap.BmpFileName = CommonDataFunctions.ImagesPath + "\\Image_" + intNewNoteID.ToString() + ".bmp";
                strPhotoFile = CommonDataFunctions.ImagesPath + "\\Image_" + intNewNoteID.ToString() + ".bmp";
                vidcap.StartRecording();

                //Set the Video Window Visibility
                if (ToResizeWindow)
                {
                    vidcap.ResizeVideoWindow((int)SystemParameters.VirtualScreenWidth, (int)SystemParameters.VirtualScreenHeight, 0, 0);
                }
                else
                {
                    Size videowindowSizeNew = ResizeVideoWindow(new Size(wndControl.RenderSize.Width, wndControl.RenderSize.Height));
                    vidcap.ResizeVideoWindow((int)NewLocationforVideoWindow.X, (int)NewLocationforVideoWindow.Y, (int)videowindowSizeNew.Width, (int)videowindowSizeNew.Height);
                }
            }
            catch (Exception ex)
            {
                // On failure capture is closed, the native window hidden, the exception logged and
                // the message shown.
                vidcap.CloseInterfaces();

                if (vidcap.videoWinforhp != null)
                {
                    vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
                }
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                ShowError(ex.Message);
            }
        }

        public void Close()
        {
            // Stops capture and playback, hides this control, plays the close storyboard and
            // raises VideoClosed; SaveNote calls it before raising OpenEditNote.
            vidcap.CloseInterfaces();
            medeleVideo.Stop();
            this.Visibility = Visibility.Collapsed;
            Storyboard sb;
            Grid grdControlContainer;
            sb = ((Storyboard)this.FindResource("OnCloseWindowClick"));
            grdControlContainer = (Grid)this.Template.FindName("grdControlContainer", this);
            sb.Begin(grdControlContainer, true);

            if (VideoClosed != null)
            {
                VideoClosed();
            }
        }

        private void StartRecording()
        {
            try
            {
                // Returns at once when a recording is already running, so a second start during a
                // countdown or double click does nothing.
                if ((vidcap.IsCapturing == true) && (vidcap.isVideoRecordingOn == true))
                {
                    return;
                }
                else
                {
                    btnSnap.Visibility = Visibility.Collapsed;
                    btnRecord.Visibility = Visibility.Collapsed;
                    btnRecordAgain.Visibility = Visibility.Collapsed;
                    btnStop.Visibility = Visibility.Visible;
                    imgSnap.Source = null;
                    imgSnap.Visibility = Visibility.Hidden;
                    medeleVideo.Source = null;
                    medeleVideo.Visibility = Visibility.Collapsed;
                    _noteType = NoteObject.NoteType.record;
                    vidcap.capturingMod = HPCapture.CapturingMod.Record;
                    // Files of the previous take are deleted before the new name is set, since
                    // DeleteVideoFiles reads vidcap.VideoFileName.
                    DeleteVideoFiles();
                    // New take name, e.g. VideosPath\Video_42_2.wmv for ID 42 when the counter is
                    // at 2.
                    vidcap.VideoFileName = CommonDataFunctions.VideosPath + "\\Video_" + intNewNoteID.ToString() + "_" + (tempFileExt++).ToString() + ".wmv";
                    vidcap.StartCapturing();

                    Size videowindowSizeNew = ResizeVideoWindow(new Size(wndControl.RenderSize.Width, wndControl.RenderSize.Height));
                    vidcap.ResizeVideoWindow((int)NewLocationforVideoWindow.X, (int)NewLocationforVideoWindow.Y, (int)videowindowSizeNew.Width, (int)videowindowSizeNew.Height);

                    GetVideoProgressText();
                    grdProgressBar.Visibility = Visibility.Visible;
                    progRecordVideo.Visibility = Visibility.Visible;
                    // Recording layout: the progress area moves up 30 units, the playback slider
                    // hides, and the end label shows the 2-minute limit.
                    grdProgressBar.Margin = new Thickness(0, -30, 0, 0);
                    sldrVideoSlider.Visibility = Visibility.Hidden;
                    lblVideoTime.Content = "00:02:00";

                    dtStartVideo = System.DateTime.Now;
                    // The 2-minute progress animation starts with the capture; Cancel/Done and the
                    // countdown box stay disabled until StopNote enables them.
                    bsVideoProgress.Storyboard.Begin(grdProgressBar, true);
                    grdCancelDoneBtnContainer.IsEnabled = false;
                    chk3Sec.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                if (vidcap.videoWinforhp != null)
                {
                    vidcap.videoWinforhp.put_Visible(DirectShowLib.OABool.False);
                }
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                ShowError(ex.Message);
            }
        }

        public void RecordVideo()
        {
            // IsVideoCaptured sends the countdown to StartRecording, and HasRecordedVideo lets
            // DeleteVideoFiles clean up this take later; the rewind timer is stopped so it cannot
            // move the slider during recording.
            IsVideoCaptured = true;
            HasRecordedVideo = true;
            timerRewVideo.Stop();
            cmbWebcam.IsEnabled = false;
            if (chk3Sec.IsChecked.Value)
            {
                grdSnapshotRecordVideoBtnContainer.IsEnabled = false;
                btnCancel.Content = this.FindResource("Common_btnCancel").ToString();
                sbCountDown.Begin(grdCancelDoneBtnContainer, true);
            }
            else
            {
                StartRecording();
            }
        }

        public void StopNote()
        {
            try
            {
                // Ends a take: help text switches to review, the progress animation stops and the
                // capture interfaces close before the thumbnail bitmap and video file are loaded.
                // Any exception is logged and the remaining steps are skipped.
                GetVideoReviewText();
                bsVideoProgress.Storyboard.Stop(grdProgressBar);
                vidcap.CloseInterfaces();
                imgSnap.Source = CommonDataFunctions.GetNoteImageSource(vidcap.BmpFileName);
                imgSnap.Visibility = Visibility.Visible;
                System.IO.FileSystemInfo fileInfo = new System.IO.FileInfo(vidcap.VideoFileName);
                if (fileInfo != null)
                {
                    fileInfo.Refresh();
                }

                medeleVideo.Source = new System.Uri(vidcap.VideoFileName);
                btnDone.IsEnabled = true;

                btnStop.Visibility = Visibility.Collapsed;
                btnRecordAgain.Visibility = Visibility.Visible;
                btnRecordAgain.IsEnabled = true;
                SetPlayMode();
                // Duration is the capture object's end time minus its start time, e.g. started at
                // 10:00:05 and ended at 10:00:50 gives 45 seconds, 450,000,000 ticks and
                // "00:00:45".
                tsVideoTime = vidcap.RecordingEndTime.Subtract(vidcap.RecordingStarttime);
                sldrVideoSlider.Maximum = tsVideoTime.Ticks;
                lblVideoTime.Content = tsVideoTime.ToString().Substring(0, 8);
                grdCancelDoneBtnContainer.IsEnabled = true;
                chk3Sec.IsEnabled = true;
                cmbWebcam.IsEnabled = true;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        public bool SaveNote()
        {
            // The webcam setting stored for the family is the first combo entry, and the in-memory
            // default becomes the selected entry when there is one.
            objUserClass.SaveUserWebcamSettings(CommonDataFunctions.familyID, cmbWebcam.Items[0].ToString());
            if (cmbWebcam.SelectedValue != null)
            {
                UserClass._DefaultWebcam = cmbWebcam.SelectedValue.ToString();
            }
            videoFileName = string.Empty;
            // The image path defaults to the capture object's snapshot bitmap; the branches below
            // replace it according to where the media came from.
            string strImagePath = vidcap.BmpFileName;

            if (Common.IsVideoFileLoaded)
            {
                // Imported video: the temp copy goes to Video_{id}{ext}, and the thumbnail beside
                // it with a .bmp extension, e.g. Video_42.mp4 and Video_42.bmp. Without an
                // extracted thumbnail the image path is left empty. The temp copies are then
                // deleted.
                string strExtn = System.IO.Path.GetExtension(strVideoFile).Trim().ToLowerInvariant();
                videoFileName = CommonDataFunctions.VideosPath + "\\Video_" + intNewNoteID.ToString() + strExtn;
                strImagePath = videoFileName.Replace(strExtn, ".bmp");

                System.IO.File.Copy(strVideoFile, videoFileName, true);
                if (!string.IsNullOrEmpty(strPhotoFile))
                {
                    System.IO.File.Copy(strPhotoFile, strImagePath, true);
                }
                else
                {
                    strImagePath = string.Empty;
                }
                DeleteTempFiles();
            }
            if (Common.IsPhotoFileLoaded)
            {
                // Imported photo: the copy made at import is used in place and also becomes the
                // capture object's bitmap name.
                strImagePath = strPhotoFile;
                vidcap.BmpFileName = strImagePath;
            }

            // A recorded take is saved only when no import flag is set; the video goes to the name
            // DeleteFile settles on, with the bitmap beside it, and the take's temp files are
            // deleted.
            if (vidcap.VideoFileName != null && vidcap.VideoFileName.Trim() != string.Empty && Common.IsVideoFileLoaded == false && Common.IsPhotoFileLoaded == false)
            {
                videoFileName = CommonDataFunctions.VideosPath + "\\Video_" + intNewNoteID.ToString() + ".wmv";
                int Count = 1;
                videoFileName = DeleteFile(videoFileName, Count, intNewNoteID.ToString());
                strImagePath = videoFileName.Replace(".wmv", ".bmp");
                System.IO.File.Copy(vidcap.VideoFileName, videoFileName, true);
                System.IO.File.Copy(vidcap.BmpFileName, strImagePath, true);
                DeleteVideoFiles();
            }

            if (OpenEditNote != null)
            {
                // The note is named "Note{id}", gets a fixed background, the type chosen by
                // capture or import, the user's font, the media paths, the duration and a random
                // position.
                NoteObject notObj = new NoteObject();
                notObj.NoteName = "Note" + intNewNoteID.ToString();
                notObj.NoteBGColor = "moon.jpg";
                notObj.NoteState = _noteType;
                notObj.NoteFont = UserClass._FontFamily;
                notObj.ImageFileName = strImagePath;
                notObj.VideoFileName = videoFileName;
                notObj.VideoDuration = tsVideoTime;
                double TempPositionX = 0;
                double TempPositionY = 0;
                CommonDataFunctions.GetRandomPosition(out TempPositionX, out TempPositionY);
                notObj.PositionX = TempPositionX;
                notObj.PositionY = TempPositionY;

                // Close runs before OpenEditNote, so capture is stopped and VideoClosed raised
                // before the receiver opens the editor. Exceptions from the file copies above are
                // not caught here.
                Close();
                OpenEditNote(notObj);
            }

            Common.IsVideoFileLoaded = false;
            Common.IsPhotoFileLoaded = false;
            Common.IsAudioFileLoaded = false;
            Common.IsBackgroundPhotoFileLoaded = false;
            return true;
        }

        private static string DeleteFile(string strPath1, int Count, string ID)
        {
            // Finds a usable target: if deleting strPath1 throws, Video_{Count}_{ID}.wmv is tried
            // with Count rising. Each call stores its path in videoFileName first, so the returned
            // value is the last path tried. Example ID 42: Video_42.wmv locked → Video_1_42.wmv;
            // if that also fails → Video_2_42.wmv. A missing file is used as is.
            videoFileName = strPath1;
            try
            {
                if (File.Exists(strPath1))
                {
                    File.Delete(strPath1);
                }
            }
            catch
            {
                strPath1 = CommonDataFunctions.VideosPath + "\\Video_" + Count + "_" + ID + ".wmv";
                Count++;
                DeleteFile(strPath1, Count, ID);
            }
            return videoFileName;
        }

        #endregion

    }
}
