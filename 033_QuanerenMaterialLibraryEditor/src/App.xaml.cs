namespace Quaneren.MaterialLibrary.Editor {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Markup;
    using ActiproSoftware.Windows;
    using ActiproSoftware.Windows.Themes;
    using Quaneren.Common.UI;
    using Quaneren.Common.UI.Actipro;
    using Quaneren.Core;
    using Quaneren.Core.Logging;
    using Quaneren.MaterialLibrary.Editor.Composition;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Help;
    using Quaneren.Presentation.Core.MarkupExtensions;
    using Quaneren.Presentation.Core.Themes;
    using GalaSoft.MvvmLight.Threading;
    using Unity;


    public partial class App : Application, IApp, IUniformThemeApp {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern void OutputDebugString(string message);

        public App() {
            OutputDebugString("BOOT: Starting App Constructor\n");

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            OutputDebugString("BOOT: Initialize Logger\n");
            Logger.DefaultFileName = ApplicationContainer.ExceptionsFile;

            OutputDebugString("BOOT: Initialize Component\n");
            this.InitializeComponent();

            OutputDebugString("BOOT: Initialize Default UI Settings Values\n");
            UiSettingsDataProvider.DefaultWindowSize = new Size(1430, 860);

            OutputDebugString("BOOT: Process command line arguments\n");
            var commandLineArguments = Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (commandLineArguments.Length > 0) {
                CommandLineProcessor.Process(commandLineArguments);
            }

            OutputDebugString("BOOT: Initialize Locale\n");
            AppUtilities.InitializeLocale(AppSettings.Default);

            OutputDebugString("BOOT: Actipro Custom Strings & Backstage Setup\n");
            ActiproCustomStrings.Initialize();
            ActiproBackstage.AdjustTabWidth(null);

            OutputDebugString("BOOT: DispatcherHelper.Initialize\n");
            DispatcherHelper.Initialize();

            OutputDebugString("BOOT: Setting up UniformThemeManager and BindImageExtension\n");
            UniformThemeManager.SetCurrentApp(this);
            BindImageExtension.HintPaths.Add("pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/");

            OutputDebugString("BOOT: Initialize ResourceManagerHelper\n");
            ResourceManagerHelper.Initialize("Quaneren", "MaterialLibrary");

            OutputDebugString("BOOT: Initialize ToolTipHelper\n");
            ToolTipHelper.Initialize();
            ToolTipHelper.Default.InitialShowDelay = AppSettings.Default.ToolTipInitialShowDelay;

            OutputDebugString("BOOT: Exiting App Constructor\n");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            var ex = Logger.GetInnerMostException((Exception)e.ExceptionObject);

            try {
                var ncc = ApplicationContainer.Default.Resolve<NamedPipeClientContext>(ApplicationContainer.MaterialLibraryClientContext);
                ncc?.DisconnectFromServer();
            }
            catch (Exception) {
            }

            Logger.LogException(ApplicationContainer.ExceptionsFile, ex, null, Current?.MainWindow?.DataContext);

            Process.GetCurrentProcess().Kill();
        }

        private static void ShowVerboseBootMessage(string message) {
            if (CommandLineProcessor.IsVerboseStartup) { 
                MessageBox.Show(message, global::Quaneren.MaterialLibrary.Editor.Properties.Resources.MaterialLibrary, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }        

        protected override void OnStartup(StartupEventArgs e) {

            ShowVerboseBootMessage("Configuring Actipro theme definitions");
            UniformThemeManager.ConfigureActiproThemes();

            ShowVerboseBootMessage("Invoking base start up");
            base.OnStartup(e);

            try {            
                ShowVerboseBootMessage("Applying persisted theme");
                UniformThemeManager.ApplyPersistedTheme();
                UniformThemeManager.RegisterForSystemThemeChangedEvent(true);

                ShowVerboseBootMessage("Checking for UI culture override");
                var uiCultureOverride = UiSettingsBase.CheckForUiCultureOverride(ApplicationContainer.ApplicationDataPath, UiSettingsBase.UiCultureDefault, true);
                if (!string.IsNullOrWhiteSpace(uiCultureOverride) && !uiCultureOverride.Equals(UiSettingsBase.UiCultureDefault, StringComparison.Ordinal)) {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(uiCultureOverride);
                }

            }
            catch (Exception ex) {
                Logger.LogException(ex, ApplicationContainer.ExceptionsFile);
                Current.Shutdown();
                return;
            }

            ShowVerboseBootMessage("Initializing main window");
            this.MainWindow = new LibraryWindow {
                DataContext = new LibraryWindowContext(),
            };

            ShowVerboseBootMessage("Setting up main window");
            AppUtilities.SetupWindow(this.MainWindow, AppSettings.Default, null, true);

            this.MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e) {
            UniformThemeManager.RegisterForSystemThemeChangedEvent(false);
            base.OnExit(e);
        }        

        public IThemeSettings Settings => AppSettings.Default;

        public string ThemeAssemblyName => "Quaneren.Presentation.Core";
    }

    public partial class App {
        Window IApp.MainWindow => MainWindow;

        ResourceDictionary IUniformThemeApp.Resources => this.Resources;
    }
}
