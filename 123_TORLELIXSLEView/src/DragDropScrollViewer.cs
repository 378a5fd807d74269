/*
 * Scrolls the viewer automatically while something is dragged near its edges. A DragOver event
 * within the margin of any edge starts one DispatcherTimer. On each tick the timer rereads the
 * cursor and scrolls toward every edge the cursor is near, speeding up toward a cap. The timer,
 * and the two speeds it resets, are per-instance state shared by OnDragOver, the tick handler and
 * CancelScrollTimer. Ticking stops when the control is unloaded, or when the cursor is inside the
 * bounds but clear of all margins. While the cursor is outside the bounds, the timer keeps running
 * but does not scroll.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TORLELIX.SLE.View.Helpers;
using System.Windows.Media.Converters;

namespace TORLELIX.SLE.View
{
    public class DragDropScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Serves as both the timer period in milliseconds and the multiplier for distance and
        /// speed on each tick. For example, vertical speed 1.0 moves 10 units per tick, and each
        /// tick adds .0005 × 10 = .005 to the speed.
        /// </summary>
        private static readonly double dragInterval_ = 10;// 10 milliseconds
        private static readonly double dragAcceleration_ = .0005;
        private static readonly double maxDragSpeed_ = 2.0;
        /// <summary>
        /// The horizontal speed starts low: 0.05 × 10 = 0.5 units on the first tick. It reaches the
        /// 2.0 cap after (2.0 − 0.05) / 0.005 = 390 ticks, while vertical needs 200.
        /// </summary>
        private static readonly double initialDragSpeed_X_ = .05;
        private static readonly double initialDragSpeed_Y_ = 1.0;

        private enum DragDirection
        {
            Down,
            Up,
            Left,
            Right
        }

        /// <summary>
        /// Width of the edge band, in the same local units as RenderSize and the converted cursor
        /// position.
        /// </summary>
        private static double dragScrollMargin_ = 40.0;

        private DispatcherTimer dragScrollTimer_;
        private double dragScrollSpeed_X_;
        private double dragScrollSpeed_Y_;

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            // check if ScrollViewer was scrolled to the very top / bottom
            // if not, then set a timer that will update the ScrollViewerOffsets for as long as the mouse is at the top / bottom of the ScrollViewer
            Point mousePosition = MouseUtilities.GetMousePosition(this);

            if (mousePosition.Y < dragScrollMargin_ || mousePosition.Y > (RenderSize.Height - dragScrollMargin_) || mousePosition.X < dragScrollMargin_ || mousePosition.X > (RenderSize.Width - dragScrollMargin_))
            {
                // Only one timer runs at a time, so repeated DragOver events neither restart it
                // nor reset the accelerated speeds.
                if (dragScrollTimer_ == null)
                {
                    dragScrollTimer_ = new DispatcherTimer();
                    dragScrollTimer_.Tick += new EventHandler(TickDragScroll);
                    // TimeSpan(days, hours, minutes, seconds, milliseconds) gives a 10 ms period.
                    dragScrollTimer_.Interval = new TimeSpan(0, 0, 0, 0, (int) dragInterval_);
                    dragScrollSpeed_X_ = initialDragSpeed_X_;
                    dragScrollSpeed_Y_ = initialDragSpeed_Y_;
                    dragScrollTimer_.Start();
                }
            }
        }

        private void TickDragScroll(object sender, EventArgs e)
        {
            bool cancelTimer = false;

            if (IsLoaded)
            {
                Rect scrollerBounds = new Rect( RenderSize);
                Point mousePosition = MouseUtilities.GetMousePosition(this);

                // A cursor outside the bounds leaves cancelTimer false, so the timer survives and
                // resumes scrolling if the cursor comes back near an edge.
                if (scrollerBounds.Contains(mousePosition))
                {
                    if (mousePosition.Y < dragScrollMargin_)
                    {
                        DragScroll(DragDirection.Up);
                    }
                    else if (mousePosition.Y > (RenderSize.Height - dragScrollMargin_))
                    {
                        DragScroll(DragDirection.Down);
                    }

                    // The horizontal check is independent of the vertical one, so a cursor in a
                    // corner scrolls both ways in the same tick.
                    if (mousePosition.X < dragScrollMargin_)
                    {
                        DragScroll(DragDirection.Left);
                    }
                    else if (mousePosition.X > (RenderSize.Width - dragScrollMargin_))
                    {
                        DragScroll(DragDirection.Right);
                    }
                    else if (mousePosition.Y >= dragScrollMargin_ && mousePosition.Y <= (RenderSize.Height - dragScrollMargin_))
                    {
                        cancelTimer = true;
                    }
                }
            }
            else
            {
                cancelTimer = true;
            }

            if (cancelTimer == true)
            {
                CancelScrollTimer();
            }
        }

        private void DragScroll(DragDirection direction)
        {
            if (direction == DragDirection.Up || direction == DragDirection.Down)
            {
                bool isUp = direction == DragDirection.Up;
                double dragDistance = isUp ? -(dragScrollSpeed_Y_ * dragInterval_) : dragScrollSpeed_Y_ * dragInterval_;
                // Clamps only at zero here; the far end is left to ScrollToVerticalOffset.
                double newVerticalOffset = Math.Max(0, VerticalOffset + dragDistance);

                ScrollToVerticalOffset(newVerticalOffset);
                dragScrollSpeed_Y_ = Math.Min(maxDragSpeed_, dragScrollSpeed_Y_ + dragAcceleration_ * dragInterval_);
            }
            else
            {
                bool isLeft = direction == DragDirection.Left;
                double dragDistance = isLeft ? -(dragScrollSpeed_X_ * dragInterval_) : dragScrollSpeed_X_ * dragInterval_;
                double newHorizontalOffset = Math.Max(0, HorizontalOffset + dragDistance);

                ScrollToHorizontalOffset(newHorizontalOffset);
                dragScrollSpeed_X_ = Math.Min(maxDragSpeed_, dragScrollSpeed_X_ + dragAcceleration_ * dragInterval_);
            }
        }

        private void CancelScrollTimer()
        {
            if (dragScrollTimer_ != null)
            {
                // Unsubscribing with a new delegate works because delegates compare equal by
                // target and method. Clearing the field lets the next DragOver create a fresh
                // timer with initial speeds.
                dragScrollTimer_.Tick -= new EventHandler(TickDragScroll);
                dragScrollTimer_.Stop();
                dragScrollTimer_ = null;
            }
        }
    }
}
