/*
 * Routed event data carrying one item, fixed by the constructor together with the routed event
 * identity and read through SelectedItem.
 */
using System.Windows;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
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
            RoutedEvent = id;
            _selectedItem = selectedItem;
        }
    }
}
