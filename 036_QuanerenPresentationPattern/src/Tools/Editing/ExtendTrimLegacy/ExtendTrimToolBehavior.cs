namespace Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimLegacy
{
    /// <summary>
    /// Defines different types of operations to carry out via <see cref="ExtendTrimTool"/>.
    /// </summary>
    public enum ExtendTrimToolBehavior
    {
        /// <summary>
        /// Tells the tool to work in extend mode, where a straight line is extended to a line or boundary.
        /// </summary>
        Extend,

        /// <summary>
        /// Tells the tool to work in trim mode, where elements are trimmed to a line or boundary that intersects them within specified criteria.
        /// </summary>
        Trim
    }
}
