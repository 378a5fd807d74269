/*
 * Reads the screen cursor position through Win32 GetCursorPos and maps it into a given visual's
 * local coordinates with PointFromScreen.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORLELIX.SLE.View.Helpers
{
    public class MouseUtilities
    {
        //Mouse actions
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        public static Point GetMousePosition(Visual relativeTo)
        {
            if (relativeTo == null)
            {
                throw new ArgumentNullException();
            }

            Win32Point w32Mouse = new Win32Point();
            // The return value is ignored, so if the call fails the point stays at (0,0).
            GetCursorPos(ref w32Mouse);

            return (relativeTo.PointFromScreen(new Point(w32Mouse.X, w32Mouse.Y)));
        }
    }
}
