using System.Collections.Generic;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    /// <summary>
    /// Dictionary from theme to its brush presets.
    /// </summary>
    public class BrushPresetDictionary : Dictionary<UniformTheme, BrushPresetCollection>
    {
    }
}
