/*
 * Starts the installer application and opens its window for one incoming library file. The
 * constructor registers the app with the theme manager and sets up lookup paths for icons and
 * resources. Startup applies the saved theme and an optional UI culture override, then requires
 * exactly one file path on the command line. With a valid path it shows a centred MainWindow bound
 * to a MainWindowContext built for that file. Exit removes the system theme change registration
 * that startup added.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.MaterialLibrary.Installer.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.MaterialLibrary.Installer
{
    public partial class App : Application, IApp, IUniformThemeApp
    {
        public IThemeSettings Settings { get; } = new UniformThemeManager.DummyThemeSettings();

        public App()
        {
            UniformThemeManager.SetCurrentApp(this);
            BindImageExtension.HintPaths.Add("pack://application:,,,/" + nameof(Quaneren) + "." + nameof(Presentation) + "." + nameof(Core) + ";component/Resources/Icons/");
            ResourceManagerHelper.Initialize(nameof(Quaneren), nameof(MaterialLibrary));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                UniformThemeManager.ApplyPersistedTheme();
                UniformThemeManager.RegisterForSystemThemeChangedEvent(true);

                // The override is applied only when it is not blank and differs from the default
                // by ordinal comparison, so returning the default leaves the current UI culture as
                // it is.
                string uiCulture = UiSettingsBase.CheckForUiCultureOverride(Constants.QuanerenPatternSmithDataPath, UiSettingsBase.UiCultureDefault);
                if (!String.IsNullOrWhiteSpace(uiCulture) && !uiCulture.Equals(UiSettingsBase.UiCultureDefault, StringComparison.Ordinal))
                {
                    CultureInfo.CurrentUICulture = new CultureInfo(uiCulture);
                }
            }
            catch (Exception)
            {
                // Any failure in theme or culture setup, such as CultureInfo rejecting an unknown
                // culture name, shuts the application down before a window is created.
                Current.Shutdown();
                return;
            }

            string[] arguments = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable path at index 0, so a length of 2 means
            // exactly one user argument; with none or several, only the error box is shown.
            if (arguments.Length != 2)
            {
                UniformMessageBox.ShowError(global::Quaneren.MaterialLibrary.Installer.Properties.Resources.FailedLaunchExpectingNameOnCL);
                return;
            }

            try
            {
                FileInfo operation = new FileInfo(arguments[1]);
                if (!operation.Exists)
                {
                    UniformMessageBox.ShowError(global::Quaneren.MaterialLibrary.Installer.Properties.Resources.CanvasLibraryFileDoesNotExist);
                    return;
                }

                Window window = new MainWindow { DataContext = new MainWindowContext(operation.FullName) };
                System.Windows.Rect workArea = SystemParameters.WorkArea;
                // The window is centred in the smaller of the primary screen and the work area,
                // then offset by the work area origin; for example, a 1920x1040 work area at (0,0)
                // and an 800x600 window give Left 560 and Top 220.
                double sw = Math.Min(SystemParameters.PrimaryScreenWidth, workArea.Width);
                double sh = Math.Min(SystemParameters.PrimaryScreenHeight, workArea.Height);
                window.Left = (sw - window.Width) / 2.0 + workArea.Left;
                window.Top = (sh - window.Height) / 2.0 + workArea.Top;
                window.Show();
                window.Activate();

                //HACK causes the window to come to the front too
                window.Topmost = true;
                window.Topmost = false;
            }
            catch(Exception ex)
            {
                // Failures while building the context or the window, including errors from reading
                // settings, are shown by formatting the exception message into the error resource.
                UniformMessageBox.ShowError(String.Format(global::Quaneren.MaterialLibrary.Installer.Properties.Resources.ErrorMessage, ex.Message));
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Removes the registration that OnStartup made with true.
            UniformThemeManager.RegisterForSystemThemeChangedEvent(false);
            base.OnExit(e);
        }

        public string ThemeAssemblyName => "Quaneren.Presentation.Core";

        Window IApp.MainWindow => MainWindow;

        ResourceDictionary IUniformThemeApp.Resources => Resources;
    }
}
