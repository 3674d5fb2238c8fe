using System.Runtime.InteropServices;

namespace IxneTec.MultiTouch
{
    /// <summary>
    /// Tells whether Windows reports a ready multi-touch digitizer. If it does, the window takes
    /// its two-finger gestures from the stylus events; otherwise from the shell's touch messages.
    /// </summary>
    public class CheckMultitouch
    {
        private const int SM_DIGITIZER = 94;
        private const int NID_MULTI_INPUT = 0x40;
        private const int NID_READY = 0x80;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        public bool checkDigitizer()
        {
            int digitizer = GetSystemMetrics(SM_DIGITIZER);
            return (digitizer & NID_MULTI_INPUT) == NID_MULTI_INPUT && (digitizer & NID_READY) == NID_READY;
        }
    }
}
