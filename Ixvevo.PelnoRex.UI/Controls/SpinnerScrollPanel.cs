using System;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Column of SpinnerItems in SpinnerPopup, dragged up and down like the list selector's items.
    /// </summary>
    public class SpinnerScrollPanel : DirectManipulationStackPanel
    {
        /// <summary>
        /// Brings the first item back to the top.
        /// </summary>
        public void Reset()
        {
            ScrollToTop();
        }
    }
}
