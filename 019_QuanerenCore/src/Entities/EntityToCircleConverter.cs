using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Converts entities to circles. Points keep their center and radius, arcs keep their center and start point.
    /// Other continuous entities get an averaged center and a radius approximated from their bounds.
    /// </summary>
    public class EntityToCircleConverter : EntityConverter
    {
        public override bool CanConvert(Entity ent)
        {
            // Points are accepted though they are not continuous; circles are excluded as already
            // converted.
            return (ent is ContinuousEntity && !(ent is CircleEntity)) || ent is PointEntity;
        }

        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            if (ent is PointEntity p)
            {
                // A point's center and radius define the circle; seam is cleared, dynamic entities
                // emptied and default extension styles used.
                yield return new CircleEntity(p.Layer, p.SecondaryLayers, 
                    new Circle2d(p.Center, new Point2d(p.Center.X+p.Radius, p.Center.Y), CircularDirection.Counterclockwise),
                    null, new DynamicEntityCollection().AsReadOnly(), ContinuousEntity.ExtensionStyleContainer.DefaultExtensionStyles, -1);
            }
            else if (ent is ArcEntity arc)
            {
                yield return new CircleEntity(arc.Layer, arc.SecondaryLayers, 
                    new Circle2d(arc.Center, arc.Start, arc.Direction), arc.Seam, arc.DynamicEntities, arc.ExtensionStyles);
            }
            else if(ent is ContinuousEntity entity)
            {
                var poly = new Poly2d(entity.GetInterpolatedPoly());
                // Polys of two or fewer points yield nothing.
                if (poly.Count > 2)
                {
                    var avgCenter = EntityToArcConverter.CalcAverageCenter(poly);
                    
                    // half the average of bounds width and height approximates the radius
                    var bn = poly.GetBounds();
                    // For example bounds of 10 by 6 give a radius of 4.
                    var radius = (bn.Width + bn.Height) / 4;

                    yield return new CircleEntity(entity.Layer, 
                        entity.SecondaryLayers, new Circle2d(avgCenter, new Point2d(avgCenter.X + radius, avgCenter.Y), CircularDirection.Counterclockwise), 
                        entity.Seam, entity.DynamicEntities, entity.ExtensionStyles);
                }
            }
        }
    }
}
