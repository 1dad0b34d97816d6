using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Entities.Extensions;
namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Converts continuous entities to <see cref="PolyEntity"/>s, or to <see cref="SplineEntity"/>s when a
    /// <see cref="CurveEntity"/> interpolates to at least four points. <see cref="LineEntity"/>s,
    /// <see cref="PolyEntity"/>s and <see cref="SplineEntity"/>s are not converted.
    /// </summary>
    public class EntityToPolylineConverter : EntityConverter
    {
        /// <summary>
        /// Only ContinuousEntity inputs produce output; any other entity yields an empty sequence
        /// rather than throwing.
        /// </summary>
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            if (ent is ContinuousEntity continuous)
            {
                Poly2d p = new Poly2d(continuous.GetInterpolatedPoly());
                // Curves with at least four interpolated points become splines; shorter curves and
                // every non-curve fall back to a polyline with the same points.
                if (p.Count >= 4 && continuous is CurveEntity curve)
                {
                    yield return new SplineEntity(ent.Layer, ent.SecondaryLayers, p, false, continuous.Seam, 
                       continuous.DynamicEntities, continuous.ExtensionStyles);
                }
                else
                {
                    yield return new PolyEntity(ent.Layer, ent.SecondaryLayers, p, continuous.Seam,
                       continuous.DynamicEntities, continuous.ExtensionStyles);
                }
            }
            yield break;
        }

        public override bool CanConvert(Entity ent)
        {
            // Lines, polylines and splines are already point-based, so they are rejected here to
            // avoid a no-op conversion.
            return ent is ContinuousEntity && !(ent is LineEntity) && !(ent is PolyEntity) && !(ent is SplineEntity);
        }
    }
}
