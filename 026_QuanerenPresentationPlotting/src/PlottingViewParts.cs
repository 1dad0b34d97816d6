namespace Quaneren.Presentation.Plotting
{
    /// <summary>
    /// Defines names of the core control parts.
    /// </summary>
    public static class PlottingViewParts
    {
        /// <summary>
        /// The main view's control name.
        /// </summary>
        public const string View = "PART_View";

        /// <summary>
        /// The main canvas' control name.
        /// </summary>
        public const string Canvas = "PART_Canvas";

        /// <summary>
        /// The main control's scroll bar name.
        /// </summary>
        public const string ScrollBar = "PART_ScrollBar";
    }
}
