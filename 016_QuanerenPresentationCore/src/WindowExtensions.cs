/*
 * Stores and restores a window's position, size and maximized state through ISettingsBase, then
 * hands the window to WindowScaleManager. SetupWindow treats an infinite saved location as meaning
 * no layout was ever saved: in that case it sizes the window to fit the work area and centres it,
 * and otherwise it places the window at the saved spot, moved back onto a screen if needed.
 * SetWindowState writes the current layout back in native units. Maximizing is deferred to the
 * Loaded event so it applies to the restored bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using ActiproSoftware.Windows.Themes;
using Quaneren.Core;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Snapshot of a window's bounds and state; the Window constructor captures rendered size, the
    /// other takes explicit values.
    /// </summary>
    public struct WindowLayout
    {
        public WindowLayout(Window window)
        {
            Left = window.Left;
            Top = window.Top;
            // ActualWidth and ActualHeight are zero until the window has been laid out.
            Width = window.ActualWidth;
            Height = window.ActualHeight;
            WindowState = window.WindowState;
        }

        public WindowLayout(double left, double top, double width, double height, WindowState windowState)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
            WindowState = windowState;
        }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }

        public WindowState WindowState { get; }
    }

    public static class WindowExtensions
    {
        /// <summary>
        /// Uses the WinForms screen containing the window's handle and copies its working area, in
        /// that API's units, into a WPF Rect.
        /// </summary>
        public static Rect GetWorkingArea(this Window window)
        {
            System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle).WorkingArea;
            return new Rect(workingArea.X, workingArea.Y, workingArea.Width, workingArea.Height);
        }

        public static void SetupWindow(this Window window, ISettingsBase settings, Point? defaultLocation = null, bool maximizeOnLoad = true, bool hasOwner = false, bool setSize = true, bool forceScaleLocationOnLoad = false)
        {
            // A null window is ignored, but settings must be non-null since they are read next.
            if (window == null)
            {
                return;
            }

            WindowChrome windowChrome = WindowChrome.GetChrome(window);
            if (windowChrome != null)
            {
                // Forces square corners whenever the window carries a theme chrome.
                windowChrome.CornerKind = WindowChromeCornerKind.Square;
            }

            // An X or Y of positive infinity marks settings that hold no saved location.
            if (IsPositiveInfinity(settings.MainWindowLocation))
            {
                SetupWindowFromFreshSettings(window, settings, defaultLocation, maximizeOnLoad, hasOwner, setSize);
            }
            else
            {
                SetupWindowFromDirtySettings(window, settings, defaultLocation, maximizeOnLoad, setSize);
            }

            // Runs last so scaling sees the size and position chosen above; it has no effect for
            // windows not registered with WindowScaleManager.
            WindowScaleManager.ScaleWindowOnLoad(window, forceScaleLocationOnLoad);
        }

        /// <summary>
        /// Saves Width and Height, not ActualWidth, converted to native units with the window's
        /// current DPI.
        /// </summary>
        public static void SetWindowState(this Window window, ISettingsBase settings)
        {
            DpiScale windowDpiScale = VisualTreeHelper.GetDpi(window);

            settings.MainWindowLocation = new Point(WindowScaleWrapper.ToNativeXLocation(window.Left, windowDpiScale),
                WindowScaleWrapper.ToNativeYLocation(window.Top, windowDpiScale));

            settings.MainWindowSize = new Size(WindowScaleWrapper.ToNativeWidth(window.Width, windowDpiScale),
                WindowScaleWrapper.ToNativeHeight(window.Height, windowDpiScale));

            settings.MainWindowMaximized = window.WindowState == WindowState.Maximized;
        }

        private static bool IsPositiveInfinity(Point point)
        {
            return point.X >= Double.PositiveInfinity || point.Y >= Double.PositiveInfinity;
        }

        /// <summary>
        /// Size comes from settings but position does not, because no location was saved.
        /// </summary>
        private static void SetupWindowFromFreshSettings(Window window, ISettingsBase settings, Point? defaultLocation,
            bool maximizeOnLoad, bool hasOwner, bool setSize)
        {
            if (setSize)
            {
                DpiScale windowDpiScale = VisualTreeHelper.GetDpi(window);
                double width = settings.MainWindowSize.Width;
                double height = settings.MainWindowSize.Height;
                Rect workingArea = SystemParameters.WorkArea;
                double workingAreaWidth = WindowScaleWrapper.ToNativeWidth(workingArea.Width, windowDpiScale);
                double workingAreaHeight = WindowScaleWrapper.ToNativeHeight(workingArea.Height, windowDpiScale);
                // Shrinks only when the saved size exceeds the converted work area. For example,
                // with a converted work area of 1920x1040, a converted primary screen of 1920x1080
                // and a fill fraction of 0.9, a saved 2000x1200 becomes 1920-192=1728 by
                // 1040-108=932.
                if (width > workingAreaWidth || height > workingAreaHeight)
                {
                    double paddingPercent = 1 - WindowScaleManager.WorkingAreaFillSizeFraction;
                    int widthPadding =
                        (int)(WindowScaleWrapper.ToNativeWidth(SystemParameters.PrimaryScreenWidth, windowDpiScale) * paddingPercent);
                    int heightPadding =
                        (int)(WindowScaleWrapper.ToNativeHeight(SystemParameters.PrimaryScreenHeight, windowDpiScale) * paddingPercent);
                    width = workingAreaWidth - widthPadding;
                    height = workingAreaHeight - heightPadding;
                }

                window.Width = width;
                window.Height = height;
            }

            if (defaultLocation != null)
            {
                window.Left = defaultLocation.Value.X;
                window.Top = defaultLocation.Value.Y;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            else
            {
                // Without a default location, the window is centred on its owner when it has one
                // and on the screen otherwise.
                window.WindowStartupLocation = hasOwner ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            }

            if (maximizeOnLoad)
            {
                if (settings.MainWindowMaximized)
                {
                    window.Loaded += MainWindow_MaximizeOnLoaded;
                }
            }
        }

        private static void SetupWindowFromDirtySettings(Window window, ISettingsBase settings, Point? defaultLocation,
            bool maximizeOnLoad, bool setSize)
        {
            Size windowSize = settings.MainWindowSize;
            Point windowLocation = settings.MainWindowLocation;
            int locationX = (int)windowLocation.X;
            int locationY = (int)windowLocation.Y;

            // Asks WinForms for the working area of the screen nearest the saved point.
            System.Drawing.Rectangle screenArea =
                System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point(locationX, locationY));
            // Y is checked first. If the default location is used here, the X check below then
            // tests the default X.
            if (locationY < screenArea.Top || locationY >= screenArea.Bottom)
            {
                if (defaultLocation != null)
                {
                    locationX = (int)defaultLocation.Value.X;
                    locationY = (int)defaultLocation.Value.Y;
                }
                else
                {
                    locationY = screenArea.Top;
                }
            }

            // For example, a saved X of -5000 on a screen whose area starts at 0 becomes 0, unless
            // a default location is given, in which case both coordinates are replaced.
            if (locationX < screenArea.Left || locationX >= screenArea.Right)
            {
                if (defaultLocation != null)
                {
                    locationX = (int)defaultLocation.Value.X;
                    locationY = (int)defaultLocation.Value.Y;
                }
                else
                {
                    locationX = screenArea.Left;
                }
            }

            window.Left = locationX;
            window.Top = locationY;
            if (setSize)
            {
                // Never restores a size smaller than the window's minimums.
                window.Width = Math.Max(windowSize.Width, window.MinWidth);
                window.Height = Math.Max(windowSize.Height, window.MinHeight);
            }

            // Manual placement is required, or WPF would ignore Left and Top.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            if (maximizeOnLoad)
            {
                if (settings.MainWindowMaximized)
                {
                    window.Loaded += MainWindow_MaximizeOnLoaded;
                }
            }
        }

        /// <summary>
        /// Detaches itself after the first run so later Loaded events do not re-maximize the
        /// window.
        /// </summary>
        private static void MainWindow_MaximizeOnLoaded(object sender, RoutedEventArgs e)
        {
            Window window = (Window)sender;
            window.WindowState = WindowState.Maximized;
            window.Loaded -= MainWindow_MaximizeOnLoaded;
        }
    }
}
