using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Variables;

namespace Templates.Engine.Utilities
{
    /// <summary>
    /// Rebuilds entities whose interior points are template points (polylines and splines) from
    /// the new positions of those points.
    /// </summary>
    internal static class EntityRebuilder
    {
        public static readonly Dictionary<Type, EntityRebuilderFunction> EntityRebuilders = new Dictionary<Type, EntityRebuilderFunction>
        {
            { typeof(PolyEntity), (entity, points, start, end) => ((PolyEntity)entity).With(geometry: new Poly2d(GetAllPoints(points, start, end))) },
            { typeof(SplineEntity), (entity, points, start, end) => ((SplineEntity)entity).With(geometry: new Spline2d(GetAllPoints(points, start, end))) }
        };

        /// <summary>
        /// The positions of the entity's interior template points, in the entity's own point order.
        /// </summary>
        public static IEnumerable<Point2d> GetEntityPoints(ContinuousEntity entity, TemplatePointDictionary points)
        {
            return points.Values
                         .Select(p => new { p.Point, Map = p.EntityMaps.FirstOrDefault(m => m.EntityId == entity.PersistentId && m.Relationship == EntityPointRelationship.InteriorPoint) })
                         .Where(p => p.Map.EntityId == entity.PersistentId)
                         .OrderBy(p => p.Map.EntityPointIndex)
                         .Select(p => p.Point);
        }

        /// <summary>
        /// A copy of the entity, put on the layer of the tool its tool adjusters select.
        /// </summary>
        public static ContinuousEntity GetNewEntity(ContinuousEntity entity, VariableCollection variables, List<Adjuster> adjusters, ToolMap toolMap)
        {
            var newEntity = (ContinuousEntity)entity.Clone();
            foreach (var toolAdjuster in adjusters.OfType<ToolAdjuster>())
            {
                newEntity = newEntity.With(layer: toolMap.GetLayer(toolAdjuster.GetTool(variables, toolMap)));
            }

            return newEntity;
        }

        private static IEnumerable<Point2d> GetAllPoints(IEnumerable<Point2d> interiorPoints, TemplatePoint start, TemplatePoint end)
        {
            return new[] { start.Point }.Concat(interiorPoints).Concat(new[] { end.Point });
        }
    }
}
