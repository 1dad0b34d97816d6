/*
 * Starts PatternSmith from a splash launcher. OnStartup first asks LauncherUtilities whether the
 * arguments and the running PatternSmith processes name a current instance. If they do, it looks
 * for a running copy in the launcher's own directory and hands the request to it over the named
 * pipe. If that hand-off fails, it brings the copy forward and exits. Otherwise it checks for
 * other launchers, tries to open into a running instance by process name, and waits for shutdown.
 * Then it reads the splash theme from the user settings file and shows MainWindow, with system
 * theme events registered until OnExit.
 */
using System.Diagnostics;
using System.Linq;
using Quaneren.Common.UI.LauncherFramework;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Themes;
using static Quaneren.Presentation.Core.UniformThemeManager;
using System;
using System.IO;
using System.Windows;
using Quaneren.Common.UI.Tools;
using Constants = Quaneren.Core.Constants;

namespace Quaneren.PatternSmith.Launcher
{
public class App : Application, IUniformThemeApp
{
    public static string LauncherProcessName = "PatternSmith.Launcher";
    public static string PatternSmithProcessName = "PatternSmith";
    public static string PatternSmithOpenFilesPipeName = "PatternSmithOpenFilesStream";
    /// <summary>
    /// This is the startup timeout passed to HasOtherLaunchers. It uses the same unit as the pipe
    /// timeout below, whose comment reads 60000 as 60 seconds, so 30000 is 30 seconds.
    /// </summary>
    const int PatternSmithStartupTimeout = 30000;
    public const int PatternSmithPipeConnectionTimeout = 60000; // 60 seconds

    public IThemeSettings Settings { get; } = new DummyThemeSettings();

    ResourceDictionary IUniformThemeApp.Resources => Resources;

    public App()
    {
        // This is set in the constructor, so the theme manager already holds this app before
        // OnStartup creates any window.
        UniformThemeManager.SetCurrentApp(this);
        BindImageExtension.HintPaths.Add("pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/");

        ResourceManagerHelper.Initialize(new[] { "Quaneren", "PatternSmith", "Plugin" });
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        try
        {
            var processes = Process.GetProcessesByName(PatternSmithProcessName);

            // A restart (/pid) goes to no running copy: it asks for a new one in place of the one
            // that named itself.
            if (LauncherUtilities.GetCurrentInstance(e.Args, processes) != null)
            {
                var dirName = Path.GetDirectoryName(ProcessHelper.GetProcessPath(Process.GetCurrentProcess()));

                foreach (var process in processes)
                {
                    var processDirName = Path.GetDirectoryName(ProcessHelper.GetProcessPath(process));
                    // The ordinal comparison needs an exact, case-sensitive path match, so a copy
                    // run from another folder is skipped.
                    if (string.CompareOrdinal(dirName, processDirName) == 0)
                    {
                        // The call passes an empty process name but an explicit process id, so
                        // only this copy is targeted. On true, OnStartup returns without Shutdown
                        // or a splash window.
                        if (LauncherUtilities.OpenIntoCurrentInstance(this, string.Empty, PatternSmithOpenFilesPipeName, PatternSmithPipeConnectionTimeout, process.Id))
                        {
                            return;
                        }
                        ProcessHelper.BringToFront(process.Id);
                        // Environment.ExitCode is used unchanged, so the launcher exits without
                        // showing its window.
                        Shutdown(Environment.ExitCode);
                        return;
                    }
                }
            }
        }
        catch (Exception)
        {
        }

        // The return value is ignored, so startup continues whatever it reports.
        LauncherUtilities.HasOtherLaunchers(LauncherProcessName, PatternSmithProcessName, PatternSmithStartupTimeout);

        if (LauncherUtilities.OpenIntoCurrentInstance(this, PatternSmithProcessName, PatternSmithOpenFilesPipeName, PatternSmithPipeConnectionTimeout))
        {
            return;
        }

        LauncherUtilities.WaitForShutdown(PatternSmithProcessName);

        // The theme must be known before MainWindowContext is built, because its SplashView
        // chooses the view from it.
        var splashTheme = LauncherUtilities.GetSplashTheme(UserSettingsPath);
        UniformThemeManager.RegisterForSystemThemeChangedEvent(true);

        var mainWindow = new MainWindow()
        {
            DataContext = new MainWindowContext(splashTheme)
        };
        mainWindow.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // This undoes the registration made in OnStartup.
        UniformThemeManager.RegisterForSystemThemeChangedEvent(false);
        base.OnExit(e);
    }

    public static string UserSettingsPath => Path.Combine(Constants.QuanerenPatternSmithDataPath, "user.settings");

    public string ThemeAssemblyName => "Quaneren.Presentation.Core";

    [STAThread]
    public static void Main()
    {
        new App().Run();
    }

}
}
