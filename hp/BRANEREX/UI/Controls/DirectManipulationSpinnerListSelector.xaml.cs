using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace hp.BRANEREX.UI.Controls
{
    /// <summary>
    /// Item selector that is driven by touch, mouse clicks and the mouse wheel.
    /// </summary>
    public class DirectManipulationSpinnerListSelector : ItemsControl
    {
        private Point _startPosition;
        private bool _moved;
        private object _potentialSelectedItem;
        /// <summary>
        /// Stays true until the first left-button release. While it is true, tapping the item that
        /// is already selected selects it again instead of closing the popup.
        /// </summary>
        private bool _first = true;
        /// <summary>
        /// Kept in a field so the same delegate instance is added on press and removed on release.
        /// </summary>
        private EventHandler CompositionTarget_RenderingHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectManipulationSpinnerListSelector"/> class.
        /// </summary>
        public DirectManipulationSpinnerListSelector()
        {
            // Preview events see the press before the ListBoxItem containers handle it, so tap
            // tracking gets every press.
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.DirectManipulationListSelector_MouseLeftButtonDown);
            PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.DirectManipulationListSelector_MouseLeftButtonUp);
            MouseWheel += new MouseWheelEventHandler(DirectManipulationListSelector_MouseWheel);
            CompositionTarget_RenderingHandler = new EventHandler(this.CompositionTarget_Rendering);
            Loaded += new RoutedEventHandler(DirectManipulationSpinnerListSelector_Loaded);
        }

        void DirectManipulationSpinnerListSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies a SelectedIndex that was set before the control was loaded.
            SetSelectedIndex();
        }

        /// <summary>
        /// Handles the MouseWheel event of the DirectManipulationListSelector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
        void DirectManipulationListSelector_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel acts only while IsPopUpOpen is true. Delta > 0 moves to the previous index
            // and Delta < 0 to the next; a Delta of 0 does nothing.
            if (IsPopUpOpen)
            {
                switch (this.ScrollMode)
                {
                    // Finite stops at the ends. With 5 items, index 0 stays 0 on wheel up and
                    // index 4 stays 4 on wheel down.
                    case ScrollModes.Finite:
                        if (e.Delta > 0)
                        {
                            if(SelectedIndex > 0)
                                this.SelectedIndex = this.SelectedIndex - 1;
                        }
                        else if (e.Delta < 0)
                        {
                            if(SelectedIndex < Items.Count-1)
                                this.SelectedIndex = this.SelectedIndex + 1;
                        }
                        break;
                    // Infinite wraps. With 5 items, wheel up from 0 gives 4 and wheel down from 4
                    // gives 0. From -1, wheel up does nothing and wheel down selects 0.
                    case ScrollModes.Infinite:
                        if (e.Delta > 0)
                        {
                            if (SelectedIndex > 0)
                                this.SelectedIndex = this.SelectedIndex - 1;
                            else if (SelectedIndex == 0)
                                this.SelectedIndex = this.Items.Count - 1;
                        }
                        else if (e.Delta < 0)
                        {
                            if (SelectedIndex < Items.Count-1)
                                this.SelectedIndex = this.SelectedIndex + 1;
                            else if(SelectedIndex == Items.Count-1)
                                this.SelectedIndex = 0;
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the DirectManipulationListSelector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void DirectManipulationListSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resolves the pressed item in this order: the source itself if it is a ListBoxItem,
            // then its generated container, then the templated parent of the element that was hit.
            if (IsItemItsOwnContainerOverride(e.Source))
            {
                _potentialSelectedItem = e.Source;
            }
            else
            {
                // ContainerFromItem finds a container only when e.Source is a data item. The exact
                // type check excludes ListBoxItem subclasses.
                object element = ItemContainerGenerator.ContainerFromItem(e.Source);
                if (element != null && element.GetType() == typeof(ListBoxItem))
                {
                    _potentialSelectedItem = ((ListBoxItem)element).Content;
                }
                else
                {
                    FrameworkElement originalElement = e.OriginalSource as FrameworkElement;
                    element = originalElement != null ? originalElement.TemplatedParent : null;
                    if (element != null && element.GetType() == typeof(ContentPresenter))
                    {
                        _potentialSelectedItem = ((ContentPresenter)(element)).Content;
                    }
                    else if (element != null && element.GetType() == typeof(ListBoxItem))
                    {
                        _potentialSelectedItem = ((ListBoxItem)element).Content;
                    }
                    else
                    {
                        // we found nothing, don't remember what went down
                        _potentialSelectedItem = null;
                    }
                }
            }

            // Start point for the drag test. _moved is reset so each press is judged on its own.
            _startPosition = Mouse.GetPosition(this);
            _moved = false;

            // Movement is sampled once per rendered frame between press and release, not through
            // MouseMove.
            CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
            CompositionTarget.Rendering += this.CompositionTarget_RenderingHandler;
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the DirectManipulationListSelector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void DirectManipulationListSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a tap on a resolved item selects. A tap means the pointer never moved past
            // MovementThreshold. Tapping the selected item again closes the popup, except on the
            // very first release.
            if (!_moved && _potentialSelectedItem != null)
            {
                int indexItemToSelect = Items.IndexOf(_potentialSelectedItem);
                if (SelectedIndex == indexItemToSelect && !_first)
                {
                    IsPopUpOpen = false;
                }
                else if (indexItemToSelect >= 0)
                {
                    SelectedIndex = indexItemToSelect;
                }
            }

            if (_first)
            {
                _first = false;
            }
            // Unsubscribed on every release, so frame sampling runs only between a press and a
            // release.
            CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
        }

        /// <summary>
        /// Returns an instance of ListBoxItem as a container.
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItem();
        }

        /// <summary>
        /// Returns true item is instance of ListBoxItem, else false.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already ListBoxItems are used directly; all other items are wrapped
            // by GetContainerForItemOverride.
            return (item is ListBoxItem);
        }

        /// <summary>
        /// Handles the Rendering event of the CompositionTarget control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
                return;
            }
            Point position = Mouse.GetPosition(this);
            Vector difference = _startPosition - position;
            // Either axis over the threshold counts as a drag. With the default 2.0, a 3-pixel
            // vertical move sets _moved, but a 2-pixel move does not.
            if (Math.Abs(difference.X) > this.MovementThreshold || Math.Abs(difference.Y) > this.MovementThreshold)
            {
                _moved = true;
            }
        }

        /// <summary>
        /// Pushes SelectedIndex into the containers. It marks the matching ListBoxItem selected,
        /// sets SelectedItem and raises SelectionChanged with this control as Source. It runs on
        /// Loaded and on every SelectedIndex change.
        /// </summary>
        private void SetSelectedIndex()
        {
            // Before containers are generated, only items that are themselves ListBoxItems can be
            // marked selected.
            if (Items.Count > 0 && ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.NotStarted)
            {
                ListBoxItem item = (this.SelectedIndex >= 0 && this.SelectedIndex < Items.Count) ? Items[this.SelectedIndex] as ListBoxItem : null;
                if (item != null)
                {
                    item.IsSelected = true;
                    // SelectedItem holds the item's Content, not the ListBoxItem.
                    this.SelectedItem = item.Content;
                    SelectionChangedEventArgs args;
                    args = new SelectionChangedEventArgs(SelectionChangedEvent, item);
                    args.Source = this;
                    RaiseEvent(args);
                }
            }
            else
            {
                // Once containers exist, every other container is deselected so at most one stays
                // selected. Items with no generated container are skipped.
                for (int i = 0; i < Items.Count; i++)
                {
                    ListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (item != null)
                    {
                        if (i == this.SelectedIndex)
                        {
                            item.IsSelected = true;
                            this.SelectedItem = item.Content;
                            SelectionChangedEventArgs args;
                            args = new SelectionChangedEventArgs(SelectionChangedEvent, SelectedItem);
                            args.Source = this;
                            RaiseEvent(args);
                        }
                        else
                        {
                            if (item.IsSelected)
                                item.IsSelected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Identifies the <see cref="IsPopUpOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPopUpOpenProperty =
            DependencyProperty.Register("IsPopUpOpen", typeof(bool), typeof(DirectManipulationSpinnerListSelector), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="ScrollMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty =
            DependencyProperty.Register("ScrollMode", typeof(ScrollModes), typeof(DirectManipulationSpinnerListSelector));

        /// <summary>
        /// Identifies the <see cref="MovementThreshold"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty =
            DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationSpinnerListSelector), new FrameworkPropertyMetadata(2.0));

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(DirectManipulationSpinnerListSelector));

        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationSpinnerListSelector), new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));

        /// <summary>
        /// Called when <see cref="SelectedIndex"/> is changed.
        /// </summary>
        /// <param name="d">The <see cref="System.Windows.DependencyObject"/> instance.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every SelectedIndex change, whether from the wheel, a tap or outside code, runs
            // SetSelectedIndex.
            DirectManipulationSpinnerListSelector selector = ((DirectManipulationSpinnerListSelector)d);
            selector.SetSelectedIndex();
        }

        /// <summary>
        /// Returns true if PopUp of DirectManipulationListSelector is open
        /// </summary>
        public bool IsPopUpOpen
        {
            get { return (bool)GetValue(IsPopUpOpenProperty); }
            set { SetValue(IsPopUpOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the scroll mode.
        /// </summary>
        /// <value>The scroll mode.</value>
        public ScrollModes ScrollMode
        {
            get { return (ScrollModes)GetValue(ScrollModeProperty); }
            set { SetValue(ScrollModeProperty, value); }
        }

        /// <summary>
        /// Gets and sets the was pixel threshold between the MouseDown and MouseUp that 
        /// will trigger a scroll event. This value should be Zero on a Form factor
        /// that utilized a finger interface.
        /// </summary>
        public double MovementThreshold
        {
            get { return (double)GetValue(MovementThresholdProperty); }
            set { SetValue(MovementThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected object.</value>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Gets or sets the index of the selected.
        /// </summary>
        /// <value>The index of the selected.</value>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        /// <summary>
        /// Scroll Modes
        /// </summary>
        public enum ScrollModes
        {
            /// <summary>
            /// Scroll up and down until max and min of ItemList is reached.
            /// </summary>
            Finite,
            /// <summary>
            /// Loop the items in the ItemList
            /// </summary>
            Infinite
        }

        /// <summary>
        /// Event that fires when the SelectedItem changes
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
        EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble,
        typeof(SelectionChangedEventHandler), typeof(DirectManipulationSpinnerListSelector));

        /// <summary>
        /// Event that fires when the SelectedItem changes
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// Callback for a SelectionChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    }
}
