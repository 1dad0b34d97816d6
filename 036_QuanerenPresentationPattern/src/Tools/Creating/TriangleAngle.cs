namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    using System;

    /// <summary>
    /// Representation of angles for a triangle.
    /// </summary>
    [Flags]
    public enum TriangleAngle
    {
        /// <summary>
        /// Does not represent a triangle angle.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents the first angle of the triangle.
        /// </summary>
        Start = 1 << 0,

        /// <summary>
        /// Represents the second angle of the triangle.
        /// </summary>
        End = 1 << 1,

        /// <summary>
        /// Represents the third angle of the triangle.
        /// </summary>
        Opposite = 1 << 2,

        /// <summary>
        /// Represents all angles.
        /// </summary>
        All = Start | End | Opposite
    }
}
