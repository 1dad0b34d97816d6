/*
 * Converts continuous entities into spline entities. Arcs, circles, ellipses and rectangles go
 * through their Bezier groups from EntityToBezierConverter and are then turned into a spline with
 * the converter's tolerance. Lines, polylines and other shapes become splines through a list of
 * points. Existing splines are copied, and fiducial layers are dropped from every new spline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// <para>
    /// Converts entities to <see cref="SplineEntity"/>s. Any <see cref="BezierEntity"/> or <see cref="BezierGroupEntity"/>
    /// will be converted by finding the control points of each bezier in the group, and the spline points that define 
    /// that curve.
    /// </para><para align="left">
    /// Arcs, circles, ellipses and rectangles are converted through their Bezier approximations. Lines and
    /// polylines are converted from their points.
    /// </para>
    /// </summary>
    public class EntityToSplineConverter : EntityConverter
    {
        private readonly double _tolerance;

        public EntityToSplineConverter(double tolerance)
        {
            // The tolerance has a floor of 0.002. For example, 0.0005 becomes 0.002, while 0.01 is
            // kept.
            _tolerance = Math.Max(tolerance, 0.002);
        }


        public override bool CanConvert(Entity entity)
        {
            // Any continuous entity is accepted except polylines with fewer than four points.
            if (entity is ContinuousEntity)
            {
                if (entity is PolyEntity polyEntity)
                {
                    return polyEntity.Points.Count() >= 4;
                }
                return true;
            }

            return false;
        }

        protected override IEnumerable<Entity> ConvertCore(Entity entity)
        {
            if (!(entity is ContinuousEntity))
            {
                throw new ArgumentException($"Tried to make spline from unexpected entity: {entity}");
            }

            var simple = entity as ContinuousEntity;
            // Splines are copied directly, before the type switch.
            if (entity is SplineEntity)
            {
                return new List<Entity> { new SplineEntity((SplineEntity)entity) };
            }
            List<Point2d> points = null;
            BezierGroup2d group = null;
            var isClosed = false;
            switch (simple)
            {
                case ArcEntity arc:
                    group = EntityToBezierConverter.BezierFromArc(arc.Geometry);
                    break;

                case BezierEntity bezier:
                    group = new BezierGroup2d(new[] { bezier.Geometry }.ToList());
                    break;

                case BezierGroupEntity bezierGroup:
                    group = bezierGroup.Geometry;
                    break;

                case CircleEntity circle:
                    group = EntityToBezierConverter.BezierFromCircle(circle.Geometry);
                    break;

                case EllipseEntity ellipse:
                    group = EntityToBezierConverter.BezierFromEllipse(ellipse.Geometry);
                    break;

                case LineEntity line:
                    // Four points at the ends and roughly the thirds of the line.
                    points = new List<Point2d> { line.Start, line.Geometry.PointAtFraction(0.3333), line.Geometry.PointAtFraction(0.6667), line.End };
                    break;

                case PolyEntity poly:
                    // The polyline is thinned with the tolerance. If thinning leaves fewer than
                    // four points, the original points are used instead.
                    points = poly.Geometry.Thin(new PositiveDouble(_tolerance)).Points.ToList();
                    if (points.Count < 4) // Maintain spline polys until the arc bezier implementation is improved
                    {
                        points = poly.Points.ToList();
                    }
                    // A polyline counts as closed when its first and last points lie within 0.011.
                    isClosed = points.First().IsWithinCircle(points.Last(), 0.011);
                    break;

                case RectangleEntity rect:
                    group = EntityToBezierConverter.BezierFromRectangle(rect);
                    break;
                default:
                    // Other shapes are sampled into a polyline at the converter's tolerance.
                    points = simple.GetPoly(new PositiveDouble(_tolerance)).Points.ToList();
                    break;
            }
            Spline2d result;
            // The point path always builds the spline directly. The Bezier path returns the
            // original entity unchanged when there is no group or AsSpline returns null.
            if(points != null)
            {
                result = new Spline2d(points, isClosed);
            } else
            {
                if (group == null) return new List<Entity> { entity };
                result = group.AsSpline(new PositiveDouble(_tolerance));
                if (result == null) return new List<Entity> { entity };
            }
            // Fiducial layers are filtered out of the secondary layers. Seam, dynamic entities,
            // extension styles, order and the perimeter flag are carried over.
            var spline = new SplineEntity(simple.Layer, simple.SecondaryLayers.Where(l => !(l is FiducialLayer)).ToList().AsReadOnly(), 
                result, simple.Seam,
                simple.DynamicEntities, simple.ExtensionStyles, simple.Order, null, null, simple.ExcludeFromPerimeter);
            return new List<Entity> { spline };
        }
    }
}
