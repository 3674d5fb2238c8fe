using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace BelreRio.Controls
{
    /// <summary>
    /// Empty touch scroller control with no behaviour of its own.
    /// </summary>
    public class BelreRioTouchScroller : UserControl
    {
        public BelreRioTouchScroller()
        {
        }
    }
}
