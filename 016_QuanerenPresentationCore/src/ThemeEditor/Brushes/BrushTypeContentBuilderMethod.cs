/*
 * Builds a resource value provider from an original and a selected WPF Brush.
 */
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    public delegate IResourceValueProvider BrushTypeContentBuilderMethod(Brush originalBrush, Brush selectedBrush);
}
