/*
 * Lets a user pick an entry of an items control by tapping it or turning the mouse wheel, and
 * closes the popup when the entry that is already selected is tapped again. A press records which
 * item lies under the pointer and starts a per-frame check of how far the pointer travels. The
 * release turns the press into a selection only if the pointer stayed within MovementThreshold.
 * Wheel turns step SelectedIndex while IsPopUpOpen is true, stopping or wrapping at the ends
 * according to ScrollMode. Each change of SelectedIndex, and the first load, runs
 * SetSelectedIndex, which marks the matching ListBoxItem selected, stores SelectedItem and raises
 * SelectionChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Direct manipulable list selector.
    /// </summary>
    public class DirectManipulationSpinnerListSelector : ItemsControl
    {
        /// <summary>
        /// Press and release are taken from the preview (tunnelling) events, so this control sees
        /// them before its child elements do. The rendering handler is built once and kept in a
        /// field, so the same instance is attached on each press and detached on each release.
        /// </summary>
        public DirectManipulationSpinnerListSelector()
        {
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DirectManipulationSpinnerListSelector_MouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DirectManipulationSpinnerListSelector_MouseLeftButtonUp);
            this.MouseWheel += new MouseWheelEventHandler(DirectManipulationSpinnerListSelector_MouseWheel);

            CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);
            this.Loaded += new RoutedEventHandler(DirectManipulationSpinnerListSelector_Loaded);
        }

        /// <summary>
        /// The change callback of SelectedIndex runs only when the value changes, so the current
        /// value is also applied to the items here when the control first loads.
        /// </summary>
        void DirectManipulationSpinnerListSelector_Loaded(object sender, RoutedEventArgs e)
        {
            //Set Selection when showing first time
            SetSelectedIndex();
        }

        /// <summary>
        /// Wheel steps act only while the popup is open. A positive Delta (wheel turned away from
        /// the user) moves to the previous entry and a negative one to the next. A Delta of 0
        /// changes nothing.
        /// </summary>
        void DirectManipulationSpinnerListSelector_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (IsPopUpOpen)
            {
                switch (ScrollMode)
                {
                    // Finite stops at the ends: with 5 items, a forward turn at index 0 and a
                    // backward turn at index 4 both leave the index unchanged.
                    case ScrollModes.Finite:
                        if (e.Delta > 0 && SelectedIndex > 0)
                        {
                            SelectedIndex -= 1;
                        }
                        else if (e.Delta < 0 && SelectedIndex < this.Items.Count - 1)
                        {
                            SelectedIndex += 1;
                        }
                        break;
                    // Infinite wraps around: with 5 items, a forward turn at index 0 goes to 4 and
                    // a backward turn at index 4 goes to 0.
                    case ScrollModes.Infinite:
                        if (e.Delta > 0 && SelectedIndex > 0)
                        {
                            SelectedIndex -= 1;
                        }
                        else if (e.Delta > 0 && SelectedIndex == 0)
                        {
                            SelectedIndex = this.Items.Count - 1;
                        }
                        else if (e.Delta < 0 && SelectedIndex < this.Items.Count - 1)
                        {
                            SelectedIndex += 1;
                        }
                        else if (e.Delta < 0 && SelectedIndex == this.Items.Count - 1)
                        {
                            SelectedIndex = 0;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Works out which entry the press landed on, checking in this order: a hit element that is
        /// itself a ListBoxItem item, then the generated ListBoxItem container for the source, and
        /// finally the templated parent of the element actually hit, taking its Content. Anything
        /// else clears the candidate, so the release selects nothing.
        /// </summary>
        void DirectManipulationSpinnerListSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsItemItsOwnContainerOverride(e.Source))
            {
                _potentialSelectedItem = e.Source;
            }
            else
            {
                DependencyObject reference = ItemContainerGenerator.ContainerFromItem(e.Source);
                // The GetType comparison matches ListBoxItem exactly, not subclasses of it.
                if (reference != null && reference.GetType() == typeof(ListBoxItem))
                {
                    _potentialSelectedItem = ((ListBoxItem)reference).Content;
                }
                else
                {
                    // A hit text inline is a FrameworkContentElement, which has its own TemplatedParent.
                    reference = e.OriginalSource is FrameworkContentElement ? ((FrameworkContentElement)e.OriginalSource).TemplatedParent : ((FrameworkElement)e.OriginalSource).TemplatedParent;
                    if (reference != null && reference.GetType() == typeof(ContentPresenter))
                    {
                        _potentialSelectedItem = ((ContentPresenter)reference).Content;
                    }
                    else if (reference != null && reference.GetType() == typeof(ListBoxItem))
                    {
                        _potentialSelectedItem = ((ListBoxItem)reference).Content;
                    }
                    else
                    {
                        _potentialSelectedItem = null;
                    }
                }
            }

            // The press position and a cleared move flag give the per-frame check a fresh start.
            // That check then runs on every frame until release, or until a frame finds the button
            // up after a release outside the control; removing first keeps a single subscription.
            _startPosition = Mouse.GetPosition(this);
            _moved = false;

            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
        }

        /// <summary>
        /// A release counts as a tap only if the press hit an entry and the pointer never travelled
        /// past MovementThreshold in between.
        /// </summary>
        void DirectManipulationSpinnerListSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (!_moved && _potentialSelectedItem != null)
            {
                int potentialIndex = Items.IndexOf(_potentialSelectedItem);

                // Tapping the entry that is already selected closes the popup. The exception is
                // the first release this control ever receives: then the index is set to its own
                // value, which changes nothing.
                if (SelectedIndex == potentialIndex && !_first)
                {
                    IsPopUpOpen = false;
                }
                else
                {
                    // IndexOf returns -1 when the candidate is not in Items, and the selection
                    // then stays as it is.
                    if (potentialIndex >= 0)
                    {
                        SelectedIndex = potentialIndex;
                    }
                }
            }

            // The flag clears on any release, whether it was a tap or a drag.
            if (_first == true)
            {
                _first = false;
            }

            // Stops the per-frame movement check that the press started.
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
        }

        /// <summary>
        /// Uses the default ListBoxItem to allow for direct selection.
        /// </summary>
        /// <returns>The ListBoxItem used as the content container</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each data item is wrapped in a ListBoxItem. The press handler and SetSelectedIndex
            // both rely on this to find the entry and to toggle IsSelected.
            return new ListBoxItem();
        }

        /// <summary>
        /// Makes sure the item being added is of the proper type before adding it.
        /// </summary>
        /// <param name="item">The item to test.</param>
        /// <returns>True if the item is an instance of ListBoxItem</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are ListBoxItem instances get no extra wrapper. The press handler
            // also calls this to tell a hit ListBoxItem apart from a data object.
            return item is ListBoxItem;
        }


        /// <summary>
        /// Runs once per rendered frame between press and release. With the default
        /// MovementThreshold of 2: a press at (10, 10) with the pointer now at (10, 13) gives a
        /// difference Y of -3, whose absolute value 3 exceeds 2, so the gesture counts as a move
        /// and the release will not select. The flag stays set until the next press.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            Point currentPosition = Mouse.GetPosition(this);

            Vector difference = _startPosition - currentPosition;

            if (Math.Abs(difference.X) > MovementThreshold || Math.Abs(difference.Y) > MovementThreshold)
            {
                _moved = true;
            }
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            }
        }

        private void SetSelectedIndex()
        {
            ListBoxItem item;
            // Before the generator has started, no containers exist, so a selected entry that is a
            // ListBoxItem itself is read straight from Items; otherwise the walk below finds no
            // container yet and Loaded applies the selection again.
            if (SelectedIndex >= 0 && SelectedIndex < Items.Count && ItemContainerGenerator.Status == GeneratorStatus.NotStarted && Items[SelectedIndex] is ListBoxItem)
            {
                item = Items[SelectedIndex] as ListBoxItem;
                item.IsSelected = true;
                SelectedItem = item.Content;
                // The event lists no removed items, and the selected container as the added one.
                SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(SelectionChangedEvent, new object[0], new object[] { item });
                eventArgs.Source = this;
                RaiseEvent(eventArgs);
            }
            else
            {
                // Once containers exist, this walks all of them: it selects the one at
                // SelectedIndex and clears IsSelected on every other, so at most one stays
                // selected. Indices whose container has not been generated return null and are
                // skipped.
                for (int i = 0; i < Items.Count; i++)
                {
                    item = (ListBoxItem)ItemContainerGenerator.ContainerFromIndex(i);
                    if (item != null)
                    {
                        if (i == SelectedIndex)
                        {
                            item.IsSelected = true;
                            SelectedItem = item.Content;
                            // In this branch the added list holds the entry's content rather than
                            // its container.
                            SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(SelectionChangedEvent, new object[0], new object[] { SelectedItem });
                            eventArgs.Source = this;
                            RaiseEvent(eventArgs);
                        }
                        else if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            }
        }

        #region Dependency Properties

        /// <summary>
        /// Read by the wheel handler to decide whether wheel turns change the selection, and
        /// cleared by a tap on the entry that is already selected. Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsPopUpOpenProperty =
            DependencyProperty.Register
            (
                "IsPopUpOpen",
                typeof(bool),
                typeof
                (
                    DirectManipulationSpinnerListSelector
                ),
                new FrameworkPropertyMetadata(false)
            );



        /// <summary>
        /// No metadata is given, so the default is the enum's zero value, Finite.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty =
            DependencyProperty.Register
            (
                "ScrollMode",
                typeof(ScrollModes),
                typeof
                (
                    DirectManipulationSpinnerListSelector
                )
            );

        /// <summary>
        /// Distance in device-independent units, measured per axis, that the pointer may travel
        /// between press and release and still count as a tap. Defaults to 2.0.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty =
            DependencyProperty.Register
            (
                "MovementThreshold",
                typeof(double),
                typeof
                (
                    DirectManipulationSpinnerListSelector
                ),
                new FrameworkPropertyMetadata(2.0)
            );

        /// <summary>
        /// Set by SetSelectedIndex to the Content of the selected container.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register
            (
                "SelectedItem",
                typeof(object),
                typeof
                (
                    DirectManipulationSpinnerListSelector
                )
            );
        /// <summary>
        /// Starts at -1. Every change runs OnSelectedIndexChanged, which applies the selection to
        /// the containers again.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register
            (
                "SelectedIndex",
                typeof(int),
                typeof
                (
                    DirectManipulationSpinnerListSelector
                ),
                new FrameworkPropertyMetadata
                (
                    -1,
                    new PropertyChangedCallback(OnSelectedIndexChanged)
                )
            );

        public bool IsPopUpOpen
        {
            get { return (bool)this.GetValue(IsPopUpOpenProperty); }
            set{this.SetValue(IsPopUpOpenProperty, value);}
        }

        public ScrollModes ScrollMode
        {
            get { return (ScrollModes)this.GetValue(ScrollModeProperty); }
            set { this.SetValue(ScrollModeProperty, value); }
        }

        public double MovementThreshold
        {
            get { return (double)this.GetValue(MovementThresholdProperty); }
            set { this.SetValue(MovementThresholdProperty, value); }
        }

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }

        }
        public int SelectedIndex
        {
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }


        /// <summary>
        /// Setting the same value again does not call this.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectManipulationSpinnerListSelector element = (DirectManipulationSpinnerListSelector)d;
            element.SetSelectedIndex();
        }

        #endregion

        #region Routed Events

        /// <summary>
        /// Bubbles, so handlers on ancestor elements also receive it.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent
            (
                "SelectionChanged",
                RoutingStrategy.Bubble,
                typeof(SelectionChangedEventHandler),
                typeof(DirectManipulationSpinnerListSelector)
            );

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Pointer position, relative to this control, at the last press.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// Set by the per-frame check once travel passes MovementThreshold, and cleared on each
        /// press.
        /// </summary>
        private bool _moved;
        /// <summary>
        /// Entry found under the last press, or null. The release looks it up in Items.
        /// </summary>
        private object _potentialSelectedItem;
        private EventHandler CompositionTarget_RenderingHandler;
        /// <summary>
        /// True until the first left-button release.
        /// </summary>
        private bool _first = true;
     
        #endregion

        #region Public Enums

        /// <summary>
        /// Finite stops at the first and last entries, while Infinite wraps around.
        /// </summary>
        public enum ScrollModes
        {
            Finite,
            Infinite
        }

        #endregion

        #region Public Delegates

        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

        #endregion
    }
}
