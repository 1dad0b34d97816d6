namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// A tool that creates a geometric element that forms an arc shape is fundamentally represented here by three things, which are: Where the arc begins, where it ends, and any intermediate points between the two.
    /// </summary>
    public enum ArcCreationToolFocusProperty
    {
        /// <summary>
        /// Nothing needs to be entered.
        /// </summary>
        None = 0,

        /// <summary>
        /// The arc tool is currently expecting entry of an X coordinate for its starting point.
        /// </summary>
        StartX,
        
        /// <summary>
        /// The arc tool is currently expecting entry of a Y coordinate for its starting point.
        /// </summary>
        StartY,
        
        /// <summary>
        /// The arc tool is currently expecting entry of an X coordinate for its ending point.
        /// </summary>
        EndX,
        
        /// <summary>
        /// The arc tool is currently expecting entry of an Y coordinate for its ending point.
        /// </summary>
        EndY,
        
        /// <summary>
        /// The arc tool is currently expecting entry of an X coordinate for its middle point.
        /// </summary>
        MiddleX,
        
        /// <summary>
        /// The arc tool is currently expecting entry of an Y coordinate for its middle point.
        /// </summary>
        MiddleY
    }
}
