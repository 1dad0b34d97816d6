/*
 * Declares two user32 functions, one returning the desktop window handle and one polling key
 * state, plus the left mouse button virtual-key code.
 */
using System;
using System.Runtime.InteropServices;

namespace Quaneren.Presentation.Core.Rendering
{
    public static class Imports
    {
        public static class Keys
        {
            public static int LeftButton = 0x01;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern short GetAsyncKeyState(int vKey);
    }
}
