/*
 * Turns a left press and release that stays within MovementThreshold into a selection, and steps
 * the selection one item per mouse-wheel event. The press handler finds which data item was hit,
 * records the pointer position and starts polling it on every rendered frame. The render handler
 * flags a drag once the pointer drifts too far. The release handler stops polling and, for a
 * non-drag, raises ItemReSelected if the item was already selected, then ItemSelected, then sets
 * SelectedIndex. Every SelectedIndex change, and Loaded, runs SetSelectedIndex, which syncs the
 * containers' IsSelected flags and SelectedItem and raises SelectionChanged with the input kind
 * stored in _userInputType just before the change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    public class DirectManipulationListSelector : ItemsControl
    {
        /// <summary>
        /// Represents the event handler that will be called when the selected item has changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
        /// <summary>
        /// Represents the event handler that will be called when an item has been selected.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
        /// <summary>
        /// Represents the event handler that will be called when the previously selected item has been reselected.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        public delegate void ItemReSelectedEventHandler(object sender, ItemReSelectedEventArgs e);

        /// <summary>
        /// Identifies the <see cref="MovementThreshold"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty = DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata((double)2));
        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DirectManipulationListSelector));
        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));
        /// <summary>
        /// Identifies the <see cref="SelectionChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(DirectManipulationListSelector));
        /// <summary>
        /// Identifies the <see cref="ItemSelected"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ItemSelectedEvent = EventManager.RegisterRoutedEvent("ItemSelected", RoutingStrategy.Bubble, typeof(ItemSelectedEventHandler), typeof(DirectManipulationListSelector));
        /// <summary>
        /// Identifies the <see cref="ItemReSelected"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ItemReSelectedEvent = EventManager.RegisterRoutedEvent("ItemReSelected", RoutingStrategy.Bubble, typeof(ItemReSelectedEventHandler), typeof(DirectManipulationListSelector));

        /// <summary>
        /// Pointer position at the last left press, relative to this control; the render handler
        /// measures drift from it.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// Set once drift passes MovementThreshold during a press, and reset on each new press; a
        /// release with this set selects nothing.
        /// </summary>
        private bool _moved;
        /// <summary>
        /// Data item found for the last press, or null when none could be found; it is only read on
        /// release.
        /// </summary>
        private object _potentialSelectedItem;
        /// <summary>
        /// Input kind behind the next SelectedIndex change; it is written just before the change
        /// and reset to Undefined once SetSelectedIndex has reported it.
        /// </summary>
        private UserInputType _userInputType = UserInputType.Undefined;

        /// <summary>
        /// One delegate instance is kept, so the handler added to CompositionTarget.Rendering on
        /// press is the same one removed on release.
        /// </summary>
        private System.EventHandler CompositionTarget_RenderingHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectManipulationListSelector"/> class.
        /// </summary>
        public DirectManipulationListSelector()
        {
            // Preview (tunneling) events reach this control before its item containers, so presses
            // and releases are seen even when a child handles the bubbling version.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DirectManipulationListSelector_MouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DirectManipulationListSelector_MouseLeftButtonUp);
            this.MouseWheel += new MouseWheelEventHandler(DirectManipulationListSelector_MouseWheel);
            this.CompositionTarget_RenderingHandler = new System.EventHandler(CompositionTarget_Rendering);
            this.Loaded += new RoutedEventHandler(DirectManipulationListSelector_Loaded);
        }

        private void DirectManipulationListSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Containers usually don't exist yet when SelectedIndex is first set, so the selection
            // is applied again once the control has loaded and its containers can be found.
            SetSelectedIndex();
        }

        /// <summary>
        /// Moves the selection one item per wheel event, whatever the size of Delta, and clamps at
        /// the ends. With nothing selected (-1), wheel up sets 0 and wheel down adds 1, which also
        /// gives 0. At the last item, wheel down sets Count - 1 again, which is no change and
        /// raises nothing. With no items, wheel down sets -1 again.
        /// </summary>
        private void DirectManipulationListSelector_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Up
            if (e.Delta > 0 && this.SelectedIndex > 0)
            {
                this.SelectedIndexAdd(-1, UserInputType.MouseWheel);
            }
            else if (e.Delta > 0)
            {
                this.SetSelectedIndex(0, UserInputType.MouseWheel);
            }
            
            // Down
            if (e.Delta < 0 && this.SelectedIndex < this.Items.Count - 1)
            {
                this.SelectedIndexAdd(1, UserInputType.MouseWheel);
            }
            else if (e.Delta < 0)
            {
                this.SetSelectedIndex(this.Items.Count - 1, UserInputType.MouseWheel);
            }
        }

        /// <summary>
        /// The input type must be stored before the assignment, because the assignment runs
        /// OnSelectedIndexChanged and SetSelectedIndex synchronously, and that is where the type is
        /// read and cleared.
        /// </summary>
        private void SelectedIndexAdd(int delta, UserInputType userInputType)
        {
            _userInputType = userInputType;
            this.SelectedIndex += delta;
        }

        private void SetSelectedIndex(int value, UserInputType userInputType)
        {
            _userInputType = userInputType;
            this.SelectedIndex = value;
            // Setting the same index runs no change callback, so the type is cleared here too.
            _userInputType = UserInputType.Undefined;
        }

        private void DirectManipulationListSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A ListBoxItem placed directly in Items is its own container, so the source itself is
            // the object that Items.IndexOf will find on release.
            if (this.IsItemItsOwnContainerOverride(e.Source))
            {
                _potentialSelectedItem = e.Source;
            }
            else
            {
                // Otherwise e.Source is tried as a data item with a generated container, and
                // failing that, the templated parent of the element actually hit is used; a null
                // result means the release will select nothing.
                DependencyObject item = this.ItemContainerGenerator.ContainerFromItem(e.Source);
                if (item != null && item.GetType() == typeof(ListBoxItem))
                {
                    _potentialSelectedItem = ((ListBoxItem)item).Content;
                }
                else
                {
                    // A hit text inline is a FrameworkContentElement, which has its own TemplatedParent.
                    object parent = e.OriginalSource is FrameworkContentElement ? ((FrameworkContentElement)e.OriginalSource).TemplatedParent : ((FrameworkElement)e.OriginalSource).TemplatedParent;
                    if (parent != null && parent.GetType() == typeof(ContentPresenter))
                    {
                        _potentialSelectedItem = ((ContentPresenter)parent).Content;
                    }
                    else if (parent != null && parent.GetType() == typeof(ListBoxItem))
                    {
                        _potentialSelectedItem = ((ListBoxItem)parent).Content;
                    }
                    else 
                    { 
                        _potentialSelectedItem = null;
                    }
                }
            }
            _startPosition = Mouse.GetPosition(this);
            _moved = false;
            // Drift is polled once per rendered frame rather than through mouse-move events, until
            // the release handler, or the render handler once the button is up, removes this
            // subscription; removing first keeps a single one.
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
        }
        
        private void DirectManipulationListSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A press that drifted, or whose item couldn't be found, counts as a drag and selects
            // nothing; an item no longer in Items (index -1) is ignored too.
            if (!_moved && _potentialSelectedItem != null)
            {
                int index = this.Items.IndexOf(_potentialSelectedItem);
                if (index >= 0)
                {
                    // ItemReSelected and ItemSelected are raised before SelectedIndex is set, so
                    // their handlers still see the old index. A reselect leaves SelectedIndex
                    // unchanged, so no SelectionChanged follows it.
                    if (this.SelectedIndex == index)
                    {
                        ItemReSelectedEventArgs eventArgs = new ItemReSelectedEventArgs(ItemReSelectedEvent, _potentialSelectedItem);
                        eventArgs.Source = this;
                        this.RaiseEvent(eventArgs);
                    }
                    ItemSelectedEventArgs args = new ItemSelectedEventArgs(ItemSelectedEvent, _potentialSelectedItem);
                    args.Source = this;
                    this.RaiseEvent(args);
                    this.SetSelectedIndex(index, UserInputType.MouseLeftButtonUp);
                }
            }
            // The subscription is removed on every release, whether or not a selection was made,
            // so polling always stops here.
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
        }

        /// <summary>
        /// Occurs when a change has occurred to the index of the currently selected item.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                this.AddHandler(SelectionChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SelectionChangedEvent, value);
            }
        }
        /// <summary>
        /// Occurs when a change has occurred to the index of the currently selected item of a list.
        /// </summary>
        public event ItemSelectedEventHandler ItemSelected
        {
            add
            {
                this.AddHandler(ItemSelectedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ItemSelectedEvent, value);
            }
        }
        /// <summary>
        /// Occurs when an already selected item is selected again.
        /// </summary>
        public event ItemReSelectedEventHandler ItemReSelected
        {
            add
            {
                this.AddHandler(ItemReSelectedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ItemReSelectedEvent, value);
            }
        }

        /// <summary>
        /// Gets the data item is its own container(which is <see cref="ListBoxItem"/>.
        /// </summary>
        /// <returns>A <see cref="DependencyObject"/>, the container.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item that isn't already a ListBoxItem is wrapped in one; SetSelectedIndex
            // relies on this when it casts each container to ListBoxItem.
            return new ListBoxItem();
        }

        /// <summary>
        /// Determines whether an item is its own container.
        /// </summary>
        /// <param name="item">The item in question.</param>
        /// <returns>true if the item is its own container; otherwise, false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItem;
        }

        private void CompositionTarget_Rendering(object sender, System.EventArgs e)
        {
            Point p = Mouse.GetPosition(this);
            Vector diff = _startPosition - p;
            // Drift is checked per axis, which gives a square rather than a circle. With the
            // default threshold of 2, a drift of (2, 2) still counts as a click, while (3, 0)
            // marks a drag. Once set, _moved stays true until the next press.
            if (Math.Abs(diff.X) > MovementThreshold || Math.Abs(diff.Y) > MovementThreshold)
            {
                _moved = true;
            }
            // A release outside the control, which holds no capture, never reaches the release
            // handler, so polling stops here once the button is up.
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            }
        }

        /// <summary>
        /// Gets or sets the move threshold.
        /// </summary>
        public double MovementThreshold
        {
            // Measured in the same device-independent units that Mouse.GetPosition returns; the
            // default is 2.
            get { return (double)this.GetValue(MovementThresholdProperty); }
            set { this.SetValue(MovementThresholdProperty, value); }
        }
        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }
        /// <summary>
        /// Gets or sets the index of selected item.
        /// </summary>
        public int SelectedIndex
        {
            // The default of -1 means nothing is selected.
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Called when <see cref="SelectedIndex"/> has changed.
        /// </summary>
        /// <param name="d">The dependency object where the dependency property has been changed.</param>
        /// <param name="e">Some information about the dependency property change.</param>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DirectManipulationListSelector)d).SetSelectedIndex();
        }

        /// <summary>
        /// Sets item as selected.
        /// </summary>
        private void SetSelectedIndex()
        {
            // Walks every item, marking the container at SelectedIndex and clearing any other; for
            // the match it also updates SelectedItem and raises SelectionChanged. Items whose
            // container hasn't been generated are skipped, so if the selected one has no container
            // yet, SelectedItem keeps its old value and no event is raised, which is why Loaded
            // runs this again. An index of -1, or one past the end, only clears flags.
            for (int index = 0; index < this.Items.Count; index++)
            {
                ListBoxItem item = (ListBoxItem)this.ItemContainerGenerator.ContainerFromIndex(index);
                if (item != null)
                {
                    if (index == this.SelectedIndex)
                    {
                        this.SelectedItem = item.Content;
                        item.IsSelected = true;
                        SelectionChangedEventArgs args = new SelectionChangedEventArgs(SelectionChangedEvent, this.SelectedItem, _userInputType);
                        // Cleared right after being read, so a later change made in code reports
                        // Undefined unless its caller stores a type first.
                        _userInputType = UserInputType.Undefined;
                        args.Source = this;
                        this.RaiseEvent(args);
                    }
                    else if (item.IsSelected)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        
        /// <summary>
        /// Returns the index of a specified item in a collection.
        /// </summary>
        /// <param name="Item">The item in question.</param>
        /// <returns>The index of the specified item.</returns>
        public int IndexOf(object item)
        {
            // Linear scan comparing by reference (== on object) that returns the first match or
            // -1; an equal but distinct object is not found.
            int i = 0;
            while (i < this.Items.Count)
            {
                if (this.Items[i] == item)
                {
                    return i;
                }
                i += 1;
            }
            return -1;
        }


        /// <summary>
        /// Scrolls to the top.
        /// </summary>
        public void ScrollToTop()
        {
            // "ItemHolder" is looked up in the applied template; before the template is applied,
            // or when that part isn't an IDirectManipulationPanel, the call does nothing.
            IDirectManipulationPanel panel = this.GetTemplateChild("ItemHolder") as IDirectManipulationPanel;
            if (panel == null) return;
            panel.ScrollToTop();
        }

        /// <summary>
        /// Scrolls to the bottom.
        /// </summary>
        public void ScrollToBottom()
        {
            // Uses the same lookup and the same do-nothing rule as ScrollToTop.
            IDirectManipulationPanel panel = this.GetTemplateChild("ItemHolder") as IDirectManipulationPanel;
            if (panel == null) return;
            panel.ScrollToBottom();
        }
    }
}
