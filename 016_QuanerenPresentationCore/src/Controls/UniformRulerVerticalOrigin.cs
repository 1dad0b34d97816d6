namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines the vertical origin of a ruler.
    /// </summary>
    public enum UniformRulerVerticalOrigin
    {
        /// <summary>
        /// Top is zero and therefore the default origin.
        /// </summary>
        Top,
        Bottom,
    }
}
