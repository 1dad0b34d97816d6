/*
 * Restores the window's saved place, size and maximized state from HideShot's settings, saves them
 * again on closing, and closes the window with the result its context raises. SetupWindow has to
 * run before the window is shown, because WindowStartupLocation only takes effect at first show.
 */
using System;
using System.Windows;
using Quaneren.Presentation.Core.Controls;
using Plugin.HideShot.Settings;

namespace Plugin.HideShot.Perimeter
{
    /// <summary>
    /// The hide perimeter window: closes with the result its context asks for, keeps its place
    /// and size in HideShot's settings, and releases the editor when closed.
    /// </summary>
    public partial class HidePerimeterWindow : UniformWindow
    {
        public HidePerimeterWindow()
        {
            InitializeComponent();
        }

        internal void SetupWindow(HidePerimeterWindowContext context)
        {
            DataContext = context;
            // Setting DialogResult on a window opened with ShowDialog closes it, so Done and
            // Cancel close the window through this handler.
            context.CloseRequested += (s, result) => DialogResult = result;

            if (context.Settings is HideShotSettings settings)
            {
                // An infinite coordinate means no place has been saved yet, and the default
                // startup location is kept.
                if (!double.IsInfinity(settings.MainWindowLocation.X) && !double.IsInfinity(settings.MainWindowLocation.Y))
                {
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    Left = settings.MainWindowLocation.X;
                    Top = settings.MainWindowLocation.Y;
                }
                if (settings.MainWindowSize.Width > 0 && settings.MainWindowSize.Height > 0)
                {
                    Width = settings.MainWindowSize.Width;
                    Height = settings.MainWindowSize.Height;
                }
                if (settings.MainWindowMaximized)
                    WindowState = WindowState.Maximized;

                Closing += (s, e) =>
                {
                    settings.MainWindowMaximized = WindowState == WindowState.Maximized;
                    // RestoreBounds holds the normal-state bounds even while maximized, so a
                    // maximized window still saves the place and size it returns to.
                    settings.MainWindowLocation = new Point(RestoreBounds.Left, RestoreBounds.Top);
                    settings.MainWindowSize = RestoreBounds.Size;
                };
            }

            // Closed comes after Closing, so the settings are saved before the context detaches
            // its handlers.
            Closed += (s, e) => context.Cleanup();
        }
    }
}
