/*
 * Three brush kinds: solid, linear gradient and radial gradient; Solid is the default.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    public enum BrushType
    {
        Solid,
        LinearGradient,
        RadialGradient
    }
}
