namespace Quaneren.Presentation.Pattern.Tools.Editing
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
        /// Tells the tool to work in extend mode, where a straight line is extended to a boundary until the boundary is met within 5°. The object will not be trimmed if there is no boundary and a message will appear.
        /// </summary>
		ExtendToRay,

        /// <summary>
        /// Tells the tool to work in trim mode, where elements are trimmed to a line or boundary that intersects them within specified criteria.
        /// </summary>
		Trim,

        /// <summary>
        /// Tells the tool to work in trim mode, this will trim a line until the boundary is met +/- 5&#176;. The element will not be trimmed if there is no boundary and will display a message.
        /// </summary>
        TrimToRay
    }
}
