namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Defines what visuals to make appear as part of the add/remove notch tool's preview at any given time.
    /// </summary>
    public enum AddRemovePointsToolPreviewOption
    {
        /// <summary>
        /// No preview visual is shown.
        /// </summary>
        None,

        /// <summary>
        /// Points are going to be added.
        /// </summary>
        Add,

        /// <summary>
        /// Point is going to be removed.
        /// </summary>
        RemoveOne,

        /// <summary>
        /// Many points will be removed.
        /// </summary>
        RemoveMany,

        /// <summary>
        /// Preview for joining instead of adding or removing points.
        /// </summary>
        Join
    }
}
