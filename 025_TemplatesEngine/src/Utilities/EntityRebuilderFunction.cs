/*
 * Signature that maps an entity, a point sequence and start and end template points to a
 * ContinuousEntity.
 */
using Quaneren.Core.Entities;
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Templates.Engine.Utilities
{
    internal delegate ContinuousEntity EntityRebuilderFunction(ContinuousEntity entity, IEnumerable<Point2d> points, TemplatePoint start, TemplatePoint end);
}
