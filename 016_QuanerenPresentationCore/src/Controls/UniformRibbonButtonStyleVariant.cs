namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines visual style variants for <see cref="QueuingControl"/> derived classes.
    /// </summary>
    public enum UniformRibbonButtonStyleVariant
    {
        /// <summary>
        /// None is zero and therefore the default variant.
        /// </summary>
        None,
        ActiproLarge
    }
}
