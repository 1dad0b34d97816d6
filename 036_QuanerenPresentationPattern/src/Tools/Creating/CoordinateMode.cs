namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    using System.ComponentModel;

    /// <summary>
    /// Defines the modes we can have when using X/Y in context with a tool.
    /// </summary>
    public enum CoordinateMode
    {
        /// <summary>
        /// Tells our tool to use absolute X/Y coordinates.
        /// </summary>
        [Description("Absolute")]
        Absolute,
    
        /// <summary>
        /// Tells our tool to use DeltaX/DeltaY coordinates instead.
        /// </summary>
        [Description("Delta")]
        Delta,

        /// <summary>
        /// Tells our tool to use relative polar coordinates: Length and Angle, relative to the last point.
        /// </summary>
        [Description("RelativePolar")]
        RelativePolar
    }
}
