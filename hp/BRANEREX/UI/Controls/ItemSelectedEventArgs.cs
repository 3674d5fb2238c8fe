/*
 * Routed event arguments that carry the item chosen by the raiser, readable through SelectedItem.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace hp.BRANEREX.UI.Controls
{
    public class ItemSelectedEventArgs : RoutedEventArgs
    {
        private object _selectedItem;
        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
        }
        public ItemSelectedEventArgs(RoutedEvent id, object selectedItem)
        {
            // Assigns the routed event the arguments describe.
            base.RoutedEvent = id;
            _selectedItem = selectedItem;
        }
    }
}
