/*
 * Read-only rendering settings: the chosen renderer option plus switches for geometry smoothing
 * and fill outlining.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public interface IRenderingSettings
    {
        RendererOption SelectedRendererOption { get; }
        bool EnableGeometrySmoothing { get; }
        bool EnableFillOutlining { get; }
    }
}
