using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Slider with the addition of allowing it to detect when dragging is done
    /// </summary>
    internal class MySlider : Slider
    {
        public event EventHandler<EventArgs> DoneDragging;
        /// <summary>
        /// True while the thumb is dragged, so value changes made during a drag do not raise
        /// DoneDragging.
        /// </summary>
        private bool dragging;
        
        /// <summary>
        /// Call the DragStarted event
        /// </summary>
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            dragging = true;
            base.OnThumbDragStarted(e);
        }

        /// <summary>
        /// Call the DragCompleted event
        /// </summary>
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            dragging = false;
            // Raised once per drag, after the final value is set.
            ThreadInvoker.InvokeEvent(DoneDragging, this, EventArgs.Empty);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Keyboard, click and code value changes raise DoneDragging immediately because no
            // drag is in progress.
            if(!dragging)
                ThreadInvoker.InvokeEvent(DoneDragging, this, EventArgs.Empty);
        }
    }
}
