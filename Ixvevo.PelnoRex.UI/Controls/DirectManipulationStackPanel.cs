using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using hp.BRANEREX.UI.Controls;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Vertical stack used as the ItemHolder part of DirectManipulationListSelector. A left press
    /// attaches the content to the pointer, so dragging moves the items up or down inside the
    /// panel's bounds, until the release (or DetachStackPanelContent) detaches it.
    /// </summary>
    public class DirectManipulationStackPanel : StackPanel, IDirectManipulationPanel
    {
        private double _offset;
        private bool _attached;
        private double _lastY;

        public DirectManipulationStackPanel()
        {
            this.ClipToBounds = true;
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DirectManipulationStackPanel_MouseLeftButtonDown);
            this.PreviewMouseMove += new MouseEventHandler(DirectManipulationStackPanel_MouseMove);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DirectManipulationStackPanel_MouseLeftButtonUp);
        }

        private void DirectManipulationStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _attached = true;
            _lastY = e.GetPosition(this).Y;
        }

        private void DirectManipulationStackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_attached) return;
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                Detach();
                return;
            }
            double y = e.GetPosition(this).Y;
            SetOffset(_offset + y - _lastY);
            _lastY = y;
        }

        private void DirectManipulationStackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Detach();
        }

        /// <summary>
        /// Ends a drag: the content no longer follows the pointer.
        /// </summary>
        public void Detach()
        {
            _attached = false;
        }

        public void ScrollToTop()
        {
            SetOffset(0);
        }

        public void ScrollToBottom()
        {
            SetOffset(double.NegativeInfinity);
        }

        /// <summary>
        /// The offset stays between 0 (first item at the top) and the height the content exceeds
        /// the panel by (last item at the bottom).
        /// </summary>
        private void SetOffset(double offset)
        {
            double extent = 0;
            foreach (UIElement child in InternalChildren)
            {
                extent += child.DesiredSize.Height;
            }
            _offset = Math.Min(0, Math.Max(Math.Min(0, ActualHeight - extent), offset));
            InvalidateArrange();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double y = _offset;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(0, y, arrangeSize.Width, child.DesiredSize.Height));
                y += child.DesiredSize.Height;
            }
            return arrangeSize;
        }
    }
}
