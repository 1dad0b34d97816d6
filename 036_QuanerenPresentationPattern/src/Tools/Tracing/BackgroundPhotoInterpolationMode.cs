/*
 * Two interpolation modes for a background photo, nearest-neighbor or linear, each with a
 * Description that holds a resource name, not display text.
 */
namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
    using System.ComponentModel;

    public enum BackgroundPhotoInterpolationMode
    {
        [Description(nameof(Properties.Resources.NearestNeighbor))]
        NearestNeighbor,

        [Description(nameof(Properties.Resources.LinearInterpolation))]
        LinearInterpolation
    }
}
