/*
 * A list control that wraps each item in a ListBoxItem and changes its selection by mouse wheel,
 * by setting SelectedIndex, or by a tap. A tap is a left press and release with no pointer
 * movement beyond MovementThreshold in between. The press records the item under the pointer and
 * starts a per-frame movement check on CompositionTarget.Rendering, and the release reads the
 * result. Every SelectedIndex change goes through SetSelectedIndex, which syncs container
 * IsSelected flags, updates SelectedItem and raises SelectionChanged tagged with the input that
 * caused it. Scrolling and drag ending are forwarded to the template part named ItemHolder.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using hp.BRANEREX.UI.Controls;

namespace hp.BRANEREX.UI.Toolkit.Controls 
{
    /// <summary>
    /// Carries the tapped item; the constructor sets RoutedEvent itself so RaiseEvent can route the
    /// args without further setup.
    /// </summary>
    public class ItemSelectedEventArgs : RoutedEventArgs
    {
        private object _selectedItem;

        public object SelectedItem
        {
            get { return this._selectedItem; }
        }

        public ItemSelectedEventArgs(RoutedEvent id, object selectedItem)
        {
            this.RoutedEvent = id;
            this._selectedItem = selectedItem;
        }
    }

    public class DirectManipulationListSelector : ItemsControl 
    {
        /// <summary>
        /// Distance in either axis, in the units Mouse.GetPosition reports relative to this
        /// control, beyond which a press counts as a drag rather than a tap.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty =
            DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata(2.0));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(DirectManipulationListSelector), null);
        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged",
          RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(DirectManipulationListSelector));

        public static readonly RoutedEvent ItemSelectedEvent = EventManager.RegisterRoutedEvent("ItemSelected",
          RoutingStrategy.Bubble, typeof(ItemSelectedEventHandler), typeof(DirectManipulationListSelector));

        public static readonly RoutedEvent ItemReSelectedEvent = EventManager.RegisterRoutedEvent("ItemReSelected",
          RoutingStrategy.Bubble, typeof(ItemReSelectedEventHandler), typeof(DirectManipulationListSelector));


        private Point _startPosition;
        private bool _moved;
        private object _potentialSelectedItem;
        private EventHandler CompositionTarget_RenderingHandler;
        /// <summary>
        /// Set by SelectedIndexAdd and SetSelectedIndex(int, ...) just before they change
        /// SelectedIndex, so the change callback can report the cause; it is reset to Undefined
        /// only after a SelectionChanged is raised.
        /// </summary>
        private UserInputType _userInputType = UserInputType.Undefined;

        static DirectManipulationListSelector()
        {
            // The default style in Themes/Generic.xaml supplies the ItemHolder part.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata(typeof(DirectManipulationListSelector)));
        }

        public DirectManipulationListSelector()
        {
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DirectManipulationListSelector_MouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DirectManipulationListSelector_MouseLeftButtonUp);
            this.MouseWheel += new MouseWheelEventHandler(DirectManipulationListSelector_MouseWheel);
            // One delegate instance is used for every subscribe and unsubscribe on the static
            // Rendering event. While subscribed, that static event keeps this control referenced,
            // so each exit path (release, the frame check, DetachStackPanelContent) removes it.
            this.CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);
            this.Loaded += new RoutedEventHandler(DirectManipulationListSelector_Loaded);
        }
        
        private void DirectManipulationListSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // SetSelectedIndex skips indices that have no generated container yet, so a
            // SelectedIndex set before loading is applied to the containers here.
            SetSelectedIndex();
        }

        private void DirectManipulationListSelector_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel up (positive Delta) moves back one item and wheel down moves forward. From
            // index 3, one notch up gives 2. At either end the index is set to its current value,
            // which changes nothing, and from -1 a notch down gives 0.
            if (e.Delta > 0 && SelectedIndex > 0)
            {
                SelectedIndexAdd(-1, UserInputType.MouseWheel);
            }
            else if (e.Delta > 0)
            {
                SetSelectedIndex(0, UserInputType.MouseWheel);
            }
            else if (e.Delta < 0 && SelectedIndex < Items.Count - 1)
            {
                SelectedIndexAdd(1, UserInputType.MouseWheel);
            }
            else if (e.Delta < 0)
            {
                SetSelectedIndex(Items.Count - 1, UserInputType.MouseWheel);
            }
        }

        private void SelectedIndexAdd(int delta, UserInputType userInputType)
        {
            _userInputType = userInputType;
            SelectedIndex += delta;
        }

        private void SetSelectedIndex(int value, UserInputType userInputType)
        {
            _userInputType = userInputType;
            SelectedIndex = value;
        }

        /// <summary>
        /// Finds the item under the pointer in three ways: the source is itself a ListBoxItem; the
        /// source has a generated container; or the clicked element's TemplatedParent is a
        /// ContentPresenter or ListBoxItem. The type checks are exact, so subclasses of those types
        /// fall through to null.
        /// </summary>
        private void DirectManipulationListSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object container;
            if(IsItemItsOwnContainerOverride(e.Source))
            {
                _potentialSelectedItem = e.Source;
            }
            else
            {
                container = this.ItemContainerGenerator.ContainerFromItem(e.Source);
                if (container != null && container.GetType() == typeof(ListBoxItem))
                {
                    _potentialSelectedItem = ((ListBoxItem)container).Content;
                }
                else
                {
                    FrameworkElement originalElement = e.OriginalSource as FrameworkElement;
                    container = originalElement != null ? originalElement.TemplatedParent : null;
                    if (container != null && container.GetType() == typeof(ContentPresenter))
                    {
                        _potentialSelectedItem = ((ContentPresenter)container).Content;
                    }
                    else if (container != null && container.GetType() == typeof(ListBoxItem))
                    {
                        _potentialSelectedItem = ((ListBoxItem)container).Content;
                    }
                    else
                    {
                        _potentialSelectedItem = null;
                    }
                }
            }
            _startPosition = Mouse.GetPosition(this);
            _moved = false;
            // Removing before adding keeps a single subscription even when an earlier press never
            // saw its release.
            CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
            CompositionTarget.Rendering += this.CompositionTarget_RenderingHandler;
        }

        private void DirectManipulationListSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Counts as a tap only if the frame check never saw movement and the press found an
            // item. Events fire in this order: ItemReSelected (only when that item is already
            // selected), then ItemSelected, then the index change that raises SelectionChanged. So
            // ItemSelected handlers still see the old SelectedIndex.
            if (!_moved && _potentialSelectedItem != null)
            {
                int potentialSelectedIndex = this.Items.IndexOf(_potentialSelectedItem);
                if (potentialSelectedIndex >= 0)
                {
                    if (this.SelectedIndex == potentialSelectedIndex)
                    {
                        ItemReSelectedEventArgs reArgs = new ItemReSelectedEventArgs(ItemReSelectedEvent, _potentialSelectedItem);
                        reArgs.Source = this;
                        this.RaiseEvent(reArgs);
                    }
                    ItemSelectedEventArgs args = new ItemSelectedEventArgs(ItemSelectedEvent, _potentialSelectedItem);
                    args.Source = this;
                    this.RaiseEvent(args);
                    this.SetSelectedIndex(potentialSelectedIndex, UserInputType.MouseLeftButtonUp);
                }
            }
            // Movement tracking stops on every release, tap or not.
            CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
        }

        /// <summary>
        /// SetSelectedIndex casts each container to ListBoxItem, which relies on this override and
        /// on items that are ListBoxItems serving as their own containers.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItem();
        }
        
        protected override bool IsItemItsOwnContainerOverride(Object item)
        {
          return item is ListBoxItem;
        }
        
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
          // Ends tracking when the button was released somewhere this control's release handler
          // never saw.
          if (Mouse.LeftButton == MouseButtonState.Released)
          {
              CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
              return;
          }
          Point position = Mouse.GetPosition(this);
          Vector delta = this._startPosition - position;
          // With threshold 2, a start at (10,10) and a pointer at (12.5,10) give an absolute X
          // difference of 2.5, which marks a drag. The flag stays set until the next press.
          if ((Math.Abs(delta.X) > this.MovementThreshold) || (Math.Abs(delta.Y) > this.MovementThreshold))
          {
              this._moved = true;
          }
        }

        /// <summary>
        /// Compares with == on object operands, which is reference identity, so a boxed value or an
        /// equal but distinct instance gives -1.
        /// </summary>
        public int IndexOf(object Item)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == Item)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only existing containers are touched, and SelectedItem and SelectionChanged change only
        /// when the selected index has a container. For -1 or an index out of range, containers are
        /// just cleared and SelectedItem keeps its old value.
        /// </summary>
        private void SetSelectedIndex()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                ListBoxItem container = (ListBoxItem)ItemContainerGenerator.ContainerFromIndex(i);
                if (container != null)
                {
                    if (i == SelectedIndex)
                    {
                        SelectedItem = container.Content;
                        container.IsSelected = true;
                        SelectionChangedEventArgs args = new SelectionChangedEventArgs(SelectionChangedEvent, SelectedItem, _userInputType);
                        _userInputType = UserInputType.Undefined;
                        args.Source = this;
                        this.RaiseEvent(args);
                    }
                    else
                    {
                        if (container.IsSelected)
                        {
                            container.IsSelected = false;
                        }
                    }
                }
            }
        }
     
        /// <summary>
        /// Travels in SelectionChanged args to tell handlers which input moved the selection.
        /// </summary>
        public enum UserInputType
        {
            Undefined,
            OhmnidirectionalScroller,
            MouseWheel,
            MouseLeftButtonUp
        }

        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

        public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);

        public delegate void ItemReSelectedEventHandler(object sender, ItemReSelectedEventArgs e);

        public double MovementThreshold
        {
            get { return (double)GetValue(MovementThresholdProperty); }
            set { SetValue(MovementThresholdProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Runs only when the stored value actually changes, so re-tapping the selected item or
        /// wheeling past either end raises no SelectionChanged.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DirectManipulationListSelector)d).SetSelectedIndex();
        }

         // Provide CLR accessors for the event 
         public event SelectionChangedEventHandler SelectionChanged
         {
             add { AddHandler(SelectionChangedEvent, value); }
             remove { RemoveHandler(SelectionChangedEvent, value); }
         }
        
         // The shell's name for SelectionChanged
         public event SelectionChangedEventHandler DirectSelectionChanged
         {
             add { AddHandler(SelectionChangedEvent, value); }
             remove { RemoveHandler(SelectionChangedEvent, value); }
         }

        // Provide CLR accessors for the event 
        public event ItemSelectedEventHandler ItemSelected
        {
            add { AddHandler(ItemSelectedEvent, value); }
            remove { RemoveHandler(ItemSelectedEvent, value); }
        }

        // Provide CLR accessors for the event 
        public event ItemReSelectedEventHandler ItemReSelected
        {
            add { AddHandler(ItemReSelectedEvent, value); }
            remove { RemoveHandler(ItemReSelectedEvent, value); }
        }

        public void ScrollToTop()
        {
            // Does nothing when the template has no ItemHolder implementing
            // IDirectManipulationPanel, for example before the template is applied.
            IDirectManipulationPanel panel = this.GetTemplateChild("ItemHolder") as IDirectManipulationPanel;
            if (panel == null) return;
            panel.ScrollToTop();
        }

        /// <summary>
        /// Ends a drag of the ItemHolder panel, for a release the list itself did not see; with
        /// stopMovementTracking the per-frame movement check started by the press stops too.
        /// </summary>
        public void DetachStackPanelContent(bool stopMovementTracking)
        {
            // Unlike the scroll methods, this needs the concrete DirectManipulationStackPanel
            // type; other ItemHolder panels are skipped.
            DirectManipulationStackPanel panel = this.GetTemplateChild("ItemHolder") as DirectManipulationStackPanel;
            if (panel != null) panel.Detach();
            if (stopMovementTracking) CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
        }

        public void ScrollToBottom()
        {
            IDirectManipulationPanel panel = this.GetTemplateChild("ItemHolder") as IDirectManipulationPanel;
            if (panel == null) return;
            panel.ScrollToBottom();
        }

    }

    public class InvalidItemsPanelTypeException : System.Exception
    {
        /// <summary>
        /// The message is fixed, whatever the exception was constructed with.
        /// </summary>
        public override string Message
        {
            get
            {
                return "ItemsPanel must implement IDirectManipulationPanel.";
            }
        }
    }
}
