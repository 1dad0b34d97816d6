// Stand-in for the Actipro ThemeManager, which no registry serves: holds the name of the current
// theme. The stand-in controls take their look from the application's own resources, so the name
// is only kept for whoever reads it back.
using System;

namespace ActiproSoftware.Windows.Themes
{
    public enum ThemeName
    {
        MetroLight,
        MetroDark,
    }

    public static class ThemeManager
    {
        private static string _currentTheme = ThemeName.MetroLight.ToString();

        public static string CurrentTheme
        {
            get => _currentTheme;
            set => _currentTheme = value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
