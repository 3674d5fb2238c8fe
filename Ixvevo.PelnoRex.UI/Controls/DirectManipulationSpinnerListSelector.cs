/*
 * A WPF items control that keeps a single selected index, wraps each item in a ListBoxItem, and
 * changes the selection by mouse wheel or by a left click that did not turn into a drag. A left
 * press records the item under the pointer and the start position, then hooks a per-frame
 * rendering callback. That callback flags the gesture as moved once the pointer leaves a square of
 * MovementThreshold pixels around the start. The release selects the recorded item only if no
 * movement was flagged. Every change of SelectedIndex runs SetSelectedIndex, which marks the
 * matching container, copies its content into SelectedItem and raises the bubbling
 * SelectionChanged event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Represents a custom item control for displaying and selecting items in a Rolodex like orientation
    /// It allows custom direct manipulations for selection and circular navigation
    /// </summary>
    public class DirectManipulationSpinnerListSelector : ItemsControl
    {
        #region Enums

        /// <summary>
        /// Represents scrolling mode of the Spinner List
        /// </summary>
        public enum ScrollModes
        {
            /// <summary>
            /// Represents mode where users are restricted to the items count
            /// </summary>
            Finite,
            /// <summary>
            /// Represents infinite scroll mode
            /// </summary>
            Infinite
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Represents IsOpen dependency property
        /// </summary>
        public static readonly DependencyProperty IsPopUpOpenProperty = DependencyProperty.Register("IsPopUpOpen", typeof(bool), typeof(DirectManipulationSpinnerListSelector), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Represents ScrollMode dependency property
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty = DependencyProperty.Register("ScrollMode", typeof (ScrollModes), typeof (DirectManipulationSpinnerListSelector));

        /// <summary>
        /// Represents MovementThreshold dependency property
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty = DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationSpinnerListSelector), new FrameworkPropertyMetadata(2.0));


        /// <summary>
        /// Represents SelectedItem dependency property
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof (object), typeof (DirectManipulationSpinnerListSelector));
        /// <summary>
        /// Represents SelectedIndex dependency property
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationSpinnerListSelector), new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));


        #endregion

        /// <summary>
        /// Pointer position relative to this control at the moment of the left press; each rendered
        /// frame measures the drag against it.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// Reset on every press and set once the drag exceeds the threshold in either axis; while
        /// true, the release selects nothing.
        /// </summary>
        private bool _moved;
        /// <summary>
        /// What the press landed on: a ListBoxItem used as its own item, or the content of the
        /// container that was hit. It is null when neither lookup succeeds, and then the release
        /// does nothing.
        /// </summary>
        private object _potentialSelectedItem;
        /// <summary>
        /// Kept in a field so that the same delegate instance can be removed from the static
        /// CompositionTarget.Rendering event that it was added to.
        /// </summary>
        EventHandler _compositionTargetRenderingHandler;
        /// <summary>
        /// True until the first left-button release; while it is true, clicking the item that is
        /// already selected does not close the popup.
        /// </summary>
        private bool _first = true;

        public DirectManipulationSpinnerListSelector()
        {
            // Preview events tunnel down from the root, so this control sees the press and release
            // before its item containers can mark them handled.
            PreviewMouseLeftButtonDown += DirectManipulationListSelector_MouseLeftButtonDown;
            PreviewMouseLeftButtonUp += DirectManipulationListSelector_MouseLeftButtonUp;
            MouseWheel += DirectManipulationListSelector_MouseWheel;
            _compositionTargetRenderingHandler = CompositionTarget_Rendering;
            Loaded += DirectManipulationSpinnerListSelector_Loaded;
        }

        /// <summary>
        /// Applies the current SelectedIndex once the control is loaded, so a value set before the
        /// containers existed still marks a container and raises SelectionChanged.
        /// </summary>
        private void DirectManipulationSpinnerListSelector_Loaded(object sender, RoutedEventArgs e)
        {
            SetSelectedIndex();
        }

        private void DirectManipulationListSelector_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // While the popup is closed the wheel does nothing, so scrolling over the collapsed
            // control leaves the selection as it is.
            if (IsPopUpOpen == false)
                return;

            switch (ScrollMode)
            {
                // A forward wheel step (positive delta) moves to the previous index and a backward
                // step moves to the next, stopping at the first and last items.
                case ScrollModes.Finite:
                    if (e.Delta > 0 && SelectedIndex > 0)
                    {
                        SelectedIndex--;
                    }
                    else if (e.Delta < 0 && SelectedIndex < Items.Count - 1)
                    {
                        SelectedIndex++;
                    }
                    break;
                // Same as Finite, except that the ends wrap: with 5 items, a backward step at
                // index 4 gives 0 and a forward step at index 0 gives 4.
                case ScrollModes.Infinite:
                    if (e.Delta > 0 && SelectedIndex > 0)
                    {
                        SelectedIndex--;
                    }
                    else if (e.Delta > 0 && SelectedIndex == 0)
                    {
                        SelectedIndex = Items.Count-1;
                    }
                    else if (e.Delta < 0 && SelectedIndex < Items.Count - 1)
                    {
                        SelectedIndex++;
                    }
                    else if (e.Delta < 0 && SelectedIndex == Items.Count - 1)
                    {
                        SelectedIndex = 0;
                    }
                    break;
            }
            
        }

        /// <summary>
        /// A dependency property callback runs only when the value actually changes, so setting the
        /// same index again raises no SelectionChanged.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DirectManipulationSpinnerListSelector)d).SetSelectedIndex();
        }

        /// <summary>
        /// Represents SelectionChanged event handler
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event arguments</param>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

        /// <summary>
        /// Represents SelectionChanged event
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.
            RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble,
            typeof(SelectionChangedEventHandler), typeof(DirectManipulationSpinnerListSelector));

        #region Properties

        /// <summary>
        /// Boolean representation of whether the Popup is Open or not.
        /// True - Popup is Open
        /// False - Popup is Closed
        /// </summary>
        public bool IsPopUpOpen
        {
            get { return (bool)GetValue(IsPopUpOpenProperty); }
            set { SetValue(IsPopUpOpenProperty, value); }
        }

        /// <summary>
        /// Represents Scrolling mode of the Spinner Selector
        /// </summary>
        public ScrollModes ScrollMode
        {
            get { return (ScrollModes)GetValue(ScrollModeProperty); }
            set { SetValue(ScrollModeProperty, value); }
        }

        /// <summary>
        /// Represents the movement threshold for movement manipulation to be considered a click or a scroll
        /// </summary>
        public double MovementThreshold
        {
            get { return (double)GetValue(MovementThresholdProperty); }
            set { SetValue(MovementThresholdProperty, value); }
        }

        /// <summary>
        /// Represents or Sets the SelectedItem property
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Represents or Sets the SelectedIndex dependency property
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a selection is changed
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Resolves the pressed item in order. First the event source itself, if it is a
        /// ListBoxItem. Next the container generated for the source. Last the templated parent of
        /// the original source, if it is a ContentPresenter or a ListBoxItem. The checks compare
        /// exact types, so subclasses of these types do not match.
        /// </summary>
        private void DirectManipulationListSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsItemItsOwnContainerOverride(e.Source))
            {
                _potentialSelectedItem = e.Source;
            }
            else
            {
                DependencyObject container = ItemContainerGenerator.ContainerFromItem(e.Source);

                if (container != null && container.GetType() == typeof(ListBoxItem))
                {
                    _potentialSelectedItem = ((ListBoxItem)container).Content;
                }
                else
                {
                    FrameworkElement originalElement = e.OriginalSource as FrameworkElement;
                    DependencyObject control = originalElement != null ? originalElement.TemplatedParent : null;
                    if (control != null && control.GetType() == typeof(ContentPresenter))
                    {
                        _potentialSelectedItem = ((ContentPresenter)control).Content;
                    }
                    else if (control != null && control.GetType() == typeof(ListBoxItem))
                    {
                        _potentialSelectedItem = ((ListBoxItem)control).Content;
                    }
                    else
                    {
                        _potentialSelectedItem = null;
                    }
                }
            }

            _startPosition = Mouse.GetPosition(this);
            _moved = false;

            // Removing before adding keeps repeated presses from subscribing the handler twice;
            // removing a handler that is not attached does nothing.
            CompositionTarget.Rendering -= _compositionTargetRenderingHandler;
            CompositionTarget.Rendering += _compositionTargetRenderingHandler;
        }

        /// <summary>
        /// Treats the release as a click only when the press resolved an item and the pointer
        /// stayed within the threshold.
        /// </summary>
        private void DirectManipulationListSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_moved == false && _potentialSelectedItem != null)
            {
                // IndexOf gives -1 for an object that is not in Items; that fails the index >= 0
                // check, so nothing is selected.
                int index = Items.IndexOf(_potentialSelectedItem);
                // With index 2 selected, clicking item 2 again closes the popup, while clicking
                // item 3 sets SelectedIndex to 3 and so triggers SetSelectedIndex.
                if (SelectedIndex == index && !_first)
                {
                    IsPopUpOpen = false;
                }
                else if (index >= 0)
                {
                    SelectedIndex = index;

                }
            }
            // Only the first release ever clears the flag, whether or not it selected anything.
            if (_first)
            {
                _first = false;
            }
            // Stops the per-frame drag check until the next press.
            CompositionTarget.Rendering -= _compositionTargetRenderingHandler;
        }

        /// <summary>
        /// Return an instance of an item container - overriden from ItemsControl
        /// </summary>
        /// <returns>Instance of a container</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a ListBoxItem, which lets SetSelectedIndex cast the
            // result of ContainerFromIndex.
            return new ListBoxItem();
        }

        /// <summary>
        /// An item is an item's own instance if it is of the type ListBoxItem
        /// </summary>
        /// <param name="item">Instance to check</param>
        /// <returns>True/False</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already ListBoxItems are shown directly, with no container generated
            // for them.
            return item is ListBoxItem;
        }

        /// <summary>
        /// Runs once per rendered frame between the press and the release, so movement is sampled
        /// continuously even when no mouse-move event is handled.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // A release outside the control never reaches MouseLeftButtonUp.
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                CompositionTarget.Rendering -= _compositionTargetRenderingHandler;
                return;
            }
            Point current = Mouse.GetPosition(this);
            Vector diff = _startPosition - current;

            // The test is per axis, not by distance: with a threshold of 2, moving from (10,10) to
            // (10,13) gives |dy| = 3 and flags a drag, while (11,11) does not.
            if (Math.Abs(diff.X) > MovementThreshold || Math.Abs(diff.Y) > MovementThreshold)
            {
                _moved = true;
            }
        }

        /// <summary>
        /// Pushes SelectedIndex out to the containers, sets SelectedItem and raises
        /// SelectionChanged.
        /// </summary>
        private void SetSelectedIndex()
        {
            // Before container generation has started, the item at SelectedIndex can only be used
            // when it is itself a ListBoxItem; any other item type makes the lookup yield null and
            // nothing happens.
            if (Items.Count > 0 && ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.NotStarted)
            {
                // An index of -1 or one past the end selects nothing and leaves SelectedItem
                // unchanged.
                ListBoxItem selected = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] as ListBoxItem : null;
                if (selected != null)
                {
                    selected.IsSelected = true;
                    SelectedItem = selected.Content;
                    // The event is built with this control as its Source, so bubbling handlers can
                    // tell which selector raised it.
                    SelectionChangedEventArgs args2 = new SelectionChangedEventArgs(SelectionChangedEvent, selected);
                    args2.Source = this;
                    RaiseEvent(args2);
                }
            }
            else
            {
                // Walks every index: the container at SelectedIndex is selected and announced, and
                // any other selected container is cleared. If SelectedIndex is -1, this only
                // clears containers.
                for (int i = 0; i < Items.Count; i++)
                {
                    // ContainerFromIndex returns null for containers that have not been generated,
                    // and the null check below skips those.
                    ListBoxItem item = (ListBoxItem)ItemContainerGenerator.ContainerFromIndex(i);
                    if (item != null)
                    {
                        if (i == SelectedIndex)
                        {
                            item.IsSelected = true;
                            SelectedItem = item.Content;
                            SelectionChangedEventArgs args = new SelectionChangedEventArgs(SelectionChangedEvent, SelectedItem);
                            args.Source = this;
                            RaiseEvent(args);
                        }
                        else
                        {
                            if (item.IsSelected)
                            {
                                item.IsSelected = false;
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }

}
