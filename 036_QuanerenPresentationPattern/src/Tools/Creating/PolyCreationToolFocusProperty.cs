namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Fields follow the coordinate modes: absolute X/Y, delta, or length with angle.
    /// </summary>
    public enum PolyCreationToolFocusProperty
    {
        /// <summary>
        /// Nothing needs to be entered.
        /// </summary>
        None = 0,

        X,

        Y,

        DeltaX,

        DeltaY,

        Length,

        Angle
    }
}
