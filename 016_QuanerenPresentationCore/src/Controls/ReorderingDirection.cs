namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines the direction in which items are reordered.
    /// </summary>
    public enum ReorderingDirection
    {
        /// <summary>
        /// Axis along which items move when reordered.
        /// </summary>
        Vertical,
        Horizontal,
    }
}
