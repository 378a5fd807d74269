/*
 * Raises Pressed as soon as the button goes down, instead of waiting for release as Click normally
 * does in WPF. A static constructor points style lookup at this type.
 */
using System;
using System.Windows.Controls;
using ElnoVan;
using System.Windows;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>A button that a "pressed" event raised when it is pressed.</summary>
    public class DropDownButton : Button
    {
        static DropDownButton()
        {
            // Makes WPF look for a default style keyed to DropDownButton rather than to Button.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public event EventHandler<EventArgs> Pressed;

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            // Only the change to pressed raises the event; release does not.
            if (this.IsPressed) 
                Pressed.InvokeEvent(this, EventArgs.Empty);
        }
    }
}
