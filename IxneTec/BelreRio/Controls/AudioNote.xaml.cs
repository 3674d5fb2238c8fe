/*
 * Runs one screen that records a voice note from the microphone or imports an existing audio file,
 * plays it back, and then either hands it on as a new note or discards it. Recording writes
 * `Voice_{noteId}_{suffix}` files under `AudioPath` through `RecordUsingDX`. A separate
 * DirectSound capture buffer, polled by a `DispatcherTimer`, drives a level meter, and a
 * thread-pool timer stops recording at the time limit. After a recording or import, the control
 * switches to play mode, where a `MediaElement` and a second timer keep the position slider in
 * step. `Keep` builds a `NoteObject` and raises `OpenEditNote`. `Cancel` and `HideVideoWindow`
 * delete the file on a background thread when `IsDeleteActive` says it has not been kept. The
 * static `tempFileExt` and `lastNoteIdSaved` fields are shared by all instances and pick the
 * file-name suffix.
 */
#region Using Directives

using System;
using Microsoft.DirectX.DirectSound;

using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.SDK.Samples.VistaBridge.Library.KnownFolders;
using Windows7.DesktopIntegration;

using BelreRio.CommonControls;

#endregion Using Directives

namespace BelreRio.Controls
{
	//<summary>
	//  Screen to record, import, play back and keep an audio note.
	//</summary>

	public partial class AudioNote : System.Windows.Controls.UserControl
	{
		#region "Variables"

		#region "private dependency properties"

		#endregion "private dependency properties"

		#region "private data members"

		/// <summary>
		/// Number of audio frames the level meter reads per tick; it also sizes the capture buffer
		/// (8 frames × 4 bytes = 32 bytes) and is the divisor in the level average.
		/// </summary>
		private const int SAMPLES = 8;

		private BelreRio.Classes.NoteClass objNoteClass;
		private int intNewNoteID = 0;
		/// <summary>
		/// Recording limit in seconds, checked by `timer_Elapsed`; it matches the two-minute
		/// progress animation built in `InitializeControls` and the "00:02:00" label reset.
		/// </summary>
		private int intRecordLimit = 120;
		private RecordUsingDX objRecord;
		/// <summary>
		/// Full path of the current recorded or imported file; `ResetControls` empties it unless
		/// the screen is in play mode with `Keep` shown.
		/// </summary>
		private string strVoiceFile;
		/// <summary>
		/// Wall-clock start of the recording, used both for the limit check and as the source of
		/// `tsAudioDuration` in `StopNote`.
		/// </summary>
		private DateTime dtRecordStart;
		private TimeSpan tsAudioDuration;
		private int speedFactor = 1;
		private int speedRatio = 1;
		private Slider sldr;
		System.Timers.Timer timer;
		System.Timers.Timer timerPlay;
		BeginStoryboard bsVideoProgress;
		private Storyboard sbProgress;

		private System.Windows.Controls.Primitives.Thumb thumb = null;
		private Label lblVolumeText;
		private Label lblVolumeShadowText;

		/// <summary>
		/// DirectSound capture buffer used only for the level meter, separate from the file
		/// recording done by `objRecord`.
		/// </summary>
		CaptureBuffer buffer;
		/// <summary>
		/// Polls `buffer` every 10 ms while recording, calling `ticker` on the UI thread.
		/// </summary>
		DispatcherTimer dt = new DispatcherTimer();
		/// <summary>
		/// Shape of the array requested from `buffer.Read`: 8 frames × 2 channels × 1, so each
		/// element is read with three indices.
		/// </summary>
		private static int[] SAMPLE_FORMAT_ARRAY = new int[] { 8, 2, 1 };
		/// <summary>
		/// Next file-name suffix for the current note id; it is static, so all instances share it,
		/// and it restarts at 1 whenever `GetNewNoteID` returns a different id than
		/// `lastNoteIdSaved`.
		/// </summary>
		private static int tempFileExt = 1;
		private static int lastNoteIdSaved = 0;
		static CaptureDevicesCollection audioDevices;

		/// <summary>
		/// True while the current file belongs only to this screen; `Cancel` and `HideVideoWindow`
		/// delete the file only when it is set, and `SaveNote` clears it once the file is handed to
		/// a note.
		/// </summary>
		private bool IsDeleteActive = false;

		/// <summary>
		/// Set when playback starts and cleared by `SetToPlayMode`; `HideVideoWindow` refuses to
		/// close while it is true.
		/// </summary>
		private bool boolIsPlaying = false;

		BelreRio.CommonControls.RestoreData objRestoreData = RestoreData.GetInstance(RestoreData.fileFilter.Audio);

		#endregion "private data members"

		#region "public data members"

		public FileBrowser uc_FileBrowser;

		#endregion "public data members"

		#endregion "Variables"

		#region Constructor

		// <summary>
		// Initializes a new instance of the <see cref="AudioNote"/> class.
		// </summary>
		public AudioNote()
		{
			try
			{
				InitializeComponent();
				this.Loaded += AudioNote_Loaded;
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		void AudioNote_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Control setup is skipped entirely unless `Common.IfControlsLoaded` is set when
				// the control loads, and every field created in `InitializeControls` then stays
				// null.
				if (Common.IfControlsLoaded)
				{
					InitializeControls();
				}
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		#endregion Constructor

		#region Events

		#region Public Events

		//<summary>
		// Event is fired when Screen is going to open
		//</summary>
		public event openEditNote OpenEditNote;

		//<summary>
		// Event is fired when record is going to stop
		//</summary>
		public event stopAudio StopAudio;

		//<summary>
		// Event is fired when screen is going to close
		//</summary>
		public event audioClosed AudioClosed;

		#endregion Public Events

		#region Private Events

		//<summary>
		// Event is fired when the playback slider is to be updated
		//</summary>
		private event setslider SetSlider;

		#endregion Private Events

		#endregion Events

		#region delegates

		public delegate void audioClosed();

		public delegate void openEditNote(BelreRio.Objects.NoteObject Note);

		public delegate void stopAudio();

		private delegate void setslider();

		private delegate void DeletFileVoice(object Source);

		#endregion delegates

		#region "Record Audio - Events"

		//<summary>
		//  Handles the Click event of the btnRecord control.
		//</summary>
		private void btnRecord_Click(object sender, RoutedEventArgs e)
		{
			// Starts the main window's shared `_timerWatch` if it is not running, before recording
			// begins.
			if (!SmartCenter_Hosted_Application.WindowMain._timerWatch.IsEnabled)
			{
				SmartCenter_Hosted_Application.WindowMain._timerWatch.Start();
			}
			RecordNote();
		}

		//<summary>
		//  Handles the Click event of the btnStop control.
		//</summary>
		private void btnStop_Click(object sender, RoutedEventArgs e)
		{
			if (SmartCenter_Hosted_Application.WindowMain._timerWatch.IsEnabled)
			{
				SmartCenter_Hosted_Application.WindowMain._timerWatch.Stop();
			}
			StopNote();
		}

		//<summary>
		//  Handles the Click event of the btnKeep control.
		//</summary>
		private void btnKeep_Click(object sender, RoutedEventArgs e)
		{
			Common.SetFocus(true);
			SaveNote();
			Common.IsAudioScreenOpened = false;
		}

		//<summary>
		//  Handles the Click event of the btnCancel control.
		//</summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Common.SetFocus(true);
			Cancel();
			Common.IsAudioScreenOpened = false;
		}

		//<summary>
		//  Handles the Elapsed event of the timer control.
		//</summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Runs on a thread-pool thread because this is a `System.Timers.Timer`, with its
			// default interval since none is set; once 120 seconds have passed since
			// `dtRecordStart`, it stops the recording.
			if (DateTime.Now.Subtract(dtRecordStart).TotalSeconds >= intRecordLimit)
			{
				// `StopAudio` is marshalled to the UI thread, where `SetHandles` has wired it to
				// `AudioNote_StopAudio`, because `StopNote` touches WPF controls.
				this.Dispatcher.Invoke(DispatcherPriority.Background, StopAudio);
			}
		}

		//<summary>
		//  Handles the StopAudio event of the AudioNote control.
		//</summary>
		private void AudioNote_StopAudio()
		{
			StopNote();
		}

		//<summary>
		//  Handles the Click event of the chkPlay control.
		//</summary>
		private void chkPlay_Click(object sender, RoutedEventArgs e)
		{
			if (chkPlay.IsChecked.Value == true)
			{
				medeleAudio.Visibility = Visibility.Visible;
				medeleAudio.Volume = sldrVolumeAudio.Value;
				medeleAudio.SpeedRatio = speedRatio;
				// Slider values are `TimeSpan` ticks, so playback resumes from wherever the slider
				// thumb currently sits; for example, a value of 50,000,000 starts at 5 seconds.
				medeleAudio.Position = new TimeSpan((long)sldrAudioSlider.Value);
				medeleAudio.Play();
				timerPlay.Start();
				boolIsPlaying = true;
			}
			else
			{
				medeleAudio.Pause();
				timerPlay.Stop();
			}
		}

		//<summary>
		//  Handles the Click event of the chkMuteAudio control.
		//</summary>
		private void chkMuteAudio_Click(object sender, RoutedEventArgs e)
		{
			if (chkMuteAudio.IsChecked.Value == true)
			{
				medeleAudio.IsMuted = true;
			}
			else
			{
				medeleAudio.IsMuted = false;
			}
		}

		//<summary>
		//  Handles the ValueChanged event of the sldrVolume control.
		//</summary>
		private void sldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			//This block of code finds the bolume percentage-display labels.
			if (lblVolumeText == null)
			{
				// On the first call, the `sldrVolumeAudio` field is replaced by the inner slider
				// named "sldrVolume" from its own template; the labels are then looked up in that
				// slider's thumb template.
				sldrVolumeAudio = (System.Windows.Controls.Slider)sldrVolumeAudio.Template.FindName("sldrVolume", sldrVolumeAudio);

				if (sldrVolumeAudio != null)
				{
					System.Windows.Controls.Primitives.Thumb thumbVolume = (System.Windows.Controls.Primitives.Thumb)sldrVolumeAudio.Template.FindName("thumbVolume", sldrVolumeAudio);
					if (thumbVolume != null)
					{
						lblVolumeText = (System.Windows.Controls.Label)thumbVolume.Template.FindName("PixelIndicatorText", thumbVolume);
						lblVolumeShadowText = (System.Windows.Controls.Label)thumbVolume.Template.FindName("PixelIndicatorShadowText", thumbVolume);
					}
				}
			}
			// The volume is 0–1, shown as a rounded percentage on both the label and its shadow;
			// for example, 0.75 displays "75%".
			if (lblVolumeText != null)
			{
				//This block of code sets the value to the display labels above the thumb.
				lblVolumeText.Content = lblVolumeShadowText.Content = Convert.ToInt32(e.NewValue * 100).ToString() + "%";
			}

			medeleAudio.Volume = Convert.ToDouble(e.NewValue);
		}

		//<summary>
		//  Handles the ValueChanged event of the sldrAudioSlider control.
		//</summary>
		private void sldrAudioSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (thumb == null)
			{
				// The `Track` thumb is found once, on the first value change, because the template
				// must be applied first; drag handlers are then attached so playback pauses while
				// dragging.
				thumb = ((Track)sldrAudioSlider.Template.FindName("PART_Track", sldrAudioSlider)).Thumb;
				if (thumb != null)
				{
					thumb.DragStarted += thumb_DragStarted;
					thumb.DragCompleted += thumb_DragCompleted;
				}
			}

			// The slider value is in ticks; `TimeSpan.ToString` gives "hh:mm:ss" followed by any
			// fraction, and the first 8 characters keep just "hh:mm:ss", so 651,234,567 ticks
			// shows "00:01:05".
			TimeSpan tsPositionAudio = new TimeSpan((long)sldrAudioSlider.Value);

			//labels displayed above the slider thumb.
			Label lblCurrentAudioPosition = (System.Windows.Controls.Label)thumb.Template.FindName("PixelIndicatorText", thumb);
			Label lblShadowCurrentAudioPosition = (System.Windows.Controls.Label)thumb.Template.FindName("PixelIndicatorShadowText", thumb);

			lblCurrentAudioPosition.Content = tsPositionAudio.ToString().Substring(0, 8);
			lblShadowCurrentAudioPosition.Content = tsPositionAudio.ToString().Substring(0, 8);
		}

		//<summary>
		//  Handles the Elapsed event of the timerPlay control.
		//</summary>
		private void timerPlay_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Raised from the `timerPlay` thread-pool thread, so the slider update is invoked on
			// the UI thread through the private `SetSlider` event.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, SetSlider);
		}

		//<summary>
		//  Handles the SetSlider event of the AudioNote control.
		//</summary>
		private void AudioNote_SetSlider()
		{
			// Copies the media position into the slider, which also fires
			// `sldrAudioSlider_ValueChanged` to refresh the time labels; the sheen is queued at
			// DataBind priority so that it runs after this call and reads the new value.
			sldrAudioSlider.Value = Convert.ToDouble(medeleAudio.Position.Ticks);

			//To set the sheen on the audio .
			Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new ThreadStart(UpdateSheenEffect));
		}

		//<summary>
		//  Handles the DragCompleted event of the thumb control.
		//</summary>
		private void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (chkPlay.IsChecked.Value == true)
			{
				// Runs only while the play box is checked: the thumb's horizontal drag change is
				// added to the slider value, and the media is seeked there before playback and the
				// position timer resume.
				sldrAudioSlider.Value = sldrAudioSlider.Value + e.HorizontalChange;
				medeleAudio.Position = new TimeSpan((long)sldrAudioSlider.Value);
				medeleAudio.Play();
				timerPlay.Start();
			}
		}

		//<summary>
		//  Handles the DragStarted event of the thumb control.
		//</summary>
		private void thumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			if (chkPlay.IsChecked.Value == true)
			{
				// Pausing while dragging stops `timerPlay` from overwriting the thumb position
				// during the drag.
				medeleAudio.Pause();
				timerPlay.Stop();
			}
		}

		//<summary>
		//  Handles the MediaEnded event of the medeleAudio control.
		//</summary>
		private void medeleAudio_MediaEnded(object sender, RoutedEventArgs e)
		{
			timerPlay.Stop();
			// When playback reaches the end, the screen goes back to the initial play-mode state:
			// the play box is unchecked and the slider returns to 0.
			SetToPlayMode();
		}

		//<summary>
		//  Handles the ticker event of the AudioNote control.
		//</summary>
		private void ticker(object sender, EventArgs e)
		{
			if (buffer != null)
			{
				// Reads from the capture buffer's write cursor as shorts arranged per
				// `SAMPLE_FORMAT_ARRAY`.
				Array data = buffer.Read(0, typeof(short), LockFlag.FromWriteCursor, SAMPLE_FORMAT_ARRAY);

				short sd = 0;
				// Sums the first channel of the 8 frames, then divides the sum by 8 and by 10 with
				// integer division, clamping negatives to 0. For example, a sum of 800 gives 800/8
				// = 100, then 100/10 = 10, and a meter value of 100 − 10 = 90.
				for (int i = 0; i < SAMPLES; i++)
				{
					sd += (short)data.GetValue(i, 0, 0);
				}

				double average = Math.Max(sd / SAMPLES / 10, 0);

				//To set the value of audio progress and the sheen on the record button.
				progAudioLevelIndicator.Value = 100 - average;
			}
		}

		//<summary>
		//To update the sheen on the audio slider.
		//</summary>
		private void UpdateSheenEffect()
		{
			// Maps the slider position to pixels across the track width minus 40. For example,
			// with a width of 440, a maximum of 1,000 and a value of 500: (400 / 1000) × 500 =
			// 200.
			sldrAudioSlider.SheenValue = ((sldrAudioSlider.RenderSize.Width - 40) / sldrAudioSlider.Maximum) * sldrAudioSlider.Value;
		}

		#endregion "Record Audio Events"

		#region METHODS

		//<summary>
		//Initializes the controls.
		//</summary>
		private void InitializeControls()
		{
			try
			{
				objNoteClass = new BelreRio.Classes.NoteClass();
				objRecord = new RecordUsingDX();
				//To find the slider in the CustomSlider template.
				sldrAudioSlider = this.FindName("sldrAudioSlider") as CustomSlider;
				// The named `CustomSlider` is swapped for the inner slider "sldr" from its
				// template, so every later use of `sldrAudioSlider` refers to that inner slider.
				sldrAudioSlider = (CustomSlider)sldrAudioSlider.Template.FindName("sldr", sldrAudioSlider);

				timer = new System.Timers.Timer();
				timerPlay = new System.Timers.Timer();

				bsVideoProgress = new BeginStoryboard();
				sbProgress = new Storyboard();
				// The two-minute animation of the record progress bar from its current value to
				// 100 mirrors `intRecordLimit`; `RecordNote` and `StopNote` begin and stop it on
				// `grdRecPrgBarContainer`.
				Duration duration = new Duration(new System.TimeSpan(0, 2, 0));

				DoubleAnimation doubleanim = new DoubleAnimation(100, duration);
				Storyboard.SetTargetName(doubleanim, progRecordVideo.Name);
				Storyboard.SetTargetProperty(doubleanim, new PropertyPath(ProgressBar.ValueProperty));
				sbProgress.Children.Add(doubleanim);

				bsVideoProgress.Storyboard = sbProgress;

				Common.gridAudio = grdLoderContainer;

				// Handlers are attached only after both timers and the slider lookup exist,
				// because `SetHandles` subscribes to them.
				SetHandles(true);

				medeleAudio.Volume = 1;
				// Enumerates the capture devices; `RecordNote` later uses only the first one, at
				// index 0, for the level meter.
				audioDevices = new CaptureDevicesCollection();

				if (AudioHelpTextStep1 != null)
				{
					if (AudioHelpTextStep1.Inlines != null)
					{
						AudioHelpTextStep1.Inlines.Clear();
					}
				}

				//To highlight the text "Record Audio" in the help sentence.
				string strTemp = this.FindResource("Media_Tap_Media_Begin").ToString();
				string strHighLight = this.FindResource("Media_Record_Audio").ToString();
				// The highlight phrase is found case-insensitively. Only a match after position 0
				// is split into plain, bold and plain runs, and the bold run keeps the casing
				// found in the text: for the text "ab CD ef" and the highlight "cd", the runs are
				// "ab ", a bold "CD" and " ef". A match at position 0, or no match, adds the whole
				// text as one plain run.
				int indexhighlight = strTemp.ToLower().IndexOf(strHighLight.ToLower(), 0);

				if (indexhighlight > 0)
				{
					int lengthTemp = strTemp.Length;
					string strTempPart1 = strTemp.Substring(0, indexhighlight);
					int lengthHighlight = strHighLight.Length;
					string tempHighlightedPart = strTemp.Substring(indexhighlight, lengthHighlight);
					string tempPart2 = strTemp.Substring(indexhighlight + lengthHighlight, (lengthTemp - (indexhighlight + lengthHighlight)));

					Run runStep1Part1 = new Run(strTempPart1);
					AudioHelpTextStep1.Inlines.Add(runStep1Part1);

					Bold boldStep1Part2 = new Bold(new Run(tempHighlightedPart));
					AudioHelpTextStep1.Inlines.Add(boldStep1Part2);

					Run runStep1Part3 = new Run(tempPart2);
					AudioHelpTextStep1.Inlines.Add(runStep1Part3);
				}
				else
				{
					Run runStep1Part1 = new Run(strTemp);
					AudioHelpTextStep1.Inlines.Add(runStep1Part1);
				}

				// Sets the volume slider to 1 after the handlers are attached, so
				// `sldrVolume_ValueChanged` runs and fills in the percentage labels.
				sldrVolumeAudio.Value = 1;
				uc_FileBrowser = uc_FileBrowserAudio;
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Sets the handlers active or inactive.
		//</summary>
		private void SetHandles(bool ToSetHandle)
		{
			try
			{
				// Removal works with freshly created delegates because delegate equality compares
				// the target and the method, not the instance.
				if (ToSetHandle)
				{
					btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
					btnKeep.Click += new RoutedEventHandler(btnKeep_Click);
					btnStop.Click += new RoutedEventHandler(btnStop_Click);
					btnRecord.Click += new RoutedEventHandler(btnRecord_Click);
					timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
					this.StopAudio += new AudioNote.stopAudio(AudioNote_StopAudio);
					this.SetSlider += new setslider(AudioNote_SetSlider);
					sldrAudioSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrAudioSlider_ValueChanged);
					timerPlay.Elapsed += new System.Timers.ElapsedEventHandler(timerPlay_Elapsed);
					medeleAudio.MediaEnded += new RoutedEventHandler(medeleAudio_MediaEnded);
					chkPlay.Click += new RoutedEventHandler(chkPlay_Click);
					sldrVolumeAudio.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);
					chkMuteAudio.Click += new RoutedEventHandler(chkMuteAudio_Click);
					btnSelectAudio.Click += new RoutedEventHandler(btnSelectAudio_Click);
					// `OnCloseFileBrowserAudioNote` is referenced through the `FileBrowser` type,
					// so it is a static event that keeps this instance reachable until it is
					// unsubscribed.
					FileBrowser.OnCloseFileBrowserAudioNote += new FileBrowser.CloseFileBrowserAudioNote(FileBrowser_OnCloseFileBrowserAudioNote);
				}
				else
				{
					btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
					btnKeep.Click -= new RoutedEventHandler(btnKeep_Click);
					btnStop.Click -= new RoutedEventHandler(btnStop_Click);
					btnRecord.Click -= new RoutedEventHandler(btnRecord_Click);
					timer.Elapsed -= new System.Timers.ElapsedEventHandler(timer_Elapsed);
					this.StopAudio -= new stopAudio(AudioNote_StopAudio);
					this.SetSlider -= new setslider(AudioNote_SetSlider);
					sldrAudioSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrAudioSlider_ValueChanged);
					timerPlay.Elapsed -= new System.Timers.ElapsedEventHandler(timerPlay_Elapsed);
					medeleAudio.MediaEnded -= new RoutedEventHandler(medeleAudio_MediaEnded);
					chkPlay.Click -= new RoutedEventHandler(chkPlay_Click);
					sldrVolumeAudio.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sldrVolume_ValueChanged);
					chkMuteAudio.Click -= new RoutedEventHandler(chkMuteAudio_Click);
					btnSelectAudio.Click -= new RoutedEventHandler(btnSelectAudio_Click);
					FileBrowser.OnCloseFileBrowserAudioNote -= new FileBrowser.CloseFileBrowserAudioNote(FileBrowser_OnCloseFileBrowserAudioNote);
				}
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//  Method to close the audio note.
		//</summary>
		public void CancelRecording()
		{
			// Acts only while the screen's container is visible; it stops any recording and
			// releases the media source before deleting the file synchronously, then closes.
			if (grdControlContainer.Visibility == Visibility.Visible)
			{
				StopNote();
				medeleAudio.Source = null;
				if (strVoiceFile != null)
				{
					if (strVoiceFile.Trim() != string.Empty)
					{
						if (System.IO.File.Exists(strVoiceFile))
						{
							System.IO.File.Delete(strVoiceFile);
						}
					}
				}
				btnRecord.IsEnabled = false;
				Close();
			}
		}

		//<summary>
		//Method to cancel the record.
		//</summary>
		private void Cancel()
		{
			try
			{
				if (strVoiceFile != null)
				{
					if (strVoiceFile.Trim() != string.Empty)
					{
						// The delete runs on its own thread through `DeleteFile`, which retries
						// until it succeeds, since the file may still be held open after recording
						// or playback.
						if (IsDeleteActive == true)
						{
							ParameterizedThreadStart parmThreadPlGenerator = new ParameterizedThreadStart(DeleteFile);
							Thread thPlGenerator = new Thread(parmThreadPlGenerator);
							thPlGenerator.Start(strVoiceFile);
						}
					}
				}

				// In record mode, the record button is visible and `Cancel` closes the screen. In
				// play mode, `Keep` is visible and `Cancel` returns to record mode instead.
				if (btnRecord.Visibility == Visibility.Visible)
				{
					medeleAudio.Source = null;
					btnRecord.IsEnabled = false;
					Close();
				}
				else if (btnKeep.Visibility == Visibility.Visible)
				{
					// `ResetControls` empties `strVoiceFile` only when `Keep` is not visible, so
					// in play mode it keeps the path of the file just scheduled for deletion.
					ResetControls();
					SetRecordMode();
				}
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Method to delete the file
		//</summary>
		private void DeleteFile(object strVoiceFileDelete)
		{
			// Loops until the file is gone or deleted; every exception, including a lock on the
			// file, leads to another try 2 ms later, with no limit on the number of tries.
			while (true)
			{
				try
				{
					if (System.IO.File.Exists(strVoiceFileDelete.ToString()))
					{
						System.IO.File.Delete(strVoiceFileDelete.ToString());
					}
					return;
				}
				catch (Exception)
				{
					Thread.Sleep(2);
				}
			}
		}

		//<summary>
		//  Method to open the audio note.
		//</summary>
		public void Open()
		{
			try
			{
				Common.SetFocus(false);
				Common.IsAudioScreenOpened = true;
				// Record mode is set before the screen becomes visible and its open storyboard
				// starts, so the first frame shows the record controls.
				SetRecordMode();
				this.Visibility = Visibility.Visible;
				Storyboard story = (Storyboard)this.FindResource("OnOpenWindowClick");
				story.Begin(grdControlContainer, true);
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Method to reset controls.
		//</summary>
		private void ResetControls()
		{
			try
			{
				if (uc_FileBrowser.Visibility == Visibility.Visible)
				{
					uc_FileBrowser.Visibility = Visibility.Collapsed;
					uc_FileBrowser.uc_ErrorMessageControl.Visibility = Visibility.Collapsed;
					uc_FileBrowser.ErrorTransparentBG.Visibility = Visibility.Collapsed;
				}
				// In play mode, the file path is kept so a later save or delete can still find it.
				if (btnKeep.Visibility != Visibility.Visible)
				{
					strVoiceFile = string.Empty;
				}

				medeleAudio.Stop();
				chkPlay.IsChecked = false;
				timerPlay.Stop();
				lblAudioTime.Content = "00:02:00";
				// Dropping `objRecord` here makes the null checks in `StopNote` and
				// `HideVideoWindow` skip `StopRecord` after a reset.
				objRecord = null;

				bsVideoProgress.Storyboard.Stop(this.grdRecPrgBarContainer);
				medeleAudio.Source = null;
				AudioHelpTextStep1.Visibility = Visibility.Visible;
				AudioHelpTextStep2.Visibility = Visibility.Hidden;
				AudioHelpTextStep3.Visibility = Visibility.Hidden;
				chkMuteAudio.IsChecked = false;
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Method to change to the record mode.
		//</summary>
		private void SetRecordMode()
		{
			try
			{
				btnKeep.Visibility = Visibility.Hidden;
				btnStop.Visibility = Visibility.Hidden;
				btnCancel.IsEnabled = true;
				btnRecord.IsEnabled = true;
				btnRecord.Visibility = Visibility.Visible;
				btnSelectAudio.Visibility = Visibility.Visible;
				sldrAudioSlider.Visibility = Visibility.Hidden;
				progRecordVideo.Visibility = Visibility.Visible;
				spnlplaybackBtnContainer.Visibility = System.Windows.Visibility.Collapsed;
				progAudioLevelIndicator.Visibility = Visibility.Visible;
				//To clear the audio indicator progress.
				progAudioLevelIndicator.Value = 0;
				//To display the relevant instructions step.
				AudioHelpTextStep1.Visibility = Visibility.Visible;
				AudioHelpTextStep2.Visibility = Visibility.Hidden;
				AudioHelpTextStep3.Visibility = Visibility.Hidden;
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		// Method to close the audio note.
		//</summary>
		public void Close()
		{
			try
			{
				// Controls are reset before the close animation starts and before `AudioClosed` is
				// raised to any listener.
				ResetControls();
				Storyboard story = (Storyboard)this.FindResource("OnCloseWindowClick");
				story.Begin(grdControlContainer, true);

				if (AudioClosed != null)
				{
					AudioClosed();
				}
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Method to save the record.
		//</summary>
		private void SaveNote()
		{
			try
			{
				// Nothing is saved unless something listens to `OpenEditNote`.
				if (OpenEditNote != null)
				{
					BelreRio.Objects.NoteObject Note = new BelreRio.Objects.NoteObject();
					Note.NoteName = "Note" + intNewNoteID.ToString();
					if (System.IO.File.Exists(strVoiceFile))
					{
						// Renames the file by removing its suffix. For example, with note id 5 and
						// `tempFileExt` 2, "Voice_5_1" becomes "Voice_5". If a file with that name
						// already exists, the suffixed file is kept under its current name.
						if (!System.IO.File.Exists(strVoiceFile.Replace("Voice_" + intNewNoteID.ToString() + "_" + (tempFileExt - 1).ToString(), "Voice_" + intNewNoteID.ToString())))
						{
							Note.VoiceFileName = strVoiceFile.Replace("Voice_" + intNewNoteID.ToString() + "_" + (tempFileExt - 1).ToString(), "Voice_" + intNewNoteID.ToString());
							System.IO.File.Move(strVoiceFile, strVoiceFile.Replace("Voice_" + intNewNoteID.ToString() + "_" + (tempFileExt - 1).ToString(), "Voice_" + intNewNoteID.ToString()));
						}
						else
						{
							Note.VoiceFileName = strVoiceFile;
						}
					}
					else
					{
						Note.VoiceFileName = strVoiceFile;
					}
					Note.NoteState = BelreRio.Objects.NoteObject.NoteType.CollapseNote;
					Note.AudioDuration = tsAudioDuration;
					Note.NoteState = BelreRio.Objects.NoteObject.NoteType.CollapseNote;
					Note.NoteBGColor = "moon.jpg";
					Note.NoteFont = BelreRio.Classes.UserClass._FontFamily;
					double dblPositionX = 0;
					double dblPositionY = 0;
					BelreRio.DAL.Common.CommonDataFunctions.GetRandomPosition(out dblPositionX, out dblPositionY);
					Note.PositionX = dblPositionX;
					Note.PositionY = dblPositionY;
					// Closing first resets the screen; `strVoiceFile` survives because `Keep` is
					// visible, and the note object already holds the final file name.
					Close();
					OpenEditNote(Note);
					// Once the note owns the file, later cancels or hides must not delete it.
					IsDeleteActive = false;
				}
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Method to change to the play mode.
		//</summary>
		private void SetToPlayMode()
		{
			try
			{
				medeleAudio.Stop();
				chkPlay.IsChecked = false;
				sldrAudioSlider.Visibility = Visibility.Visible;
				// Restores the start of playback: position and sheen at 0, normal speed, and the
				// play box unchecked.
				sldrAudioSlider.Value = sldrAudioSlider.SheenValue = 0;
				speedFactor = 1;
				medeleAudio.SpeedRatio = speedRatio = 1;
				progRecordVideo.Visibility = Visibility.Hidden;
				btnStop.Visibility = Visibility.Hidden;
				btnKeep.Visibility = Visibility.Visible;
				btnCancel.IsEnabled = true;
				spnlplaybackBtnContainer.Visibility = System.Windows.Visibility.Visible;
				progAudioLevelIndicator.Visibility = Visibility.Hidden;
				boolIsPlaying = false;
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Methods to start the record.
		//</summary>
		public void RecordNote()
		{

			try
			{
				// Each recording takes a fresh note id; a change of id restarts the suffix, so
				// repeated recordings for id 5 become `Voice_5_1.wav`, `Voice_5_2.wav`, and so on.
				intNewNoteID = objNoteClass.GetNewNoteID();
				if (lastNoteIdSaved != intNewNoteID)
				{
					tempFileExt = 1;
					lastNoteIdSaved = intNewNoteID;
				}

				dtRecordStart = DateTime.Now;
				//delete the file if file exist
				try
				{
					// A leftover file with the same name is removed first; a failure is only
					// logged, and recording still goes ahead.
					if (System.IO.File.Exists(BelreRio.DAL.Common.CommonDataFunctions.AudioPath + "\\" + "Voice_" + intNewNoteID.ToString() + "_" + tempFileExt.ToString() + ".wav"))
					{
						System.IO.File.Delete(BelreRio.DAL.Common.CommonDataFunctions.AudioPath + "\\" + "Voice_" + intNewNoteID.ToString() + "_" + tempFileExt.ToString() + ".wav");
					}
				}
				catch (Exception del)
				{
					LorvoVan.Common.ExceptionLogger.AppendToLog(del);
				}

				// The post-increment uses the current suffix for this file and leaves
				// `tempFileExt` one higher, which is why `SaveNote` subtracts 1 to rebuild the
				// name.
				string strFile = intNewNoteID.ToString() + "_" + (tempFileExt++).ToString();
				strVoiceFile = BelreRio.DAL.Common.CommonDataFunctions.AudioPath + "\\" + "Voice_" + strFile.ToString() + ".wav";
				objRecord = new RecordUsingDX();
				objRecord.OnCreateSoundFile(strFile.ToString());
				// From this point on, the file belongs to this screen until it is saved, so
				// cancelling will delete it.
				IsDeleteActive = true;
				objRecord.StartRecord();

				// Starts the limit check and the two-minute progress animation together with the
				// recording.
				timer.Start();
				bsVideoProgress.Storyboard.Begin(this.grdRecPrgBarContainer, true);
				btnStop.Visibility = Visibility.Visible;
				btnRecord.Visibility = Visibility.Hidden;
				btnSelectAudio.Visibility = Visibility.Hidden;
				btnCancel.IsEnabled = false;
				sldrAudioSlider.Visibility = Visibility.Hidden;
				progRecordVideo.Visibility = Visibility.Visible;
				spnlplaybackBtnContainer.Visibility = System.Windows.Visibility.Hidden;
				progAudioLevelIndicator.Visibility = Visibility.Visible;

				//To display the relevant instruction step.
				AudioHelpTextStep1.Visibility = Visibility.Hidden;
				AudioHelpTextStep2.Visibility = Visibility.Visible;
				AudioHelpTextStep3.Visibility = Visibility.Hidden;

				//Start Audio Visualization;
				try
				{
					Capture capDevice = null;
					try
					{
						// If the first capture device cannot be opened, `capDevice` stays null and
						// recording continues without a level meter.
						capDevice = new Capture(audioDevices[0].DriverGuid);
					}
					catch (Exception exception)
					{
						LorvoVan.Common.ExceptionLogger.AppendToLog(exception);
					}
					CaptureBufferDescription bufferDescription = new CaptureBufferDescription();
					WaveFormat waveFormat = new WaveFormat();
					waveFormat.BitsPerSample = 16;
					waveFormat.SamplesPerSecond = 44100;
					waveFormat.Channels = 2;
					// 16-bit stereo PCM at 44,100 Hz: `BlockAlign` = 2 × 16 / 8 = 4 bytes,
					// `AverageBytesPerSecond` = 4 × 44,100 = 176,400, and the buffer holds 8
					// frames = 32 bytes, which matches the 8×2 shorts that `ticker` reads.
					waveFormat.BlockAlign = (short)((waveFormat.Channels * waveFormat.BitsPerSample) / 8);
					waveFormat.AverageBytesPerSecond = waveFormat.BlockAlign * waveFormat.SamplesPerSecond;
					waveFormat.FormatTag = WaveFormatTag.Pcm;
					bufferDescription.Format = waveFormat;
					bufferDescription.BufferBytes = SAMPLES * waveFormat.BlockAlign;

					if (capDevice != null)
					{
						if (!objRecord.IsCapsNull)
						{
							try
							{
								buffer = new CaptureBuffer(bufferDescription, capDevice);
								buffer.Start(true);
							}
							catch (Exception capException)
							{
								LorvoVan.Common.ExceptionLogger.AppendToLog(capException);
								// The exception is matched by its type name. Only this allocation
								// failure stops the recording and cancels it; any other capture
								// error is logged, and the meter stays unfilled.
								if (capException.GetType().ToString() == "Microsoft.DirectX.DirectSound.AllocatedException")
								{
									StopNote();
									Cancel();
								}
							}
						}
					}
				}
				catch (Exception ex1)
				{
					LorvoVan.Common.ExceptionLogger.AppendToLog(ex1);
				}
				// The tick handler is added on every `RecordNote` call, and the timer runs until
				// `StopNote` or `HideVideoWindow` stops it.
				dt.Interval = TimeSpan.FromMilliseconds(10);
				dt.Tick += new EventHandler(ticker);
				dt.Start();
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//Method to stop record.
		//</summary>
		public void StopNote()
		{
			try
			{
				dt.Stop();
				timer.Stop();
				if (buffer != null)
				{
					buffer.Stop();
				}
				if (objRecord != null)
				{
					objRecord.StopRecord();
				}

				bsVideoProgress.Storyboard.Stop(this.grdRecPrgBarContainer);
				// The duration is wall-clock time since the record click, not read from the file,
				// and it becomes the slider maximum in ticks and the "hh:mm:ss" label.
				tsAudioDuration = DateTime.Now.Subtract(dtRecordStart);
				if (!string.IsNullOrEmpty(strVoiceFile))
				{
					medeleAudio.Source = new Uri(strVoiceFile);
				}
				SetToPlayMode();
				sldrAudioSlider.Maximum = tsAudioDuration.Ticks;
				lblAudioTime.Content = tsAudioDuration.ToString().Substring(0, 8);

				AudioHelpTextStep1.Visibility = Visibility.Hidden;
				AudioHelpTextStep2.Visibility = Visibility.Hidden;
				AudioHelpTextStep3.Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		//<summary>
		//  Method to hide the Video window.
		//</summary>
		public bool HideVideoWindow()
		{
			try
			{
				if (spnlplaybackBtnContainer != null)
				{
					// Closes only if the screen is not in play mode (slider hidden) and nothing
					// has been played, and only while a recording is running (`Stop` visible) or
					// the file browser is open.
					if (sldrAudioSlider.Visibility != Visibility.Visible && boolIsPlaying != true)
					{
						// Shuts down everything `RecordNote` started — the meter buffer, the poll
						// timer, the limit timer and the recorder — deleting an unkept file in the
						// background, then closes and reports true.
						if (btnStop.Visibility == Visibility.Visible || uc_FileBrowser.Visibility == Visibility.Visible)
						{
							if (strVoiceFile != null)
							{
								if (strVoiceFile.Trim() != string.Empty)
								{
									if (IsDeleteActive == true)
									{
										ParameterizedThreadStart parmThreadPlGenerator = new ParameterizedThreadStart(DeleteFile);
										Thread thPlGenerator = new Thread(parmThreadPlGenerator);
										thPlGenerator.Start(strVoiceFile);
									}
								}
							}
							if (buffer != null)
							{
								buffer.Stop();
							}
							if (dt != null)
							{
								dt.Stop();
							}
							if (timer != null)
							{
								timer.Stop();
							}
							if (objRecord != null)
							{
								objRecord.StopRecord();
							}
							medeleAudio.Source = null;
							btnRecord.IsEnabled = false;
							Close();
							return true;
						}
					}
					// Returns false when the conditions above do not hold, when
					// `spnlplaybackBtnContainer` is null, or after a logged exception.
					return false;
				}
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
			return false;

		}

		#endregion METHODS

		#region "Management of audio file browser - File Browser event"

		//<summary>
		// Handles the Click event of the btnSelectAudio control.
		//</summary>
		private void btnSelectAudio_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (uc_FileBrowser != null)
				{
					Common.boolIsFileBrowserLoadedFirstTime = true;

					// The browser opens only when its visibility is exactly `Hidden`; any other
					// value leaves this click doing nothing beyond setting the first-load flag.
					if (uc_FileBrowser.Visibility == System.Windows.Visibility.Hidden)
					{
						BelreRio.CommonControls.Common.FilePath = BelreRio.CommonControls.Common.AudioFilePath;
						BelreRio.CommonControls.Common.IsAudioFileLoaded = true;
						uc_FileBrowser.Visibility = System.Windows.Visibility.Visible;
						// When the digitizer flag is off and no path is stored yet, the start
						// folder comes from the Music library inside the Windows Libraries known
						// folder.
						if (!BelreRio.CommonControls.Common.IsHPTSDigitizerInUse)
						{
							if (!string.IsNullOrEmpty(BelreRio.CommonControls.Common.FilePath))
							{
								uc_FileBrowser.LoadFileBrowser(BelreRio.CommonControls.Common.FilePath);
							}
							else
							{

								// Any exception while reading the libraries falls back to the
								// public Music path, which is passed through the `ModifyString`
								// helpers to `objRestoreData.CheckIfFilePathExists`.
								try
								{
									//Handling Windows 7 Library Locations                                    
									DirectoryInfo directoryInfo = new DirectoryInfo(KnownFolders.Libraries);
									// `DirectoryInfo.Name` holds only the folder's last name
									// segment, so the path built here starts with that name rather
									// than a full path.
									BelreRio.CommonControls.Common.FilePath = directoryInfo.Name;
									FileInfo[] fileInfoList = directoryInfo.GetFiles();
									foreach (FileInfo fileInfo in fileInfoList)
									{
										if (System.IO.Path.HasExtension(fileInfo.ToString()))
										{
											if (fileInfo.ToString().ToLowerInvariant() == "music.library-ms")
											{
												ShellLibrary shellLibrary = ShellLibrary.Load(fileInfo.FullName, false);
												if (shellLibrary != null)
												{
													Common.FilePath = BelreRio.CommonControls.Common.FilePath + System.IO.Path.DirectorySeparatorChar + shellLibrary.Name;

													// Adds the fixed subfolder only when it exists under
													// the library's default save folder.
													if (System.IO.Directory.Exists(shellLibrary.DefaultSaveFolder + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex"))
													{
														BelreRio.CommonControls.Common.FilePath = BelreRio.CommonControls.Common.FilePath + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex";
													}


												}
												break;
											}
										}
									}
								}
								catch
								{
									string filePath = Environment.GetEnvironmentVariable("PUBLIC") + System.IO.Path.DirectorySeparatorChar + "Music" + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex";
									string strFilepath = BelreRio.DAL.Common.CommonDataFunctions.ModifyString(filePath);
									string strFilepath1 = BelreRio.DAL.Common.CommonDataFunctions.ModifyStringForPrint(strFilepath);
									this.objRestoreData.CheckIfFilePathExists(strFilepath1);
								}
								// Loads whatever `FilePath` holds after the library search or the
								// fallback.
								uc_FileBrowser.LoadFileBrowser(BelreRio.CommonControls.Common.FilePath);
							}
						}
						else
						{
							//File explorer directory on UX graphics.
							if (!string.IsNullOrEmpty(BelreRio.CommonControls.Common.FilePath))
							{
								uc_FileBrowser.LoadFileBrowser(BelreRio.CommonControls.Common.FilePath);
							}
							else
							{
								string filePath = Environment.GetEnvironmentVariable("PUBLIC") + System.IO.Path.DirectorySeparatorChar + "Music" + System.IO.Path.DirectorySeparatorChar + "HP PelnoRex";
								string strFilepath = BelreRio.DAL.Common.CommonDataFunctions.ModifyString(filePath);
								string strFilepath1 = BelreRio.DAL.Common.CommonDataFunctions.ModifyStringForPrint(strFilepath);
								this.objRestoreData.CheckIfFilePathExists(strFilepath1);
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

		//<summary>
		//To open the note edit screen on the note file opening
		//</summary>
		private void FileBrowser_OnCloseFileBrowserAudioNote(string FilePath)
		{
			try
			{
				// An empty path means the browser closed without a choice, and only the loaded
				// flag is cleared.
				if (!string.IsNullOrEmpty(FilePath))
				{
					intNewNoteID = objNoteClass.GetNewNoteID();
					if (lastNoteIdSaved != intNewNoteID)
					{
						tempFileExt = 1;
						lastNoteIdSaved = intNewNoteID;
					}
					dtRecordStart = DateTime.Now;
					// The imported copy keeps the source's extension, lower-cased, instead of
					// ".wav"; the id and suffix rules are the same as in `RecordNote`.
					string extension = System.IO.Path.GetExtension(FilePath).Trim().ToLowerInvariant();
					//delete the file if file exist
					if (System.IO.File.Exists(BelreRio.DAL.Common.CommonDataFunctions.AudioPath + "\\" + "Voice_" + intNewNoteID.ToString() + "_" + tempFileExt.ToString() + extension))
					{
						try
						{
							System.IO.File.Delete(BelreRio.DAL.Common.CommonDataFunctions.AudioPath + "\\" + "Voice_" + intNewNoteID.ToString() + "_" + tempFileExt.ToString() + extension);
						}
						catch
						{
							// If a leftover file with the same name cannot be deleted, the suffix
							// is skipped past it. For example, with suffix 1 the copy becomes
							// `Voice_{id}_2` and `tempFileExt` ends at 3.
							tempFileExt++;
						}
					}

					string strFile = intNewNoteID.ToString() + "_" + (tempFileExt++).ToString();
					// The copy overwrites any file with that name, and later playback and saving
					// use the copy, not the source.
					strVoiceFile = BelreRio.DAL.Common.CommonDataFunctions.AudioPath + "\\" + "Voice_" + strFile.ToString() + extension;

					//copy the file
					System.IO.File.Copy(FilePath, strVoiceFile, true);

					// A source marked hidden or archive gives its copy `Normal` attributes.
					if (((System.IO.File.GetAttributes(FilePath) & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden) || ((System.IO.File.GetAttributes(FilePath) & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive))
					{
						System.IO.File.SetAttributes(strVoiceFile, System.IO.FileAttributes.Normal);
					}
					MediaPlayer media = new MediaPlayer();
					media.Open(new Uri(FilePath));
					// The duration is read from the source file with `MediaPlayer`, after a fixed
					// 3-second wait for the media to open, which blocks the calling thread.
					System.Threading.Thread.Sleep(3000);
					try
					{
						// Without a known duration, an error is shown and the method returns,
						// leaving the copied file in place and the browser open. If reading the
						// duration throws, the exception is swallowed, and `tsAudioDuration` keeps
						// its previous value.
						if (media.NaturalDuration.HasTimeSpan)
						{
							tsAudioDuration = media.NaturalDuration.TimeSpan;
						}
						else
						{
							uc_FileBrowser.ShowError(this.FindResource("ERR_MediaNotImported").ToString());
							return;
						}
					}
					catch
					{
						//For the exception - Hex=0x800700bf
					}
					// The import is then treated like a finished recording: the file becomes
					// deletable on cancel, the media source is set, and the screen enters play
					// mode with the duration as the slider maximum.
					uc_FileBrowser.Close();
					IsDeleteActive = true;
					medeleAudio.Source = new Uri(strVoiceFile);
					btnRecord.Visibility = Visibility.Hidden;
					btnSelectAudio.Visibility = Visibility.Hidden;
					SetToPlayMode();
					sldrAudioSlider.Maximum = tsAudioDuration.Ticks;
					lblAudioTime.Content = tsAudioDuration.ToString().Substring(0, 8);
					//To display the relevant instructions step.
					AudioHelpTextStep1.Visibility = Visibility.Hidden;
					AudioHelpTextStep2.Visibility = Visibility.Hidden;
					AudioHelpTextStep3.Visibility = Visibility.Visible;

					BelreRio.CommonControls.Common.IsAudioFileLoaded = false;
				}
				else
				{
					BelreRio.CommonControls.Common.IsAudioFileLoaded = false;
				}
			}
			catch (Exception ex)
			{
				LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
			}
		}

		#endregion "Management of audio file browser - File Browser event"
	}
}
