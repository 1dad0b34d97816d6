using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI.MaterialLibrary;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Common.UI.LauncherFramework
{
    /// <summary>
    /// View model of a launcher's splash window: starts the application beside the launcher with
    /// the launcher's own arguments and tells the splash when the application shows its main
    /// window (or has ended; a server started with /server once it is idle), so the splash can fade out.
    /// </summary>
    public abstract class LauncherContext : ObservableObject
    {
        private const int PollMilliseconds = 100;

        private bool _isApplicationStarted;

        protected LauncherContext(SplashTheme splashTheme)
        {
            SplashTheme = splashTheme;
            StartApplication();
        }

        public SplashTheme SplashTheme { get; }

        public abstract object SplashView { get; }

        /// <summary>
        /// The executable to start, beside the launcher.
        /// </summary>
        protected abstract string ExeName { get; }

        protected abstract string ApplicationName { get; }

        public bool IsApplicationStarted
        {
            get => _isApplicationStarted;
            private set => Set(() => IsApplicationStarted, ref _isApplicationStarted, value);
        }

        private static string QuoteArgument(string argument)
        {
            return argument.Contains(' ') && !argument.StartsWith("\"") ? "\"" + argument + "\"" : argument;
        }

        private void StartApplication()
        {
            Process process;
            // A server started with /server shows no window; it counts as started once it is idle.
            var showsNoWindow = Environment.GetCommandLineArgs().HasArgument(MaterialLibraryCommandLineHelper.LaunchServer);
            try
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ExeName);
                var arguments = string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(QuoteArgument));
                process = Process.Start(path, arguments);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                IsApplicationStarted = true;
                return;
            }

            var dispatcher = Application.Current?.Dispatcher;
            Task.Run(() =>
            {
                try
                {
                    while (process != null && !process.HasExited && process.MainWindowHandle == IntPtr.Zero)
                    {
                        if (showsNoWindow && process.WaitForInputIdle(PollMilliseconds))
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(PollMilliseconds);
                        process.Refresh();
                    }
                }
                catch (Exception)
                {
                    // The process can no longer be read; the splash goes anyway.
                }

                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(() => IsApplicationStarted = true));
                }
                else
                {
                    IsApplicationStarted = true;
                }
            });
        }
    }
}
