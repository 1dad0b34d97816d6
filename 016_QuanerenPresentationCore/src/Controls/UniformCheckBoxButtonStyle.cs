namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines check box button styles of <see cref="UniformCheckBoxButton"/>.
    /// </summary>
    public enum UniformCheckBoxButtonStyle
    {
        /// <summary>
        /// Normal (box) style.
        /// </summary>
        Box,

        /// <summary>
        /// Values are implicit; inserting members before Button renumbers it.
        /// </summary>
        ExternalContentSwitch,

        InternalContentSwitch,

        /// <summary>
        /// The box beside the content, measured from both (see UniformCheckBox.MeasureOverride).
        /// </summary>
        Button,
    }
}
