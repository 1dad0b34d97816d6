using System;
using System.Windows;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Keeps one window of the <see cref="WindowScaleManager"/> sized for the current DPI and inside
    /// the working area. Window sizes are taken as pixel sizes, so a DPI change rescales them to
    /// keep the window the same size on the screen.
    /// </summary>
    public class WindowScaleWrapper
    {
        public WindowScaleWrapper(Window window)
        {
            Window = window ?? throw new ArgumentNullException(nameof(window));
        }

        public Window Window { get; }

        /// <summary>
        /// Whether the window is fitted into the working area when it loads.
        /// </summary>
        public bool ScaleOnLoad { get; set; }

        /// <summary>
        /// Whether the window is also centred in the working area when it loads.
        /// </summary>
        public bool ForceScaleLocationsOnLoad { get; set; }

        /// <summary>
        /// For example, 1000 at scale 1 becomes 800 at scale 1.25.
        /// </summary>
        public static double RescaleWidth(double width, DpiScale oldDpiScale, DpiScale newDpiScale)
        {
            return width * oldDpiScale.DpiScaleX / newDpiScale.DpiScaleX;
        }

        public static double RescaleHeight(double height, DpiScale oldDpiScale, DpiScale newDpiScale)
        {
            return height * oldDpiScale.DpiScaleY / newDpiScale.DpiScaleY;
        }

        /// <summary>
        /// Device-independent units to the screen's own pixels; for example, 1000 at scale 1.25
        /// becomes 1250.
        /// </summary>
        public static double ToNativeWidth(double width, DpiScale dpiScale)
        {
            return width * dpiScale.DpiScaleX;
        }

        public static double ToNativeHeight(double height, DpiScale dpiScale)
        {
            return height * dpiScale.DpiScaleY;
        }

        public static double ToNativeXLocation(double x, DpiScale dpiScale)
        {
            return x * dpiScale.DpiScaleX;
        }

        public static double ToNativeYLocation(double y, DpiScale dpiScale)
        {
            return y * dpiScale.DpiScaleY;
        }

        /// <summary>
        /// Fits the window now, or once it has loaded.
        /// </summary>
        public void SetWindowSize()
        {
            if (!Window.IsLoaded)
            {
                Window.Loaded += Window_Loaded;
                return;
            }

            FitToWorkingArea();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Window.Loaded -= Window_Loaded;
            FitToWorkingArea();
        }

        private void FitToWorkingArea()
        {
            if (!ScaleOnLoad)
            {
                return;
            }

            ClampWindowToWorkingArea();

            if (!ForceScaleLocationsOnLoad)
            {
                return;
            }

            var workArea = SystemParameters.WorkArea;
            Window.Left = workArea.Left + (workArea.Width - Window.ActualWidth) / 2;
            Window.Top = workArea.Top + (workArea.Height - Window.ActualHeight) / 2;
        }

        /// <summary>
        /// With saveWidthAndHeight, a window sized to its content gets its rescaled actual size as
        /// a fixed size; otherwise only set sizes are rescaled.
        /// </summary>
        public void RescaleWindow(DpiScale oldDpiScale, DpiScale newDpiScale, bool saveWidthAndHeight)
        {
            var width = double.IsNaN(Window.Width) && saveWidthAndHeight ? Window.ActualWidth : Window.Width;
            var height = double.IsNaN(Window.Height) && saveWidthAndHeight ? Window.ActualHeight : Window.Height;

            if (!double.IsNaN(width) && width > 0)
            {
                Window.Width = RescaleWidth(width, oldDpiScale, newDpiScale);
            }

            if (!double.IsNaN(height) && height > 0)
            {
                Window.Height = RescaleHeight(height, oldDpiScale, newDpiScale);
            }

            if (!double.IsNaN(Window.Left))
            {
                Window.Left = RescaleWidth(Window.Left, oldDpiScale, newDpiScale);
            }

            if (!double.IsNaN(Window.Top))
            {
                Window.Top = RescaleHeight(Window.Top, oldDpiScale, newDpiScale);
            }

            ClampWindowToWorkingArea();
        }

        /// <summary>
        /// Shrinks the window to at most <see cref="WindowScaleManager.WorkingAreaFillSizeFraction"/>
        /// of the working area and moves it back inside it.
        /// </summary>
        public void ClampWindowToWorkingArea()
        {
            var maximumWidth = WindowScaleManager.CurrentWorkingAreaWidth * WindowScaleManager.WorkingAreaFillSizeFraction;
            var maximumHeight = WindowScaleManager.CurrentWorkingAreaHeight * WindowScaleManager.WorkingAreaFillSizeFraction;

            var width = double.IsNaN(Window.Width) ? Window.ActualWidth : Window.Width;
            var height = double.IsNaN(Window.Height) ? Window.ActualHeight : Window.Height;

            if (width > maximumWidth)
            {
                Window.Width = Math.Max(maximumWidth, Window.MinWidth);
                width = Window.Width;
            }

            if (height > maximumHeight)
            {
                Window.Height = Math.Max(maximumHeight, Window.MinHeight);
                height = Window.Height;
            }

            var workArea = SystemParameters.WorkArea;

            if (!double.IsNaN(Window.Left) && Window.Left + width > workArea.Right)
            {
                Window.Left = Math.Max(workArea.Left, workArea.Right - width);
            }

            if (!double.IsNaN(Window.Top) && Window.Top + height > workArea.Bottom)
            {
                Window.Top = Math.Max(workArea.Top, workArea.Bottom - height);
            }
        }
    }
}
