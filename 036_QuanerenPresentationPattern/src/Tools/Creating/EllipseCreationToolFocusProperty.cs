namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Stores tool focus property names for the ellipse creation tool.
    /// </summary>
    public enum EllipseCreationToolFocusProperty
    {
        /// <summary>
        /// Starting X coordinate for ellipse to be created
        /// </summary>
        CenterX,

        /// <summary>
        /// First radius of the ellipse to be created
        /// </summary>
        RadiusA,
    }
}
