/*
 * Four sources for a geometry's stroke width, taken from the element or from the view.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum GeometryStrokeWidthOptions
    {
        UseStrokeWidthFromElement,
        UseStrokeWidthFromElementScaled,
        UseStrokeWidthFromView,
        UseMaskingStrokeWidthFromView
    }
}
