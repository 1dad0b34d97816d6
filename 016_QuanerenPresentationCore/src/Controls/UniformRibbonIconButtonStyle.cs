namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines ribbon icon button styles.
    /// </summary>
    public enum UniformRibbonIconButtonStyle
    {
        /// <summary>
        /// Normal is zero and therefore the default style.
        /// </summary>
        Normal,
        Important,
    }
}
