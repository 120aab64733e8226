/*
 * Reads the cursor position from Win32 in screen pixels and converts it into the coordinate space
 * of a given WPF visual.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace CaldeLor
{
    public class MouseUtilities
    {
        /// <summary>
        /// Sequential layout lets this struct match the two 32-bit integers of the POINT that
        /// GetCursorPos fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        /// <summary>
        /// PointFromScreen requires relativeTo to be attached to a presentation source. The result
        /// can lie outside the visual's bounds when the cursor is elsewhere.
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }
    }
}
