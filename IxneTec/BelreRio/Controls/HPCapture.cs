using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using DirectShowLib;

namespace BelreRio.Controls
{
    /// <summary>
    /// Webcam capture on a DirectShow graph: a live preview in a child window of
    /// PreviewControlhandle (StartRecording), snapshots of the previewed frame to BmpFileName
    /// (CaptureToImg) and recording to VideoFileName (StartCapturing), stopped by CloseInterfaces
    /// or after RecordingLimit seconds. With no DefaultCam nothing is started.
    /// </summary>
    public class HPCapture
    {
        public enum CapturingMod
        {
            Snapshot,
            Record
        }

        public delegate void RecordinglimitReached();
        /// <summary>
        /// Raised on the thread that created this object when a recording reaches RecordingLimit.
        /// </summary>
        public event RecordinglimitReached OnRecordinglimitReached;

        public IVideoWindow videoWinforhp;
        public CapturingMod capturingMod = CapturingMod.Snapshot;
        public string BmpFileName;
        public string VideoFileName;
        /// <summary>
        /// When set, closing a recording first saves its last frame to BmpFileName.
        /// </summary>
        public bool BmpCaptureRequired = true;
        public bool IsCapturing;
        public bool isVideoRecordingOn;
        /// <summary>
        /// Longest recording in seconds.
        /// </summary>
        public int RecordingLimit;
        public IntPtr PreviewControlhandle;
        public DsDevice DefaultCam;
        public DateTime RecordingStarttime;
        public DateTime RecordingEndTime;

        private IFilterGraph2 _graph;
        private IMediaControl _mediaControl;
        private IBaseFilter _capFilter;
        private ISampleGrabber _grabber;
        private int _frameWidth;
        private int _frameHeight;
        private DispatcherTimer _limitTimer;
        private Visibility _visibility = Visibility.Visible;

        public HPCapture()
        {
            _limitTimer = new DispatcherTimer();
            _limitTimer.Tick += new EventHandler(_limitTimer_Tick);
        }

        /// <summary>
        /// Shows or hides the preview window.
        /// </summary>
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                if (videoWinforhp != null)
                {
                    videoWinforhp.put_Visible(value == Visibility.Visible ? OABool.True : OABool.False);
                }
            }
        }

        public DsDevice[] GetAllVideoDevices()
        {
            return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
        }

        /// <summary>
        /// Starts the camera graph in the current capturingMod: the preview only, or the preview
        /// and the recording to VideoFileName.
        /// </summary>
        public void StartRecording()
        {
            if (DefaultCam == null)
            {
                return;
            }
            CloseInterfaces();
            int hr;
            _graph = (IFilterGraph2)new FilterGraph();
            ICaptureGraphBuilder2 capGraph = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
            try
            {
                hr = capGraph.SetFiltergraph(_graph);
                DsError.ThrowExceptionForHR(hr);
                hr = _graph.AddSourceFilterForMoniker(DefaultCam.Mon, null, DefaultCam.Name, out _capFilter);
                DsError.ThrowExceptionForHR(hr);

                // The preview passes through the sample grabber, which keeps the last frame for
                // snapshots.
                _grabber = (ISampleGrabber)new SampleGrabber();
                AMMediaType media = new AMMediaType();
                media.majorType = MediaType.Video;
                media.subType = MediaSubType.RGB24;
                media.formatType = FormatType.VideoInfo;
                hr = _grabber.SetMediaType(media);
                DsError.ThrowExceptionForHR(hr);
                DsUtils.FreeAMMediaType(media);
                hr = _grabber.SetBufferSamples(true);
                DsError.ThrowExceptionForHR(hr);
                hr = _graph.AddFilter((IBaseFilter)_grabber, "Grabber");
                DsError.ThrowExceptionForHR(hr);

                if (capturingMod == CapturingMod.Record)
                {
                    IBaseFilter mux;
                    IFileSinkFilter sink;
                    hr = capGraph.SetOutputFileName(MediaSubType.Avi, VideoFileName, out mux, out sink);
                    DsError.ThrowExceptionForHR(hr);
                    hr = capGraph.RenderStream(PinCategory.Capture, MediaType.Video, _capFilter, null, mux);
                    DsError.ThrowExceptionForHR(hr);
                }
                hr = capGraph.RenderStream(PinCategory.Preview, MediaType.Video, _capFilter, (IBaseFilter)_grabber, null);
                DsError.ThrowExceptionForHR(hr);
                ReadFrameSize();

                videoWinforhp = (IVideoWindow)_graph;
                hr = videoWinforhp.put_Owner(PreviewControlhandle);
                DsError.ThrowExceptionForHR(hr);
                hr = videoWinforhp.put_WindowStyle(DirectShowLib.WindowStyle.Child | DirectShowLib.WindowStyle.ClipChildren | DirectShowLib.WindowStyle.ClipSiblings);
                DsError.ThrowExceptionForHR(hr);
                Visibility = Visibility.Visible;

                _mediaControl = (IMediaControl)_graph;
                hr = _mediaControl.Run();
                DsError.ThrowExceptionForHR(hr);
                IsCapturing = true;
            }
            catch
            {
                CloseInterfaces();
                throw;
            }
            finally
            {
                Release(capGraph);
            }
        }

        /// <summary>
        /// Records to VideoFileName until CloseInterfaces or the recording limit.
        /// </summary>
        public void StartCapturing()
        {
            if (DefaultCam == null)
            {
                return;
            }
            capturingMod = CapturingMod.Record;
            StartRecording();
            isVideoRecordingOn = true;
            RecordingStarttime = DateTime.Now;
            RecordingEndTime = RecordingStarttime;
            if (RecordingLimit > 0)
            {
                _limitTimer.Interval = TimeSpan.FromSeconds(RecordingLimit);
                _limitTimer.Start();
            }
        }

        /// <summary>
        /// Saves the frame last shown in the preview to BmpFileName as a 24-bit bitmap.
        /// </summary>
        public void CaptureToImg()
        {
            if (_grabber == null || string.IsNullOrEmpty(BmpFileName))
            {
                return;
            }
            int size = 0;
            int hr = _grabber.GetCurrentBuffer(ref size, IntPtr.Zero);
            DsError.ThrowExceptionForHR(hr);
            IntPtr buffer = Marshal.AllocCoTaskMem(size);
            try
            {
                hr = _grabber.GetCurrentBuffer(ref size, buffer);
                DsError.ThrowExceptionForHR(hr);
                byte[] pixels = new byte[size];
                Marshal.Copy(buffer, pixels, 0, size);
                WriteBitmap(BmpFileName, pixels, _frameWidth, _frameHeight);
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }

        public void ResizeVideoWindow(int left, int top, int width, int height)
        {
            if (videoWinforhp != null)
            {
                videoWinforhp.SetWindowPosition(left, top, width, height);
            }
        }

        /// <summary>
        /// Stops the graph and releases it. A running recording ends here: its end time is taken
        /// and, when BmpCaptureRequired, its last frame is saved to BmpFileName.
        /// </summary>
        public void CloseInterfaces()
        {
            _limitTimer.Stop();
            if (isVideoRecordingOn)
            {
                isVideoRecordingOn = false;
                RecordingEndTime = DateTime.Now;
                if (BmpCaptureRequired)
                {
                    try
                    {
                        CaptureToImg();
                    }
                    catch (Exception ex)
                    {
                        LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    }
                }
            }
            if (_mediaControl != null)
            {
                _mediaControl.Stop();
                _mediaControl = null;
            }
            if (videoWinforhp != null)
            {
                videoWinforhp.put_Visible(OABool.False);
                videoWinforhp.put_Owner(IntPtr.Zero);
                videoWinforhp = null;
            }
            Release(_grabber);
            _grabber = null;
            Release(_capFilter);
            _capFilter = null;
            Release(_graph);
            _graph = null;
            IsCapturing = false;
        }

        private void _limitTimer_Tick(object sender, EventArgs e)
        {
            _limitTimer.Stop();
            if (isVideoRecordingOn && OnRecordinglimitReached != null)
            {
                OnRecordinglimitReached();
            }
        }

        /// <summary>
        /// Width and height of the frames the grabber receives, from its connected format.
        /// </summary>
        private void ReadFrameSize()
        {
            AMMediaType media = new AMMediaType();
            int hr = _grabber.GetConnectedMediaType(media);
            DsError.ThrowExceptionForHR(hr);
            try
            {
                VideoInfoHeader header = (VideoInfoHeader)Marshal.PtrToStructure(media.formatPtr, typeof(VideoInfoHeader));
                _frameWidth = header.BmiHeader.Width;
                _frameHeight = header.BmiHeader.Height;
            }
            finally
            {
                DsUtils.FreeAMMediaType(media);
            }
        }

        /// <summary>
        /// Writes bottom-up RGB24 rows (each padded to 4 bytes, as DirectShow delivers them) as a
        /// .bmp file.
        /// </summary>
        private static void WriteBitmap(string fileName, byte[] pixels, int width, int height)
        {
            using (BinaryWriter writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write)))
            {
                int headerSize = 14 + 40;
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(headerSize + pixels.Length);
                writer.Write(0);
                writer.Write(headerSize);
                writer.Write(40);
                writer.Write(width);
                writer.Write(height);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(0);
                writer.Write(pixels.Length);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(pixels);
            }
        }

        private static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
    }
}
