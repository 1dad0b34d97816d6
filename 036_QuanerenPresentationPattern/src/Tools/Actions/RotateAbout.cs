namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    using System.ComponentModel;

    /// <summary>
    /// Specifies what elements will be rotated about.
    /// </summary>
    public enum RotateAbout
    {
        /// <summary>
        /// Each element should be rotated individually.
        /// </summary>
        [Description(nameof(Properties.Resources.RotateElementsIndividually))]
        Element,
        
        /// <summary>
        /// All elements should rotate together, based on their collective bounds.
        /// </summary>
        [Description(nameof(Properties.Resources.RotateElementsTogether))]

        Bounds,
        
        /// <summary>
        /// The elements should be rotated about a user-selectable point that is yet to be determined.
        /// </summary>
        [Description(nameof(Properties.Resources.RotateElementsAboutCustomPoint))]
        Point
    }
}
