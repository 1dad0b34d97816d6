namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    /// <summary>
    /// Smallest sizes the rectangle handles keep while dragging.
    /// </summary>
    public static class Dimensions
    {
        /// <summary>
        /// The smallest side of a dragged rectangle: half a millimetre, given in the native units
        /// the geometry uses (the 0.0195 minimum the rectangle panel applies too).
        /// </summary>
        public const double RegistrationMarkDimensionMillimeters = 0.0195;
    }
}
