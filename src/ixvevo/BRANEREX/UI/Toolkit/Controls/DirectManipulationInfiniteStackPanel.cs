/*
 * Lays out the children as one row or column centred on the selected child. When they don't fit,
 * it arranges them as a ring, so dragging past either end brings the other end into view. A press
 * starts a drag that the per-frame rendering event drives: each frame the pointer movement goes to
 * ComputeSelectedIndex, which shifts LocationOffset and steps SelectedIndex once the offset passes
 * half an element. On release, or when SelectedIndex is set from outside, a distance is stored in
 * TargetOffset and the same handler spends it a share at a time. MeasureOverride must run first,
 * since it sets the element size, centre and _wrapIndex.
 */
using System;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// <para>
    /// The DirectManipulationInfiniteStackPanel control provides a simple stack layout represented on an horizontal or vertical axis. The panel support
    /// an infinite layout mode when available space is not sufficient to display all elements. In this mode, the layout is naturally endless in both
    /// direction reusing elements in the container as needed.
    /// </para>
    /// <para>
    /// The panel handles the pointer events and control the layout in response to user interaction. An inertia effect is implemented by means of
    /// LocationOffset property. Adding or subtracting a value to this property will results in the layout being updated and the config displayed
    /// accordingly. TargetOffset is used to control the inertia effect. By setting a value different than Point.Zero, the panel will update
    /// LocationOffset over time using the Inertia property value until TargetOffset is achieved.
    /// </para>
    /// <para>
    /// SelectedIndex provides direct access to element located at the center of the panel. In infinite more, this property points to the real elements
    /// as it exists in the container, not its visual representation.
    /// </para>
    /// </summary>
    public class DirectManipulationInfiniteStackPanel : Panel, IDirectManipulationPanel
    {
        #region Fields and properties declarations
        /// <summary>
        /// CLR wrapper for LocationOffset dependency property. See <see cref="LocationOffsetProperty"/>.
        /// </summary>
        public Point LocationOffset
        {
            // Offset of the centred element from the panel centre. The step logic keeps it within
            // half an element of zero, e.g. between -50 and 50 when elements are 100 wide, and the
            // wrap layouts add it to every element's position.
            get { return (Point)GetValue(LocationOffsetProperty); }
            set { SetValue(LocationOffsetProperty, value); }
        }

        /// <summary>
        /// CLR wrapper for TargetOffset dependency property. See <see cref="TargetOffsetProperty"/>.
        /// </summary>
        public Point TargetOffset
        {
            // Distance still to travel under inertia. Each frame the rendering handler applies
            // Inertia times it and shrinks it by that same share, so over a run nearly the whole
            // stored distance reaches LocationOffset before both are zeroed below 0.1.
            get { return (Point)GetValue(TargetOffsetProperty); }
            set { SetValue(TargetOffsetProperty, value); }
        }

        /// <summary>
        /// CLR wrapper for Orientation dependency property. See <see cref="OrientationProperty"/>.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// CLR wrapper for Inertia dependency property. See <see cref="InertiaProperty"/>.
        /// </summary>
        public double Inertia
        {
            // Share of TargetOffset spent per frame. With the default 0.12, a run of 80 pixels
            // drops below 0.1 after 53 frames (80 × 0.88^53 ≈ 0.09).
            get { return (double)GetValue(InertiaProperty); }
            set { SetValue(InertiaProperty, value); }
        }

        /// <summary>
        /// CLR wrapper for MovementThreshold dependency property. See <see cref="MovementThresholdProperty"/>.
        /// </summary>
        public double MovementThreshold
        {
            // Pixels the pointer must move from the press point on either axis, strictly more than
            // this value, before a press counts as a drag; the default is 2.
            get { return (double)GetValue(MovementThresholdProperty); }
            set { SetValue(MovementThresholdProperty, value); }
        }

        /// <summary>
        /// CLR wrapper for SelectedIndex dependency property. See <see cref="SelectedIndexProperty"/>.
        /// </summary>
        public int SelectedIndex
        {
            // Index into InternalChildren of the centred element, with -1 meaning unset, which
            // MeasureOverride turns into 0. In wrap mode it must stay within 0..Count-1, because
            // the virtual index walks only stop on a valid index.
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        #endregion


        #region Dependency properties registration
        /// <summary>
        /// Identifies the LocationOffset dependency property.
        /// </summary>
        /// <remarks>Set this property to animate the layout as would DragOffset do.</remarks>
        public static readonly DependencyProperty LocationOffsetProperty =
            DependencyProperty.Register("LocationOffset", typeof(Point), typeof(DirectManipulationInfiniteStackPanel), 
                                        new FrameworkPropertyMetadata(new Point(0, 0), 
                                                                      FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the TargetOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetOffsetProperty = 
            DependencyProperty.Register("TargetOffset", typeof(Point), typeof(DirectManipulationInfiniteStackPanel), 
                                        new FrameworkPropertyMetadata(new Point(0, 0)));

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = 
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DirectManipulationInfiniteStackPanel), 
                                        new FrameworkPropertyMetadata(Orientation.Vertical, 
                                                                      FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the Inertia dependency property.
        /// </summary>
        public static readonly DependencyProperty InertiaProperty = 
            DependencyProperty.Register("Inertia", typeof(double), typeof(DirectManipulationInfiniteStackPanel), 
                                        new FrameworkPropertyMetadata(.12d,
                                                                      FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the MovementThreshold dependency property.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty = 
            DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationInfiniteStackPanel), 
                                        new FrameworkPropertyMetadata(2d));

        /// <summary>
        /// Identifies the SelectedIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = 
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationInfiniteStackPanel), 
                                        new FrameworkPropertyMetadata(-1, 
                                                                      new PropertyChangedCallback(OnSelectedIndexChanged)));
        #endregion

        #region Private members
        // Infinite scroll private members
        private double _w;
        /// <summary>
        /// _w and _h hold the largest child width and height including margins, across all measure
        /// passes since nothing resets them; every slot and every snap step is one _w or _h.
        /// </summary>
        private double _h;
        /// <summary>
        /// Size given to the last measure, or _w/_h when that size was infinite; it is each slot's
        /// cross-axis extent and, vertically, the limit that decides wrapping.
        /// </summary>
        private double _panelWidth;
        private double _panelHeight;
        // center position of panel
        private double _centerPoint;
        // center position of panel minus element center position
        private double _offsetCenterPoint;
        // indication for the last index where virtual index jump from one end to another
        private int _wrapIndex = -1;
        // for performance reason subscription/unsubcription to rendering is toggled while dragging
        private bool _handlerAssigned = false;

        // Pointer tracking related variables
        // position of pointer where drag operation started
        private Point _startPosition;
        // position of pointer on the previous rendering pass
        private Point _lastPosition;
        // how fast is the user moving the pointer
        private Vector _speed;
        // is the user moving the pointer past movement threshold
        private bool _moved;
        // is the user currently dragging the panel
        private bool _isDragging;
        // internal flag to control auto scrolling
        private bool _internal;
        // talk about hack and workarounds...
        private EventHandler CompositionTarget_RenderingHandler;
        #endregion

        #region Constructor
        public DirectManipulationInfiniteStackPanel()
        {
            // Preview events let the panel see a press before any child handles it, and since they
            // are not marked handled, the children still get the click.
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DirectManipulationInfiniteStackPanel_MouseLeftButtonDown);
            PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DirectManipulationInfiniteStackPanel_MouseLeftButtonUp);

            // hacking
            CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);

            // Clipping hides the elements that wrap mode places beyond the edges; a transparent
            // brush, unlike no background, makes empty parts of the panel hit-testable so presses
            // there start a drag.
            ClipToBounds = true;
            Background = new SolidColorBrush(Colors.Transparent);
        }
        #endregion

        #region Mouse Handling
        private void DirectManipulationInfiniteStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag can only start in wrap mode, when MeasureOverride has set _wrapIndex above
            // -1; a list that fits never moves. The press point seeds both the threshold test and
            // the first frame's delta.
            if (_wrapIndex > -1 && !_isDragging)
            {
                _isDragging = true;
                _startPosition = _lastPosition = Mouse.GetPosition(this);
                _moved = false;

                // for performance reason subscribe to the rendering event while dragging and not when panel load
                if (!_handlerAssigned)
                {
                    // Dragging and inertia share this handler, so it is attached once and detached
                    // when an inertia run ends, or on the first frame after a release that leaves
                    // no distance to travel.
                    _handlerAssigned = true;
                    CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
                }
            }
        }

        private void DirectManipulationInfiniteStackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;

                // Capture is taken only after the threshold is passed, so it is released here only
                // if held.
                if (IsMouseCaptured)
                    Mouse.Capture(null);

                // A press that never passed the threshold leaves TargetOffset as it was and starts
                // no snap.
                if (_moved)
                {
                    // The last frame's pointer delta is projected ten frames ahead and rounded to
                    // whole elements; inertia then spends TargetOffset so LocationOffset ends
                    // exactly at adj. Example with _w 100: LocationOffset.X 20 and a last move of
                    // 5 px right give round((20 + 50) / 100) = 1, adj 100 and TargetOffset.X -80,
                    // so the neighbour left of centre ends up centred. Math.Round sends an exact
                    // half to the even number.
                    if(_lastPosition.X != Mouse.GetPosition(this).X)
                    {
                        // complete the current move so that it "snaps" into position.
                        double adj = _w * Math.Round((LocationOffset.X - (_lastPosition.X - Mouse.GetPosition(this).X) * 10) / _w);
                        TargetOffset = new Point(-adj + LocationOffset.X, TargetOffset.Y);

                        Debug.WriteLine("Just throwing: " + TargetOffset.ToString());
                    }
                    else
                    {
                        // tiny move: no need to continue
                        TargetOffset = LocationOffset;
                    }

                    // Y is handled the same way with _h. Both axes are set whatever the
                    // orientation, but the rendering handler spends only the matching one. When
                    // the pointer did not move in the last frame, the target equals the current
                    // offset, which inertia removes, bringing the centred element back to zero.
                    if (_lastPosition.Y != Mouse.GetPosition(this).Y)
                    {
                        // complete the current move so that it "snaps" into position.
                        double adj = _h * Math.Round((LocationOffset.Y - (_lastPosition.Y - Mouse.GetPosition(this).Y) * 10) / _h);
                        TargetOffset = new Point(TargetOffset.X, -adj + LocationOffset.Y);
                    }
                    else
                    {
                        // tiny move: no need to continue
                        TargetOffset = new Point(TargetOffset.X, LocationOffset.Y);
                    }
                }
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_isDragging)
            {
                Point position = Mouse.GetPosition(this);

                // check if user has moved the pointer past allowed threshold
                if(!_moved)
                {
                    // The threshold is measured from the press point, not per frame, so slow
                    // movements count once they add up.
                    Vector offset = _startPosition - position;
                    if((Math.Abs(offset.X) > MovementThreshold || Math.Abs(offset.Y) > MovementThreshold))
                    {
                        _moved = true;
                    }
                }

                if(_moved)
                {
                    // _speed is previous minus current position, so moving the pointer 10 px left
                    // gives 10. ComputeSelectedIndex subtracts it from LocationOffset, and the
                    // content follows the pointer left.
                    _speed = _lastPosition - position;

                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            ComputeSelectedIndex(_speed.X);
                            break;
                        case Orientation.Vertical:
                            ComputeSelectedIndex(_speed.Y);
                            break;                        
                    }

                    // capture mouse for the duration of the drag operation
                    if (!IsMouseCaptured)
                        Mouse.Capture(this);
                }

                // Updated on every frame, even below the threshold, so the release projection sees
                // only the last frame's movement.
                _lastPosition = position;
            }
            else // handle inertia effect
            {
                // Without a drag the handler spends TargetOffset, each frame moving by Inertia
                // times what remains, so the motion slows geometrically.
                switch (Orientation)
                {
                    case Orientation.Horizontal:

                        if (TargetOffset.X != 0)
                        {
                            ComputeSelectedIndex(TargetOffset.X * Inertia);
                            TargetOffset = new Point(TargetOffset.X - TargetOffset.X * Inertia, TargetOffset.Y);

                            // the lower the speed the lower the inertia until it stops entirely
                            if (Math.Abs(TargetOffset.X) < .1)
                            {
                                // Below 0.1 the remainder is dropped and both offsets are zeroed;
                                // the handler then detaches until the next press or outside index
                                // change.
                                TargetOffset = LocationOffset = new Point(0, 0);

                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                        }
                        else
                        {
                            _handlerAssigned = false;
                            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                        }
                        break;
                    case Orientation.Vertical:
                        // Same as the horizontal case on the Y axis, spending only TargetOffset.Y.
                        if (TargetOffset.Y != 0)
                        {
                            ComputeSelectedIndex(TargetOffset.Y * Inertia);
                            TargetOffset = new Point(TargetOffset.X, TargetOffset.Y - TargetOffset.Y * Inertia);

                            if (Math.Abs(TargetOffset.Y) < .1)
                            {
                                TargetOffset = LocationOffset = new Point(0, 0);

                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                        }
                        else
                        {
                            _handlerAssigned = false;
                            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                        }
                        break;
                }
            }
        }
        #endregion


        #region Overriden methods for custom layout
        protected override Size MeasureOverride(Size availableSize)
        {
            _panelWidth = availableSize.Width;
            _panelHeight = availableSize.Height;

            // if no value has been provided, start from top/left
            if (SelectedIndex == -1)
            {
                // Changing it from -1 raises OnSelectedIndexChanged, which ignores changes from
                // -1, so no animation starts.
                SelectedIndex = 0;
            }

            // determine max width/height for all elements
            foreach (FrameworkElement element in InternalChildren)
            {
                // Every child is cast to FrameworkElement to read its Margin, so children must be
                // FrameworkElements; _w and _h can only grow here.
                element.Measure(availableSize);

                if (_w < element.DesiredSize.Width + element.Margin.Left + element.Margin.Right)
                {
                    _w = element.DesiredSize.Width + element.Margin.Left + element.Margin.Right;
                }

                if (_h < element.DesiredSize.Height + element.Margin.Top + element.Margin.Bottom)
                {
                    _h = element.DesiredSize.Height + element.Margin.Top + element.Margin.Bottom;
                }
            }

            // determine whether infinite scroll mode should be used
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    _centerPoint = availableSize.Width * .50;
                    // Left edge that centres one slot, e.g. width 600 and _w 100 give 300 - 50 =
                    // 250.
                    _offsetCenterPoint = _centerPoint - _w * .50;

                    // Wrap mode starts once the row is longer than the panel. _wrapIndex is half
                    // the count rounded up, e.g. 7 children give 4 and 6 give 3, and the
                    // horizontal layout puts elements fewer than that many steps ahead to the
                    // right and the rest to the left. A value of -1 turns off wrap layout,
                    // dragging and the index animation.
                    if (InternalChildren.Count * _w > availableSize.Width)
                    {
                        _wrapIndex = (int)Math.Ceiling((double)InternalChildren.Count * .50);
                    }
                    else
                    {
                        _wrapIndex = -1;
                    }

                    break;
                case Orientation.Vertical:
                    _centerPoint = availableSize.Height * .50;
                    // Same as horizontal, using heights; the vertical wrap layout uses
                    // _panelHeight rather than _wrapIndex to decide which elements go above.
                    _offsetCenterPoint = _centerPoint - _h * .50;

                    if (InternalChildren.Count * _h > availableSize.Height)
                    {
                        _wrapIndex = (int)Math.Ceiling((double)InternalChildren.Count * .50);
                    }
                    else
                    {
                        _wrapIndex = -1;
                    }

                    break;
            }

            foreach (UIElement element in InternalChildren)
            {
                // A second measure with the same size; _w and _h are not updated by it.
                element.Measure(availableSize);
            }

            // fix infinity
            if (double.IsInfinity(availableSize.Width))
                availableSize.Width = (_panelWidth = _w);

            // A desired size returned from measure may not be infinite, so an unbounded axis is
            // reported as one slot, _w or _h, and _panelWidth or _panelHeight takes that value
            // too.
            if (double.IsInfinity(availableSize.Height))
                availableSize.Height = (_panelHeight = _h);

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // determine layout mode
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    // The mode was chosen in MeasureOverride; arrange only places elements and
                    // returns finalSize unchanged.
                    if (_wrapIndex > -1)
                    {
                        DoWrappingHorizontalLayout();
                    }
                    else
                    {
                        DoNonWrappingHorizontalLayout();
                    }
                    break;
                case Orientation.Vertical:
                    if (_wrapIndex > -1)
                    {
                        DoWrappingVerticalLayout();
                    }
                    else
                    {
                        DoNonWrappingVerticalLayout();
                    }
                    break;
            }
            
            return finalSize;
        }
        #endregion

        #region Helper methods
        // Calculate x wrappingIndex relative to the center (virtual index)
        private int ComputeVirtualIndex(int trueIndex)
        { 
            // Counts forward steps from SelectedIndex to trueIndex, wrapping after the last child,
            // or at once from an index past it after children were removed. With 5 children,
            // SelectedIndex 3 and trueIndex 1, it walks 3, 4, 0, 1 and returns 3.
            // Each call is O(Count), so a wrap layout pass is O(Count²).
            int cur = SelectedIndex;
            int offset = 0;

            while(cur != trueIndex)
            {
                offset++;

                if (cur >= InternalChildren.Count-1)
                {
                    cur = 0;
                }
                else
                {
                    cur++;
                }
            }

            return offset;
        }
        // Calculate x wrappingIndex relative to the center (virtual index) using selectedIndex param
        private int ComputeVirtualIndex(int trueIndex, int selectedIndex)
        {
            // Same walk starting from the given index. OnSelectedIndexChanged uses it because the
            // property already holds the new value when the callback runs.
            int cur = selectedIndex;
            int offset = 0;

            while (cur != trueIndex)
            {
                offset++;

                if (cur >= InternalChildren.Count - 1)
                {
                    cur = 0;
                }
                else
                {
                    cur++;
                }
            }

            return offset;
        }
        /// <summary>
        /// Routes a movement to the axis of the current orientation; the value is subtracted from
        /// LocationOffset on that axis.
        /// </summary>
        private void ComputeSelectedIndex(double value)
        {
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    ComputeSelectedIndexForHorizontalLayout(value);
                    break;
                case Orientation.Vertical:
                    ComputeSelectedIndexForVerticalLayout(value);
                    break;
            }
        }
        private void ComputeSelectedIndexForHorizontalLayout(double value)
        {
            // C# % keeps the dividend's sign, so -250 % 100 is -50: whole elements in one call are
            // dropped and at most one step happens per call. If subtracting mod leaves the ±_w/2
            // band, SelectedIndex steps and _w is taken off or added. Example with _w 100:
            // LocationOffset.X 40 and value -20 give 60 > 50, so SelectedIndex goes back one, with
            // 0 wrapping to Count-1, and LocationOffset.X becomes -40.
            double mod = value % _w;

            if (LocationOffset.X - mod > _w * .50)
            {
                // _internal makes OnSelectedIndexChanged skip animation for this step; it stays
                // true until a call that does not step clears it.
                _internal = true;

                if (SelectedIndex == 0)
                {
                    SelectedIndex = InternalChildren.Count - 1;
                }
                else
                {
                    SelectedIndex -= 1;
                }

                // Removing _w keeps the picture still: the element that was one slot left of
                // centre at -100 + 60 is now the centre element at -40.
                LocationOffset = new Point(LocationOffset.X - mod - _w, LocationOffset.Y);
            }
            else if (LocationOffset.X - mod < -_w * .50)
            {
                _internal = true;

                if (SelectedIndex == InternalChildren.Count - 1)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex += 1;
                }

                LocationOffset = new Point(LocationOffset.X - mod + _w, LocationOffset.Y);
            }
            else
            {
                // No step; clearing _internal lets later outside changes to SelectedIndex animate
                // again.
                _internal = false;
                LocationOffset = new Point(LocationOffset.X - mod, LocationOffset.Y);
            }
        }
        private void ComputeSelectedIndexForVerticalLayout(double value)
        {
            // Vertical version of the horizontal logic, using _h and LocationOffset.Y. Moving the
            // pointer down raises LocationOffset.Y past _h/2 and steps to the previous index.
            double mod = value % _h;

            if (LocationOffset.Y - mod > _h * .50)
            {
                _internal = true;

                if (SelectedIndex == 0)
                {
                    SelectedIndex = InternalChildren.Count - 1;
                }
                else
                {
                    SelectedIndex -= 1;
                }

                LocationOffset = new Point(LocationOffset.X, LocationOffset.Y - mod - _h);
            }
            else if (LocationOffset.Y - mod < -_h * .50)
            {
                _internal = true;

                if (SelectedIndex == InternalChildren.Count - 1)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex += 1;
                }

                LocationOffset = new Point(LocationOffset.X, LocationOffset.Y - mod + _h);
            }
            else
            {
                _internal = false;
                LocationOffset = new Point(LocationOffset.X, LocationOffset.Y - mod);
            }
        }
        #endregion

        #region Layout implementation
        private void DoWrappingHorizontalLayout()
        {
            for(int i = 0; i < InternalChildren.Count; ++i)
            {
                UIElement element = InternalChildren[i];
                if(element != null)
                {

                    // Compute element's virtual index (distance from center)
                    int offset = ComputeVirtualIndex(i);

                    // If we're exceeding the wrapping index, it's time to do some wrapping things
                    if (offset >= _wrapIndex)
                    {
                        int neighborOffset;
                        // Elements at least _wrapIndex steps ahead go to the left, at their
                        // backward distance from centre. With 5 children, _wrapIndex 3 and
                        // SelectedIndex 0, children 1 and 2 sit one and two slots right, child 3
                        // gets 0 + 5 - 3 = 2 slots left and child 4 one slot left.
                        if (i < SelectedIndex)
                        {
                            neighborOffset = SelectedIndex - i;
                        }
                        else
                        {
                            neighborOffset = SelectedIndex + (InternalChildren.Count - i);
                        }

                        // Every slot shares LocationOffset, so dragging slides the whole ring.
                        // LocationOffset.Y is not changed by horizontal stepping.
                        element.Arrange(new Rect(LocationOffset.X + _offsetCenterPoint - neighborOffset * _w, LocationOffset.Y,
                                                 _w, _panelHeight));
                    }
                    else
                    {
                        // Elements ahead sit offset slots right of the centre slot, e.g.
                        // _offsetCenterPoint 250, _w 100 and offset 2 give x = 450 plus
                        // LocationOffset.X.
                        element.Arrange(new Rect(LocationOffset.X + offset * _w + _offsetCenterPoint, LocationOffset.Y,
                                                 _w, _panelHeight));
                    }
                }
            }
        }

        private void DoNonWrappingHorizontalLayout()
        {
            // Used when everything fits: the row is centred as a block, e.g. width 600 and three
            // 100-wide children start at 300 - 150 = 150. LocationOffset is not applied, and no
            // drag starts in this mode.
            double position = _centerPoint - InternalChildren.Count * _w * .50;

            for (int i = 0; i < InternalChildren.Count; ++i)
            {
                UIElement element = InternalChildren[i];

                if (element != null)
                {
                    element.Arrange(new Rect(position + i * _w, 0, _w, _panelHeight));
                }
            }
        }
        private void DoWrappingVerticalLayout()
        {
            for(int i = 0; i < InternalChildren.Count; ++i)
            {
                UIElement element = InternalChildren[i];
                if(element != null)
                {

                    // Compute element's virtual index (distance from center)
                    int offset = ComputeVirtualIndex(i);

                    // If we're exceeding the wrapping index, it's time to do some wrapping things
                    if (offset * _h + _offsetCenterPoint > _panelHeight)
                    {
                        int neighborOffset;
                        // Unlike the horizontal layout, an element wraps above once its top would
                        // fall below the panel's bottom edge, not by _wrapIndex. Example: height
                        // 400, _h 100 and _offsetCenterPoint 150 keep offsets 0 to 2 below (tops
                        // at 150, 250, 350) and move offset 3 (450) above.
                        if (i < SelectedIndex)
                        {
                            neighborOffset = SelectedIndex - i;
                        }
                        else
                        {
                            neighborOffset = SelectedIndex + (InternalChildren.Count - i);
                        }

                        element.Arrange(new Rect(LocationOffset.X, LocationOffset.Y + _offsetCenterPoint - neighborOffset * _h,
                                                 _panelWidth, _h));
                    }
                    else
                    {
                        element.Arrange(new Rect(LocationOffset.X, LocationOffset.Y + offset * _h + _offsetCenterPoint,
                                                 _panelWidth,  _h));
                    }
                }
            }
        }

        private void DoNonWrappingVerticalLayout()
        {
            // Same centred block as the horizontal case, on the vertical axis.
            double position = _centerPoint - InternalChildren.Count * _h * .50;

            for (int i = 0; i < InternalChildren.Count; ++i)
            {
                UIElement element = InternalChildren[i];

                if (element != null)
                {
                    element.Arrange(new Rect(0, position + i * _h, _panelWidth, _h));
                }
            }
        }
        #endregion
        #region Private implementation
        // when the SelectedIndex changed update the location of the element to have it centered
        // and update the SelectedIndex accordingly.
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectManipulationInfiniteStackPanel panel;
            int previousIndex, newIndex;
            int offset;

            // Runs for every change, including those made by the step logic and by this method
            // itself; _internal tells them apart.
            panel = d as DirectManipulationInfiniteStackPanel;

            previousIndex = (int)e.OldValue;
            newIndex = (int)e.NewValue;

            // check if wrapping applies
            if (panel._wrapIndex > -1 && previousIndex != -1 && previousIndex != newIndex && !panel._internal)
            {
                // Only outside changes in wrap mode animate. offset counts forward from the new
                // index to the old one. With 7 children (_wrapIndex 4), old 1 and new 3 give 5
                // steps, more than 4, so the new element is 2 ahead and TargetOffset grows by 2 ×
                // _w; old 3 and new 1 give 2 steps, and TargetOffset shrinks by 2 × _w.
                offset = panel.ComputeVirtualIndex(previousIndex, newIndex);

                switch (panel.Orientation)
                {
                    case Orientation.Horizontal:
                        if (panel._wrapIndex == -1)
                        {
                            panel.TargetOffset = new Point(panel.TargetOffset.X, panel.TargetOffset.Y);
                        }
                        else
                        {
                            // Adding to TargetOffset instead of replacing it lets a change made
                            // mid-animation extend the run. A positive TargetOffset, subtracted
                            // from LocationOffset frame by frame, steps SelectedIndex forward once
                            // per element width.
                            if (offset > panel._wrapIndex)
                            {
                                // element is actually to the right, animate accordingly
                                panel.TargetOffset = new Point((panel.InternalChildren.Count - offset) * panel._w + panel.TargetOffset.X,
                                                               panel.TargetOffset.Y);
                            }
                            else
                            {
                                // element is actually to the left, animate accordingly
                                panel.TargetOffset = new Point(-offset * panel._w + panel.TargetOffset.X,
                                                               panel.TargetOffset.Y);
                            }
                        }
                        break;
                    case Orientation.Vertical:
                        if (panel._wrapIndex == -1)
                        {
                            panel.TargetOffset = new Point(panel.TargetOffset.X, panel.TargetOffset.Y);
                        }
                        else
                        {
                            if (offset > panel._wrapIndex)
                            {
                                panel.TargetOffset = new Point(panel.TargetOffset.X,
                                                               (panel.InternalChildren.Count - offset) * panel._h + panel.TargetOffset.Y);
                            }
                            else
                            {
                                panel.TargetOffset = new Point(panel.TargetOffset.X,
                                                               -offset * panel._h + panel.TargetOffset.Y);
                            }
                        }
                        break;
                }

                panel._internal = true;
                // The property is set back to the old index, with _internal set so this nested
                // change is ignored. The rendering handler then walks it to the new index one
                // element at a time, so readers see intermediate indexes until the animation
                // arrives.
                panel.SelectedIndex = previousIndex;

                // for performance reason subscribe to the rendering event while dragging and not when panel load
                if (!panel._handlerAssigned)
                {
                    // Starts the inertia loop unless a drag or earlier animation already attached
                    // it.
                    panel._handlerAssigned = true;
                    CompositionTarget.Rendering += panel.CompositionTarget_RenderingHandler;
                }
            }
        }
        #endregion

        #region IDirectManipulationPanel Members

        public void ScrollToTop()
        {
            // Both scroll calls always throw NotSupportedException.
            throw new NotSupportedException();
        }

        public void ScrollToBottom()
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}
