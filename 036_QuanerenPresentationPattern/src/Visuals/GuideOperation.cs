namespace Quaneren.Presentation.Pattern.Visuals
{
    /// <summary>
    /// Specifies different actions to take upon a guide visual.
    /// </summary>
    public enum GuideOperation
    {
        /// <summary>
        /// Operation applied to a guide visual, adding or removing it.
        /// </summary>
        Add,

        Remove
    }
}
