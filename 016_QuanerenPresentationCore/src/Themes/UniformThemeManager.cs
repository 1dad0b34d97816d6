using System;
using System.Collections.ObjectModel;
using System.Windows;
using ActiproSoftware.Windows.Themes;
using Microsoft.Win32;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Applies the uniform themes to the application set with SetCurrentApp: the selected theme's
    /// dictionary (Themes/Light/Theme.xaml or Themes/Dark/Theme.xaml in the app's theme assembly)
    /// is merged into the application resources, and the selection is kept in the app's theme
    /// settings as an index into Themes. The System theme follows the Windows app light/dark
    /// setting.
    /// </summary>
    public static class UniformThemeManager
    {
        /// <summary>
        /// Theme settings for apps that do not persist a theme; starts with no selection (-1).
        /// </summary>
        public class DummyThemeSettings : IThemeSettings
        {
            public int SelectedThemeIndex { get; set; } = -1;
        }

        private const string PersonalizeKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
        private const string AppsUseLightThemeValueName = "AppsUseLightTheme";

        private static readonly UniformTheme SystemTheme =
            new UniformTheme("System", "System", true, "S", null, true);

        private static readonly UniformTheme LightTheme =
            new UniformTheme("Metro Light", ThemeName.MetroLight.ToString(), true, "L",
                "pack://application:,,,/{0};component/Themes/Light/Theme.xaml");

        private static readonly UniformTheme DarkTheme =
            new UniformTheme("Metro Dark", ThemeName.MetroDark.ToString(), false, "D",
                "pack://application:,,,/{0};component/Themes/Dark/Theme.xaml");

        private static IUniformThemeApp _app;
        private static UniformTheme _currentTheme;
        private static UniformTheme _appliedTheme;
        private static ResourceDictionary _appliedDictionary;

        /// <summary>
        /// The selectable themes; a persisted index points into this list, and the first entry is
        /// used when none is persisted.
        /// </summary>
        public static ReadOnlyCollection<UniformTheme> Themes { get; } =
            new ReadOnlyCollection<UniformTheme>(new[] { SystemTheme, LightTheme, DarkTheme });

        /// <summary>
        /// Raised after a theme's resources were applied.
        /// </summary>
        public static event EventHandler CurrentThemeChanged;

        public static void SetCurrentApp(IUniformThemeApp app)
        {
            _app = app;
        }

        private static UniformTheme GetPersistedTheme()
        {
            var index = _app?.Settings?.SelectedThemeIndex ?? -1;
            return index >= 0 && index < Themes.Count ? Themes[index] : Themes[0];
        }

        /// <summary>
        /// The selected theme, which may be the System theme.
        /// </summary>
        public static UniformTheme GetCurrentTheme()
        {
            return _currentTheme ?? GetPersistedTheme();
        }

        private static bool IsSystemThemeLight()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(PersonalizeKeyPath))
            {
                // Windows versions without the setting are light.
                return !(key?.GetValue(AppsUseLightThemeValueName) is int value) || value != 0;
            }
        }

        private static UniformTheme Resolve(UniformTheme theme)
        {
            if (!theme.IsSystemTheme)
            {
                return theme;
            }

            return IsSystemThemeLight() ? LightTheme : DarkTheme;
        }

        /// <summary>
        /// The theme whose resources are applied; the System theme resolves to Light or Dark.
        /// </summary>
        public static UniformTheme GetCurrentlyAppliedTheme()
        {
            return _appliedTheme ?? Resolve(GetCurrentTheme());
        }

        public static string CurrentlyAppliedThemeName => GetCurrentlyAppliedTheme().Name;

        public static bool IsCurrentlyAppliedThemeLight => GetCurrentlyAppliedTheme().IsLight;

        /// <summary>
        /// Keeps the Actipro controls on the applied theme.
        /// </summary>
        public static void ConfigureActiproThemes()
        {
            ThemeManager.CurrentTheme = CurrentlyAppliedThemeName;
        }

        private static void Apply(UniformTheme theme)
        {
            if (_app != null)
            {
                // The new dictionary is merged before the old one is removed, so no resource is
                // missing in between.
                var dictionary = new ResourceDictionary { Source = theme.GetUri(_app.ThemeAssemblyName) };
                _app.Resources.MergedDictionaries.Add(dictionary);
                if (_appliedDictionary != null)
                {
                    _app.Resources.MergedDictionaries.Remove(_appliedDictionary);
                }

                _appliedDictionary = dictionary;
            }

            _appliedTheme = theme;
            ThemeManager.CurrentTheme = theme.Name;
            CurrentThemeChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Selects the theme, stores its index in the app's theme settings and applies it.
        /// </summary>
        public static void ChangeApplicationTheme(UniformTheme theme)
        {
            if (theme == null)
            {
                return;
            }

            _currentTheme = theme;

            var settings = _app?.Settings;
            var index = Themes.IndexOf(theme);
            if (settings != null && index != -1 && index != settings.SelectedThemeIndex)
            {
                settings.SelectedThemeIndex = index;
            }

            Apply(Resolve(theme));
        }

        public static void ApplyPersistedTheme()
        {
            ChangeApplicationTheme(GetPersistedTheme());
        }

        private static void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (e.Category != UserPreferenceCategory.General || _currentTheme == null || !_currentTheme.IsSystemTheme)
            {
                return;
            }

            // Raised on the system events thread; the resources belong to the UI thread.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                var theme = Resolve(_currentTheme);
                if (theme != _appliedTheme)
                {
                    Apply(theme);
                }
            }));
        }

        /// <summary>
        /// While registered, a change of the Windows light/dark setting re-applies the System
        /// theme. Pair a registration with an unregistration on exit.
        /// </summary>
        public static void RegisterForSystemThemeChangedEvent(bool register)
        {
            if (register)
            {
                SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            }
            else
            {
                SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
            }
        }
    }
}
