namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    /// <summary>
    /// Represents Panel Focus for the Arc Fillet Tool.
    /// </summary>
    public enum ArcFilletToolPanelFocus
    {
        /// <summary>
        /// Mode panel focus.
        /// </summary>
        Mode,

        /// <summary>
        /// Radius panel focus.
        /// </summary>
        Radius
    }
}
