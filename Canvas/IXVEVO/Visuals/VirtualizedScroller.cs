/*
 * Hosts IVirtualizable elements in a horizontal StackPanel inside a ScrollViewer, with an
 * ArrayList of each element's GenerateData alongside. Index i of ItemData and of
 * ItemsHost.Children name the same item. Scroll changes and inserts rerun UpdateVirtualization,
 * which realizes items near the viewport. A gesture runs from a press on an item to its release: a
 * mostly vertical move past the threshold raises ItemDraggedOut, and a horizontal move past it
 * turns the gesture into a scroll. A release with neither raises ItemSelected or ItemReSelected.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// A horizontal strip of IVirtualizable items. Items near the visible part of the strip hold
    /// their images, the others are virtualized. A tap selects an item, a sideways drag scrolls,
    /// and dragging an item up or down out of the strip raises ItemDraggedOut. Every event carries
    /// the item's element as AddedItems[0].
    /// </summary>
    public class VirtualizedScroller : UserControl
    {
        /// <summary>
        /// Pixels the pointer must move from the press point before a gesture counts as a drag or
        /// scroll; e.g. 12 pixels down and 3 across is a drag-out.
        /// </summary>
        private const double DRAG_THRESHOLD = 10;

        private readonly ScrollViewer Scroller;
        private readonly StackPanel ItemsHost;
        /// <summary>
        /// Every insert and remove changes this list and ItemsHost.Children at the same index.
        /// </summary>
        private readonly ArrayList _itemData = new ArrayList();
        /// <summary>
        /// Set by VirtualizeAll; while true, UpdateVirtualization does nothing, so scrolling cannot
        /// bring bitmaps back.
        /// </summary>
        private bool AllVirtualized;
        /// <summary>
        /// The item under the last press; null when the press missed every item or the gesture has
        /// already ended.
        /// </summary>
        private UIElement PressedItem;
        /// <summary>
        /// PressPoint anchors the threshold tests; LastPoint is the previous move, used to scroll
        /// by the step since then.
        /// </summary>
        private Point PressPoint, LastPoint;
        /// <summary>
        /// Once a gesture becomes a scroll it stays one until the next press, so it can no longer
        /// end as a drag-out or a tap.
        /// </summary>
        private bool Scrolling;

        public event SelectionChangedEventHandler ItemSelected;
        public event SelectionChangedEventHandler ItemReSelected;
        public event SelectionChangedEventHandler ItemUnSelected;
        public event SelectionChangedEventHandler ItemDraggedOut;

        public VirtualizedScroller()
        {
            ItemsHost = new StackPanel();
            ItemsHost.Orientation = Orientation.Horizontal;
            Scroller = new ScrollViewer();
            // The bar is hidden but horizontal scrolling stays allowed, since this code scrolls by
            // offset; vertical scrolling is disabled.
            Scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            Scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            Scroller.Content = ItemsHost;
            Content = Scroller;
            Scrollable = true;

            Scroller.ScrollChanged += delegate { UpdateVirtualization(); };
            // Presses are watched on ItemsHost so only presses on the content start a gesture;
            // moves, release and leave are watched on the whole control.
            ItemsHost.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ItemsHost_PreviewMouseLeftButtonDown);
            PreviewMouseLeftButtonUp += new MouseButtonEventHandler(VirtualizedScroller_PreviewMouseLeftButtonUp);
            MouseMove += new MouseEventHandler(VirtualizedScroller_MouseMove);
            MouseLeave += new MouseEventHandler(VirtualizedScroller_MouseLeave);
            PreviewMouseWheel += new MouseWheelEventHandler(VirtualizedScroller_PreviewMouseWheel);
        }

        /// <summary>
        /// The data of each item (its GenerateData), in item order.
        /// </summary>
        public ArrayList ItemData { get { return _itemData; } }

        /// <summary>
        /// Safe to read from any thread.
        /// </summary>
        public int Count { get { return _itemData.Count; } }

        public UIElement SelectedItem { get; private set; }

        public Panel ItemsPanel { get { return ItemsHost; } }

        public bool Scrollable { get; set; }

        /// <summary>
        /// Every item keeps its element, so all of them are returned.
        /// </summary>
        public IEnumerable VisibleItems { get { return ItemsHost.Children; } }

        public UIElement[] GetItems()
        {
            UIElement[] items = new UIElement[ItemsHost.Children.Count];
            ItemsHost.Children.CopyTo(items, 0);
            return items;
        }

        public UIElement GetVisibleItemFromDataIndex(int index)
        {
            // Returns null rather than throwing for an index outside the items.
            return index >= 0 && index < ItemsHost.Children.Count ? ItemsHost.Children[index] : null;
        }

        public void AddItem(UIElement item)
        {
            InsertItem(ItemsHost.Children.Count, item);
        }

        public void InsertItem(int index, UIElement item)
        {
            ItemsHost.Children.Insert(index, item);
            // The data is generated once at insert, so a later change to an element shows in
            // ItemData only if the caller writes it, as ShowTag does.
            _itemData.Insert(index, ((IVirtualizable)item).GenerateData());
            // Rechecked at Loaded priority, after layout has placed the new element, so its bounds
            // can be measured.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(UpdateVirtualization));
        }

        public void RemoveAt(int index)
        {
            // Removing the selected item clears SelectedItem without raising ItemUnSelected; the
            // item is virtualized so it releases its bitmap.
            UIElement item = ItemsHost.Children[index];
            if (item == SelectedItem)
                SelectedItem = null;
            ((IVirtualizable)item).Virtualize();
            ItemsHost.Children.RemoveAt(index);
            _itemData.RemoveAt(index);
        }

        public void ResetItems()
        {
            // Virtualizes each item before clearing so bitmaps are released, then scrolls back to
            // the start; a selection dropped here raises no ItemUnSelected.
            foreach (IVirtualizable item in ItemsHost.Children)
                item.Virtualize();
            ItemsHost.Children.Clear();
            _itemData.Clear();
            SelectedItem = null;
            PressedItem = null;
            Scroller.ScrollToHorizontalOffset(0);
        }

        public void DeselectItem()
        {
            // With nothing selected this returns quietly, so ItemUnSelected fires once per
            // selection.
            if (SelectedItem == null)
                return;
            UIElement old = SelectedItem;
            // Cleared before the event so handlers already see no selection.
            SelectedItem = null;
            Raise(ItemUnSelected, old);
        }

        public void ScrollToItem(object item)
        {
            FrameworkElement element = item as FrameworkElement;
            // BringIntoView is queued at Loaded priority so an item just inserted has been laid
            // out first.
            if (element != null)
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(element.BringIntoView));
        }

        public void VirtualizeAll()
        {
            AllVirtualized = true;
            foreach (IVirtualizable item in ItemsHost.Children)
                item.Virtualize();
        }

        /// <summary>
        /// Ends VirtualizeAll: the items near the visible part get their images back.
        /// </summary>
        public void UnVirtualizeAll()
        {
            AllVirtualized = false;
            UpdateVirtualization();
        }

        /// <summary>
        /// Items within one strip width of the visible part are realized, the rest virtualized.
        /// </summary>
        private void UpdateVirtualization()
        {
            if (AllVirtualized)
                return;
            // Items within max(viewport width, 200) pixels of either edge count as near; e.g. with
            // a 600-pixel viewport, an item whose right edge is at -500 or whose left edge is at
            // 1100 stays realized.
            double margin = Math.Max(Scroller.ViewportWidth, 200);
            foreach (UIElement element in ItemsHost.Children)
            {
                IVirtualizable item = (IVirtualizable)element;
                bool near = false;
                // An element not yet under Scroller in the visual tree cannot be measured and is
                // treated as far.
                if (Scroller.IsAncestorOf(element))
                {
                    // Maps the element's rectangle into Scroller coordinates, so Left and Right
                    // are offsets from the viewport's left edge.
                    Rect bounds = element.TransformToAncestor(Scroller).TransformBounds(new Rect(element.RenderSize));
                    near = bounds.Right >= -margin && bounds.Left <= Scroller.ViewportWidth + margin;
                }
                if (near && item.IsVirtualized())
                    item.UnVirtualize();
                else if (!near && !item.IsVirtualized())
                    item.Virtualize();
            }
        }

        private UIElement FindItem(object source)
        {
            DependencyObject element = source as DependencyObject;
            while (element != null)
            {
                // Climbs until the parent is ItemsHost, giving the item that directly holds the
                // hit element; non-visual elements such as text runs have no visual parent, so the
                // logical tree is used for them.
                DependencyObject parent = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
                if (parent == ItemsHost)
                    return element as UIElement;
                element = parent;
            }
            return null;
        }

        private void ItemsHost_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PressedItem = FindItem(e.OriginalSource);
            // Positions are relative to this control, so they do not shift as the content scrolls.
            PressPoint = LastPoint = e.GetPosition(this);
            Scrolling = false;
        }

        private void VirtualizedScroller_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves count only while the left button is still down after a press on an item.
            if (PressedItem == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            Point p = e.GetPosition(this);
            Vector moved = p - PressPoint;
            // A mostly vertical move past the threshold ends the gesture as a drag-out, unless it
            // has already become a scroll.
            if (!Scrolling && Math.Abs(moved.Y) > DRAG_THRESHOLD && Math.Abs(moved.Y) > Math.Abs(moved.X))
            {
                DragOut();
                return;
            }
            // With Scrollable false the gesture still becomes a scroll, so the release selects
            // nothing, but the offset stays put.
            if (Math.Abs(moved.X) > DRAG_THRESHOLD)
                Scrolling = true;
            // Scrolls by the step since the last move, against the pointer, so the content follows
            // it; e.g. moving 15 pixels right lowers the offset by 15.
            if (Scrolling && Scrollable)
                Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset - (p.X - LastPoint.X));
            LastPoint = p;
        }

        private void VirtualizedScroller_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving with the button down before any scroll counts as a drag-out, so an item
            // pulled quickly past the edge is still reported.
            if (PressedItem != null && !Scrolling && e.LeftButton == MouseButtonState.Pressed)
                DragOut();
            else
                PressedItem = null;
        }

        private void VirtualizedScroller_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cleared first so a later move or leave cannot reuse this gesture.
            UIElement item = PressedItem;
            PressedItem = null;
            if (item == null || Scrolling)
                return;
            // A repeated tap is reported as ItemReSelected to those who listen for it, and as a
            // new ItemSelected otherwise.
            if (item == SelectedItem && ItemReSelected != null)
                Raise(ItemReSelected, item);
            else
            {
                SelectedItem = item;
                Raise(ItemSelected, item);
            }
        }

        private void VirtualizedScroller_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolls by the wheel delta, e.g. one 120 notch moves the offset back by 120; the
            // wheel is always marked handled so outer scrollers do not see it.
            if (Scrollable)
                Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset - e.Delta);
            e.Handled = true;
        }

        private void DragOut()
        {
            UIElement item = PressedItem;
            PressedItem = null;
            Raise(ItemDraggedOut, item);
        }

        private void Raise(SelectionChangedEventHandler handler, UIElement item)
        {
            // Raised only when subscribed; the args carry SelectionChangedEvent, no removed items,
            // and the item as the single added item.
            if (handler != null)
                handler(this, new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, new object[0], new object[] { item }));
        }
    }
}
