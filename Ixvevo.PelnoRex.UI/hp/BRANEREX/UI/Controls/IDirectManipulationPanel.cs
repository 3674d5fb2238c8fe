/*
 * Contract for internal panels that can jump scrolling to either end.
 */
namespace hp.BRANEREX.UI.Controls {
    internal interface IDirectManipulationPanel {
        void ScrollToTop();
        void ScrollToBottom();
    }
}
