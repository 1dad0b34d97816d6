/*
 * Holds a brush under a preset name that is passed to the base Preset; the brush is set once at
 * construction and has no setter.
 */
using System.Reflection;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    /// <summary>
    /// Preset for a brush.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class BrushPreset : Preset
    {
        public BrushPreset(string name, Brush brush)
            : base(name)
        {
            Brush = brush;
        }

        public Brush Brush { get; }
    }
}
