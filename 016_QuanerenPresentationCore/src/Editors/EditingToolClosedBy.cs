namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Indicates the selected action to close <see cref="IEditingTool"/>.
    /// </summary>
    public enum EditingToolClosedBy
    {
        /// <summary>
        /// User accepted editing results.
        /// </summary>
        Accept = 0,

        /// <summary>
        /// User cancelled editing results.
        /// </summary>
        Cancel = 1,

        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 2,
    }
}
