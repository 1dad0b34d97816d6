namespace Quaneren.CadShotVision.Presentation {
    /// <summary>
    /// Z-orders.
    /// </summary>
    public static class CadShotRenderingZOrders {
        /// <summary>
        /// Z-Order of to use for paint drawings
        /// </summary>
        public static readonly int Paint = 1;

        /// <summary>
        /// Z-Order of to use for mark masks (paint on top of this)
        /// </summary>
        public static readonly int Mark = 2;

        /// <summary>
        /// Z-Order of to use for perimeters
        /// </summary>
        public static readonly int Perimeter = 3;

        /// <summary>
        /// Z-Order of to use for perimeter elements
        /// </summary>
        public static readonly int PerimeterElement = 4;

        /// <summary>
        /// Z-Order of to use for perimeter corners
        /// </summary>
        public static readonly int PerimeterCorner = 5;

        /// <summary>
        /// Z-Order of to use for marquee
        /// </summary>
        public static readonly int Marquee = 6;
    }
}
