/*
 * Two zoom choices, centring or fitting to height; Center is the default.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum ZoomOrientation
    {
        Center,
        FitToHeight
    }
}
