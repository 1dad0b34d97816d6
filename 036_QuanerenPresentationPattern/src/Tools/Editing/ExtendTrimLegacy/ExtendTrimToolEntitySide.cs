namespace Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimLegacy
{
    /// <summary>
    /// Representation of sides for <see cref="Entities.EntityLine"/>.
    /// </summary>
    public enum ExtendTrimToolEntitySide
    {
        /// <summary>
        /// Represents the start of the line.
        /// </summary>
        Start,

        /// <summary>
        /// Represents the end of the line.
        /// </summary>
        End
    }
}
