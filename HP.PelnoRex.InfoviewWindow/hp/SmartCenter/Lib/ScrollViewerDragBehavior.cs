using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BaseWPFHelpers;

namespace hp.SmartCenter.Lib
{
    /// <summary>
    /// allows scrolling a scrollviewer via dragging with the mouse. this is especially useful for touch scenarios.
    /// </summary>
    public class ScrollViewerDragBehavior
    {
        private bool isMouseDown = false;
        private bool isMouseDragging = false;
        private bool isOffsetCaptured = false;
        private double heightRatio = 1.0;
        private double widthRatio = 1.0;

        /// <summary>
        /// because mouse position is relative to the control in use, two scroll viewers could confuse this capture logic sufficiently to cause a weird scrolling behavior. this method is an easy way to find the scrollviewer from a given listbox.
        /// </summary>
        /// <param name="listBox"></param>
        /// <returns></returns>
        public static ScrollViewer FindScroll(DependencyObject listBox)
        {
            List<FrameworkElement> scrollList = Helpers.FindDownInTree((Visual)listBox, new Helpers.FinderMatchType(typeof(ScrollViewer), true));
            // Returns the first match, or null when no ScrollViewer is found below the element.
            if (scrollList.Count > 0)
            {
                ScrollViewer scroll = scrollList[0] as ScrollViewer;
                if (null != scroll)
                {
                    return scroll;
                }
            }

            return null;
        }

        private Point mouseDragStartPoint;
        private Point scrollStartOffset;
        private ScrollViewer myScrollViewer;

        /// <summary>
        /// deals with mouse down, move, and up of a scrollviewer.
        /// </summary>
        public void AttachDragBehavior(ScrollViewer theScrollViewer)
        {
            // One instance serves one viewer; all drag state fields belong to it.
            myScrollViewer = theScrollViewer;

            myScrollViewer.PreviewMouseDown += myScrollViewer_PreviewMouseDown;
            myScrollViewer.PreviewMouseMove += myScrollViewer_PreviewMouseMove;
            myScrollViewer.PreviewMouseUp += myScrollViewer_PreviewMouseUp;
        }

        private void myScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            string originalSourceStr = e.OriginalSource.GetType().ToString();
            // we need to filter this because the scrollchrome can take the mouseDown, and then it will stop tracking our points
            if (!originalSourceStr.EndsWith("ScrollChrome") && !originalSourceStr.EndsWith("Rectangle"))
            {
                mouseDragStartPoint = e.GetPosition(myScrollViewer);
                isMouseDown = true;

                // by manually determining these ratios on mouse down, we avoid having to worry about ActualWidth / Height changing while in the middle of a drag
                heightRatio = myScrollViewer.ActualHeight / myScrollViewer.ScrollableHeight;
                widthRatio = myScrollViewer.ActualWidth / myScrollViewer.ScrollableWidth;

                // A zero scrollable extent divides into infinity; resetting to 1 keeps the offset
                // math finite for an axis that cannot scroll.
                if (double.IsInfinity(heightRatio))
                {
                    heightRatio = 1;
                }
                if (double.IsInfinity(widthRatio))
                {
                    widthRatio = 1;
                }
            }

            // don't mark as handled, otherwise the scrolling content will be unclickable
        }

        private void myScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mouseCurrentPoint = e.GetPosition(myScrollViewer);

            if (isMouseDown)
            {
                double xMove = System.Math.Abs(mouseCurrentPoint.X - mouseDragStartPoint.X);
                double yMove = System.Math.Abs(mouseCurrentPoint.Y - mouseDragStartPoint.Y);
                // Nothing scrolls and the mouse is not captured until the movement passes the
                // system drag threshold, so small movements still reach the content as clicks.
                if (xMove > SystemParameters.MinimumHorizontalDragDistance || yMove > SystemParameters.MinimumVerticalDragDistance)
                {
                    isMouseDragging = true;

                    // capture the start offset on drag, not on down so mouse up without a significant drag won't change the scroll offset
                    if (!isOffsetCaptured)
                    {
                        scrollStartOffset.X = myScrollViewer.HorizontalOffset;
                        scrollStartOffset.Y = myScrollViewer.VerticalOffset;
                        isOffsetCaptured = true;
                    }

                    // The scroll cursor appears only when the content is larger than the viewport
                    // on at least one axis.
                    if (myScrollViewer.ExtentWidth > myScrollViewer.ViewportWidth || myScrollViewer.ExtentHeight > myScrollViewer.ViewportHeight)
                    {
                        myScrollViewer.Cursor = System.Windows.Input.Cursors.ScrollAll;
                    }
                    else
                    {
                        myScrollViewer.Cursor = System.Windows.Input.Cursors.Arrow;
                    }

                    // Capture keeps move and up events arriving here even when the pointer leaves
                    // the viewer mid-drag.
                    myScrollViewer.CaptureMouse();
                }

                if (isMouseDragging)
                {
                    // Both ternaries reduce to start minus current, so the content follows the
                    // pointer: dragging down from Y 100 to Y 160 gives -60, which lowers the
                    // vertical offset.
                    Point absoluteScrollDelta = new Point(mouseCurrentPoint.X > mouseDragStartPoint.X ? -(mouseCurrentPoint.X - mouseDragStartPoint.X) : mouseDragStartPoint.X - mouseCurrentPoint.X, mouseCurrentPoint.Y > mouseDragStartPoint.Y ? -(mouseCurrentPoint.Y - mouseDragStartPoint.Y) : mouseDragStartPoint.Y - mouseCurrentPoint.Y);
                    myScrollViewer.ScrollToHorizontalOffset(scrollStartOffset.X + absoluteScrollDelta.X / widthRatio);
                    myScrollViewer.ScrollToVerticalOffset(scrollStartOffset.Y + absoluteScrollDelta.Y / heightRatio);
                }
            }
        }

        private void myScrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
                isMouseDown = false;
                // Clearing this lets the next drag take a fresh start offset.
                isOffsetCaptured = false;
            }
            if (isMouseDragging)
            {
                // Dragging state, cursor and capture are reset only while the viewer still holds
                // the capture.
                if (myScrollViewer.IsMouseCaptured)
                {
                    isMouseDragging = false;
                    myScrollViewer.Cursor = System.Windows.Input.Cursors.Arrow;
                    myScrollViewer.ReleaseMouseCapture();
                }
            }
        }
    }
}
