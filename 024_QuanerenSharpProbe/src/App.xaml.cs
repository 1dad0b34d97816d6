/*
 * Starts the application with the shared uniform theme. The constructor registers the app with
 * UniformThemeManager and adds an icon hint path, startup applies the persisted theme and
 * subscribes to system theme changes, and exit unsubscribes.
 */
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Themes;
using GalaSoft.MvvmLight.Threading;

namespace Quaneren.SharpProbe
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : IUniformThemeApp
    {
        public IThemeSettings Settings { get; } = new UniformThemeManager.DummyThemeSettings();

        public App()
        {
            // This runs in the constructor, before OnStartup, so the app is already registered
            // when the persisted theme is applied.
            UniformThemeManager.SetCurrentApp(this);

            // Set the hint paths for the BindImageExtension markup extension.
            BindImageExtension.HintPaths.Add("pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/");
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            UniformThemeManager.ApplyPersistedTheme();
            UniformThemeManager.RegisterForSystemThemeChangedEvent(true);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Unsubscribes before the base exit handling, undoing the subscription made in
            // OnStartup.
            UniformThemeManager.RegisterForSystemThemeChangedEvent(false);
            base.OnExit(e);
        }

        #region IUniformThemeApp Members

        public string ThemeAssemblyName => "Quaneren.Presentation.Core";

        /// <summary>
        /// Explicit implementation that hands the interface the application's own resource
        /// dictionary.
        /// </summary>
        ResourceDictionary IUniformThemeApp.Resources => Resources;

        #endregion
    }
}
