/*
 * Lets a ScrollViewer be scrolled by dragging its content with the mouse. AttachDragBehavior hooks
 * the viewer's tunnelling preview mouse events, so these handlers see each press before any child
 * does, and since none marks an event handled the children still receive it. A press records the
 * start point and the viewport-to-scrollable ratios. A move past the system drag threshold
 * captures the mouse and scrolls relative to the offset saved at that moment. Release, or losing
 * the capture mid-drag, clears that state, which lives in the instance's fields for one viewer at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BaseWPFHelpers;

namespace ixvevo.SmartCenter.Lib
{
    public class ScrollViewerDragBehavior
    {
        #region Private Members

        private bool isMouseDown = false;
        private bool isMouseDragging = false;
 
        /// <summary>
        /// Ensures the scroll offset is read once per press, at the first move past the threshold,
        /// so every later move is measured from the same offset.
        /// </summary>
        private bool isOffsetCaptured = false;

        private Point mouseDragStartPoint;
        private Point scrollStartOffset;
        private ScrollViewer myScrollViewer;
        /// <summary>
        /// Viewport size divided by scrollable size; dividing pointer travel by it makes one
        /// viewport of travel span the whole scrollable range.
        /// </summary>
        private double heightRatio = 1;
        private double widthRatio = 1;

        #endregion

        //Use at your own risk, this works around some mouse capture issues that the ListView has.
        public static ScrollViewer FindScroll(DependencyObject listBox)
        {
            // Uses the first element of the list that Helpers.FindDownInTree returns, and returns
            // null when that list is empty or the element is not a ScrollViewer.
            List<FrameworkElement> ie = Helpers.FindDownInTree((Visual)listBox, new Helpers.FinderMatchType(typeof(System.Windows.Controls.ScrollViewer), true));
            if (ie.Count > 0)
            {
                ScrollViewer scrollViewer = ie[0] as ScrollViewer; //There should be only one...
                if (scrollViewer != null)
                {
                    return scrollViewer;
                }
            }
            return null;
        }

        public void AttachDragBehavior(ScrollViewer theScrollViewer)
        {
            myScrollViewer = theScrollViewer;

            myScrollViewer.PreviewMouseDown += new MouseButtonEventHandler(myScrollViewer_PreviewMouseDown);
            myScrollViewer.PreviewMouseMove += new MouseEventHandler(myScrollViewer_PreviewMouseMove);
            myScrollViewer.PreviewMouseUp += new MouseButtonEventHandler(myScrollViewer_PreviewMouseUp);
            myScrollViewer.LostMouseCapture += new MouseEventHandler(myScrollViewer_LostMouseCapture);
        }

        private void myScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // Presses whose original source type name ends in ScrollChrome or Rectangle never arm
            // a drag.
            if (!e.OriginalSource.GetType().ToString().EndsWith("ScrollChrome") &&
                !e.OriginalSource.GetType().ToString().EndsWith("Rectangle"))
            {
                mouseDragStartPoint = e.GetPosition(myScrollViewer);

                isMouseDown = true;

                // Example: ActualHeight 200 and ScrollableHeight 600 give 1/3. When nothing can
                // scroll, the divisor is 0 and the result is infinite, which the checks below
                // replace with 1.
                heightRatio = myScrollViewer.ActualHeight / myScrollViewer.ScrollableHeight;
                widthRatio = myScrollViewer.ActualWidth / myScrollViewer.ScrollableWidth;

                if (double.IsInfinity(heightRatio))
                {
                    heightRatio = 1;
                }
                if (double.IsInfinity(widthRatio))
                {
                    widthRatio = 1;
                }
            }
        }

        private void myScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point newMoveOffset = e.GetPosition(myScrollViewer);

            if (isMouseDown == true)
            {
                double horizontalDifference = Math.Abs(newMoveOffset.X - mouseDragStartPoint.X);
                double verticalDifference = Math.Abs(newMoveOffset.Y - mouseDragStartPoint.Y);

                // Scrolling starts only once the pointer has moved further than the system minimum
                // drag distance on either axis, so jitter during a click does not scroll.
                if (horizontalDifference > SystemParameters.MinimumHorizontalDragDistance ||
                    verticalDifference > SystemParameters.MinimumVerticalDragDistance)
                {
                        isMouseDragging = true;
                    
                        if (!isOffsetCaptured)
                        {
                            scrollStartOffset.X = myScrollViewer.HorizontalOffset;
                            scrollStartOffset.Y = myScrollViewer.VerticalOffset;

                            isOffsetCaptured = true;
                        }

                        if (myScrollViewer.ExtentWidth > myScrollViewer.ViewportWidth ||
                             myScrollViewer.ExtentHeight > myScrollViewer.ViewportHeight)
                        {
                            myScrollViewer.Cursor = Cursors.ScrollAll;
                        }
                        else
                        {
                            myScrollViewer.Cursor = Cursors.Arrow;
                        }
                        // Capture keeps move and up events coming to the viewer while the pointer
                        // is outside it during the drag.
                        myScrollViewer.CaptureMouse();
                }

                if (isMouseDragging == true)
                {
                    // Both branches give start minus current on each axis. Dragging down 40 px
                    // yields -40, so the offset drops and the content follows the pointer.
                    Point dragCurrentPoint = new Point(
                        newMoveOffset.X > mouseDragStartPoint.X ?
                            -(newMoveOffset.X - mouseDragStartPoint.X) : mouseDragStartPoint.X - newMoveOffset.X,
                        newMoveOffset.Y > mouseDragStartPoint.Y ?
                            -(newMoveOffset.Y - mouseDragStartPoint.Y) : mouseDragStartPoint.Y - newMoveOffset.Y);

                    myScrollViewer.ScrollToHorizontalOffset(scrollStartOffset.X + dragCurrentPoint.X / widthRatio);
                    // Example: start offset 100, heightRatio 1/3, drag up 30 px gives 100 + 30 /
                    // (1/3) = 190. The horizontal axis uses widthRatio the same way.
                    myScrollViewer.ScrollToVerticalOffset(scrollStartOffset.Y + dragCurrentPoint.Y / heightRatio);
                }
            }
        }

        private void myScrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown == true)
            {
                isMouseDown = false;
                isOffsetCaptured = false;
            }

            if (isMouseDragging == true)
            {
                // The dragging flag, the cursor and the capture are reset only while the viewer
                // still holds the capture.
                if (myScrollViewer.IsMouseCaptured == true)
                {
                    isMouseDragging = false;
                    myScrollViewer.Cursor = Cursors.Arrow;
                    myScrollViewer.ReleaseMouseCapture();

                }
            }
        }

        private void myScrollViewer_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // A capture lost during a drag, e.g. when the window is deactivated, ends it as a
            // release would; a child losing its own capture does not.
            if (e.OriginalSource == myScrollViewer && isMouseDragging == true)
            {
                isMouseDown = false;
                isOffsetCaptured = false;
                isMouseDragging = false;
                myScrollViewer.Cursor = Cursors.Arrow;
            }
        }
    }
}
