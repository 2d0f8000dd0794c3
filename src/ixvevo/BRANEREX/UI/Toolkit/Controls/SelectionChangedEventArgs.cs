/*
 * Routed event data for a selection change of the toolkit's selectors: either the new selected
 * item with the kind of input that caused it, or the lists of removed and added items. Handlers
 * are the selectors' own delegate types, which RoutedEventArgs invokes through the delegate.
 */
using System.Windows;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
	public class SelectionChangedEventArgs : RoutedEventArgs
	{
        private object[] _removedItems;
        private object[] _addedItems;
        private UserInputType _userInputType;

        public object[] RemovedItems
        {
            get
            {
                return _removedItems;
            }
        }

        public object[] AddedItems
        {
            get
            {
                return _addedItems;
            }
        }

        public UserInputType UserInputType
        {
            get
            {
                return _userInputType;
            }
        }

        public SelectionChangedEventArgs(RoutedEvent id, object selectedItem, UserInputType userInputType)
            : this(id, new object[0], new object[] { selectedItem })
        {
            _userInputType = userInputType;
        }

        public SelectionChangedEventArgs(RoutedEvent id, object[] removedItems, object[] addedItems)
        {
            RoutedEvent = id;
            _removedItems = removedItems;
            _addedItems = addedItems;
            _userInputType = UserInputType.Undefined;
        }
    }
}
