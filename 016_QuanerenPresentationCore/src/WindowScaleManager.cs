/*
 * Keeps registered windows consistent with the display's DPI scale and working area.
 * RegisterWindow adds a wrapper and waits for SourceInitialized, when a native handle first
 * exists. The first window to reach that point sets the shared DPI, and each window is then either
 * rescaled from 1:1 or clamped to the working area. While any window is registered, display
 * changes re-read the working area and rescale loaded windows from the old DPI to the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Microsoft.Win32;

namespace Quaneren.Presentation.Core
{
    public static class WindowScaleManager
    {
        /// <summary>
        /// Fraction of the work area a too-large window is shrunk to fill; WindowExtensions uses 1
        /// minus this as padding.
        /// </summary>
        public const double WorkingAreaFillSizeFraction = 0.9;

        /// <summary>
        /// Registered windows stay referenced here until UnregisterWindow removes them.
        /// </summary>
        private static readonly Dictionary<Window, WindowScaleWrapper> Windows;

        /// <summary>
        /// Reset when the last window unregisters, so the next registered window reads the DPI
        /// again.
        /// </summary>
        private static bool _hasSetCurrentDpiFromWindow;

        private static DpiScale _currentDpiScale = new DpiScale(1, 1);

        static WindowScaleManager()
        {
            Windows = new Dictionary<Window, WindowScaleWrapper>();
            Rect workingArea = SystemParameters.WorkArea;
            CurrentWorkingAreaWidth = workingArea.Width;
            CurrentWorkingAreaHeight = workingArea.Height;
        }

        public static DpiScale CurrentDpiScale
        {
            get => _currentDpiScale;
            // Raises CurrentDpiScaleChanged on every assignment, even when the value is unchanged.
            set
            {
                _currentDpiScale = value;
                CurrentDpiScaleChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        public static event EventHandler CurrentDpiScaleChanged;

        public static double CurrentWorkingAreaWidth { get; private set; }

        public static double CurrentWorkingAreaHeight { get; private set; }

        public static void RegisterWindow(Window window)
        {
            // Subscribes to display changes only when the first window arrives, which keeps one
            // subscription at a time.
            if (!Windows.Any())
            {
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            }

            // Dictionary.Add throws if the same window is registered twice.
            Windows.Add(window, new WindowScaleWrapper(window));
            window.SourceInitialized += Window_SourceInitialized;
        }

        public static void ScaleWindowOnLoad(Window window, bool forceScaleLocation)
        {
            if (!Windows.TryGetValue(window, out WindowScaleWrapper wrapper))
            {
                // This window hasn't been registered.
                return;
            }

            // These flags must be set before SetWindowSize so that it sees them.
            wrapper.ScaleOnLoad = true;
            wrapper.ForceScaleLocationsOnLoad = forceScaleLocation;
            wrapper.SetWindowSize();
        }

        public static void UnregisterWindow(Window window)
        {
            if (!Windows.TryGetValue(window, out WindowScaleWrapper _))
            {
                // This window is not registered.
                return;
            }

            Windows.Remove(window);

            if (!Windows.Any())
            {
                // No more windows; stop listening.
                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
                _hasSetCurrentDpiFromWindow = false;
            }
        }

        private static void Window_SourceInitialized(object sender, EventArgs e)
        {
            Window window = (Window)sender;
            // Unhooked first, so the handler runs at most once per registration.
            window.SourceInitialized -= Window_SourceInitialized;

            if (!Windows.TryGetValue(window, out WindowScaleWrapper wrapper))
            {
                // This window wasn't registered - bail early.
                return;
            }

            // Only the first initialized window defines the shared DPI; later windows assume they
            // share it.
            if (!_hasSetCurrentDpiFromWindow)
            {
                CurrentDpiScale = VisualTreeHelper.GetDpi(window);
                _hasSetCurrentDpiFromWindow = true;
            }

            // At a scale other than 1, the window is treated as laid out at 1:1 and rescaled to
            // the current DPI, keeping its width and height.
            if (Math.Abs(CurrentDpiScale.DpiScaleX - 1) > double.Epsilon ||
                Math.Abs(CurrentDpiScale.DpiScaleY - 1) > double.Epsilon)
            {
                // We need to scale this window. Abuse rescaling methods.
                wrapper.RescaleWindow(new DpiScale(1, 1), CurrentDpiScale, saveWidthAndHeight: true);
            }
            else
            {
                // At scale 1 no resizing is done beyond keeping the window inside the working
                // area.
                wrapper.ClampWindowToWorkingArea();
            }
        }

        private static void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            if (!Windows.Any())
            {
                return;
            }

            // If all the registered windows are on the same display device, then they should all share the same DPI;
            // just grab the first window's DpiScale and use that to scale everything.
            DpiScale newDpi = VisualTreeHelper.GetDpi(Windows.First().Key);

            // Re-read the working area, since resolution or taskbar changes can alter it.
            Rect workingArea = SystemParameters.WorkArea;
            CurrentWorkingAreaWidth = workingArea.Width;
            CurrentWorkingAreaHeight = workingArea.Height;

            // Scale all valid windows.
            foreach (KeyValuePair<Window, WindowScaleWrapper> keyValuePair in Windows)
            {
                Window window = keyValuePair.Key;

                // Windows that have not loaded yet are skipped; they are scaled at
                // SourceInitialized instead.
                if (window.IsLoaded)
                {
                    keyValuePair.Value.RescaleWindow(CurrentDpiScale, newDpi, false);
                }
            }

            // Updated only after every window has been rescaled from the old value to the new one.
            CurrentDpiScale = newDpi;
        }
    }
}
