namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines arrow styles.
    /// </summary>
    public enum UniformArrowStyle
    {
        /// <summary>
        /// Default is first, so it is the zero value of the enum.
        /// </summary>
        Default,
        Left,
        Right,
        Top,
        Bottom,
    }
}
