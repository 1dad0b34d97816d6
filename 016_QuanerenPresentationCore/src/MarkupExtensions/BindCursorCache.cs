/*
 * Holds one named cursor per theme and publishes the cursor for the applied theme through the
 * observable Cursor property. The constructor copies the per-theme dictionary, picks a starting
 * cursor and subscribes to the theme manager's change event. Each later theme change replaces
 * Cursor through its setter, which raises a change notification so bindings on Cursor receive the
 * new cursor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [Obfuscation(Exclude = true)]
    public class BindCursorCache : ObservableObject
    {
        private Cursor _cursor;

        public BindCursorCache(string name, IDictionary<string, Cursor> themeCursors)
        {
            Name = name;
            // Copying the caller's dictionary keeps later changes to it from altering this cache's
            // lookups.
            ThemeCursors = new Dictionary<string, Cursor>(themeCursors);

            // For one theme (or no theme, since one theme is then a fallback), choose that to populate the cache.

            if (ThemeCursors.Count > 1)
            {
                // With several themes the applied theme's entry wins; an empty theme name or a
                // theme without an entry falls back to the first entry in enumeration order.
                var themeName = UniformThemeManager.CurrentlyAppliedThemeName;
                _cursor = string.IsNullOrEmpty(themeName) || !ThemeCursors.TryGetValue(themeName, out var result)
                    ? ThemeCursors.FirstOrDefault().Value
                    : result;
            }
            else
            {
                // With a single entry that entry is used; with no entries FirstOrDefault yields a
                // default pair, so the cursor starts as null.
                _cursor = ThemeCursors.FirstOrDefault().Value;
            }

            UniformThemeManager.CurrentThemeChanged += ThemeManager_ThemeChanged;
        }

        private void ThemeManager_ThemeChanged(object sender, System.EventArgs e)
        {
            var themeName = UniformThemeManager.CurrentlyAppliedThemeName;
            // An empty theme name or a theme missing from ThemeCursors leaves the current cursor
            // unchanged rather than clearing it.
            if (string.IsNullOrWhiteSpace(themeName) ||
                !ThemeCursors.TryGetValue(themeName, out var newCursorSource))
            {
                return;
            }

            // Assigning through the property rather than the field lets Set raise the change
            // notification.
            Cursor = newCursorSource;
        }

        public string Name { get; }

        public Cursor Cursor
        {
            get => _cursor;
            set =>
                // ReSharper disable once ExplicitCallerInfoArgument
                Set(() => Cursor, ref _cursor, value);
        }

        public Dictionary<string, Cursor> ThemeCursors { get; }
    }
}
