using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging
{
    /// <summary>
    /// Provides z-order numbers that can be used to reforce how images are stacked for rendering.
    /// </summary>
    [PublicAPI]
    public static class ImageRenderingZOrders
    {
        /// <summary>
        /// Gets the z-order for the background image layer.
        /// </summary>
        public static readonly int Background;
    }
}
