/*
 * Holds the themes the editor works on and, keyed by each theme, an empty brush preset collection
 * and an empty color swatch collection. It also holds the theme currently selected.
 */
using System.Collections.ObjectModel;
using Quaneren.Presentation.Core.ThemeEditor.Brushes;
using Quaneren.Presentation.Core.ThemeEditor.Swatches;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    public class Presets
    {
        private readonly ObservableCollection<UniformTheme> _themes;
        private readonly BrushPresetDictionary _brushes;
        private readonly ColorSwatchPresetDictionary _colorSwatches;

        public Presets(ObservableCollection<UniformTheme> themes, UniformTheme currentTheme)
        {
            _themes = themes;
            _brushes = new BrushPresetDictionary();
            _colorSwatches = new ColorSwatchPresetDictionary();
            // Entries are created only for the themes present at construction, so a theme added to
            // Themes afterwards has no entry in either dictionary.
            foreach (UniformTheme theme in themes)
            {
                _brushes.Add(theme, new BrushPresetCollection());
                _colorSwatches.Add(theme, new ColorSwatchPresetCollection());
            }
            // Stored as given and not checked against Themes, so it may be null or a theme with no
            // preset entries.
            CurrentTheme = currentTheme;
        }

        public ObservableCollection<UniformTheme> Themes
        {
            get { return _themes; }
        }

        public UniformTheme CurrentTheme { get; set; }

        public BrushPresetDictionary Brushes
        {
            get { return _brushes; }
        }

        public ColorSwatchPresetDictionary ColorSwatches
        {
            get { return _colorSwatches; }
        }
    }
}
