using System;
using System.Windows.Threading;
using Microsoft.Win32;

namespace PhotoCanvas.Helpers
{
    /// <summary>
    /// Raises WTS_Event on the creating thread when this session is connected again (the user
    /// switches back to it, locally or remotely).
    /// </summary>
    public class WTSSessionChangeHandler
    {
        public event EventHandler WTS_Event;

        private readonly Dispatcher Owner;

        public WTSSessionChangeHandler()
        {
            Owner = Dispatcher.CurrentDispatcher;
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.ConsoleConnect || e.Reason == SessionSwitchReason.RemoteConnect)
            {
                Owner.BeginInvoke(new Action(delegate
                {
                    if (WTS_Event != null)
                        WTS_Event(this, EventArgs.Empty);
                }));
            }
        }
    }
}
