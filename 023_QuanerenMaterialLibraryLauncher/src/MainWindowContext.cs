/*
 * Gives the launcher base class the splash view for the chosen theme, plus the executable and
 * display name to launch; the server executable is picked when the process command line carries
 * /server.
 */
using System;
using Quaneren.Common.UI.LauncherFramework;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.MaterialLibrary.Launcher
{
    public class MainWindowContext : LauncherContext
    {
        public MainWindowContext(SplashTheme splashTheme) : base(splashTheme)
        {
        }

        /// <summary>
        /// Only Light and Dark have views; any other SplashTheme value throws.
        /// </summary>
        public override object SplashView => SplashTheme switch
        {
            SplashTheme.Light => new LightSplashView(),
            SplashTheme.Dark => new DarkSplashView(),
            _ => throw new ArgumentOutOfRangeException()
        };

        public bool IsLaunchingServer =>
            Environment.GetCommandLineArgs().HasArgument("/server");

        protected override string ExeName => IsLaunchingServer ? Constants.MaterialLibraryServerExe : Constants.MaterialLibraryEditorExe;
        protected override string ApplicationName => Resources.MaterialLibrary;
    }
}
