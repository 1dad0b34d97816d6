/*
 * Entity kind for pattern optimization: Poly, Spline, Arc or Other.
 */
namespace Quaneren.Core.PatternOptimizationEngine
{
    public enum EntityType
    {
        Poly,
        Spline,
        Arc,
        Other
    }
}
