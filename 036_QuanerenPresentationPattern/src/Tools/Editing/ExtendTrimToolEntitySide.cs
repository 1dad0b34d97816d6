namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Representation of sides for a line.
    /// </summary>
    public enum ExtendTrimToolEntitySide
    {
        /// <summary>
        /// Represents the first side of the line.
        /// </summary>
        Start,

        /// <summary>
        /// Represents the second side of the line.
        /// </summary>
        End
    }
}
