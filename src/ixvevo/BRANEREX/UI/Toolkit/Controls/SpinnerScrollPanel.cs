/*
 * Lays out SpinnerItem children as a vertical wheel that can be dragged, flung and settled on
 * whole rows. ScrollTop is the strip's pixel offset, and a two-way binding to the panel's own
 * SelectedIndex keeps the two in step, with the selected item one row below the top. A left press
 * captures the mouse and hooks CompositionTarget.Rendering, where each frame moves ScrollTop by
 * the pointer's travel. Release, or losing the capture, starts a throw toward a row-aligned
 * target that eases in over later frames. Both phases share that single frame handler, and each
 * ScrollTop change re-runs arrange, which places items by Index.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    internal class SpinnerScrollPanel : Panel
    {
        /// <summary>
        /// The item under the last left press; startThrowing uses it when the press ends without
        /// movement.
        /// </summary>
        private SpinnerItem _clickSource;

        private double _lastPosition;
        private double _targetPosition;
        /// <summary>
        /// Pixels moved in the last frame, positive when the content moves up; its value at release
        /// picks the throw target.
        /// </summary>
        private double _speed;

        private bool _isDragging;
        private bool _moved;
        private bool _isThrowing;

        /// <summary>
        /// Kept in a field so the same delegate instance is added to and removed from
        /// CompositionTarget.Rendering.
        /// </summary>
        private EventHandler CompositionTarget_RenderingHandler;

        public SpinnerScrollPanel()
        {
            // A transparent rather than null background makes the whole panel hit-testable, so
            // presses between items still start a drag.
            Background = Brushes.Transparent;
            CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);
            
            MouseLeftButtonDown += new MouseButtonEventHandler(SpinnerScrollPanel_MouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(SpinnerScrollPanel_MouseLeftButtonUp);
            LostMouseCapture += new MouseEventHandler(SpinnerScrollPanel_LostMouseCapture);

            // ScrollTop is the target and SelectedIndex the source, converted with this panel as
            // parameter. Dragging therefore updates SelectedIndex, and setting SelectedIndex moves
            // the strip.
            Binding binding = new Binding("SelectedIndex");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = new SelectedIndexScrollTopConverter();
            binding.ConverterParameter = this;
            SetBinding(ScrollTopProperty, binding);
        }

        public void Reset()
        {
            // The drag is ended before the throw is stopped, because stopDragging itself starts a
            // throw that the next call then cancels.
            stopDragging();
            stopThrowing();
        }

        #region Dependency Properties

        /// <summary>
        /// Row height in pixels; arrange gives every item exactly this height whatever its measured
        /// size.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(SpinnerScrollPanel), new PropertyMetadata(30.0));
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// With Wrap on, items past either end reappear at the other end. With it off, throws are
        /// clamped to the first and last item, and overscroll is damped.
        /// </summary>
        public static readonly DependencyProperty WrapProperty = DependencyProperty.Register("Wrap", typeof(bool), typeof(SpinnerScrollPanel), new PropertyMetadata(true));
        public bool Wrap
        {
            get { return (bool)GetValue(WrapProperty); }
            set { SetValue(WrapProperty, value); }
        }
 
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(SpinnerScrollPanel), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsArrange));
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Item i is drawn at i × ItemHeight − ScrollTop, so ScrollTop = (SelectedIndex − 1) ×
        /// ItemHeight puts the selected item in the second row.
        /// </summary>
        public static readonly DependencyProperty ScrollTopProperty = DependencyProperty.Register("ScrollTop", typeof(double), typeof(SpinnerScrollPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));
        public double ScrollTop
        {
            get { return (double)GetValue(ScrollTopProperty); }
            set { SetValue(ScrollTopProperty, value); }
        }

        #endregion

        #region Mouse Handling

        private void SpinnerScrollPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _clickSource = e.Source as SpinnerItem;
            startDragging();
        }

        private void SpinnerScrollPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            stopDragging();
        }

        private void SpinnerScrollPanel_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // A capture lost before the release, e.g. to another window, ends the drag as the
            // release would; a child losing its own capture does not.
            if (e.OriginalSource == this)
            {
                stopDragging();
            }
        }
        

        #endregion

        #region Dragging and Throwing

        private void startDragging()
        {
            if (!_isDragging)
            {
                // A running throw is cancelled first, so the wheel can be caught mid-spin and the
                // frame handler stays subscribed only once.
                stopThrowing();
                _isDragging = true;
                _lastPosition = Mouse.GetPosition(this).Y;
                _moved = false;
                if (!IsMouseCaptured) Mouse.Capture(this);
                CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
            }
        }

        private void stopDragging()
        {
            if (_isDragging)
            {
                _isDragging = false;
                if (IsMouseCaptured) Mouse.Capture(null);
                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                startThrowing();
            }
        }

        private void startThrowing()
        {
            if (!_isThrowing)
            {
                // On a fast release (over 1 px per frame) the motion is extended tenfold and
                // snapped to the nearest row. Example: ItemHeight 30, ScrollTop 95 and speed 5
                // give 30 × Round(145 / 30) = 150.
                if (Math.Abs(_speed) > 1)
                {
                    _targetPosition = ItemHeight * Math.Round((ScrollTop + _speed * 10) / ItemHeight);
                }
                else if (_moved)
                {
                    // A slow drag settles on the row boundary in the direction of the last frame's
                    // movement: floor moving down, ceiling moving up, nearest when the last frame
                    // was still.
                    if (Math.Sign(_speed) == -1)
                    {
                        _targetPosition = ItemHeight * Math.Floor(ScrollTop / ItemHeight);
                    }
                    else if (Math.Sign(_speed) == 1)
                    {
                        _targetPosition = ItemHeight * Math.Ceiling(ScrollTop / ItemHeight);
                    }
                    else
                    {
                        _targetPosition = ItemHeight * Math.Round(ScrollTop / ItemHeight);
                    }
                }
                else
                {
                    if (_clickSource != null)
                    {
                        int position = _clickSource.Index;
                        // A click without movement first snaps the strip onto the current
                        // selection, so the targets below start from a whole row.
                        ScrollTop = ItemHeight * (SelectedIndex - 1);

                        // Clicking the selected item or a neighbour makes it the selection by
                        // moving its row into the second row.
                        if (position >= SelectedIndex - 1 && position <= SelectedIndex + 1)
                        {
                            _targetPosition = ItemHeight * (position - 1);
                        }
                        else if (position == 0)
                        {
                            // A click on item 0 outside that range advances the selection one row.
                            // When the last item is selected, that gives index count, which the
                            // converter folds to 0.
                            _targetPosition = ItemHeight * SelectedIndex;
                        }
                        else if (position == Children.Count - 1)
                        {
                            // A click on the last item steps the selection back one row. From
                            // index 0 that is −1, which the converter wraps to count − 1. Other
                            // clicks leave the earlier target in place.
                            _targetPosition = ItemHeight * (SelectedIndex - 2);
                        }
                    }
                }

                if (!Wrap)
                {
                    // The limits −ItemHeight and (count − 2) × ItemHeight correspond to
                    // SelectedIndex 0 and count − 1.
                    if (_targetPosition < -ItemHeight)
                        _targetPosition = -ItemHeight;
                    if (_targetPosition > ItemHeight * (Children.Count - 2))
                        _targetPosition = ItemHeight * (Children.Count - 2);
                }

                _isThrowing = true;
                CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
            }
        }

        private void stopThrowing()
        {
            if (_isThrowing)
            {
                _isThrowing = false;
                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_isDragging)
            {
                double position = Mouse.GetPosition(this).Y;
                // Moving the pointer up gives a positive value, which raises ScrollTop and carries
                // the items up with it.
                _speed = _lastPosition - position;
                ScrollTop += _speed;

                // Any nonzero frame marks the press as a drag, so its release is not treated as a
                // click.
                if (_speed != 0)
                {
                    _moved = true;
                }

                _lastPosition = position;
            }
            else if (_isThrowing)
            {
                // Each frame covers a tenth of the remaining distance. From 30 px away the steps
                // are 3, 2.7, 2.43 and so on.
                _speed = (_targetPosition - ScrollTop) * (0.1);
                ScrollTop += _speed;

                // Once a step falls below 0.001 px, the value lands exactly on the target and the
                // frame handler is removed.
                if (Math.Abs(_speed) < 0.001)
                {
                    ScrollTop = _targetPosition;
                    stopThrowing();
                }
            }
        }

        #endregion

        #region Layout

        protected override Size MeasureOverride(Size availableSize)
        {
            double maxChildWidth = 0;
            double totalChildHeight = 0;

            // Only SpinnerItem children are measured. The desired size is the widest item's width
            // by the sum of all item heights.
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                SpinnerItem child = InternalChildren[i] as SpinnerItem;
                if (child != null)
                {
                    child.Measure(availableSize);
                    if (child.DesiredSize.Width > maxChildWidth)
                    {
                        maxChildWidth = child.DesiredSize.Width;
                    }

                    totalChildHeight += child.DesiredSize.Height;
                }
            }

            return new Size(maxChildWidth, totalChildHeight);
        }


        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                SpinnerItem child = InternalChildren[i] as SpinnerItem;
                if (child != null)
                {
                    double yPosition = getItemPosition(child);
                    // Each item spans the full width and exactly ItemHeight, at a y taken from its
                    // Index rather than its place in the collection.
                    child.Arrange(new Rect(0, yPosition, finalSize.Width, ItemHeight));
                }
            }

            return finalSize;
        }

        private double getItemPosition(SpinnerItem child)
        {
            double offset;
            double result;

            if (Wrap)
            {
                offset = ScrollTop;
                result = (child.Index * ItemHeight) - offset;

                // Shifting by one row before wrapping and back after maps results into
                // [−ItemHeight, ItemHeight × (count − 1)). Example: ItemHeight 30, 10 items,
                // ScrollTop 0: item 9 gives 300, mod 300 = 0, minus 30 = −30, just above the top.
                result += ItemHeight;
                // Whole cycles are added first because C# % keeps the sign of a negative left
                // operand.
                while (result < 0)
                {
                    result += ItemHeight * Children.Count;
                }
                result %= ItemHeight * Children.Count;
                result -= ItemHeight;
            }
            else
            {
                offset = ScrollTop;

                // Past either limit only a tenth of the excess moves the items; ScrollTop itself
                // stays unclamped until a throw returns it. Example: ScrollTop −60 with ItemHeight
                // 30 draws at (−30) × 0.1 − 30 = −33.
                if (offset < -ItemHeight)
                {
                    offset = (ScrollTop + ItemHeight) * 0.1 - ItemHeight;
                }
                if (offset > ItemHeight * (Children.Count - 2))
                {
                    offset = (ScrollTop - ItemHeight * (Children.Count - 2)) * 0.1 + ItemHeight * (Children.Count - 2);
                }

                result = (child.Index * ItemHeight) - offset;
            }

            return result;
        }

        #endregion
    }

    public class SelectedIndexScrollTopConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double itemHeight = ((SpinnerScrollPanel)parameter).ItemHeight;
            int selectedIndex = (int)value;
            // Example: ItemHeight 30 and index 4 give 90, placing item 4 at 120 − 90 = 30, the
            // second row.
            double scrollTop = (selectedIndex - 1) * itemHeight;
            return scrollTop;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double itemHeight = ((SpinnerScrollPanel)parameter).ItemHeight;
            int itemCount = ((SpinnerScrollPanel)parameter).Children.Count;
            double scrollTop = (double)value;
            // Rounds to the nearest row, then folds the result into 0 .. count − 1. ScrollTop 95
            // gives Round(125 / 30) = 4, and ScrollTop −60 gives −1, which becomes count − 1. At
            // least one child is needed, since the count is the divisor.
            int selectedIndex = (int)Math.Round((scrollTop + itemHeight) / itemHeight);
            while (selectedIndex < 0)
            {
                selectedIndex += itemCount;
            }
            selectedIndex = selectedIndex % itemCount; 
            return selectedIndex;
        }
    }
}
