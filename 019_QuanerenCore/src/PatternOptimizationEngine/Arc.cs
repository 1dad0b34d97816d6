using System.Linq;
using Quaneren.Core.Entities;

namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// Replaces arc targets by curves when the smoothing settings ask for it: a spline through the
    /// arc for the spline mode, or its polyline, which the Bezier replacement later fits, for the
    /// Bezier mode.
    /// </summary>
    public static class Arc
    {
        public static void Optimize(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null || !config.Smoothing.Enabled || !config.Smoothing.ReplaceArcsWithCurves)
                return;

            foreach (var targetSetArc in targetSetCollection.OfType<TargetSetArc>())
            {
                if (!(targetSetArc.TargetEntity is ArcEntity arc))
                {
                    continue;
                }

                var tolerance = config.Smoothing.Arcs.MaxDeviation > 0 ? config.Smoothing.Arcs.MaxDeviation : 0.001;
                if (config.Smoothing.ArcReplacementMode == AutomaticReplacementSmoothing.ReplaceMode.Spline)
                {
                    targetSetArc.ReplacementEntity = new SplineEntity(arc.Layer, arc.SecondaryLayers, arc.GetSpline(tolerance),
                        arc.Seam, arc.DynamicEntities, arc.ExtensionStyles, arc.Order, arc.PersistentId, arc.PartTemplateId,
                        arc.ExcludeFromPerimeter);
                }
                else
                {
                    targetSetArc.ReplacementEntity = arc.GetSimpleEntities(tolerance).First();
                }
            }
        }
    }
}
