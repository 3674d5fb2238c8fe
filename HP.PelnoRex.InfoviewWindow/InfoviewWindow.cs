using System.Windows;

namespace IXVEVO.PelnoRex.Library
{
    /// <summary>
    /// Base window of an app hosted in the shell. Its SmartCenterSupport is built before the
    /// derived constructor runs, so the app can subscribe to LayoutChanged, DictionaryChanged and
    /// AppEvent there and hand requests to the shell with Request.
    /// </summary>
    public class InfoviewWindow : Window
    {
        private readonly SmartCenter _smartCenterSupport;

        public InfoviewWindow()
        {
            // Only the events are wanted here; an app that wants the touch, theme or layout
            // resources written builds its own SmartCenter with those flags.
            _smartCenterSupport = new SmartCenter(this, SmartCenter.ResourceEvents.None);
        }

        protected SmartCenter SmartCenterSupport
        {
            get { return _smartCenterSupport; }
        }
    }
}
