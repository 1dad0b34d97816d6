namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Specifies how the grid spacing is scaled.
    /// </summary>
    public enum GridScalingFormulaType
    {
        /// <summary>
        /// Stored by name or ordinal in settings, so reordering members changes how saved values
        /// are read.
        /// </summary>
        Exponential,

        NormalizedIntervals
    }
}
