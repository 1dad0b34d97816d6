namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    using System;

    /// <summary>
    /// Representation of sides for a triangle.
    /// </summary>
    [Flags]
    public enum TriangleSide
    {
        /// <summary>
        /// Does not represent an entity side.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents the base of the triangle.
        /// </summary>
        Base = 1 << 0,

        /// <summary>
        /// Represents the start of the triangle.
        /// </summary>
        Start = 1 << 1,

        /// <summary>
        /// Represents the end of the triangle.
        /// </summary>
        End = 1 << 2,

        /// <summary>
        /// Represents all sides.
        /// </summary>
        All = Base | Start | End
    }
}
