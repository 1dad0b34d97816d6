using System.Linq;
using Quaneren.Core.Entities;

namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// Thins spline targets: through points closer together than the curve deviation allows are
    /// merged, and the thinned spline replaces the target when it has fewer points.
    /// </summary>
    public static class Spline
    {
        public static void Optimize(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null || !config.Smoothing.Enabled || config.Smoothing.Curves.MaxDeviation <= 0)
                return;

            foreach (var targetSetSpline in targetSetCollection.OfType<TargetSetSpline>())
            {
                if (!(targetSetSpline.TargetEntity is SplineEntity spline))
                {
                    continue;
                }

                var thinned = spline.Geometry.Thin(config.Smoothing.Curves.MaxDeviation);
                if (thinned.GetControlPointCount() < spline.Geometry.GetControlPointCount())
                {
                    targetSetSpline.ReplacementEntity = spline.WithGeometry(thinned);
                }
            }
        }
    }
}
