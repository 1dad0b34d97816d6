/*
 * Fixed drawing order for project layers, each one step above the previous, from Material at 0 to
 * BiteLine at 10.
 */
namespace Quaneren.Presentation.Core.Editors
{
    public static class ProjectRenderingZOrders
    {
        /// <summary>
        /// Static initializers run in declaration order, so each field reads the already-set one
        /// before it; reordering the lines changes the values.
        /// </summary>
        public static readonly int Material;
        public static readonly int BackgroundImage = Material + 1;
        public static readonly int Flaws = BackgroundImage + 1;
        public static readonly int QualityZones = Flaws + 1;
        public static readonly int HidePerimeter = QualityZones + 1;
        public static readonly int AreaLines = HidePerimeter + 1;
        public static readonly int PatternPerimeter = AreaLines + 1;
        public static readonly int PatternPerimeterMask = PatternPerimeter + 1;
        public static readonly int PatternEntities = PatternPerimeterMask + 1;
        public static readonly int PatternLabel = PatternEntities + 1;
        /// <summary>
        /// Shares the label's value 9, so flip icons and labels draw at one level and BiteLine sits
        /// above both.
        /// </summary>
        public static readonly int PatternFlipIcons = PatternLabel;
        public static readonly int BiteLine = PatternFlipIcons + 1;
    }
}
