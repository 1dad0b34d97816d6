namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Declares modes for calculating how big the polygon element is to be generated in context with the preview.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum PolygonCreationToolLengthMode
    {
        /// <summary>
        /// Defines the polygon size in regards with the length of each side.
        /// </summary>
        [Description(nameof(Properties.Resources.SideLengthLabel))]
        SideLength,

        /// <summary>
        /// Determines size of the polygon based on how far it ranges from its center to one of its sides.
        /// </summary>
        [Description(nameof(Properties.Resources.CenterToSideLabel))]
        CenterToSide,

        /// <summary>
        /// Determines size of the polygon based on the distance of its center to one of its points.
        /// </summary>
        [Description(nameof(Properties.Resources.CenterToPointLabel))]
        CenterToPoint
    }
}
