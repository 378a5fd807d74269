/*
 * Collects mouse presses across the application: the first subscriber to MouseDown registers one
 * class handler for PreviewMouseDown on Window, and each press then goes to the current
 * subscribers. Registration happens once, under s_lock; removing a subscriber only drops it from
 * the delegate, and the class handler stays.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Application-wide WPF mouse events: MouseDown is raised for a button press in any window of
    /// the application, even when an element handled it.
    /// </summary>
    public static class SystemHooks
    {
        private static readonly object s_lock = new object();
        private static EventHandler<MouseButtonEventArgs> s_mouseDown;
        private static bool s_registered;

        public static event EventHandler<MouseButtonEventArgs> MouseDown
        {
            add
            {
                lock (s_lock)
                {
                    if (!s_registered)
                    {
                        // The final true makes presses that an element already marked handled
                        // still arrive.
                        EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseDownEvent,
                            new MouseButtonEventHandler(OnPreviewMouseDown), true);
                        s_registered = true;
                    }
                    s_mouseDown += value;
                }
            }
            remove
            {
                lock (s_lock)
                    s_mouseDown -= value;
            }
        }

        private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reading the delegate once keeps a concurrent remove from nulling it between the
            // check and the call.
            var handler = s_mouseDown;
            if (handler != null)
                handler(sender, e);
        }
    }
}
