namespace Quaneren.Presentation.Core.DockingInterface
{
    /// <summary>
    /// Defines modes for tiling control objects.
    /// </summary>
    public enum TileMode
    {
        /// <summary>
        /// Orders and tiles objects horizontally (left to right).
        /// </summary>
        Horizontal,

        /// <summary>
        /// Orders and tiles objects vertically (top to bottom).
        /// </summary>
        Vertical,
    }
}
