namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines direction.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Left.
        /// </summary>
        Left,

        /// <summary>
        /// Right.
        /// </summary>
        Right
    }
}
