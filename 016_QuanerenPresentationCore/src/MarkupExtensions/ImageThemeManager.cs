/*
 * Tracks which of a list of image themes is current, mostly through a shared Default instance
 * created on first access, and raises ThemeChanged after a switch. ChangeTheme ignores themes that
 * are not in Themes, and does nothing when the list is unset or empty, leaving the index and title
 * unchanged.
 */
using System;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    public class ImageThemeManager
    {
        static ImageThemeManager _default = null;

        public static ImageThemeManager Default => _default ?? (_default = new ImageThemeManager());

        public ReadOnlyCollection<UniformTheme> Themes { get; set; }
        public int CurrentThemeIndex { get; private set; } = 0;
        public string CurrentThemeTitle { get; private set; }

        public event EventHandler ThemeChanged;

        public void ChangeTheme(UniformTheme theme)
        {
            if (Themes == null || Themes.Count == 0 || !Themes.Contains(theme))
                return;

            // IndexOf returns the first equal entry, so a theme listed twice maps to its first
            // position.
            CurrentThemeIndex = Themes.IndexOf(theme);
            CurrentThemeTitle = theme.Title;
            EventHandler handler = ThemeChanged;
            handler?.Invoke(this, new EventArgs());
        }
    }
}
