using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Themes;
using System.IO;
using Quaneren.Common.UI.LauncherFramework;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core;

namespace Quaneren.MaterialLibrary.Launcher
{
    public class App : Application, IUniformThemeApp
    {
        private const int MaterialLibraryStartupTimeout = 30 * 1000;
        public IThemeSettings Settings { get; } = new UniformThemeManager.DummyThemeSettings();

        public App()
        {
            UniformThemeManager.SetCurrentApp(this);
            BindImageExtension.HintPaths.Add("pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/");
            ResourceManagerHelper.Initialize("Quaneren", "MaterialLibrary");
        }

        private static SplashTheme GetTheme(string[] args, bool isLaunchingServer)
        {
            var themeArgumentIndex = args.IndexOf("-t");
            if (themeArgumentIndex == -1 || themeArgumentIndex == args.Length - 1 || themeArgumentIndex + 1 >= args.Length)
            {
                return LauncherUtilities.GetSplashTheme(GetUserSettingsPath(isLaunchingServer));
            }
            var themeName = args[themeArgumentIndex + 1];
            var theme = UniformThemeManager.Themes.FirstOrDefault(t => t.Name.Equals(themeName, StringComparison.OrdinalIgnoreCase));
            if (theme != null)
            {
                UniformThemeManager.ChangeApplicationTheme(theme);
                return UniformThemeManager.IsCurrentlyAppliedThemeLight ? SplashTheme.Light : SplashTheme.Dark;
            }
            return LauncherUtilities.GetSplashTheme(GetUserSettingsPath(isLaunchingServer));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LauncherUtilities.HasOtherLaunchers(nameof(MaterialLibrary) + "." + nameof(Launcher), "MaterialLibrary.Editor",
                MaterialLibraryStartupTimeout);
            var isLaunchingServer = e.Args.HasArgument("/server");

            // A server launch goes on beside a running editor, so only an editor launch focuses it and quits.
            if (!isLaunchingServer && LauncherUtilities.TryFocusCurrentInstance(this, "MaterialLibrary.Editor"))
            {
                return;
            }

            var theme = GetTheme(e.Args, isLaunchingServer);

            UniformThemeManager.RegisterForSystemThemeChangedEvent(true);
            var mainWindow = new MainWindow
            {
                DataContext = new MainWindowContext(theme)
            };
            mainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            UniformThemeManager.RegisterForSystemThemeChangedEvent(false);
            base.OnExit(e);
        }

        private static string GetUserSettingsPath(bool isLaunchingServer)
        {
            string quanerenDataPath;
            try
            {
                quanerenDataPath = Constants.CreateQuanerenDataDirectory(isLaunchingServer ? "MaterialLibrary.Server" : "MaterialLibrary.Editor");
            }
            catch (Exception)
            {
                quanerenDataPath = Directory.Exists(Constants.QuanerenCommonApplicationDataPath)
                    ? Constants.QuanerenCommonApplicationDataPath
                    : Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            }
            
            return Path.Combine(quanerenDataPath, "user.settings");
        }

        public string ThemeAssemblyName => nameof(Quaneren) + "." + nameof(Presentation) + "." + nameof(Core);

        ResourceDictionary IUniformThemeApp.Resources => Resources;

        [STAThread]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }
    }
}
