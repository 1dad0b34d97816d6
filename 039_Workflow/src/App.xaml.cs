using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Updates;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Help;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Themes;
using GalaSoft.MvvmLight.Threading;
using Unity;
using Workflow.Composition;
using Workflow.Data.FileSource;
using Workflow.ProductCreate.Caching;

namespace Workflow
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : IApp
    {
        public App()
        {
            // Hooked before anything else so failures during initialization are also logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Logger.DefaultFileName = ApplicationContainer.ExceptionsFile;

            // Registers the ApplicationContainer resource the container is looked up by.
            InitializeComponent();

            AppUtilities.InitializeLocale(AppSettings.Default);

            DispatcherHelper.Initialize();

            // Image markup extensions resolve against these hint paths, so they must be set before
            // any XAML using them loads.
            UniformThemeManager.SetCurrentApp(this);
            BindImageExtension.HintPaths.Add("pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/");

            ResourceManagerHelper.Initialize("Quaneren", "Workflow");

            // F1 opens the online help of the feature in use.
            WebHelpManager.Initialize(ApplicationContainer.HelpUrl, ApplicationContainer.ApplicationNameNoVersion);
        }

        public IThemeSettings Settings => AppSettings.Default;

        public string ThemeAssemblyName => "Quaneren.Common.UI";

        Window IApp.MainWindow => MainWindow;

        ResourceDictionary IUniformThemeApp.Resources => Resources;

        /// <summary>
        /// The exception is logged and the process ends, since it cannot go on safely.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = Logger.GetInnerMostException((Exception)e.ExceptionObject);
            Logger.LogException(ApplicationContainer.ExceptionsFile, exception, null, Current?.MainWindow?.DataContext);
            Process.GetCurrentProcess().Kill();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            UniformThemeManager.ConfigureActiproThemes();

            base.OnStartup(e);

            // A restart passes the old process's id; that process is closed now.
            Crashing.ProcessLauncher.Close();

            UniformThemeManager.ApplyPersistedTheme();

            // Log cleanup runs in the background so startup is not delayed.
            Task.Factory.StartNew(CleanupLogs);

            MainWindow = ApplicationContainer.MainWindow;
            var context = ApplicationContainer.Default.Resolve<MainWindowContext>();
            MainWindow.DataContext = context;
            context.InterfaceWithView("MainRibbon", ((MainWindow)MainWindow).MainRibbon);
            context.InterfaceWithView("MainView", ((MainWindow)MainWindow).MainView);

            AppUtilities.SetupWindow(MainWindow, AppSettings.Default);

            MainWindow.Show();
        }

        /// <summary>
        /// Settings, configuration and product cache are written when the application ends.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            AppSettings.Default.Save();
            ApplicationContainer.Default.Resolve<ConfigFileSource>().Save();
            ProductCache.Save();

            UpdateManager.ShutdownUpdateManager();

            base.OnExit(e);
        }

        /// <summary>
        /// Logs older than MaximumDaysToKeepLogs are deleted; a file that cannot be deleted is kept.
        /// </summary>
        private static void CleanupLogs()
        {
            foreach (var file in Directory.GetFiles(ApplicationContainer.LogsPath, "*.txt"))
            {
                try
                {
                    var fileInfo = new FileInfo(file);
                    if ((DateTime.Now - fileInfo.LastWriteTime).TotalDays < ApplicationContainer.MaximumDaysToKeepLogs)
                        continue;

                    fileInfo.Delete();
                }
                catch
                {
                }
            }
        }
    }
}
