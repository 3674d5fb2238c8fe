// Stand-in for Managed DirectX 1.1 DirectSound capture (Microsoft.DirectX.DirectSound.dll).
// No microphone can be reached from this stand-in: the device list is empty, so a capture device
// cannot be opened and the callers take their own no-device path. A capture buffer, were one
// made, is plain memory that no device writes to.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.DirectSound
{
    public enum WaveFormatTag
    {
        Pcm = 1
    }

    public enum LockFlag
    {
        None = 0,
        FromWriteCursor = 1
    }

    /// <summary>The wave format of a capture buffer (WAVEFORMATEX).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WaveFormat
    {
        public WaveFormatTag FormatTag;
        public short Channels;
        public int SamplesPerSecond;
        public int AverageBytesPerSecond;
        public short BlockAlign;
        public short BitsPerSample;
    }

    public class CaptureBufferDescription
    {
        public WaveFormat Format;
        public int BufferBytes;
    }

    /// <summary>One capture device as the device list describes it.</summary>
    public struct DeviceInformation
    {
        public Guid DriverGuid;
    }

    /// <summary>The sound capture devices of the system: none here.</summary>
    public class CaptureDevicesCollection
    {
        private readonly List<DeviceInformation> devices = new List<DeviceInformation>();

        public int Count
        {
            get { return devices.Count; }
        }

        public DeviceInformation this[int index]
        {
            get { return devices[index]; }
        }
    }

    /// <summary>An opened capture device.</summary>
    public class Capture
    {
        public Capture(Guid driverGuid)
        {
            CaptureDevicesCollection devices = new CaptureDevicesCollection();
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].DriverGuid == driverGuid)
                    return;
            }
            throw new ArgumentException("No sound capture device has this driver GUID.", "driverGuid");
        }
    }

    /// <summary>A circular capture buffer; here nothing is written to it.</summary>
    public class CaptureBuffer : IDisposable
    {
        private readonly byte[] data;
        // No device writes here, so the write cursor never moves from the start.
        private const int writePosition = 0;

        public CaptureBuffer(CaptureBufferDescription description, Capture capture)
        {
            if (description == null)
                throw new ArgumentNullException("description");
            if (capture == null)
                throw new ArgumentNullException("capture");
            if (description.BufferBytes <= 0 || description.Format.BlockAlign <= 0 || description.BufferBytes % description.Format.BlockAlign != 0)
                throw new ArgumentException("The buffer size must be a whole number of sample frames.", "description");
            data = new byte[description.BufferBytes];
        }

        public void Start(bool looping)
        {
        }

        public void Stop()
        {
        }

        public void GetCurrentPosition(out int capturePosition, out int readPosition)
        {
            capturePosition = writePosition;
            readPosition = writePosition;
        }

        /// <summary>
        /// Copies buffer bytes from the given offset (taken from the write cursor with
        /// LockFlag.FromWriteCursor), wrapping at the end, into a new array of the given element
        /// type and dimensions.
        /// </summary>
        public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
        {
            Array result = Array.CreateInstance(returnedDataType, ranks);
            int count = Buffer.ByteLength(result);
            if (count > data.Length)
                throw new ArgumentException("More data was asked for than the buffer holds.", "ranks");
            int start = flag == LockFlag.FromWriteCursor ? writePosition + bufferStartingLocation : bufferStartingLocation;
            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++)
            {
                bytes[i] = data[(start + i) % data.Length];
            }
            Buffer.BlockCopy(bytes, 0, result, 0, count);
            return result;
        }

        public void Dispose()
        {
        }
    }
}
