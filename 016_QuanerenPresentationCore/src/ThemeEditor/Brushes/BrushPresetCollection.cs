using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    /// <summary>
    /// Represents a collection of brush presets for a specific theme.
    /// </summary>
    public class BrushPresetCollection : ObservableCollection<BrushPreset>
    {
    }
}
