using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// <see cref="EntityConverter"/> for binding <see cref="Poly2d"/> into a <see cref="LineEntity"/>
    /// </summary>
    /// <seealso cref="Quaneren.Core.Entities.EntityConverter" />
    public class EntityToLineConverter : EntityConverter
    {
        /// <inheritdoc />
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            var continuousEntity = ent as ContinuousEntity;
            Poly2d interpolatedPolyline;
            if (continuousEntity is CurveEntity curveEntity) {
                // Curves are flattened at a 0.05 tolerance. Other continuous entities use 0.001,
                // and a non-continuous entity would make continuousEntity null and fail here.
                interpolatedPolyline = new Poly2d(curveEntity.Curve.GetInterpolatedCurve(0.05, true));
            }
            else {
                interpolatedPolyline = new Poly2d(continuousEntity.GetInterpolatedPoly(0.001));
            }

            // Poly2d with 1e-9 seg-length
            // .R [[[0.002042588944296742, 0.000452183799921684, 0.0], [0.002042588944141162, 0.0004521837998604453, 0.0], [0.0015025635091755701, 0.00020077493294644056, 0.0]]]
            // which causes a NAN or higher than zero incidence angle and offset length in CuttingPathModification.SetDirectEntry during bead generation.

            foreach (Line2d lineSegment in interpolatedPolyline.Segments) {

                // Drops near-zero segments left by interpolation, for example the 1e-9 step
                // described above, which give NaN angles when paths are modified later. A polyline
                // made only of such segments yields nothing.
                if (lineSegment.Length <= 1e-12) {
                    continue;
                }

                // Each segment inherits seam, dynamic entities and styles, but not order or
                // persistent id.
                yield return new LineEntity(ent.Layer, ent.SecondaryLayers, lineSegment, continuousEntity.Seam, continuousEntity.DynamicEntities, continuousEntity.ExtensionStyles);
            }
        }

        /// <inheritdoc />
        public override bool CanConvert(Entity ent)
        {
            if (ent is PolyEntity polyEntity) {
                // A poly with only two points is already a single line and is not split.
                return polyEntity.Geometry.Count > 2;
            }

            return ent is ContinuousEntity && ent is not LineEntity;
        }
    }
}
