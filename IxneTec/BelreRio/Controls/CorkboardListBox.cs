using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelreRio.Controls
{
    /// <summary>
    /// The corkboard's grid view. Each item is a ListBoxItem whose DataContext is the board's
    /// ControlStructure; an item dragged out of the list is carried with DragDrop (to the trash).
    /// </summary>
    public class CorkboardListBox : ListBox
    {
        private Point? _dragStart;
        private ListBoxItem _pressedItem;

        /// <summary>
        /// The item being carried by a drag, kept until the drop has been handled.
        /// </summary>
        public ListBoxItem DraggedItem { get; private set; }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _pressedItem = ItemsControl.ContainerFromElement(this, e.OriginalSource as DependencyObject) as ListBoxItem;
            _dragStart = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_pressedItem == null || _dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(this) - _dragStart.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            DraggedItem = _pressedItem;
            _pressedItem = null;
            _dragStart = null;
            // The drop handlers (the trash) run inside DoDragDrop, so the item is done with when it returns.
            DragDrop.DoDragDrop(DraggedItem, new DataObject(typeof(ListBoxItem), DraggedItem), DragDropEffects.Move);
            DraggedItem = null;
        }

        /// <summary>
        /// Ends a drag that started on an item. IsDropped keeps the dragged item for the drop
        /// that is being handled (the trash reads it); otherwise it is forgotten too.
        /// </summary>
        public void DetachWrapPanelContent(bool IsDropped)
        {
            _pressedItem = null;
            _dragStart = null;
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            if (!IsDropped)
            {
                DraggedItem = null;
            }
        }
    }
}
