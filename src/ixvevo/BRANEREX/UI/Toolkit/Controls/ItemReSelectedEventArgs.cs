/*
 * Routed event data carrying one item, fixed by the constructor together with the routed event
 * identity and read through ReSelectedItem.
 */
using System.Windows;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
	public class ItemReSelectedEventArgs : RoutedEventArgs
	{
        private object _reSelectedItem;
        public object ReSelectedItem
        {
            get
            {
                return _reSelectedItem;
            }
        }

        public ItemReSelectedEventArgs(RoutedEvent id, object reSelectedItem)
        {
            RoutedEvent = id;
            _reSelectedItem = reSelectedItem;
        }
    }
}
