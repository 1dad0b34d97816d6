/*
 * Holds one named image at a given width and height, with one image per theme, and publishes the
 * image for the applied theme through the observable ImageSource property. The constructor copies
 * the per-theme dictionary, picks a starting image and subscribes to the theme manager's change
 * event. A later theme change replaces ImageSource through its setter, which notifies bindings on
 * that property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [Obfuscation(Exclude = true)]
    public class BindImageCache : ObservableObject
    {
        private ImageSource _imageSource;

        public BindImageCache(string name, int width, int height, IDictionary<string, ImageSource> themeSources)
        {
            Name = name;
            Width = width;
            Height = height;
            // Copying the dictionary keeps later changes made by the caller from affecting this
            // cache.
            ThemeSources = new Dictionary<string, ImageSource>(themeSources);

            // For one theme (or no theme, since one theme is then a fallback), choose that to populate the cache.

            if (ThemeSources.Count > 1)
            {
                // With several themes the applied theme's image is used; an empty name or a theme
                // without an entry falls back to the first entry in enumeration order.
                var themeName = UniformThemeManager.CurrentlyAppliedThemeName;
                _imageSource = string.IsNullOrEmpty(themeName) || !ThemeSources.TryGetValue(themeName, out var result)
                    ? ThemeSources.FirstOrDefault().Value
                    : result;
            }
            else
            {
                // One entry is used as is; an empty dictionary leaves the image null.
                _imageSource = ThemeSources.FirstOrDefault().Value;
            }

            UniformThemeManager.CurrentThemeChanged += ThemeManager_ThemeChanged;
        }

        private void ThemeManager_ThemeChanged(object sender, System.EventArgs e)
        {
            var themeName = UniformThemeManager.CurrentlyAppliedThemeName;
            // An empty or unknown theme name keeps the current image instead of clearing it.
            if (string.IsNullOrWhiteSpace(themeName) || !ThemeSources.TryGetValue(themeName, out var newImageSource))
            {
                return;
            }

            // The setter, not the field, is used so that Set raises the change notification.
            ImageSource = newImageSource;
        }

        public string Name { get; }

        public int Width { get; }

        public int Height { get; }

        public ImageSource ImageSource
        {
            get => _imageSource;
            set =>
                // ReSharper disable once ExplicitCallerInfoArgument
                Set(() => ImageSource, ref _imageSource, value);
        }

        public Dictionary<string, ImageSource> ThemeSources { get; }
    }
}
