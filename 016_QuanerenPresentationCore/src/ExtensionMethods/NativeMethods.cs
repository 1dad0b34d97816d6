using System;
using System.Runtime.InteropServices;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    /// <summary>
    /// The Win32 calls the extension methods need.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Frees a GDI object such as the bitmap handle from Bitmap.GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);
    }
}
