/*
 * WPF application class that prepares locale, the UI dispatcher helper, image theme lookup and the
 * exception log in its constructor. OnStartup then copies command-line switches into the persisted
 * settings, applies the saved theme, runs the access-rights, rendering-hardware and data-folder
 * checks, starts log cleanup in the background, and shows the main window resolved from the
 * container. On the first activation it starts the vision system, shows the unlock dialog and may
 * then show update notifications. Any unhandled exception is logged, the user is offered a
 * relaunch, and the process is killed. A theme change adds the chosen theme dictionary, removes
 * the other theme dictionaries, and stores the chosen index in settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Windows.Themes;
using Quaneren.Common.UI;
using Quaneren.Common.UI.CadShotVision;
using Quaneren.Common.UI.Security;
using Quaneren.Common.UI.Updates;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Debugging;
using Quaneren.CadShotVision.Help;
using Quaneren.CadShotVision.IO;
using Quaneren.CadShotVision.Security;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.ThemeEditor;
using Quaneren.Presentation.Core.Themes;
using GalaSoft.MvvmLight.Threading;
using Unity;
using static Quaneren.CadShotVision.IO.CallabexDiscoveryUtilities;

namespace Quaneren.CadShotVision
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : IApp, IApplicationThemeChanger
    {
        #region Fields and Properties

        /// <summary>
        /// Order matters here: SelectedThemeIndex in settings and the -t switch are indexes into
        /// this collection, and index 0 (Metro Light) is the fallback when the stored index is out
        /// of range.
        /// </summary>
        public static ReadOnlyCollection<UniformTheme> Themes = new ReadOnlyCollection<UniformTheme>(new[]
        {
            new UniformTheme("Metro Light", ThemeName.MetroLight.ToString(), true, "L",
                             "pack://application:,,,/CadShotVision;component/Themes/Light/Theme.xaml"),
            new UniformTheme("Metro Dark", ThemeName.MetroDark.ToString(), false, "D",
                             "pack://application:,,,/CadShotVision;component/Themes/Dark/Theme.xaml"),
        });

        /// <summary>
        /// Set in OnStartup and cleared on the first OnActivated, so the vision-system start and
        /// unlock dialog run once rather than on every activation.
        /// </summary>
        private bool _starting;

        /// <summary>
        /// Becomes true only when the -p switch is parsed.
        /// </summary>
        public static bool LaunchedFromPatternSmith { get; private set; } = false;

        /// <summary>
        /// Backing cache for PatternSmithPath, filled either directly by the -p switch or lazily by
        /// searching for the executable.
        /// </summary>
        private static string _patternSmithPath;

        #endregion

        #region Constructors

        public App()
        {
            // Registered before anything else in construction, so an exception thrown later in the
            // constructor still reaches the crash handler.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            
            InitializeComponent();

            AppUtilities.InitializeLocale(CadShotVision.Settings.Settings.Default);

            // MvvmLight's DispatcherHelper captures the dispatcher of the calling thread, so this
            // call must run on the UI thread, as the constructor does.
            DispatcherHelper.Initialize();

            // Markup Extensions Require Initializing
            ImageThemeManager.Default.Themes = Themes;
            // Registers icon folders in the shared presentation assembly and in this assembly, so
            // BindImageExtension can resolve icon names used in XAML.
            BindImageExtension.HintPaths
                              .Add("pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/");
            BindImageExtension.HintPaths
                              .Add("pack://application:,,,/CadShotVision;component/Resources/Icons/");

            ResourceManagerHelper.Initialize(new[] {"Quaneren"});

            // The default log file is the same exceptions file that OnMainWindowUnhandledException
            // writes to and names in its message.
            Logger.DefaultFileName = ApplicationContainer.ExceptionsFile;
        }
        
        #endregion

        #region Exception Handling

        /// <summary>
        /// Runs only on a normal exit; the crash handler kills the process, so these shutdown calls
        /// are skipped in that path.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            CallabexDiscoveryUtilities.ShutdownVisionSystem();

            UpdateManager.ShutdownUpdateManager();
        }

        #endregion

        /// <summary>
        /// If -p supplied a path, the file search is skipped; otherwise FindPatternSmithExe runs on
        /// first access and its result is cached, and a null result leaves the search to run again
        /// on the next access.
        /// </summary>
        public static string PatternSmithPath => _patternSmithPath ??
            (_patternSmithPath = FileUtilities.FindPatternSmithExe());

        public IThemeSettings Settings => CadShotVision.Settings.Settings.Default;

        public string ThemeAssemblyName => "CadShotVision";

        

        /// <summary>
        /// Reduces the exception to its innermost cause, and logs it and prompts the user only when
        /// a main window exists. The process is then killed in every case, so neither OnExit nor
        /// any later handler runs.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = Logger.GetInnerMostException((Exception)e.ExceptionObject);
            var window = ApplicationContainer.MainWindow;
            if (window != null)
            {
                if (exception is System.Runtime.InteropServices.COMException)
                    Console.WriteLine("System.Runtime.InteropServices.COMException " + exception.Message);

                OnMainWindowUnhandledException(exception, (MainWindowContext)window.DataContext);
            }                                   
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Logs the exception against the main-window context without extra writer output, then
        /// offers a relaunch through ProcessLauncher.Open on Yes. Diagnostics creation depends on
        /// the created flag returned by the message box.
        /// </summary>
        private static void OnMainWindowUnhandledException(Exception exception, MainWindowContext context)
        {
            var file = ApplicationContainer.ExceptionsFile;
            Logger.LogException<MainWindowContext>(file, exception, (writer, ctx) => { }, context);
            
            var result = UniformCrashingMessageBox.Show(ApplicationContainer.LogsPath,
                         "A fatal error has occurred and has been logged to:\n" + file + ".\n\n" + 
                         "Would you like to relaunch the application?",
                         "Application Error", MessageBoxButton.YesNo, MessageBoxImage.Hand, out var created);
            if (result == MessageBoxResult.Yes)
            {
                ProcessLauncher.Open();
            }
            
            if (created)
            {
                CreateDiagnosticsFile();
            }
       }
        
        /// <summary>
        /// Minimizes the main window and removes it from the taskbar before diagnostic file
        /// creation starts.
        /// </summary>
        private static void CreateDiagnosticsFile()
        {
            var window = ApplicationContainer.MainWindow;
            window.WindowState = WindowState.Minimized;
            window.ShowInTaskbar = false;

            new CadShotDiagnostics().BeginDiagnosticFileCreation(true, true, false);

        }

        /// <summary>
        /// The InvalidProgramException is caught by OnStartup's catch block, which shuts the
        /// application down.
        /// </summary>
        private static void CheckWindowsAccessRights()
        {
            if (!Rights.Management.ValidWindowsAccessRights())
            {
                throw new InvalidProgramException();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Set before any other startup work so that the activation which follows
            // MainWindow.Show performs the one-time first-activation steps.
            _starting = true;

            base.OnStartup(e);

            try
            {   
                // GetCommandLineArgs puts the executable path at index 0, so real switches exist
                // only when there is more than one element.
                var commandArgs = Environment.GetCommandLineArgs();
                if (commandArgs.Length > 1)
                {
                    ParseCmdLineArgs(commandArgs);
                }

                // Runs after parsing, so a -t switch takes effect immediately.
                ApplyPersistedTheme();

                CheckWindowsAccessRights();

                AppUtilities.CheckRenderingHardware(CadShotVision.Properties.Resources.CadShot);

                CreateApplicationFolder();

                // Runs on a background task that is not awaited, so its exceptions are not caught
                // by this try block.
                Task.Factory.StartNew(CleanupFiles);
                
                Rights.Management.GetUnlock();
            }
            catch (Exception)
            {
                // Any failure in the steps above, including the InvalidProgramException thrown by
                // the checks, ends startup before the main window is created.
                Application.Current.Shutdown();
                return;
            }

            MainWindow = ApplicationContainer.MainWindow;
            // MainWindowContext's constructor reads ApplicationContainer.MainWindow itself, so the
            // window must be obtained first.
            MainWindow.DataContext = ApplicationContainer.Default.Resolve<MainWindowContext>();

            AppUtilities.SetupWindow(MainWindow, CadShotVision.Settings.Settings.Default);
            
            MainWindow?.Show();
        }

        /// <summary>
        /// Starts at index 1 to skip the executable path. Each value switch takes the next argument
        /// through ++i, and unrecognised arguments are ignored. For example, "-t 1 -d 500" sets
        /// SelectedThemeIndex to 1 and ToolTipInitialShowDelay to 500. If a value switch is the
        /// last argument, reading past the end throws, and that exception reaches OnStartup's
        /// catch.
        /// </summary>
        private static void ParseCmdLineArgs(IReadOnlyList<string> args)
        {
            for (int i = 1; i < args.Count; ++i)
            {
                var argument = args[i];

                switch (argument)
                {
                    case "-l":
                        CadShotVision.Settings.Settings.Default.LengthUnits = CadShotVisionCommandLineHelper
                            .LengthUnitsFromString(args[++i]);
                        continue;
                    case "-a":
                        CadShotVision.Settings.Settings.Default.AreaUnits = CadShotVisionCommandLineHelper
                            .LengthUnitsFromString(args[++i]);
                        continue;
                    case "-t":
                        // A non-numeric value is still consumed, but it leaves the stored theme
                        // index unchanged.
                        if (int.TryParse(args[++i], out var themeIndex))
                        {
                            CadShotVision.Settings.Settings.Default.SelectedThemeIndex = themeIndex;
                        }

                        continue;
                    case "-u":
                        CadShotVision.Settings.Settings.Default.UpdateQueryFrequency = CadShotVisionCommandLineHelper
                            .UpdateQueryFrequencyFromString(args[++i]);
                        continue;
                    case "-d":
                        if (int.TryParse(args[++i], out var toolTipTime))
                        {
                            CadShotVision.Settings.Settings.Default.ToolTipInitialShowDelay = toolTipTime;
                        }

                        continue;
                    case "-p":
                        // Supplying the path here means PatternSmithPath never searches for the
                        // executable.
                        _patternSmithPath = args[++i];
                        LaunchedFromPatternSmith = true;
                        continue;
                }
            }
        }

        /// <summary>
        /// Returns at once if the versioned folder under the common application data path already
        /// exists. If creating it fails, an error naming the path and the product is shown, and an
        /// InvalidProgramException is thrown for OnStartup to handle.
        /// </summary>
        private static void CreateApplicationFolder()
        {
            var path = Path.Combine(Constants.QuanerenCommonApplicationDataPath,
                                    ApplicationContainer.ApplicationNameWithVersion);

            if (Directory.Exists(path))
            {
                return;
            }

            try
            {
                CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonApplicationData,
                                                        "Quaneren",
                                                        ApplicationContainer.ApplicationNameWithVersion);
            }
            catch (Exception)
            {
                UniformMessageBox.ShowError(
                                            string.Format(Common.UI.Properties.Resources.ProgramDataAccessRights, path,
                                                          CadShotVision.Properties.Resources.CadShot));
                throw new InvalidProgramException();
            }
        }

        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);

            if (_starting)
            {
                _starting = false;

                // The vision system is started only on the first activation and receives the main
                // window.
                StartupVisionSystem(ApplicationContainer.MainWindow);

                var result = Rights.Management.DisplayUnlockDialog(ApplicationContainer.MainWindow);
                
                // If the user could not be unlocked, stop here.
                if (result == UnlockDialogResult.OwnerWindowClosed)
                {
                    return;
                }

                // If unlocked, check for an update
                if (result == UnlockDialogResult.DialogNotShown)
                {
                    var frequency = CadShotVision.Settings.Settings.Default.UpdateQueryFrequency;

                    // Display the notification to the user, if the current date matches
                    // a scheduled update day, or an update has not been displayed before and
                    // an update is available.
                    
                    if (UpdateManager.DisplayUpdateNotifications(ApplicationContainer.MainWindow, Rights.Management, frequency))
                    {
                        CadShotVision.Settings.Settings.Default.UpdateQueryFrequency = frequency;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes .txt logs whose last write time is at least MaximumDaysToKeepLogs days old. With
        /// a limit of 30, a file last written 31 days ago is deleted and one written 10 days ago is
        /// kept. A failure on one file is swallowed so the rest are still processed.
        /// </summary>
        private static void CleanupFiles()
        {
            var files = Directory.GetFiles(ApplicationContainer.LogsPath, "*.txt");

            foreach (var file in files)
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

            ApplicationContainer.CleanTemporaryFiles();
        }
        
        #region Themes

        /// <summary>
        /// Picks the merged dictionaries whose Source equals one of the Themes URIs and removes all
        /// of them except themeUri; a null themeUri removes every theme dictionary. ToList takes a
        /// snapshot first, because removing items while enumerating the live collection would
        /// invalidate the enumeration.
        /// </summary>
        private void RemoveAllThemesExcept(Uri themeUri)
        {
            var dictionaries = Resources.MergedDictionaries
                                        .Where(d => Themes.Any(t => d.Source != null && d.Source == t.Uri))
                                        .ToList();
            foreach (var dictionary in dictionaries.Where(d => themeUri == null || d.Source != themeUri))
            {
                Resources.MergedDictionaries.Remove(dictionary);
            }
        }

        private void ChangeTheme(UniformTheme theme)
        {
            ThemeManager.CurrentTheme = theme.Name;
            ImageThemeManager.Default.ChangeTheme(theme);
            // The new theme dictionary is added before the old ones are removed, and
            // RemoveAllThemesExcept keeps it because its Source equals theme.Uri.
            Resources.MergedDictionaries.Add(new ResourceDictionary
                                                 {
                                                     Source = theme.Uri,
                                                 });

            RemoveAllThemesExcept(theme.Uri);

            // Returns early when the container does not yet hold a MainWindow instance, as when
            // ApplyPersistedTheme runs during OnStartup. Otherwise the main window's context is
            // notified through OnThemeChanged.
            var mainRegistration = ApplicationContainer.Default.Registrations
                                                       .FirstOrDefault(r => r.RegisteredType == typeof(MainWindow));
            if (mainRegistration?.LifetimeManager.GetValue() == null)
            {
                return;
            }

            (ApplicationContainer.MainWindow.DataContext as ObservableObject)?.OnThemeChanged();
        }

        public static void ChangeApplicationTheme(UniformTheme theme)
        {
            // Does nothing when the current Application is not this App type.
            if (!(Current is App app))
            {
                return;
            }

            app.ChangeTheme(theme);

            // Set the index of the selected theme in the collection

            var selectedIndex = Themes.IndexOf(theme);
            // A theme that is not in Themes is applied but not persisted, and an unchanged index
            // is not written again.
            if (selectedIndex == -1 || selectedIndex == CadShotVision.Settings.Settings.Default.SelectedThemeIndex)
            {
                return;
            }

            CadShotVision.Settings.Settings.Default.SelectedThemeIndex = selectedIndex;
        }

        /// <summary>
        /// An out-of-range stored index falls back to Themes[0]. For example, a stored 5 applies
        /// Metro Light, and ChangeApplicationTheme then finds index 0, which differs from 5, so it
        /// writes 0 back to settings.
        /// </summary>
        public static void ApplyPersistedTheme()
        {
            var index = CadShotVision.Settings.Settings.Default.SelectedThemeIndex;

            ChangeApplicationTheme(index >= 0 && index < Themes.Count
                                       ? Themes[index]
                                       : Themes[0]);
        }

        public ReadOnlyCollection<UniformTheme> AvailableThemes => Themes;

        /// <summary>
        /// ElementAtOrDefault returns null rather than throwing when the stored index is out of
        /// range.
        /// </summary>
        public UniformTheme CurrentTheme => Themes.ElementAtOrDefault(CadShotVision.Settings.Settings.Default.SelectedThemeIndex);

        /// <summary>
        /// The explicit interface member forwards to the static method, so interface callers get
        /// the same apply-and-persist behaviour.
        /// </summary>
        void IApplicationThemeChanger.ChangeApplicationTheme(UniformTheme theme)
        {
            ChangeApplicationTheme(theme);
        }

        /// <summary>
        /// Returns the Application.MainWindow assigned in OnStartup, which is null before that
        /// assignment.
        /// </summary>
        Window IApp.MainWindow
        {
            get { return MainWindow;}
        }
        
        #endregion
    }
}
