namespace Quaneren.Presentation.Pattern.Features
{
    /// <summary>
    /// The direction by which to flip selected entities.
    /// </summary>
    public enum FlipDirection
    {
        /// <summary>
        /// Flips entities horizontally.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Flips entities vertically.
        /// </summary>
        Vertical
    }
}
