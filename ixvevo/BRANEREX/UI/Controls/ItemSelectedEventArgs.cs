using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// Custom event args class to pass the selected item from the 
    /// list box.
    /// </summary>
    public class ItemSelectedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// private property holding the selected item from the list box.
        /// </summary>
        private Object _selectedItem;
        /// <summary>
        /// Public Property of the Selected Item from the List Box.
        /// </summary>
        public object SelectedItem { get { return _selectedItem; } }
        /// <summary>
        /// Initializes a new instance of the ItemSelectedEventArgs class.
        /// </summary>
        /// <param name="id">id of the event</param>
        /// <param name="selectedItem">value of the item selected</param>
        public ItemSelectedEventArgs(RoutedEvent id, object selectedItem) { RoutedEvent = id; _selectedItem = selectedItem; }
    }
}
