namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    
    /// <summary>
    /// Fields are grouped by coordinate mode: start and end points, delta offsets, or length with
    /// angle.
    /// </summary>
    public enum LineCreationToolFocusProperty
    {
        /// <summary>
        /// Nothing to focus on because either a line isn't being created or has just been created.
        /// </summary>
        None,
        
        /// <summary>
        /// The line tool is currently expecting entry of an X coordinate for the first point in a line.
        /// </summary>
        StartX,
        
        /// <summary>
        /// The line tool is currently expecting entry of a Y coordinate for the first point in a line.
        /// </summary>
        StartY,
        
        /// <summary>
        /// The line tool is currently expecting entry of an X coordinate for the second point in a line.
        /// </summary>
        EndX,
        
        /// <summary>
        /// The line tool is currently expecting entry of a Y coordinate for the second point in a line.
        /// </summary>
        EndY,
        
        /// <summary>
        /// Delta fields hold the offset of the second point from the first.
        /// </summary>
        DeltaX,

        DeltaY,

        /// <summary>
        /// Length and Angle give the second point in polar form relative to the first.
        /// </summary>
        Length,

        Angle
    }
}
