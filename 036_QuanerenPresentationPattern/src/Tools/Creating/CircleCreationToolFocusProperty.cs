namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Ability to switch to different DNs when entering in circle parameters. 
    /// </summary>
    public enum CircleCreationToolFocusProperty
    {
        /// <summary>
        /// Starting X coordinate for circle to be created.
        /// </summary>
        CenterX,
        
        /// <summary>
        /// Radius of the circle to be created.
        /// </summary>
        Radius
    }
}
