/*
 * Greys out or re-enables the Close item on a WPF window's system menu through Win32 calls on its
 * native handle. It changes only the menu item; blocking the close itself needs separate handling.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Quaneren.Plotting.UI
{
	internal static class WindowExtensions
	{
		const uint MF_BYCOMMAND = 0x00000000;
		const uint MF_GRAYED = 0x00000001;
		const uint MF_ENABLED = 0x00000000;

		const uint SC_CLOSE = 0xF060;

		[DllImport("user32.dll")]
		static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("user32.dll")]
		static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

		const int WM_SHOWWINDOW = 0x00000018;
		const int WM_CLOSE = 0x0010;

		/// <summary>
		/// The window needs a presentation source, which is why callers use it after the window is
		/// loaded. A zero handle or a missing system menu leaves the window unchanged.
		/// </summary>
		public static void EnableWindowsCloseButton(Window window, bool enabled)
		{
			IntPtr hwnd = ((HwndSource)PresentationSource.FromVisual(window)).Handle;
			if (hwnd != IntPtr.Zero)
			{
				IntPtr hMenu = GetSystemMenu(hwnd, false);
				if (hMenu != IntPtr.Zero)
				{
					if (enabled)
					{
						EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
					}
					else
					{
						EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
					}
				}
			}
		}
	}
}
