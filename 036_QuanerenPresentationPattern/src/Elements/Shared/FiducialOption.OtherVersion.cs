namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    /// <summary>
    ///     Fiducial check state for the add anchor dialog.
    /// </summary>
    public enum FiducialOption
    {
        /// <summary>
        ///     Display as a complete checkbox filled with a blue checkmark ( ✔ ).
        /// </summary>
        Yes,

        /// <summary>
        ///     Display as an empty checkbox.
        /// </summary>
        No
    }
}
