/*
 * Turns entities from a WW.Cad DXF model into project entities and appends them to a
 * caller-supplied EntityCollection, converting lengths to native units along the way. Every
 * Convert method first casts its input and throws InvalidOperationException when the type does not
 * match. Non-identity DXF transforms are applied, either to the raw DXF points or to the converted
 * 2D geometry. Most results pass through tolerance-based equality helpers so that a near-identical
 * entity is not added twice. Polylines, solids and lightweight polylines share two paths:
 * CreatePolyline joins straight runs into lines or polys and emits bulged segments as arcs, while
 * CreateLeftToRightSegments emits one line or arc per segment. The collection is the only shared
 * state, and ConvertLine reads its last element to extend a chain, so the order of calls changes
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Text;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Tools;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Math;

namespace Quaneren.Conversion.Dxf
{
    using Project = Quaneren.Core.Project;
    /// <summary>
    /// Holds no state of its own; every method is static and works only on the collection passed to
    /// it.
    /// </summary>
    internal class ToEntityConversionFunctions
    {
        /// <summary>
        /// Maps the DXF start and end angles to a start angle plus a positive sweep, honouring the
        /// drawing header's angular direction. It then drops arcs shorter than 0.01, applies the
        /// transform and adds the arc unless ArcsEqual finds a match.
        /// </summary>
        public static void ConvertArc(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfArc dxfArc))
            {
                throw new InvalidOperationException("Entity must be an Arc.");
            }

            // The range test uses raw DXF coordinates, before unit conversion and before the
            // transform; an arc centred beyond ±1,000,000 is skipped silently.
            if (Math.Abs(dxfArc.Center.X) > 1000000 || Math.Abs(dxfArc.Center.Y) > 1000000)
            {
                return;
            }

            double sweepAngle;
            var startAngle = dxfArc.StartAngle;
            var endAngle = dxfArc.EndAngle;
            // Clockwise example: start 0 and end π/2. The start becomes 2π, which is already above
            // the end, so the sweep is -(2π - π/2) = -3π/2, and the wrap step below turns it into
            // π/2.
            if (dxfArc.Model.Header.AngularDirection == AngularDirection.Clockwise)
            {
                // A start of (almost) exactly zero is read as a full turn so that it compares
                // above any end angle.
                if (Math.Abs(startAngle) < 1e-12)
                {
                    startAngle = 2 * Math.PI;
                }

                if (startAngle < endAngle)
                {
                    startAngle = startAngle + 2 * Math.PI;
                }

                sweepAngle = -(startAngle - endAngle);
            }
            else
            {
                // Counterclockwise example: start 3π/2 and end 0. The end becomes 2π and the sweep
                // is π/2. With start π/2 and end π/4, the end becomes 9π/4 and the sweep 7π/4.
                if (Math.Abs(endAngle) < 1e-12)
                {
                    endAngle = 2 * Math.PI;
                }

                if (endAngle < startAngle)
                {
                    endAngle = endAngle + 2 * Math.PI;
                }

                sweepAngle = endAngle - startAngle;
            }

            // A negative sweep is wrapped by one turn, so the Arc2d is always built with a
            // non-negative sweep. In the clockwise branch the sweep is negative whenever the start
            // ended above the end.
            if (sweepAngle < 0)
            {
                sweepAngle = sweepAngle + 2 * Math.PI;
            }

            // The start angle passed here may be the adjusted value, for example 2π instead of 0
            // or an angle raised by a full turn.
            var arc = new Arc2d(Utilities.ToPoint(dxfArc.Center, units), Utilities.ToNative(dxfArc.Radius, units), startAngle, sweepAngle);
            // The length test runs in native units before the transform, so a scaling transform
            // cannot rescue or remove an arc at this step.
            if (arc.GetArcLength() < 0.01)
            {
                return;
            }

            // If the transformed geometry is not an Arc2d, the untransformed arc is kept.
            if (!dxfArc.Transform.Equals(Matrix4D.Identity))
            {
                var transform2d = Utilities.Transform2dFromTransform4d(dxfArc.Transform);
                if (arc.Transform(transform2d).Result is Arc2d arc2d)
                {
                    arc = arc2d;
                }
            }

            var newArc = new ArcEntity(layer, Project.DefaultSecondaryLayers, arc);
            // The duplicate search scans the whole collection, so its cost grows with the number
            // of entities already converted.
            if (entities.Any(e => e is ArcEntity existing && ArcsEqual(existing, newArc)))
            {
                return;
            }

            entities.Add(newArc);
        }

        /// <summary>
        /// Builds a counterclockwise Circle2d, drops circles whose diameter is below 0.01 native
        /// units, applies the transform and skips duplicates found by CirclesEqual.
        /// </summary>
        public static void ConvertCircle(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfCircle circle))
            {
                throw new InvalidOperationException("Entity must be a Circle.");
            }

            // The radius is range-checked as well, still in DXF units.
            if (Math.Abs(circle.Center.X) > 1000000 || Math.Abs(circle.Center.Y) > 1000000 || Math.Abs(circle.Radius) > 1000000)
            {
                return;
            }

            var circle2d = new Circle2d(Utilities.ToPoint(circle.Center, units), Utilities.ToNative(circle.Radius, units), CircularDirection.Counterclockwise);
            // Example: a radius of 0.004 gives a diameter of 0.008, which is below 0.01, so
            // nothing is added.
            if (circle2d.Radius * 2 < 0.01)
            {
                return;
            }

            // This checks dxfEntity.Transform and then reads circle.Transform; both name the same
            // object after the cast.
            if (!dxfEntity.Transform.Equals(Matrix4D.Identity))
            {
                var transform2d = Utilities.Transform2dFromTransform4d(circle.Transform);
                // If the transform yields something other than a Circle2d, the untransformed
                // circle is kept.
                if (circle2d.Transform(transform2d).Result is Circle2d circle2d2)
                {
                    circle2d = circle2d2;
                }
            }

            var newCircle = new CircleEntity(layer, Project.DefaultSecondaryLayers, circle2d);
            if (entities.Any(e => e is CircleEntity existing && CirclesEqual(existing, newCircle)))
            {
                return;
            }

            entities.Add(newCircle);
        }

        /// <summary>
        /// Full ellipses become EllipseEntity objects. Any ellipse whose parameter span is short of
        /// a full turn is handed to ConvertPartialEllipse instead.
        /// </summary>
        public static void ConvertEllipse(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfEllipse ellipse))
            {
                throw new InvalidOperationException("Entity must be an Ellipse.");
            }

            // The major axis length is the length of the MajorAxisEndPoint vector; the minor axis
            // is that length times MinorToMajorRatio. Example: an end point of (3,4) with ratio
            // 0.5 gives 5 and 2.5 in DXF units before conversion.
            var majorAxis = Utilities.ToNative(ellipse.MajorAxisEndPoint.GetLength(), units);
            var minorAxis = majorAxis * ellipse.MinorToMajorRatio;
            // The centre is tested in DXF units, but the axes are tested after conversion to
            // native units.
            if (Math.Abs(ellipse.Center.X) > 1000000 || Math.Abs(ellipse.Center.Y) > 1000000 || Math.Abs(majorAxis) > 1000000 || Math.Abs(minorAxis) > 1000000)
            {
                return;
            }

            // An ellipse with either axis under 0.01 native units is dropped.
            if (majorAxis < 0.01 || minorAxis < 0.01)
            {
                return;
            }

            // The absolute span is compared with 2π minus 0.001. Start 0 with end π, or start π
            // with end 0, both count as partial.
            if (Math.Abs(ellipse.EndParameter - ellipse.StartParameter) < 2 * Math.PI - 0.001)
            {
                ConvertPartialEllipse(ellipse, units, entities, layer);
                return;
            }

            // The rotation comes from the direction of the major-axis vector, taken as a 2D point.
            var majorAxisDirection = Utilities.ToPoint(ellipse.MajorAxisEndPoint, units);
            var angle = majorAxisDirection.Angle;
            // The full-ellipse branch adds an entity only when EndParameter is not within 1e-6 of
            // zero. For example, a span from -2π to 0 produces nothing.
            if (Math.Abs(ellipse.EndParameter) > 1e-6)
            {
                var el = new Ellipse2d(Utilities.ToPoint(ellipse.Center, units), majorAxis, minorAxis, angle);
                if (!ellipse.Transform.Equals(Matrix4D.Identity))
                {
                    var transform2d = Utilities.Transform2dFromTransform4d(ellipse.Transform);
                    if (el.Transform(transform2d).Result is Ellipse2d el2d)
                    {
                        el = el2d;
                    }
                }

                var newEllipse = new EllipseEntity(layer, Project.DefaultSecondaryLayers, el);
                if (entities.Any(e => e is EllipseEntity existing && EllipsesEqual(existing, newEllipse)))
                {
                    return;
                }

                entities.Add(newEllipse);
            }
        }

        /// <summary>
        /// Builds the whole ellipse, finds the points at the DXF start and end parameters, cuts the
        /// ellipse with the chord between them and keeps the pieces that run from start to end.
        /// Those pieces are joined and transformed as one entity.
        /// </summary>
        private static void ConvertPartialEllipse(DxfEllipse dxfEllipse, LengthUnits units, EntityCollection entities, Layer layer)
        {
            var majorAxis = Utilities.ToNative(dxfEllipse.MajorAxisEndPoint.GetLength(), units);
            var minorAxis = majorAxis * dxfEllipse.MinorToMajorRatio;
            var majorAxisDirection = Utilities.ToPoint(dxfEllipse.MajorAxisEndPoint, units);
            var angle = majorAxisDirection.Angle;

            var ellipse = new Ellipse2d(Utilities.ToPoint(dxfEllipse.Center, units), majorAxis, minorAxis, angle);
            // Parametric points in the ellipse's own frame, (a·cos t, b·sin t). Example: a=2, b=1
            // and t=π/2 give (0,1) before rotation and centring.
            var startPoint = new Point2d(majorAxis * Math.Cos(dxfEllipse.StartParameter), minorAxis * Math.Sin(dxfEllipse.StartParameter));
            var endPoint = new Point2d(majorAxis * Math.Cos(dxfEllipse.EndParameter), minorAxis * Math.Sin(dxfEllipse.EndParameter));

            // Rotating by the ellipse rotation and adding the centre moves the points into drawing
            // coordinates.
            startPoint = ellipse.Center + startPoint.Rotate(ellipse.Rotation);
            endPoint = ellipse.Center + endPoint.Rotate(ellipse.Rotation);

            // Each point is snapped to the closest point on the Ellipse2d so that it lies on the
            // exact geometry being split.
            startPoint = ellipse.AtT(ellipse.GetClosestTval(startPoint));
            endPoint = ellipse.AtT(ellipse.GetClosestTval(endPoint));

            // The chord only serves as a cutting tool. It sits on the reference layer with an
            // empty seam and is never added to the collection.
            var lineEntity = new LineEntity(Project.DefaultReferenceLayer, Project.DefaultSecondaryLayers, startPoint, endPoint, Seam.EmptySeam);

            var temp = new EllipseEntity(layer, Project.DefaultSecondaryLayers, ellipse);
            // Splitting uses a 0.011 tolerance. Only pieces that begin at the start point or end
            // at the end point are kept, which leaves out the portion of the ellipse outside the
            // DXF parameter range.
            var results = temp.SplitAtIntersections(lineEntity, 0.011).Result
                .Where(bezier => bezier.Start.IsWithinCircle(startPoint, 0.011) || bezier.End.IsWithinCircle(endPoint, 0.011)).ToList();

            // No match, or more than two pieces, means the split could not be interpreted, and
            // nothing is added.
            if (results.Count == 0 || results.Count > 2)
            {
                return;
            }

            Entity combinedEntity;

            // A single piece already spans from start to end.
            if (results.Count == 1)
            {
                combinedEntity = results[0];
            }
            else
            {
                // Two pieces are joined end to start. If the first does not end where the second
                // begins, they are passed to Combine in reverse order.
                if (results[0].End.IsWithinCircle(results[1].Start, 0.011))
                {
                    combinedEntity = CombineEntitiesTool.Combine(results, 0.011);
                }
                else
                {
                    combinedEntity = CombineEntitiesTool.Combine(new List<ContinuousEntity>
                    {
                        results[1],
                        results[0]
                    }, 0.011);
                }
            }

            if (!dxfEllipse.Transform.Equals(Matrix4D.Identity))
            {
                var transform2d = Utilities.Transform2dFromTransform4d(dxfEllipse.Transform);
                // An entity is transformed in place, so the result of this call is not needed.
                combinedEntity.Transform(transform2d);
            }

            // Unlike full ellipses, the partial result is added without a duplicate check.
            entities.Add(combinedEntity);
        }

        /// <summary>
        /// Converts a DXF line and, when it continues the most recently added line or poly on the
        /// same layer, merges it into that entity instead of adding a separate line.
        /// </summary>
        public static void ConvertLine(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfLine dxfLine))
            {
                throw new InvalidOperationException("Entity must be a Line.");
            }

            var dxfStartpoint = dxfLine.Start;
            var dxfEndpoint = dxfLine.End;
            if (Math.Abs(dxfStartpoint.X) > 1000000 || Math.Abs(dxfStartpoint.Y) > 1000000 || Math.Abs(dxfEndpoint.X) > 1000000 || Math.Abs(dxfEndpoint.Y) > 1000000)
            {
                return;
            }

            // The transform is applied to the 3D DXF points before unit conversion, rather than to
            // the 2D geometry as in the arc and circle paths.
            if (!dxfLine.Transform.Equals(Matrix4D.Identity))
            {
                dxfStartpoint = dxfLine.Transform.Transform(dxfStartpoint);
                dxfEndpoint = dxfLine.Transform.Transform(dxfEndpoint);
            }

            var line = new Line2d(Utilities.ToPoint(dxfStartpoint, units), Utilities.ToPoint(dxfEndpoint, units));
            // Only the last entity in the collection is considered, so lines join only when they
            // are converted one after another.
            if (entities.Any())
            {
                var last = entities.Last();
                if (last is PolyEntity polyEntity)
                {
                    // Example: the last poly ends at (5,0) and the new line runs from (5,0.000001)
                    // to (5,3). The gap is under 1e-5 and the layers match, so (5,3) is appended
                    // to the poly and the line's own start point is dropped.
                    if (polyEntity.Geometry.Last().DistanceTo(line.A) < 1e-5 && polyEntity.Layer == layer)
                    {
                        // The old poly is removed before the duplicate scan, so the scan cannot
                        // match it. If an equal poly already exists, that existing entity stands
                        // in for the extended one.
                        entities.Remove(polyEntity);
                        var newPoly = polyEntity.Geometry;
                        newPoly.Add(line.B);
                        var newPolyEntity = polyEntity.With(geometry: newPoly);
                        if (entities.Any(e => e is PolyEntity existing && PolyLinesEqual(existing, newPolyEntity)))
                        {
                            return;
                        }

                        entities.Add(newPolyEntity);
                        return;
                    }
                }

                if (last is LineEntity lineEntity)
                {
                    // Two consecutive lines on one layer become a three-point poly: the old start,
                    // the shared point (taken from the new line) and the new end. LineOrPoly
                    // therefore always returns a PolyEntity here.
                    if (lineEntity.Geometry.B.DistanceTo(line.A) < 1e-5 && lineEntity.Layer == layer)
                    {
                        entities.Remove(lineEntity);
                        var poly = new Poly2d {lineEntity.A, line.A, line.B};
                        var replacement = LineOrPoly(layer, poly);
                        if (entities.Any(e => e is PolyEntity existing && replacement is PolyEntity replacementPoly && PolyLinesEqual(existing, replacementPoly)))
                        {
                            return;
                        }

                        entities.Add(replacement);
                        return;
                    }
                }
            }

            // No chaining applied. LinesEqual also matches a reversed line, so A→B counts as a
            // duplicate of B→A.
            var newLine = new LineEntity(layer, Project.DefaultSecondaryLayers, line);

            if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, newLine)))
            {
                return;
            }

            entities.Add(newLine);
        }

        /// <summary>
        /// Orients a segment so that the smaller x comes first; when the x values are within 0.01
        /// of each other, the smaller y comes first. Example: (5,2)→(1,7) becomes (1,7)→(5,2), and
        /// (3,9)→(3.005,1) becomes (3.005,1)→(3,9).
        /// </summary>
        private static LineEntity CreateLeftToRightLine(Point2d startPoint, Point2d endPoint, Layer layer)
        {
            var reorderedStartPoint = startPoint;
            var reorderedEndPoint = endPoint;

            if (Math.Abs(startPoint.X - endPoint.X) > 0.01)
            {
                if (startPoint.X > endPoint.X)
                {
                    var temp = startPoint;
                    reorderedStartPoint = endPoint;
                    reorderedEndPoint = temp;
                }
            }
            else
            {
                if (startPoint.Y > endPoint.Y)
                {
                    var temp = startPoint;
                    reorderedStartPoint = endPoint;
                    reorderedEndPoint = temp;
                }
            }

            return new LineEntity(layer, Project.DefaultSecondaryLayers, reorderedStartPoint, reorderedEndPoint);
        }

        /// <summary>
        /// Uses the same filtering and transform as ConvertLine but never chains; it emits an
        /// oriented line.
        /// </summary>
        public static void ConvertLineLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfLine dxfLine))
            {
                throw new InvalidOperationException("Entity must be a Line.");
            }

            var dxfStartpoint = dxfLine.Start;
            var dxfEndpoint = dxfLine.End;
            if (Math.Abs(dxfStartpoint.X) > 1000000 || Math.Abs(dxfStartpoint.Y) > 1000000 || Math.Abs(dxfEndpoint.X) > 1000000 || Math.Abs(dxfEndpoint.Y) > 1000000)
            {
                return;
            }

            if (!dxfLine.Transform.Equals(Matrix4D.Identity))
            {
                dxfStartpoint = dxfLine.Transform.Transform(dxfStartpoint);
                dxfEndpoint = dxfLine.Transform.Transform(dxfEndpoint);
            }

            var startPoint = Utilities.ToPoint(dxfStartpoint, units);
            var endPoint = Utilities.ToPoint(dxfEndpoint, units);

            var newLine = CreateLeftToRightLine(startPoint, endPoint, layer);
            if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, newLine)))
            {
                return;
            }

            entities.Add(newLine);
        }

        /// <summary>
        /// A ray becomes a finite segment from its start point to start plus direction, so the
        /// segment's length equals the length of the direction vector.
        /// </summary>
        public static void ConvertRay(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfRay ray))
            {
                throw new InvalidOperationException("Entity must be a Ray.");
            }

            var dxfStartpoint = ray.StartPoint;
            var dxfEndpoint = ray.StartPoint + ray.Direction;
            // Both the start point and the computed second point must lie within ±1,000,000 in DXF
            // units.
            if (Math.Abs(dxfStartpoint.X) > 1000000 || Math.Abs(dxfStartpoint.Y) > 1000000 || Math.Abs(dxfEndpoint.X) > 1000000 || Math.Abs(dxfEndpoint.Y) > 1000000)
            {
                return;
            }

            if (!dxfEntity.Transform.Equals(Matrix4D.Identity))
            {
                dxfStartpoint = ray.Transform.Transform(dxfStartpoint);
                dxfEndpoint = ray.Transform.Transform(dxfEndpoint);
            }

            var line = new Line2d(Utilities.ToPoint(dxfStartpoint, units), Utilities.ToPoint(dxfEndpoint, units));
            var newLine = new LineEntity(layer, Project.DefaultSecondaryLayers, line);

            if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, newLine)))
            {
                return;
            }

            entities.Add(newLine);
        }

        /// <summary>
        /// Same segment as ConvertRay, with endpoints ordered by CreateLeftToRightLine.
        /// </summary>
        public static void ConvertRayLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfRay ray))
            {
                throw new InvalidOperationException("Entity must be a Ray.");
            }

            var dxfStartpoint = ray.StartPoint;
            var dxfEndpoint = ray.StartPoint + ray.Direction;
            if (Math.Abs(dxfStartpoint.X) > 1000000 || Math.Abs(dxfStartpoint.Y) > 1000000 || Math.Abs(dxfEndpoint.X) > 1000000 || Math.Abs(dxfEndpoint.Y) > 1000000)
            {
                return;
            }

            if (!dxfEntity.Transform.Equals(Matrix4D.Identity))
            {
                dxfStartpoint = ray.Transform.Transform(dxfStartpoint);
                dxfEndpoint = ray.Transform.Transform(dxfEndpoint);
            }

            var startPoint = Utilities.ToPoint(dxfStartpoint, units);
            var endPoint = Utilities.ToPoint(dxfEndpoint, units);

            var newLine = CreateLeftToRightLine(startPoint, endPoint, layer);
            if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, newLine)))
            {
                return;
            }

            entities.Add(newLine);
        }

        /// <summary>
        /// An XLine is cut to the same finite segment as a ray: from StartPoint to StartPoint plus
        /// Direction, extending one way only.
        /// </summary>
        public static void ConvertXLine(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfXLine xLine))
            {
                throw new InvalidOperationException("Entity must be an XLine.");
            }

            var dxfStartpoint = xLine.StartPoint;
            var dxfEndpoint = xLine.StartPoint + xLine.Direction;
            if (Math.Abs(dxfStartpoint.X) > 1000000 || Math.Abs(dxfStartpoint.Y) > 1000000 || Math.Abs(dxfEndpoint.X) > 1000000 || Math.Abs(dxfEndpoint.Y) > 1000000)
            {
                return;
            }

            if (!xLine.Transform.Equals(Matrix4D.Identity))
            {
                dxfStartpoint = xLine.Transform.Transform(dxfStartpoint);
                dxfEndpoint = xLine.Transform.Transform(dxfEndpoint);
            }

            var line = new Line2d(Utilities.ToPoint(dxfStartpoint, units), Utilities.ToPoint(dxfEndpoint, units));
            var newLine = new LineEntity(layer, Project.DefaultSecondaryLayers, line);
            if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, newLine)))
            {
                return;
            }

            entities.Add(newLine);
        }

        /// <summary>
        /// Same segment as ConvertXLine, with endpoints ordered left to right.
        /// </summary>
        public static void ConvertXLineLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfXLine xLine))
            {
                throw new InvalidOperationException("Entity must be an XLine.");
            }

            var dxfStartpoint = xLine.StartPoint;
            var dxfEndpoint = xLine.StartPoint + xLine.Direction;
            if (Math.Abs(dxfStartpoint.X) > 1000000 || Math.Abs(dxfStartpoint.Y) > 1000000 || Math.Abs(dxfEndpoint.X) > 1000000 || Math.Abs(dxfEndpoint.Y) > 1000000)
            {
                return;
            }

            if (!xLine.Transform.Equals(Matrix4D.Identity))
            {
                dxfStartpoint = xLine.Transform.Transform(dxfStartpoint);
                dxfEndpoint = xLine.Transform.Transform(dxfEndpoint);
            }

            var startPoint = Utilities.ToPoint(dxfStartpoint, units);
            var endPoint = Utilities.ToPoint(dxfEndpoint, units);

            var newLine = CreateLeftToRightLine(startPoint, endPoint, layer);
            if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, newLine)))
            {
                return;
            }

            entities.Add(newLine);
        }

        /// <summary>
        /// Adds a point entity whose size comes from the DXF thickness or, when that is zero, from
        /// the load options. No duplicate check is made.
        /// </summary>
        public static void ConvertPoint(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer, DxfLoadOptions options, ImportLayers importLayers)
        {
            if (!(dxfEntity is DxfPoint point))
            {
                throw new InvalidOperationException("Entity must be a Point.");
            }

            var position = point.Position;
            // The range check uses the position before the transform is applied.
            if (Math.Abs(position.X) > 1000000 || Math.Abs(position.Y) > 1000000)
            {
                return;
            }

            // ValidateLayer may replace the layer with one suited to point entities; the returned
            // layer is the one used from here on.
            layer = importLayers.ValidateLayer(layer, typeof(PointEntity));
            var pointSize = Utilities.ToNative(point.Thickness, units);
            if (pointSize == 0)
            {
                pointSize = options.DefaultPointSize;
            }

            // The render size never goes below 0.0195. Example: a thickness that converts to 0.01
            // renders at 0.0195, and 0.05 stays 0.05.
            var renderSize = Math.Max(pointSize, 0.0195);
            if (!point.Transform.Equals(Matrix4D.Identity))
            {
                position = point.Transform.Transform(position);
            }

            entities.Add(new PointEntity(layer, Project.DefaultSecondaryLayers, Utilities.ToPoint(position, units), 0, new NonnegativeDouble(renderSize, 1e-5)));
        }

        /// <summary>
        /// Walks the vertices, collecting straight segments into a Poly2d. Each segment with a
        /// bulge flushes the pending run through LineOrPoly and emits its own ArcEntity, so one DXF
        /// polyline can yield several entities.
        /// </summary>
        private static IEnumerable<Entity> CreatePolyline(IList<CallabexVertex> vertices, Layer layer, bool isClosed)
        {
            var entities = new List<Entity>();
            // For a closed shape with more than two vertices, the first vertex is appended to the
            // caller's list, which modifies that list; a closed shape with two or fewer vertices
            // is left open.
            if (vertices.Count > 2 & isClosed)
            {
                vertices.Add(vertices[0]);
            }

            var firstpoint = vertices[0].Point;
            var poly = new Poly2d {firstpoint};
            var startpoint = firstpoint;
            // A DXF bulge belongs to the vertex where its segment starts, so angle always holds
            // the bulge of the current segment's start vertex.
            var angle = vertices[0].Bulge;
            for (var i = 1; i < vertices.Count; i++)
            {
                var endpoint = vertices[i].Point;
                // An out-of-range vertex is skipped without moving startpoint or angle, so the
                // next valid vertex connects straight from the previous one using the earlier
                // bulge.
                if (Math.Abs(endpoint.X) > 1000000 || Math.Abs(endpoint.Y) > 1000000)
                {
                    continue;
                }

                // A vertex within 1e-3 of the previous one is merged into it, and its bulge is
                // used for the next segment. When that merged vertex is the closing copy, the
                // run's last point is replaced with the first point so the ring closes exactly.
                if (startpoint.DistanceTo(endpoint) < 1e-3)
                {
                    if (i == vertices.Count - 1 & isClosed && poly.Count > 0)
                    {
                        poly.RemoveAt(poly.Count - 1);
                        poly.Add(firstpoint);
                    }

                    angle = vertices[i].Bulge;
                    continue;
                }

                // The arc's middle point lies off the chord midpoint by the chord turned by
                // Rotate(0,-1) and scaled by half the bulge. Under the DXF rule (bulge = tan of a
                // quarter of the included angle), a chord of 2 with bulge 1 puts that point 1 away
                // from the chord, which is a half circle.
                if (Math.Abs(angle) > 1e-3)
                {
                    var delta = endpoint - startpoint;
                    delta = delta.Rotate(0, -1);
                    delta = delta * angle / 2;
                    var arcpoint = startpoint.Center(endpoint) + delta;
                    var arc = new Arc2d(startpoint, arcpoint, endpoint);
                    // An arc sweeping more than a full turn is not emitted; the segment then falls
                    // through and is kept as a straight point of the run.
                    if (Math.Abs(arc.SweepAngle) <= 2 * Math.PI + 1e-6)
                    {
                        // The pending straight run is flushed only when it has at least two
                        // points, then a new empty run starts. The arc's end point is added below,
                        // so the next run begins where the arc ends.
                        if (poly.Count > 1)
                        {
                            entities.Add(LineOrPoly(layer, poly));
                        }

                        entities.Add(new ArcEntity(layer, Project.DefaultSecondaryLayers, arc));
                        poly = new Poly2d();
                    }
                }

                poly.Add(endpoint);
                startpoint = endpoint;
                angle = vertices[i].Bulge;
            }

            // The final run is flushed; a run holding one point is dropped.
            if (poly.Count > 1)
            {
                entities.Add(LineOrPoly(layer, poly));
            }

            return entities;
        }

        /// <summary>
        /// Converts a classic 2D polyline through CreatePolyline, after applying any transform to
        /// its vertices.
        /// </summary>
        public static void ConvertPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfPolyline2D dxfPoly))
            {
                throw new InvalidOperationException("Entity must be a Polyline.");
            }

            var dxfVertices = dxfPoly.Vertices;
            if (dxfVertices.Count == 0)
            {
                return;
            }

            if (!dxfPoly.Transform.Equals(Matrix4D.Identity))
            {
                // Each vertex's position is transformed and its bulge is kept, turned the other way
                // when the transform mirrors.
                var bulgeSign = Math.Sign(dxfPoly.Transform.M00 * dxfPoly.Transform.M11 - dxfPoly.Transform.M01 * dxfPoly.Transform.M10);
                // Math.Sign of the upper-left 2×2 determinant decides the bulge sign. A mirror in
                // x (M00 = -1, M11 = 1) gives -1; a zero determinant gives 0, which makes every
                // segment straight.
                dxfVertices = new DxfVertex2DCollection(dxfPoly.Vertices.Select(vertex => new DxfVertex2D(dxfPoly.Transform.Transform(vertex.Position)) { Bulge = bulgeSign * vertex.Bulge }));
            }

            // The vertices are converted to native units here, after the transform has been
            // applied in DXF units.
            var vertices = CallabexVertex.ToCallabexVertices(dxfVertices, units);
            var polyEntities = CreatePolyline(vertices, layer, dxfPoly.Closed);
            // Each resulting entity is checked against the whole collection, including entities
            // just added from the same polyline.
            AddUniqueEntities(entities, polyEntities);
        }

        /// <summary>
        /// Returns an ArcEntity for a bulged segment or an oriented line for a straight one. Arcs
        /// are not reoriented.
        /// </summary>
        private static Entity CreateLeftToRightSegment(Point2d startPoint, Point2d endPoint, double bulge, Layer layer)
        {
            if (Math.Abs(bulge) > 0.001)
            {
                var delta = endPoint - startPoint;
                delta = delta.Rotate(0, -1);
                delta = delta * bulge / 2;
                var arcPoint = startPoint.Center(endPoint) + delta;
                var arc = new Arc2d(startPoint, arcPoint, endPoint);
                // Arcs sweeping more than a half turn (plus 1e-6) give null and are left out.
                // Under the DXF bulge rule that means a bulge larger than 1 in size, which is a
                // tighter limit than CreatePolyline's full turn.
                return Math.Abs(arc.SweepAngle) <= Math.PI + 1e-6
                    ? new ArcEntity(layer, Project.DefaultSecondaryLayers, arc)
                    : null;
            }

            return CreateLeftToRightLine(startPoint, endPoint, layer);
        }

        /// <summary>
        /// Emits one entity per consecutive vertex pair, each using the earlier vertex's bulge.
        /// Close or repeated vertices are not merged, unlike in CreatePolyline.
        /// </summary>
        private static IList<Entity> CreateLeftToRightSegments(IList<CallabexVertex> vertices, Layer layer, bool isClosed)
        {
            var entities = new List<Entity>();
            // The closing vertex is appended to the caller's list, as in CreatePolyline.
            if (vertices.Count > 2 & isClosed)
            {
                vertices.Add(vertices[0]);
            }

            for (var i = 1; i < vertices.Count; i++)
            {
                var lineEntity = CreateLeftToRightSegment(vertices[i - 1].Point, vertices[i].Point, vertices[i - 1].Bulge, layer);
                if (lineEntity != null)
                {
                    entities.Add(lineEntity);
                }
            }

            return entities;
        }

        /// <summary>
        /// Same vertex preparation as ConvertPolyline, but each segment becomes a separate oriented
        /// line or arc.
        /// </summary>
        public static void ConvertPolylineLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfPolyline2D dxfPoly))
            {
                throw new InvalidOperationException("Entity must be a Polyline.");
            }

            var dxfVertices = dxfPoly.Vertices;
            if (dxfVertices.Count == 0)
            {
                return;
            }

            if (!dxfPoly.Transform.Equals(Matrix4D.Identity))
            {
                var bulgeSign = Math.Sign(dxfPoly.Transform.M00 * dxfPoly.Transform.M11 - dxfPoly.Transform.M01 * dxfPoly.Transform.M10);
                dxfVertices = new DxfVertex2DCollection(dxfVertices.Select(vertex => new DxfVertex2D(dxfPoly.Transform.Transform(vertex.Position)) { Bulge = bulgeSign * vertex.Bulge }));
            }

            var vertices = CallabexVertex.ToCallabexVertices(dxfVertices, units);
            var lineEntities = CreateLeftToRightSegments(vertices, layer, dxfPoly.Closed);
            AddUniqueEntities(entities, lineEntities);
        }

        /// <summary>
        /// The transform is applied to the lightweight vertices; each bulge is copied as is,
        /// without the determinant-based sign used for 2D polylines.
        /// </summary>
        public static void ConvertLwPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfLwPolyline dxfPoly))
            {
                throw new InvalidOperationException("Entity must be a light weight Polyline.");
            }

            var dxfVertices = dxfPoly.Vertices;
            if (dxfVertices.Count == 0)
            {
                return;
            }

            if (!dxfPoly.Transform.Equals(Matrix4D.Identity))
            {
                dxfVertices = new DxfLwPolyline.VertexCollection(
                    dxfPoly.Vertices.Select(vertex => new DxfLwPolyline.Vertex(dxfPoly.Transform.Transform(vertex.Position), vertex.Bulge)));
            }

            var vertices = CallabexVertex.ToCallabexVertices(dxfVertices, units);
            var polyEntities = CreatePolyline(vertices, layer, dxfPoly.Closed);
            AddUniqueEntities(entities, polyEntities);
        }

        /// <summary>
        /// Same preparation as ConvertLwPolyline, producing separate oriented segments.
        /// </summary>
        public static void ConvertLwPolylineLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfLwPolyline dxfPoly))
            {
                throw new InvalidOperationException("Entity must be a light weight Polyline.");
            }

            var dxfVertices = dxfPoly.Vertices;
            if (dxfVertices.Count == 0)
            {
                return;
            }

            if (!dxfPoly.Transform.Equals(Matrix4D.Identity))
            {
                dxfVertices = new DxfLwPolyline.VertexCollection(
                    dxfPoly.Vertices.Select(vertex => new DxfLwPolyline.Vertex(dxfPoly.Transform.Transform(vertex.Position), vertex.Bulge)));
            }

            var vertices = CallabexVertex.ToCallabexVertices(dxfVertices, units);
            var lineEntities = CreateLeftToRightSegments(vertices, layer, dxfPoly.Closed);
            AddUniqueEntities(entities, lineEntities);
        }

        /// <summary>
        /// The rebuilt vertices hold only transformed positions before they are converted and
        /// passed to CreatePolyline.
        /// </summary>
        public static void ConvertPolyline3D(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfPolyline3D dxfPoly))
            {
                throw new InvalidOperationException("Entity must be a Polyline3D.");
            }

            var dxfVertices = dxfPoly.Vertices;
            if (dxfVertices.Count == 0)
            {
                return;
            }

            if (!dxfPoly.Transform.Equals(Matrix4D.Identity))
            {
                dxfVertices = new DxfVertex3DCollection(dxfPoly.Vertices.Select(vertex => new DxfVertex3D(dxfPoly.Transform.Transform(vertex.Position))));
            }

            var vertices = CallabexVertex.ToCallabexVertices(dxfVertices, units);
            var polyEntities = CreatePolyline(vertices, layer, dxfPoly.Closed);
            AddUniqueEntities(entities, polyEntities);
        }

        /// <summary>
        /// Same preparation as ConvertPolyline3D, producing separate oriented segments.
        /// </summary>
        public static void ConvertPolyline3DLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfPolyline3D dxfPoly))
            {
                throw new InvalidOperationException("Entity must be a Polyline3D.");
            }

            var dxfVertices = dxfPoly.Vertices;
            if (dxfVertices.Count == 0)
            {
                return;
            }

            if (!dxfPoly.Transform.Equals(Matrix4D.Identity))
            {
                dxfVertices = new DxfVertex3DCollection(dxfVertices.Select(vertex => new DxfVertex3D(dxfPoly.Transform.Transform(vertex.Position))));
            }

            var vertices = CallabexVertex.ToCallabexVertices(dxfVertices, units);
            var lineEntities = CreateLeftToRightSegments(vertices, layer, dxfPoly.Closed);
            AddUniqueEntities(entities, lineEntities);
        }

        /// <summary>
        /// A solid's points are always treated as a closed outline.
        /// </summary>
        public static void ConvertSolid(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfSolid dxfSolid))
            {
                throw new InvalidOperationException("Entity must be a Solid.");
            }

            var vertices = dxfSolid.Points;
            if (!dxfSolid.Transform.Equals(Matrix4D.Identity))
            {
                // The transformed points replace the original list before unit conversion.
                vertices = new List<Point3D>(dxfSolid.Points.Select(vertex => dxfSolid.Transform.Transform(vertex)));
            }

            var callabexPoints = CallabexVertex.ToCallabexVertices(vertices, units);
            var polyEntities = CreatePolyline(callabexPoints, layer, true);
            AddUniqueEntities(entities, polyEntities);
        }

        /// <summary>
        /// Same closed outline as ConvertSolid, emitted as separate oriented segments.
        /// </summary>
        public static void ConvertSolidLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfSolid dxfSolid))
            {
                throw new InvalidOperationException("Entity must be a Solid.");
            }

            var vertices = dxfSolid.Points;
            if (!dxfSolid.Transform.Equals(Matrix4D.Identity))
            {
                vertices = new List<Point3D>(dxfSolid.Points.Select(vertex => dxfSolid.Transform.Transform(vertex)));
            }

            var callabexPoints = CallabexVertex.ToCallabexVertices(vertices, units);
            var lineEntities = CreateLeftToRightSegments(callabexPoints, layer, true);
            AddUniqueEntities(entities, lineEntities);
        }

        /// <summary>
        /// Cubic, non-periodic splines that have fit points are rebuilt from those fit points.
        /// Every other spline is built from its control points, knots and weights through
        /// NurbsConverter, or reduced to a line when it has only two distinct points.
        /// </summary>
        public static void ConvertSpline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfSpline dxfSpline))
            {
                throw new InvalidOperationException("Entity must be an Spline.");
            }

            var vertices = dxfSpline.FitPoints;
            if (!dxfSpline.Transform.Equals(Matrix4D.Identity))
            {
                vertices = new List<Point3D>(dxfSpline.FitPoints.Select(vertex => dxfSpline.Transform.Transform(vertex)));
            }

            // This path needs at least one fit point, degree 3 and a non-periodic spline.
            if (vertices.Any() && dxfSpline.Degree == 3 && !dxfSpline.IsPeriodic)
            {
                var points = new List<Point2d>(vertices.Select(pt => Utilities.ToPoint(pt, units)));
                var poly = new List<Point2d>
                {
                    points.First()
                };
                // Each fit point closer than 0.01 to the last kept point is skipped. Example:
                // (0,0), (0.005,0), (1,0) keep (0,0) and (1,0).
                for (var i = 1; i < points.Count; i++)
                {
                    if (points[i].DistanceTo(poly.Last()) >= 0.01)
                    {
                        poly.Add(points[i]);
                    }
                }

                // Four or more distinct points make a Spline2d; this branch adds it without a
                // duplicate check.
                if (poly.Count >= 4)
                {
                    if (dxfSpline.Closed)
                    {
                        // A closed spline gets its first point appended unless the last point is
                        // already within 0.01 of it.
                        if (poly.Last().DistanceTo(poly.First()) > 0.01)
                        {
                            poly.Add(poly.First());
                        }
                    }

                    var spline = new Spline2d(poly, dxfSpline.Closed);
                    entities.Add(new SplineEntity(layer, Project.DefaultSecondaryLayers, spline));
                }
                else
                {
                    if (dxfSpline.Closed)
                    {
                        if (poly.Last().DistanceTo(poly.First()) > 0.01)
                        {
                            poly.Add(poly.First());
                        }
                    }

                    var poly2D = new Poly2d(poly);
                    // With fewer than four points the fit points become a line or a poly. Only a
                    // poly result is checked for duplicates; a line result is added directly.
                    var newPoly = LineOrPoly(layer, poly2D);
                    if (entities.Any(e => e is PolyEntity existing && newPoly is PolyEntity newPoly2 && PolyLinesEqual(existing, newPoly2)))
                    {
                        return;
                    }

                    entities.Add(newPoly);
                }
            }
            else
            {
                var points = new List<Point2d>(vertices.Select(pt => Utilities.ToPoint(pt, units)));
                if (points.Count == 0)
                {
                    // Without fit points, the interaction control points are used, copied from X
                    // and Y directly.
                    if (dxfSpline.InteractionControlPoints.Count == 0)
                    {
                        return;
                    }

                    for (var i = 0; i < dxfSpline.InteractionControlPoints.Count; i++)
                    {
                        var pt = dxfSpline.InteractionControlPoints.Get(i);
                        points.Add(new Point2d(pt.X, pt.Y));
                    }
                }

                var poly = new List<Point2d>
                {
                    points.First()
                };
                for (var i = 1; i < points.Count; i++)
                {
                    if (points[i].DistanceTo(poly.Last()) >= 0.01)
                    {
                        poly.Add(points[i]);
                    }
                }

                // Fewer than two distinct points give nothing.
                if (poly.Count < 2)
                {
                    return;
                }

                // Exactly two distinct points become a single line, with a duplicate check.
                if (poly.Count == 2)
                {
                    var newLine = new LineEntity(layer, Project.DefaultSecondaryLayers, poly[0], poly[1]);
                    if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, newLine)))
                    {
                        return;
                    }

                    entities.Add(newLine);
                }
                else
                {
                    // With more than two points, the curves come from the control points, knots
                    // and weights read from the DXF spline; each list goes through the unit
                    // helpers.
                    var controlPoints = new List<Point2d>(dxfSpline.ControlPoints.Select(pt => Utilities.ToPoint(pt, units)));
                    var knots = new List<double>(dxfSpline.Knots.Select(pt => Utilities.ToNative(pt, units)));
                    var weights = new List<double>(dxfSpline.Weights.Select(pt => Utilities.ToNative(pt, units)));
                    var nurbsConverter = new NurbsConverter(controlPoints, knots, weights);
                    var curves = new List<Curve2d>(nurbsConverter.GetCurves());
                    foreach (var curve in curves)
                    {
                        // A null curve from the converter is skipped. Each other curve becomes its
                        // own entity, added without a duplicate check.
                        if (curve == null)
                        {
                            continue;
                        }

                        entities.Add(curve.GetEntity(layer, Project.DefaultSecondaryLayers, null, null));
                    }
                }
            }
        }

        /// <summary>
        /// Builds an entity from a spline-fit 2D polyline according to its spline type. It returns
        /// null for unknown types or for fewer than two points after the transform.
        /// </summary>
        private static Entity CreatePolyline2DSpline(DxfEntity dxfEntity, LengthUnits units, Layer layer)
        {
            if (!(dxfEntity is DxfPolyline2DSpline dxfSpline))
            {
                throw new InvalidOperationException("Entity must be an Spline.");
            }

            Point2d firstControlPoint, lastControlPoint;
            List<Point2d> controlPoints;
            switch (dxfSpline.SplineType)
            {
                case SplineType.None:
                case SplineType.CubicBSpline:
                    // For none and cubic types, the approximation points are used as the geometry.
                    firstControlPoint = Utilities.ToPoint(dxfSpline.ApproximationPoints.First(), units);
                    lastControlPoint = Utilities.ToPoint(dxfSpline.ApproximationPoints.Last(), units);
                    // Distinct removes repeated points, which also drops an exact closing copy of
                    // the first point. When the first and last points are within 0.011, the last
                    // point is re-added. Example: A,B,C,A becomes A,B,C and then A,B,C,A.
                    controlPoints = new List<Point2d>(dxfSpline.ApproximationPoints.Select(pt => Utilities.ToPoint(pt, units)).Distinct());
                    if (firstControlPoint.IsWithinCircle(lastControlPoint, 0.011))
                    {
                        controlPoints.Add(lastControlPoint);
                    }

                    var poly = new Poly2d(controlPoints);
                    if (!dxfSpline.Transform.Equals(Matrix4D.Identity))
                    {
                        var transform2d = Utilities.Transform2dFromTransform4d(dxfSpline.Transform);
                        if (poly.Transform(transform2d).Result is Poly2d poly2d)
                        {
                            poly = poly2d;
                        }
                    }

                    if (poly.Count < 2)
                    {
                        return null;
                    }

                    // Two or three points give a line or a poly; four or more give a SplineEntity
                    // through the points.
                    if (poly.Count < 4)
                    {
                        return LineOrPoly(layer, poly);
                    }

                    return new SplineEntity(layer, Project.DefaultSecondaryLayers, poly, dxfSpline.Closed);
                case SplineType.QuadraticBSpline:
                    firstControlPoint = Utilities.ToPoint(dxfSpline.ControlPoints.First(), units);
                    lastControlPoint = Utilities.ToPoint(dxfSpline.ControlPoints.Last(), units);
                    controlPoints = new List<Point2d>(dxfSpline.ControlPoints.Select(pt => Utilities.ToPoint(pt, units)).Distinct());
                    if (firstControlPoint.IsWithinCircle(lastControlPoint, 0.011))
                    {
                        controlPoints.Add(lastControlPoint);
                    }

                    // For the quadratic type, every distinct control point goes into one Bezier2d,
                    // which is wrapped in a Spline2d.
                    var spline = new Spline2d(new List<Bezier2d>
                    {
                        new Bezier2d(controlPoints.ToArray())
                    }, dxfSpline.Closed);
                    if (!dxfSpline.Transform.Equals(Matrix4D.Identity))
                    {
                        var transform2d = Utilities.Transform2dFromTransform4d(dxfSpline.Transform);
                        if (spline.Transform(transform2d).Result is Spline2d spline2d)
                        {
                            spline = spline2d;
                        }
                    }

                    return new SplineEntity(layer, Project.DefaultSecondaryLayers, spline);
                case SplineType.Bezier:
                    firstControlPoint = Utilities.ToPoint(dxfSpline.ControlPoints.First(), units);
                    lastControlPoint = Utilities.ToPoint(dxfSpline.ControlPoints.Last(), units);
                    controlPoints = new List<Point2d>(dxfSpline.ControlPoints.Select(pt => Utilities.ToPoint(pt, units)).Distinct());
                    if (firstControlPoint.IsWithinCircle(lastControlPoint, 0.011))
                    {
                        controlPoints.Add(lastControlPoint);
                    }

                    // For the Bezier type, the same control-point list becomes a bare
                    // BezierEntity.
                    var bezier = new Bezier2d(controlPoints.ToArray());
                    if (!dxfSpline.Transform.Equals(Matrix4D.Identity))
                    {
                        var transform2d = Utilities.Transform2dFromTransform4d(dxfSpline.Transform);
                        if (bezier.Transform(transform2d).Result is Bezier2d bezier2d)
                        {
                            bezier = bezier2d;
                        }
                    }

                    return new BezierEntity(layer, Project.DefaultSecondaryLayers, bezier);
                // For any other spline type, callers add nothing.
                default:
                    return null;
            }
        }

        public static void ConvertPolyline2DSpline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            var entity = CreatePolyline2DSpline(dxfEntity, units, layer);
            // EntitiesAreEqual compares only lines, polys, arcs, circles and ellipses, so spline
            // and Bezier results are never treated as duplicates.
            if (entity != null && !entities.Any(e => EntitiesAreEqual(e, entity)))
            {
                entities.Add(entity);
            }
        }

        public static void ConvertPolyline2DSplineLeftToRight(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            var entity = CreatePolyline2DSpline(dxfEntity, units, layer);
            // A poly result is broken into oriented lines, each checked for duplicates. Any other
            // non-null result is added without a check.
            if (entity is PolyEntity polyEntity)
            {
                foreach (var segment in polyEntity.Geometry.PolygonSegments)
                {
                    var line = CreateLeftToRightLine(segment.A, segment.B, layer);
                    if (line == null)
                    {
                        continue;
                    }

                    if (entities.Any(e => e is LineEntity existing && LinesEqual(existing, line)))
                    {
                        continue;
                    }

                    entities.Add(line);
                }
            }
            else if (entity != null)
            {
                entities.Add(entity);
            }
        }

        /// <summary>
        /// Cleans DXF text for the default font: it removes a leading \f font tag, upper-cases the
        /// text, turns curly double quotes into straight ones and keeps only characters the default
        /// font can draw.
        /// </summary>
        private static string ValidateDxfString(string dxfString)
        {
            // Strip out a leading font tag (starts with \f and ends with a semicolon)
            if (dxfString.Length > 3 && dxfString.Substring(0, 2).Equals(@"\f", StringComparison.OrdinalIgnoreCase))
            {
                // The cut happens at the first semicolon anywhere in the string, not only at one
                // belonging to the tag. Example: @"\fArial;abc" keeps "abc".
                var index = dxfString.IndexOf(';');
                if (index >= 0)
                {
                    // A tag that ends the string leaves an empty result.
                    dxfString = dxfString.Length <= index + 1 ? string.Empty : dxfString.Substring(index + 1);
                }
            }

            // Strip out any unrecognised characters
            return new string(dxfString.ToUpper().Replace('”', '"').Replace('“', '"').Where(c => Font.GetDefault().GetCharacter(c) != null).ToArray());
        }

        /// <summary>
        /// Produces a barcode when barcode output is requested and a printer layer exists;
        /// otherwise it produces a text entity placed from its unrotated bounds and the DXF
        /// rotation. No range check, duplicate check or transform is applied.
        /// </summary>
        public static void ConvertText(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer, ImportLayers importLayers,
            ConvertTextElementOption textElementOption = ConvertTextElementOption.Disabled)
        {
            if (!(dxfEntity is DxfText textEntity))
            {
                throw new InvalidOperationException("Entity must be Text.");
            }

            var text = ValidateDxfString(textEntity.SimplifiedText);
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            var position = Utilities.ToPoint(textEntity.AlignmentPoint1, units);
            // The layer is validated before the barcode branch, but a barcode always goes on the
            // default print layer.
            layer = importLayers.ValidateLayer(layer, typeof(TextEntity));
            if (textElementOption != ConvertTextElementOption.Disabled && importLayers.HasPrinter())
            {
                var size = Utilities.ToNative(textEntity.Height, units);
                var showText = textElementOption == ConvertTextElementOption.BarcodeWithText;
                var barcode = new BarcodeEntity(Project.DefaultPrintLayer, Project.DefaultSecondaryLayers, position, 0, text, size, showText);
                var bounds = barcode.GetBounds();
                var center = Importer.FindCenterOfRotatedText(barcode.Center, bounds.Height, bounds.Width, textEntity.Rotation, units);
                // The centre is shifted right by half the size plus 25/400 = 0.0625. Example: a
                // size of 0.4 moves it by 0.2625.
                var offsetCenter = new Point2d(center.X + size / 2 + 25d / 400, center.Y);
                entities.Add(barcode.With(center: offsetCenter));

                return;
            }

            // The text is first built with rotation 0 so that GetBounds measures the unrotated
            // box. Importer.FindCenterOfRotatedText then gives the centre once the DXF rotation is
            // applied.
            var transientText = new TextEntity(
                layer,
                Project.DefaultSecondaryLayers,
                position,
                0,
                text,
                Utilities.ToNative(textEntity.Height, units));
            var transientBounds = transientText.GetBounds();
            var newCenter = Importer.FindCenterOfRotatedText(transientText.Center, transientBounds.Height, transientBounds.Width, textEntity.Rotation, units);
            var newRotation = textEntity.Rotation;
            entities.Add(transientText.With(center: newCenter, rotation: newRotation));
        }

        public static void ConvertMText(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer, ImportLayers importLayers,
            ConvertTextElementOption textElementOption = ConvertTextElementOption.Disabled)
        {
            if (!(dxfEntity is DxfMText dxfMText))
            {
                throw new InvalidOperationException("Entity must be multiline Text.");
            }

            var text = ValidateDxfString(dxfMText.SimplifiedText);
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // The rotation is the angle of the MText X axis. Example: an axis of (0,1) gives π/2.
            var angle = Math.Atan2(dxfMText.XAxis.Y, dxfMText.XAxis.X);
            // The position comes from this class's FindCenterOfRotatedText, using the insertion
            // point and the DXF text bounds.
            var position = FindCenterOfRotatedText(dxfMText.InsertionPoint, dxfMText.TextBounds, angle, units);
            if (textElementOption != ConvertTextElementOption.Disabled && importLayers.HasPrinter())
            {
                var showText = textElementOption == ConvertTextElementOption.BarcodeWithText;
                // MText barcodes use a fixed size of 0.5 and keep the text angle.
                var barcode = new BarcodeEntity(Project.DefaultPrintLayer, Project.DefaultSecondaryLayers, position, angle, text, 0.5, showText);
                entities.Add(barcode);
                return;
            }

            // The layer is validated only for the text path, after the barcode branch has
            // returned.
            layer = importLayers.ValidateLayer(layer, typeof(TextEntity));
            entities.Add(new TextEntity(
                layer,
                Project.DefaultSecondaryLayers,
                position,
                angle,
                text,
                Utilities.ToNative(dxfMText.Height, units)));
        }

        /// <summary>
        /// Only checks the type; attribute definitions add nothing to the collection.
        /// </summary>
        public static void ConvertAttributeDefinition(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Layer layer)
        {
            if (!(dxfEntity is DxfAttributeDefinition))
            {
                throw new InvalidOperationException("Entity must be Attribute Definition.");
            }
        }

        /// <summary>
        /// Rotates the text's bounds box and gives a point offset from the insertion point by the
        /// center of that box. The offset is added for any angle.
        /// </summary>
        public static Point2d FindCenterOfRotatedText(Point3D bottomRight, Bounds2D bounds, double angle, LengthUnits units)
        {
            // Example: bounds (0,0)–(4,2) rotated by π/2 give the corners (0,0), (0,4), (-2,0) and
            // (-2,4), so the box centre (-1,2), after unit conversion, is added to the converted
            // insertion point.
            var matrix = Transformation2D.Rotate(angle);
            var rect = new RectangularBounds(new[]
            {
                Utilities.ToPoint(matrix.Transform(bounds.Min), units), Utilities.ToPoint(matrix.Transform(new Point2D(bounds.Max.X, bounds.Min.Y)), units),
                Utilities.ToPoint(matrix.Transform(new Point2D(bounds.Min.X, bounds.Max.Y)), units), Utilities.ToPoint(matrix.Transform(bounds.Max), units)
            });

            return Utilities.ToPoint(bottomRight, units) + new Point2d(rect.Center.X, rect.Center.Y);
        }

        /// <summary>
        /// Both entities must have exactly the same runtime type. Only the five kinds below are
        /// compared; any other kind is never equal.
        /// </summary>
        private static bool EntitiesAreEqual(Entity x, Entity y)
        {
            if (x.GetType() != y.GetType())
            {
                return false;
            }

            if (x is LineEntity lineX && y is LineEntity lineY)
            {
                return LinesEqual(lineX, lineY);
            }

            if (x is PolyEntity polyX && y is PolyEntity polyY)
            {
                return PolyLinesEqual(polyX, polyY);
            }

            if (x is ArcEntity arcX && y is ArcEntity arcY)
            {
                return ArcsEqual(arcX, arcY);
            }

            if (x is CircleEntity circleX && y is CircleEntity circleY)
            {
                return CirclesEqual(circleX, circleY);
            }

            if (x is EllipseEntity ellipseX && y is EllipseEntity ellipseY)
            {
                return EllipsesEqual(ellipseX, ellipseY);
            }

            return false;
        }

        /// <summary>
        /// An entity with any secondary layer or dynamic entity is never equal, so only plain
        /// entities are detected as duplicates. Layer and seam must match, and the endpoints must
        /// agree within 0.011 in either direction. Example: (0,0)→(1,0) equals (1.005,0)→(0,0).
        /// </summary>
        private static bool LinesEqual(LineEntity x, LineEntity y)
        {
            if (x.SecondaryLayers.Count > 0 || y.SecondaryLayers.Count > 0 || x.DynamicEntities.Count > 0 || y.DynamicEntities.Count > 0)
            {
                return false;
            }

            if (!x.Layer.Equals(y.Layer) || !x.Seam.Equals(y.Seam))
            {
                return false;
            }

            if (!x.Start.IsWithinCircle(y.Start, 0.011) || !x.End.IsWithinCircle(y.End, 0.011))
            {
                return x.Start.IsWithinCircle(y.End, 0.011) && x.End.IsWithinCircle(y.Start, 0.011);
            }

            return true;
        }

        /// <summary>
        /// Polys must have the same segment count and match point by point in the same order; a
        /// reversed poly is not equal, unlike LinesEqual.
        /// </summary>
        private static bool PolyLinesEqual(PolyEntity x, PolyEntity y)
        {
            // If they have a different number of points, return false
            if (x.Geometry.PolygonSegments.Count() != y.Geometry.PolygonSegments.Count() || x.SecondaryLayers.Count > 0 || y.SecondaryLayers.Count > 0 ||
                x.DynamicEntities.Count > 0 || y.DynamicEntities.Count > 0)
            {
                return false;
            }

            if (!x.Layer.Equals(y.Layer) || !x.Seam.Equals(y.Seam))
            {
                return false;
            }

            // Zip together and compare all points at the same index
            return x.Points.Zip(y.Points, (xPoint, yPoint) => xPoint.IsWithinCircle(yPoint, 0.011)).All(b => b);
        }

        /// <summary>
        /// Arcs match when their centres are within 0.011, their radii within 0.01, and their start
        /// and sweep angles within 0.001 radians, compared as plain numbers.
        /// </summary>
        private static bool ArcsEqual(ArcEntity x, ArcEntity y)
        {
            if (x.SecondaryLayers.Count > 0 || y.SecondaryLayers.Count > 0 || x.DynamicEntities.Count > 0 || y.DynamicEntities.Count > 0)
            {
                return false;
            }

            if (!x.Layer.Equals(y.Layer) || !x.Seam.Equals(y.Seam))
            {
                return false;
            }

            return x.Center.IsWithinCircle(y.Center, 0.011) &&
                   Math.Abs(x.Radius - y.Radius) < 0.01 &&
                   Math.Abs(x.StartAngle - y.StartAngle) < 0.001 &&
                   Math.Abs(x.SweepAngle - y.SweepAngle) < 0.001;
        }

        /// <summary>
        /// Circles match on centre (within 0.011) and radius (within 0.01) alone; direction is not
        /// compared.
        /// </summary>
        private static bool CirclesEqual(CircleEntity x, CircleEntity y)
        {
            if (x.SecondaryLayers.Count > 0 || y.SecondaryLayers.Count > 0 || x.DynamicEntities.Count > 0 || y.DynamicEntities.Count > 0)
            {
                return false;
            }

            if (!x.Layer.Equals(y.Layer) || !x.Seam.Equals(y.Seam))
            {
                return false;
            }

            return x.Center.IsWithinCircle(y.Center, 0.011) && Math.Abs(x.Radius - y.Radius) < 0.01;
        }

        /// <summary>
        /// Ellipses match on centre, rotation (within 0.001 radians) and both axis lengths (within
        /// 0.01).
        /// </summary>
        private static bool EllipsesEqual(EllipseEntity x, EllipseEntity y)
        {
            if (x.SecondaryLayers.Count > 0 || y.SecondaryLayers.Count > 0 || x.DynamicEntities.Count > 0 || y.DynamicEntities.Count > 0)
            {
                return false;
            }

            if (!x.Layer.Equals(y.Layer) || !x.Seam.Equals(y.Seam))
            {
                return false;
            }

            return x.Center.IsWithinCircle(y.Center, 0.011) &&
                   Math.Abs(x.Rotation - y.Rotation) < 0.001 &&
                   Math.Abs(x.A - y.A) < 0.01 &&
                   Math.Abs(x.B - y.B) < 0.01;
        }

        /// <summary>
        /// Each candidate is checked against the collection as it grows, so a segment repeated
        /// within one batch is added once. The cost grows with both counts.
        /// </summary>
        private static void AddUniqueEntities(EntityCollection entities, IEnumerable<Entity> polyEntities)
        {
            foreach (var polyEntity in polyEntities)
            {
                if (!entities.Any(e => EntitiesAreEqual(e, polyEntity)))
                {
                    entities.Add(polyEntity);
                }
            }
        }

        /// <summary>
        /// Exactly two points give a LineEntity; any other count, including one, gives a
        /// PolyEntity.
        /// </summary>
        private static Entity LineOrPoly(Layer layer, Poly2d poly)
        {
            if (poly.Count == 2)
            {
                return new LineEntity(layer, Project.DefaultSecondaryLayers, poly[0], poly[1]);
            }

            return new PolyEntity(layer, Project.DefaultSecondaryLayers, poly);
        }
    }
}
