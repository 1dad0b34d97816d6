// Stand-in for the Actipro WindowChrome, which no registry serves: the chrome settings attached to
// a window. A RibbonWindow gets one of its own; CornerKind asks the desktop window manager for
// square or rounded corners once the window has a handle (Windows 11; ignored where the window
// manager has no such setting).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ActiproSoftware.Windows.Themes
{
    public enum WindowChromeCornerKind
    {
        Default,
        Square,
        Round,
    }

    public class WindowChrome : DependencyObject
    {
        public static readonly DependencyProperty ChromeProperty =
            DependencyProperty.RegisterAttached("Chrome", typeof(WindowChrome), typeof(WindowChrome),
                                                new PropertyMetadata(null, OnChromeChanged));

        public static readonly DependencyProperty CornerKindProperty =
            DependencyProperty.Register(nameof(CornerKind), typeof(WindowChromeCornerKind), typeof(WindowChrome),
                                        new PropertyMetadata(WindowChromeCornerKind.Default, OnCornerKindChanged));

        private Window _window;

        public static WindowChrome GetChrome(Window window)
        {
            return (WindowChrome)window?.GetValue(ChromeProperty);
        }

        public static void SetChrome(Window window, WindowChrome value)
        {
            window.SetValue(ChromeProperty, value);
        }

        public WindowChromeCornerKind CornerKind
        {
            get => (WindowChromeCornerKind)GetValue(CornerKindProperty);
            set => SetValue(CornerKindProperty, value);
        }

        private static void OnChromeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (Window)d;
            if (e.OldValue is WindowChrome oldChrome)
            {
                window.SourceInitialized -= oldChrome.Window_SourceInitialized;
                oldChrome._window = null;
            }

            if (e.NewValue is WindowChrome newChrome)
            {
                newChrome._window = window;
                window.SourceInitialized += newChrome.Window_SourceInitialized;
                newChrome.ApplyCornerKind();
            }
        }

        private static void OnCornerKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WindowChrome)d).ApplyCornerKind();
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            ApplyCornerKind();
        }

        private const int DwmWindowCornerPreference = 33;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

        private void ApplyCornerKind()
        {
            var handle = _window == null ? IntPtr.Zero : new WindowInteropHelper(_window).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }

            // DWMWCP_DEFAULT = 0, DWMWCP_DONOTROUND = 1, DWMWCP_ROUND = 2.
            int preference = CornerKind == WindowChromeCornerKind.Square ? 1 : CornerKind == WindowChromeCornerKind.Round ? 2 : 0;
            try
            {
                DwmSetWindowAttribute(handle, DwmWindowCornerPreference, ref preference, sizeof(int));
            }
            catch (DllNotFoundException)
            {
                // No desktop window manager: the corners stay as they are.
            }
            catch (EntryPointNotFoundException)
            {
            }
        }
    }
}
