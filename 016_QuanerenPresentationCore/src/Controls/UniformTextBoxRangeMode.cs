namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines range modes of <see cref="UniformTextBox"/>.
    /// </summary>
    public enum UniformTextBoxRangeMode
    {
        /// <summary>
        /// Absolute coordinates, in millimeter.
        /// </summary>
        Absolute,

        /// <summary>
        /// Relative coordinates from the center, in millimeter.
        /// </summary>
        RelativeToCenter,
        
        /// <summary>
        /// Relative coordinates from the minimum, in millimeter.
        /// </summary>
        RelativeToMinimum,
    }
}
