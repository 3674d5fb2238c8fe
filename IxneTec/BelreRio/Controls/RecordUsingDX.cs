using System;
using System.IO;
using System.Threading;
using Microsoft.DirectX.DirectSound;

namespace BelreRio.Controls
{
    /// <summary>
    /// Records the audio note from the first sound capture device (DirectSound) into a PCM WAV
    /// file: Voices\Voice_&lt;name&gt;.wav. With no capture device, IsCapsNull is true and the file
    /// holds a valid WAV with no samples.
    /// </summary>
    public class RecordUsingDX
    {
        /// <summary>
        /// Capture buffer length in seconds; a worker copies new data out well within that time.
        /// </summary>
        private const int BUFFER_SECONDS = 1;
        private const int POLL_MILLISECONDS = 100;

        private Capture _capDevice;
        private CaptureBuffer _buffer;
        private WaveFormat _waveFormat;
        private int _bufferBytes;
        private int _nextReadOffset;
        private int _sampleBytes;

        private BinaryWriter _writer;
        private Thread _thRecord;
        private volatile bool _isRecording;
        private readonly object _lock = new object();

        /// <summary>
        /// True when no sound capture device could be opened.
        /// </summary>
        public bool IsCapsNull
        {
            get { return _capDevice == null; }
        }

        public RecordUsingDX()
        {
            // Same format as the screen's level meter: 44.1 kHz, 16 bit, stereo.
            _waveFormat = new WaveFormat();
            _waveFormat.FormatTag = WaveFormatTag.Pcm;
            _waveFormat.Channels = 2;
            _waveFormat.BitsPerSample = 16;
            _waveFormat.SamplesPerSecond = 44100;
            _waveFormat.BlockAlign = (short)((_waveFormat.Channels * _waveFormat.BitsPerSample) / 8);
            _waveFormat.AverageBytesPerSecond = _waveFormat.BlockAlign * _waveFormat.SamplesPerSecond;
            _bufferBytes = _waveFormat.AverageBytesPerSecond * BUFFER_SECONDS;
            try
            {
                CaptureDevicesCollection devices = new CaptureDevicesCollection();
                if (devices.Count > 0)
                {
                    _capDevice = new Capture(devices[0].DriverGuid);
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                _capDevice = null;
            }
        }

        /// <summary>
        /// Creates Voices\Voice_&lt;strName&gt;.wav and writes its header; the sizes are filled in
        /// by StopRecord.
        /// </summary>
        public void OnCreateSoundFile(string strName)
        {
            CloseFile();
            string strPath = BelreRio.DAL.Common.CommonDataFunctions.AudioPath;
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            _writer = new BinaryWriter(new FileStream(strPath + "\\" + "Voice_" + strName + ".wav", FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete));
            _sampleBytes = 0;
            WriteHeader();
        }

        public void StartRecord()
        {
            if (_writer == null || _isRecording || _capDevice == null)
            {
                return;
            }
            CaptureBufferDescription description = new CaptureBufferDescription();
            description.Format = _waveFormat;
            description.BufferBytes = _bufferBytes;
            _buffer = new CaptureBuffer(description, _capDevice);
            _nextReadOffset = 0;
            _isRecording = true;
            _buffer.Start(true);
            _thRecord = new Thread(new ThreadStart(RecordLoop));
            _thRecord.IsBackground = true;
            _thRecord.Start();
        }

        /// <summary>
        /// Stops capture, writes what is left in the buffer and closes the file with its final
        /// sizes. Safe to call more than once.
        /// </summary>
        public void StopRecord()
        {
            if (_isRecording)
            {
                _isRecording = false;
                if (_thRecord != null)
                {
                    _thRecord.Join();
                    _thRecord = null;
                }
                lock (_lock)
                {
                    _buffer.Stop();
                    CopyCapturedData();
                    _buffer.Dispose();
                    _buffer = null;
                }
            }
            CloseFile();
        }

        private void RecordLoop()
        {
            while (_isRecording)
            {
                Thread.Sleep(POLL_MILLISECONDS);
                try
                {
                    lock (_lock)
                    {
                        if (_buffer != null)
                        {
                            CopyCapturedData();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                }
            }
        }

        /// <summary>
        /// Appends the bytes captured since the last call (from the last offset read up to the
        /// read cursor, wrapping round the circular buffer) to the file.
        /// </summary>
        private void CopyCapturedData()
        {
            int capturePosition;
            int readPosition;
            _buffer.GetCurrentPosition(out capturePosition, out readPosition);
            int lockSize = readPosition - _nextReadOffset;
            if (lockSize < 0)
            {
                lockSize += _bufferBytes;
            }
            // Whole sample frames only.
            lockSize -= lockSize % _waveFormat.BlockAlign;
            if (lockSize == 0)
            {
                return;
            }
            byte[] data = (byte[])_buffer.Read(_nextReadOffset, typeof(byte), LockFlag.None, lockSize);
            _writer.Write(data, 0, data.Length);
            _sampleBytes += data.Length;
            _nextReadOffset = (_nextReadOffset + lockSize) % _bufferBytes;
        }

        /// <summary>
        /// RIFF/WAVE header of a PCM file holding _sampleBytes bytes of samples.
        /// </summary>
        private void WriteHeader()
        {
            _writer.Seek(0, SeekOrigin.Begin);
            _writer.Write(new char[] { 'R', 'I', 'F', 'F' });
            _writer.Write(36 + _sampleBytes);
            _writer.Write(new char[] { 'W', 'A', 'V', 'E' });
            _writer.Write(new char[] { 'f', 'm', 't', ' ' });
            _writer.Write(16);
            _writer.Write((short)_waveFormat.FormatTag);
            _writer.Write(_waveFormat.Channels);
            _writer.Write(_waveFormat.SamplesPerSecond);
            _writer.Write(_waveFormat.AverageBytesPerSecond);
            _writer.Write(_waveFormat.BlockAlign);
            _writer.Write(_waveFormat.BitsPerSample);
            _writer.Write(new char[] { 'd', 'a', 't', 'a' });
            _writer.Write(_sampleBytes);
            _writer.Seek(0, SeekOrigin.End);
        }

        private void CloseFile()
        {
            if (_writer != null)
            {
                WriteHeader();
                _writer.Close();
                _writer = null;
            }
        }
    }
}
