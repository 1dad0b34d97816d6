using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.DragDropFramework
{
    /// <summary>
    /// Reads the pointer position from the system, which also works during a drag, when elements
    /// get no mouse events.
    /// </summary>
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point point);

        /// <summary>
        /// The pointer position relative to the visual.
        /// </summary>
        public static Point GetPosition(Visual relativeTo)
        {
            var point = new Win32Point();
            GetCursorPos(ref point);
            return relativeTo.PointFromScreen(new Point(point.X, point.Y));
        }
    }
}
