/*
 * Starts the material library server as a tray application. The constructor sets up crash logging,
 * command-line options, the UI culture and shared presentation helpers. OnStartup applies the
 * theme, builds the main window context, the main window and the tray icon, and wires the
 * context's show, hide and exit requests to the window. The main window stays hidden and out of
 * the taskbar until the context asks to show it. OnExit disposes the tray icon and detaches from
 * the context before releasing it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Threading;
using H.NotifyIcon;
using Quaneren.Common.UI;
using Quaneren.Core.Logging;
using Quaneren.MaterialLibrary.Server.Composition;
using Quaneren.MaterialLibrary.Server.Views;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// The server runs hidden behind a tray icon; its main window is the administration view and is
    /// only hidden when closed, until the context asks to exit.
    /// </summary>
    public partial class App : Application, IApp, IUniformThemeApp
    {
        private MainWindowContext _context;
        private TaskbarIcon _taskbarIcon;

        public App()
        {
            // The handler is subscribed before InitializeComponent, so exceptions thrown later in
            // startup are logged as well.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Logger.DefaultFileName = ApplicationContainer.ExceptionsFile;

            InitializeComponent();

            // A crash restarts the server once; the restarted one gets -crashrestart, which turns
            // this off.
            CommandLineProcessor.IsCrashRestartAllowed = true;
            // Skip(1) drops the executable path that GetCommandLineArgs puts first. This runs
            // after IsCrashRestartAllowed is set, so -crashrestart can clear it.
            CommandLineProcessor.Process(Environment.GetCommandLineArgs().Skip(1).ToArray());
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(AppSettings.Default.UiCulture);

            DispatcherHelper.Initialize();
            UniformThemeManager.SetCurrentApp(this);
            BindImageExtension.HintPaths.Add("pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/");
            ResourceManagerHelper.Initialize("Quaneren", "MaterialLibrary");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logs the innermost exception with the main window's data context when there is one.
            // Kill then ends the process at once, so OnExit does not run.
            var exception = Logger.GetInnerMostException((Exception) e.ExceptionObject);
            Logger.LogException(ApplicationContainer.ExceptionsFile, exception, null, Current?.MainWindow?.DataContext);

            if (CommandLineProcessor.IsCrashRestartAllowed)
            {
                Process.Start(Process.GetCurrentProcess().MainModule.FileName, "-crashrestart");
            }

            Process.GetCurrentProcess().Kill();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            UniformThemeManager.ApplyPersistedTheme();
            UniformThemeManager.RegisterForSystemThemeChangedEvent(true);

            // The context reads Application.Current.Dispatcher, so it is made only now.
            _context = new MainWindowContext();
            _context.RequestShowingMainWindow += Context_RequestShowingMainWindow;
            _context.RequestHidingMainWindow += Context_RequestHidingMainWindow;
            _context.RequestExit += Context_RequestExit;

            // No Show call is made and ShowInTaskbar is false, so the window stays hidden at
            // startup.
            MainWindow = new MainWindow { DataContext = _context, ShowInTaskbar = false };

            _taskbarIcon = new TaskbarIcon
            {
                DataContext = _context,
                IconSource = new BitmapImage(new Uri("pack://application:,,,/MaterialLibrary.Server;component/Resources/MaterialLibraryServer.ico")),
                ToolTipText = Server.Properties.Resources.MaterialLibraryServer,
                TrayToolTip = new TrayToolTipView(),
                TrayPopup = new TrayPopupView(),
                DoubleClickCommand = _context.ShowWindowCommand
            };
            // The icon is not in any visual tree, so ForceCreate is needed to put it in the tray
            // now.
            _taskbarIcon.ForceCreate();

            // A window requested on the command line is opened through the same command as a
            // double-click on the tray icon.
            if (CommandLineProcessor.IsShowingWindow)
            {
                _context.ShowWindowCommand.Execute(null);
            }
        }

        private void Context_RequestShowingMainWindow(object sender, EventArgs e)
        {
            MainWindow.ShowInTaskbar = true;
            MainWindow.Show();
            // Show alone does not restore a minimized window, so its state is set back to Normal
            // before Activate brings it to the front.
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }

            MainWindow.Activate();
        }

        private void Context_RequestHidingMainWindow(object sender, EventArgs e)
        {
            // Hide keeps the window object and its state for the next show request. Closing the
            // window here would end it.
            MainWindow.ShowInTaskbar = false;
            MainWindow.Hide();
        }

        private void Context_RequestExit(object sender, EventArgs e)
        {
            // The window is closed first, then Shutdown ends the application, which raises OnExit.
            MainWindow.Close();
            Shutdown();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The null checks cover an exit that happens before OnStartup has built the icon or
            // the context.
            _taskbarIcon?.Dispose();

            if (_context != null)
            {
                _context.RequestShowingMainWindow -= Context_RequestShowingMainWindow;
                _context.RequestHidingMainWindow -= Context_RequestHidingMainWindow;
                _context.RequestExit -= Context_RequestExit;
                _context.Cleanup();
            }

            // Undoes the registration made in OnStartup.
            UniformThemeManager.RegisterForSystemThemeChangedEvent(false);
            base.OnExit(e);
        }

        public IThemeSettings Settings => AppSettings.Default;

        public string ThemeAssemblyName => "Quaneren.Presentation.Core";

        /// <summary>
        /// The explicit implementations hand the Application's own MainWindow and Resources to the
        /// two interfaces.
        /// </summary>
        Window IApp.MainWindow => MainWindow;

        ResourceDictionary IUniformThemeApp.Resources => Resources;
    }
}
