// Stand-in for DirectShowLib's DsDevice (DirectShowLib-2005.dll): the system device enumerator.
// No camera can be reached from this stand-in, so every category lists no device and the caller
// takes its own no-device path.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public class DsDevice
    {
        private DsDevice(IMoniker moniker, string name, string devicePath)
        {
            Mon = moniker;
            Name = name;
            DevicePath = devicePath;
        }

        public IMoniker Mon { get; private set; }

        public string Name { get; private set; }

        public string DevicePath { get; private set; }

        /// <summary>Lists the devices of a filter category: none here.</summary>
        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            return new DsDevice[0];
        }
    }
}
