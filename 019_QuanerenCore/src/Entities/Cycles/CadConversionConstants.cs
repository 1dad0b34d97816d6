using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities.Cycles
{
    /// <summary>
    /// Tolerances used when imported drawings are joined into cycles.
    /// </summary>
    public static class CadConversionConstants
    {
        /// <summary>
        /// End points closer than this count as the same vertex; the same value as the join
        /// tolerance used for entities elsewhere.
        /// </summary>
        public const double VertexMatchingTolerance = 0.011;

        /// <summary>
        /// Deviation allowed when a curve is flattened to find its orientation.
        /// </summary>
        public static readonly PositiveDouble MinimumTessellationStep = new PositiveDouble(0.001);
    }
}
