using System;
using System.Windows;

namespace hp.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Base of the selectors' SelectionChanged arguments; the shell's tile list takes it under
    /// this name through DirectManipulationListSelector.DirectSelectionChanged.
    /// </summary>
    public class DirectSelectionChangedEventArgs : ItemSelectedEventArgs
    {
        public DirectSelectionChangedEventArgs(RoutedEvent id, object selectedItem)
            : base(id, selectedItem)
        {
        }
    }

    /// <summary>
    /// Raised with SelectionChanged by DirectManipulationListSelector and
    /// DirectManipulationSpinnerListSelector; carries the new item and the input that caused it.
    /// </summary>
    public class SelectionChangedEventArgs : DirectSelectionChangedEventArgs
    {
        private DirectManipulationListSelector.UserInputType _userInputType;

        public DirectManipulationListSelector.UserInputType UserInputType
        {
            get { return this._userInputType; }
        }

        public SelectionChangedEventArgs(RoutedEvent id, object selectedItem)
            : this(id, selectedItem, DirectManipulationListSelector.UserInputType.Undefined)
        {
        }

        public SelectionChangedEventArgs(RoutedEvent id, object selectedItem, DirectManipulationListSelector.UserInputType userInputType)
            : base(id, selectedItem)
        {
            this._userInputType = userInputType;
        }
    }

    /// <summary>
    /// Raised with ItemReSelected when the item already selected is tapped again.
    /// </summary>
    public class ItemReSelectedEventArgs : ItemSelectedEventArgs
    {
        public ItemReSelectedEventArgs(RoutedEvent id, object selectedItem)
            : base(id, selectedItem)
        {
        }
    }
}
