namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Only the first field of each entry group is named; focus moves to the rest in turn.
    /// </summary>
    public enum PolygonCreationToolFocusProperty
    {
        /// <summary>
        /// Selects the corresponding field entry for the polygon center's X coordinate.
        /// </summary>
        CenterX,

        /// <summary>
        /// Selects the corresponding field entry for the intended number of sides.
        /// </summary>
        Sides
    }
}
