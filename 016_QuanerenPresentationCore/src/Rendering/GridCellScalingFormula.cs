namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Chooses the grid cell size for the visible range of one axis.
    /// </summary>
    public abstract class GridCellScalingFormula
    {
        /// <summary>
        /// The range is in display length units, and so is the result.
        /// </summary>
        public abstract double GetCellSize(double minimum, double maximum, View view);
    }
}
