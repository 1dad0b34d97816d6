/*
 * Defines the abstract base for path entities that have a start and an end, an optional seam and a
 * collection of dynamic entities (notches and anchors) placed along their length. Shared helpers
 * test whether endpoints meet within a tolerance, split an entity where another crosses it, and
 * trim or rejoin the pieces according to a join style. When an entity is split, its dynamic
 * entities are redistributed so that each piece keeps the notches and the anchor that fall on it,
 * with positions measured against that piece. GetInlineDynamicPrimitives or
 * GetInlineDynamicPrimitiveConstructors build notch geometry, which GetSplicedDynamics then
 * stitches into the perimeter, using up the entity from start to end. Static helpers convert notch
 * distances between native, fractional and percentage units and space anchor points evenly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using static Quaneren.Core.Geometry.ContinuousGeometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Marked for binary serialization and for DataContract serialization under the given XML
    /// namespace; only members tagged DataMember are written by the latter.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    public abstract class ContinuousEntity : Entity
    {
        /// <summary>
        /// Stored seam as given, which may be null; in that case the Seam property reports
        /// DefaultSeam and HasSeam is false. The copy constructor passes this field rather than
        /// Seam, so a missing seam stays missing.
        /// </summary>
        [DataMember(Name = "Seam")]
        protected Seam _seam;

        /// <summary>
        /// Backing store for notches and anchors. Outside code sees it only through the read-only
        /// DynamicEntities view, while UpdateNotchesFromGeometryChange and ReverseDynamicEntities
        /// change it in place. OnDeserialized replaces a null value with an empty collection.
        /// </summary>
        [DataMember(Name = "DynamicEntities")]
        protected DynamicEntityCollection _dynamicEntities;

        /// <summary>
        /// Endpoints used by every connectivity, trimming and splitting check in this class, always
        /// compared within a tolerance rather than exactly.
        /// </summary>
        public abstract Point2d Start { get; }

        public abstract Point2d End { get; }

        public Point2d OtherEnd(Point2d point, double tolerance = 0.011)
        {
            // A point within tolerance of End gives Start; any other point gives End, so a point
            // near neither end also gives End.
            return End.IsWithinCircle(point, tolerance) ? Start : End;
        }

        public bool IsLine(double tolerance = 0.01)
        {
            var entity = this;
            // Decides by concrete type. Lines are always straight, and circles, ellipses and
            // rectangles never are. Arc, Bezier, Bezier group, poly and spline entities ask their
            // geometry with the same tolerance. Any type not listed falls through to false.
            switch (entity)
            {
                case ArcEntity arc:
                    return arc.Geometry.IsLine(tolerance);
                case BezierEntity bezier:
                    return bezier.Geometry.IsLine(tolerance);
                case BezierGroupEntity bezierGroup:
                    return bezierGroup.Geometry.IsLine(tolerance);
                case CircleEntity circle:
                    return false;
                case EllipseEntity ellipse:
                    return false;
                case LineEntity line:
                    return true;
                case PolyEntity poly:
                    return poly.Geometry.IsLine(tolerance);
                case RectangleEntity rectangle:
                    return false;
                case SplineEntity spline:
                    return spline.Geometry.IsLine(tolerance);
            }
            return false;
        }

        public bool IsConnectedTo(ContinuousEntity other, double tolerance = 0.011)
        {
            // Compared with itself, the entity counts as connected only when its own start and end
            // meet within tolerance, which means it is closed.
            if (ReferenceEquals(this, other))
            {
                return Start.IsWithinCircle(End, tolerance);
            }

            // All four endpoint pairings are tried, so entities that touch head to head or tail to
            // tail count as connected, as well as ones joined head to tail.
            return
                Start.IsWithinCircle(other.End, tolerance) ||
                End.IsWithinCircle(other.Start, tolerance) ||
                Start.IsWithinCircle(other.Start, tolerance) ||
                End.IsWithinCircle(other.End, tolerance);
        }

        public bool IsConnectedTo(Point2d point, double tolerance = 0.011)
        {
            return Start.IsWithinCircle(point, tolerance) || End.IsWithinCircle(point, tolerance);
        }

        public Point2d CommonPointWith(ContinuousEntity other, double tolerance = 0.011)
        {
            // Pairings are tried in a fixed order: start to other end, end to other start, start
            // to start, end to end. This entity's point from the first match is returned, so when
            // both ends touch, Start wins. With no match, or for an open entity compared with
            // itself, the result is Point2d.InvalidPoint rather than an exception.
            if (ReferenceEquals(this, other))
            {
                return Start.IsWithinCircle(End, tolerance) ? Start : Point2d.InvalidPoint;
            }

            if (Start.IsWithinCircle(other.End, tolerance))
            {
                return Start;
            }

            if (End.IsWithinCircle(other.Start, tolerance))
            {
                return End;
            }

            if (Start.IsWithinCircle(other.Start, tolerance))
            {
                return Start;
            }

            return End.IsWithinCircle(other.End, tolerance) ? End : Point2d.InvalidPoint;
        }

        public abstract double GetArcLength();

        /// <summary>
        /// By default this yields the whole length as one value; derived types made of several
        /// parts can override it to report one length per part.
        /// </summary>
        public virtual IEnumerable<double> GetIndividualArcLengths()
        {
            yield return GetArcLength();
        }

        public abstract double GetArcLength(Interval<double> range);

        public abstract bool EqualWithTolerance(ContinuousEntity other, double tolerance = 0.011);

        public bool IsValidForPrimitiveDisplay()
        {
            // Delegates to the base validity check with a fixed minimum of 0.002.
            return IsValidWithMinimum(0.002);
        }

        public override bool IsUsingLayer(Layer layer)
        {
            // Layer use is checked in order: the entity's own layers, then each notch or anchor
            // layer, and finally the seam layer. The seam layer counts only when HasSeam reports a
            // seam at least 0.005 wide.
            if (base.IsUsingLayer(layer))
            {
                return true;
            }

            foreach (var entity in DynamicEntities)
            {
                if (entity is Notch notch)
                {
                    if (notch.Layer == layer)
                    {
                        return true;
                    }
                    continue;
                }
                if (entity is Anchor anchor)
                {
                    if (anchor.Layer == layer)
                    {
                        return true;
                    }
                    continue;
                }
                // Every dynamic entity must be a Notch or an Anchor; any other type ends the check
                // with an exception instead of being skipped.
                throw new NotImplementedException("Dynamic entity type not supported, implement it here!");
            }
            return HasSeam && (Seam.Layer == layer);
        }

        public abstract Point2d EndVector { get; }

        public abstract Point2d StartVector { get; }

        public abstract bool IsClosed { get; }

        protected ContinuousEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities, ExtensionStyleContainer extensionStyles, int order = -1, Guid? persistentId = null, string partTemplateId = null, bool excludeFromPerimeter = false)
            : base(layer, secondaryLayers, order, persistentId, partTemplateId)
        {
            _seam = seam;
            // The incoming read-only collection is wrapped in a new DynamicEntityCollection owned
            // by this entity, and that is the collection later edited in place.
            _dynamicEntities = new DynamicEntityCollection(dynamicEntities);
            // A null style container becomes the shared default, which is normal extension at both
            // heel and toe.
            ExtensionStyles = extensionStyles ?? ExtensionStyleContainer.DefaultExtensionStyles;
            ExcludeFromPerimeter = excludeFromPerimeter;
        }

        /// <summary>
        /// Takes every shared setting from another entity. It passes the raw _seam field, so a null
        /// seam stays null instead of becoming DefaultSeam.
        /// </summary>
        protected ContinuousEntity(ContinuousEntity entity)
            : this(entity.Layer, entity.SecondaryLayers, entity._seam, entity.DynamicEntities, entity.ExtensionStyles, entity.Order, entity.PersistentId, entity.PartTemplateId, entity.ExcludeFromPerimeter) { }

        public abstract ContinuousEntity With(Layer layer = null,
                                              Seam seam = null,
                                              ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                                              bool? excludeFromPerimeter = null,
                                              ExtensionStyleContainer extensionStyles = null,
                                              Guid? persistentId = null);

        /// <summary>
        /// These declarations hide the base members of the same name, so a call made through an
        /// Entity reference reaches the base version, not the override of these.
        /// </summary>
        public new abstract Poly2d GetPoly(PositiveDouble tolerance);

        public new abstract Poly2d GetExternalPoly(PositiveDouble tolerance);

        public new abstract IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation);

        public abstract Poly2d GetInterpolatedPoly(double interpolationDistance = 0.001);

        /// <summary>
        /// Calculates the perpendicular lines at the given anchor points
        /// </summary>
        /// <param name="anchorPoints"></param>
        /// <param name="length">The length of each line (extends in both directions from the entity)</param>
        /// <returns></returns>
        public IEnumerable<Line2d> GetLinesAtAnchorPoints(IEnumerable<AnchorPoint> anchorPoints, double length)
        {
            // The query is deferred: a perpendicular line is computed for each anchor point only
            // when the result is enumerated, and again on every enumeration.
            return from anchorPoint in anchorPoints select GetPerpendicularLineAtPoint(anchorPoint.Point, length);
        }

        public abstract Point2d GetPointAtDistance(double d, double tolerance = 0.005);

        public abstract Line2d GetPerpendicularLineAtPoint(Point2d point, double length);

        public abstract SplitXEntityCollection SplitX(double x);

        public EntitySplitResult SplitAtIntersections(ContinuousEntity other, double tolerance = JoinTolerance)
        {
            // A null partner leaves nothing to split against, so the entity comes back whole with
            // SplitType.None.
            if (other == null)
            {
                return new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity> { this });
            }
            // When the two entities share both endpoints, in the same direction or reversed, they
            // are treated as coinciding and are not split.
            if (Start.IsWithinCircle(other.End, tolerance) && End.IsWithinCircle(other.Start, tolerance))
            {
                return new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity> { this });
            }
            if (Start.IsWithinCircle(other.Start, tolerance) && End.IsWithinCircle(other.End, tolerance))
            {
                return new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity> { this });
            }

            // Curve entities get special handling because a group of curves must be cut at
            // parameter values rather than at points.
            if (other is CurveEntity asCurve)
            {
                var intersectedAsCurve = asCurve.Curve as CurveGroup2d;
                if (this is CurveEntity intersecteeAsCurveEntity)
                {
                    // When this entity is itself a curve group, each intersection point is mapped
                    // to the nearest parameter on the group. The split type depends on whether
                    // those parameters land on this entity's start or end, and the group is cut at
                    // all of them.
                    if (intersecteeAsCurveEntity.Curve is CurveGroup2d intersecteeAsCurveGroup)
                    {
                        var intersections = GetIntersectionPoints(asCurve, tolerance).Select(point => intersecteeAsCurveGroup.GetClosestTval(point)).ToArray();
                        var splitType = EntitySplitResult.GetSplitType(intersections, tval =>
                        {
                            var pt = intersecteeAsCurveGroup.AtT(tval);
                            return pt.IsWithinCircle(Start, tolerance) || pt.IsWithinCircle(End, tolerance);
                        });
                        var splitCurves = intersecteeAsCurveGroup.Split(intersections);
                        return GetSplitEntities(splitCurves, splitType);
                    }
                    if (intersectedAsCurve != null)
                    {
                        // Otherwise, when the other entity is a curve group, each of its subcurves
                        // is intersected with this curve. The first pass is strict, with a
                        // tolerance of at most 1E-12; only if it finds nothing does a loose pass
                        // with the full tolerance run. Duplicate parameters are removed.
                        var allIntersections = intersectedAsCurve.Curves.Select(subCurve => intersecteeAsCurveEntity.Curve.GetIntersectionTvals(
                            subCurve, Math.Min(tolerance, 1E-12),
                            IntersectionStyle.Strict)).SelectMany(x => x).Distinct().ToArray();
                        if (!allIntersections.Any())
                        {
                            allIntersections = intersectedAsCurve.Curves.Select(subCurve => intersecteeAsCurveEntity.Curve.GetIntersectionTvals(
                            subCurve, tolerance,
                            IntersectionStyle.Loose)).SelectMany(x => x).Distinct().ToArray();
                        }
                        // Parameters lying within 1E-3 of each other are merged before cutting,
                        // but the split type below is still judged from the unmerged list.
                        var closeIntersections = Curve2d.AverageCloseIntersections(intersecteeAsCurveEntity.Curve, allIntersections, 1E-3).ToList();
                        var splitType = EntitySplitResult.GetSplitType(allIntersections, tval =>
                        {
                            var pt = intersecteeAsCurveEntity.Curve.AtT(tval);
                            return pt.IsWithinCircle(Start, tolerance) || pt.IsWithinCircle(End, tolerance);
                        });
                        var splitCurves = intersecteeAsCurveEntity.Curve.Split(closeIntersections.ToArray());
                        return GetSplitEntities(splitCurves, splitType);
                    }
                    // asCurve has static type CurveEntity, so this call binds to the abstract
                    // CurveEntity overload implemented by the derived type and does not re-enter
                    // this method. The poly and line calls below bind to their typed overloads in
                    // the same way.
                    return SplitAtIntersections(asCurve, tolerance);
                }
                return SplitAtIntersections(asCurve, tolerance);
            }

            if (other is PolyEntity otherAsPoly)
            {
                return SplitAtIntersections(otherAsPoly, tolerance);
            }
            if (other is LineEntity otherAsLine)
            {
                return SplitAtIntersections(otherAsLine, tolerance);
            }
            if (other is RectangleEntity otherAsRect)
            {
                // A rectangle is split through its AsPoly form, using the overload that matches
                // that type.
                return SplitAtIntersections(otherAsRect.AsPoly, tolerance);
            }
            // No other entity type is supported. With a debugger attached, execution pauses here
            // before the exception is thrown.
            if (Debugger.IsAttached) Debugger.Break();
            throw new InvalidOperationException("Unrecognized entity type.");
        }

        public abstract EntitySplitResult SplitAtIntersections(CurveEntity other, double tolerance);

        public abstract EntitySplitResult SplitAtIntersections(PolyEntity other, double tolerance);

        public abstract EntitySplitResult SplitAtIntersections(LineEntity other, double tolerance);

        public abstract void Reverse();

        public abstract void ReverseForFlip();

        public abstract ContinuousEntity GetSeamEntity();

        public abstract ContinuousEntity WithHeelExtension(double extensionLength);

        public abstract ContinuousEntity WithToeExtension(double extensionLength);

        public abstract ContinuousEntity WithExtensions(double heelExtension, double toeExtension);

        /// <summary>
        /// Raw intersection search implemented by each derived type; GetIntersectionPoints wraps it
        /// with the strict and loose passes and the averaging.
        /// </summary>
        protected abstract IEnumerable<Point2d> GetIntersectionPointsCore(ContinuousEntity intersecter, double tolerance, IntersectionStyle intersectionStyle);

        public abstract Position GetPosition(Notch notch);

        public abstract double GetNotchDistance(Point2d point);

        /// <summary>
        /// Turns split geometry back into entities on this entity's layers and seam. Each piece
        /// receives the dynamic entities that fall in its share of the length. Shares add up from
        /// 0: with a total length of 10 and pieces of 3 and 7, the first piece covers 0 to 0.3 and
        /// the last covers 0.3 to 1.0. At least one piece is required, because the last element is
        /// always read.
        /// </summary>
        protected EntitySplitResult GetSplitEntities(IEnumerable<ContinuousGeometry> splitCurves, EntitySplitResult.SplitType splitType)
        {
            var geoSequence = splitCurves as IList<ContinuousGeometry> ?? splitCurves.ToList();

            var resultList = new List<ContinuousEntity>();

            var cumLength = 0.0;
            for (var i = 0; i < geoSequence.Count - 1; i++)
            {
                // context is the running fraction of the total length reached at the end of piece
                // i; it becomes the starting fraction of the next piece.
                var context = cumLength + geoSequence[i].GetArcLength() / GetArcLength();
                // Inner pieces take an OpenBInterval over their share, while the last piece below
                // takes a ClosedInterval.
                var dynamicEntities = GetUpdatedDynamicEntities(new OpenBInterval<double>(cumLength, context));
                var resultEntity = (ContinuousEntity)geoSequence.ElementAt(i).GetEntity(Layer, SecondaryLayers, _seam,
                    new DynamicEntityCollection(dynamicEntities).AsReadOnly());
                resultList.Add(resultEntity);
                cumLength = context;
            }
            // ensures last curve is closed in case of accumulated errors
            var lastContext = 1.0;
            // The last range always ends at exactly 1.0 rather than at the summed fractions, so
            // rounding in the inner shares cannot move the end of the final piece.
            var lastDynamicEntities = GetUpdatedDynamicEntities(new ClosedInterval<double>(cumLength, lastContext));
            var lastResultEntity = (ContinuousEntity)geoSequence[geoSequence.Count - 1].GetEntity(Layer, SecondaryLayers,
                _seam, new DynamicEntityCollection(lastDynamicEntities).AsReadOnly());
            resultList.Add(lastResultEntity);

            return new EntitySplitResult(splitType, resultList);
        }

        public Seam Seam
        {
            get
            {
                // Callers never get null: a missing seam reads as DefaultSeam, which has zero
                // width.
                return _seam ?? DefaultSeam;
            }
        }

        public bool HasSeam
        {
            get
            {
                // A seam counts only when it is present and its absolute width is at least 0.005.
                // A narrower seam, such as DefaultSeam at 0, is treated as no seam.
                return _seam != null && Math.Abs(_seam.Width) >= 0.005;
            }
        }

        private static readonly Layer _defaultSeamLayer = new Layer();
        /// <summary>
        /// Shared fallback seam on a private default layer, with zero width and Extend style at
        /// both ends.
        /// </summary>
        public static readonly Seam DefaultSeam = new Seam(_defaultSeamLayer, 0.0, SeamStyle.Extend, SeamStyle.Extend);

        /// <summary>
        /// Immutable pair of heel and toe extension styles. The With methods return a new container
        /// and leave this one unchanged, so the static presets can be shared across entities.
        /// </summary>
        [Serializable]
        [Obfuscation(Exclude = true)]
        public sealed class ExtensionStyleContainer
        {
            public readonly ExtensionStyle HeelExtensionStyle;
            public readonly ExtensionStyle ToeExtensionStyle;

            public ExtensionStyleContainer WithHeelExtensionStyle(ExtensionStyle heelExtensionStyle)
            {
                return new ExtensionStyleContainer(heelExtensionStyle, ToeExtensionStyle);
            }

            public ExtensionStyleContainer WithToeExtensionStyle(ExtensionStyle toeExtensionStyle)
            {
                return new ExtensionStyleContainer(HeelExtensionStyle, toeExtensionStyle);
            }

            public ExtensionStyleContainer(ExtensionStyle heelExtensionStyle, ExtensionStyle toeExecutionStyle)
            {
                HeelExtensionStyle = heelExtensionStyle;
                ToeExtensionStyle = toeExecutionStyle;
            }

            /// <summary>
            /// The presets cover the four combinations of Normal and Unextended at heel and toe.
            /// DefaultExtensionStyles is what the constructor and OnDeserialized use in place of
            /// null.
            /// </summary>
            public static readonly ExtensionStyleContainer DefaultExtensionStyles = new ExtensionStyleContainer(ExtensionStyle.Normal, ExtensionStyle.Normal);
            public static readonly ExtensionStyleContainer NoExtensions = new ExtensionStyleContainer(ExtensionStyle.Unextended, ExtensionStyle.Unextended);
            public static readonly ExtensionStyleContainer ToeExtension = new ExtensionStyleContainer(ExtensionStyle.Unextended, ExtensionStyle.Normal);
            public static readonly ExtensionStyleContainer HeelExtension = new ExtensionStyleContainer(ExtensionStyle.Normal, ExtensionStyle.Unextended);
        }

        /// <summary>
        /// Serialized flag set by the constructor; the abstract With method accepts a replacement
        /// value.
        /// </summary>
        [DataMember(Name = "ExcludeFromPerimeter")]
        public bool ExcludeFromPerimeter { get; private set; }

        /// <summary>
        /// Shared empty collections, used when building helper entities that carry no dynamic
        /// entities or secondary layers.
        /// </summary>
        public static readonly ReadOnlyCollection<DynamicEntity> EmptyDynamicEntityCollection = new DynamicEntityCollection().AsReadOnly();
        public static readonly ReadOnlyCollection<Layer> EmptySecondaryLayerCollection = new ReadOnlyCollection<Layer>(new List<Layer>());

        /// <summary>
        /// Collects the primitive geometry for every path-eligible dynamic entity, ordered by
        /// distance from this entity's start. The ordering calls GetDistanceFromStart, which throws
        /// NotSupportedException for anything that is not a Notch, so any eligible anchor ends the
        /// call. Each primitive list is materialized so the result can be enumerated more than
        /// once.
        /// </summary>
        public static Dictionary<DynamicEntity, IEnumerable<ContinuousEntity>> GetInlineDynamicPrimitives(ContinuousEntity entity, PerimeterPathOptions perimeterPathOptions)
        {
            var result = new Dictionary<DynamicEntity, IEnumerable<ContinuousEntity>>();
            foreach (var dynamicEntity in entity.DynamicEntities.Where(dynamicEntity => dynamicEntity.IsPathEligible(perimeterPathOptions)).OrderBy(entity.GetDistanceFromStart))
            {
                var primitives = entity.GetDynamicEntityPrimitives(dynamicEntity).Cast<ContinuousEntity>().ToList();
                result[dynamicEntity] = primitives;
            }
            return result;
        }

        /// <summary>
        /// Works like GetInlineDynamicPrimitives, except that each notch primitive is lengthened or
        /// shortened at its toe so that its end lands on the seam entity.
        /// </summary>
        public static Dictionary<DynamicEntity, IEnumerable<ContinuousEntity>> GetInlineDynamicPrimitiveConstructors(ContinuousEntity entity, ContinuousEntity seamEntity, PerimeterPathOptions perimeterPathOptions)
        {
            var result = new Dictionary<DynamicEntity, IEnumerable<ContinuousEntity>>();

            foreach (var dynamicEntity in entity.DynamicEntities.Where(dynamicEntity => dynamicEntity.IsPathEligible(perimeterPathOptions)).OrderBy(entity.GetDistanceFromStart))
            {
                var primitives = new List<ContinuousEntity>();

                var rawPrimitives = entity.GetDynamicEntityPrimitives(dynamicEntity).Cast<ContinuousEntity>().ToList();
                foreach (ContinuousEntity primitive in rawPrimitives)
                {
                    // The check matches the exact NotchPrimitive type only; subclasses pass
                    // through unchanged.
                    if (primitive.GetType() == typeof(NotchPrimitive))
                    {
                        // The primitive is first lengthened at the toe by its own start-to-end
                        // distance, doubling its straight reach, and that longer version is
                        // intersected with the seam within 0.005.
                        var intersectionPoints = primitive.WithToeExtension(primitive.Start.DistanceTo(primitive.End)).GetIntersectionPoints(seamEntity, 0.005).ToList();
                        // The toe is then extended by the distance to the first hit minus the
                        // original length. For example, a primitive 2 long whose first hit lies 3
                        // from its start gets a toe extension of 1. Without a hit the primitive is
                        // kept as it is.
                        primitives.Add(intersectionPoints.Count > 0 ? primitive.WithToeExtension(primitive.Start.DistanceTo(intersectionPoints.First()) - primitive.Start.DistanceTo(primitive.End)) : primitive);
                    }
                    else
                    {
                        primitives.Add(primitive);
                    }
                }
                result[dynamicEntity] = primitives;
            }
            return result;
        }

        /// <summary>
        /// Returns the entity with its start point moved, adjusting each geometry type in its own
        /// way. Types not listed, such as circles, come back unchanged.
        /// </summary>
        public static ContinuousEntity MoveStartPoint(ContinuousEntity entity, Point2d newStartPt)
        {
            if (entity is LineEntity line)
            {
                return line.WithStart(newStartPt);
            }

            if (entity is PolyEntity poly)
            {
                var points = poly.Geometry;
                points[0] = newStartPt;

                return poly.With(geometry: points);
            }

            if (entity is BezierEntity bezier)
            {
                var geometry = bezier.Geometry;
                // The start handle moves by the same offset as the start point, so the vector from
                // start to handle, and with it the starting tangent, is unchanged.
                var delta = newStartPt - geometry.Start;

                geometry = geometry.WithStart(newStartPt).WithStartHandle(geometry.StartHandle + delta);
                return bezier.WithGeometry(geometry);
            }

            if (entity is BezierGroupEntity bezierGroup)
            {
                var geometry = bezierGroup.Geometry;
                var beziers = geometry.Curves.Cast<Bezier2d>().ToList();
                // Only the first Bezier in the group is changed, with its handle shifted by the
                // same offset; the other curves are reused.
                var delta = newStartPt - beziers[0].Start;
                beziers[0] = beziers[0].WithStart(newStartPt).WithStartHandle(beziers[0].StartHandle + delta);

                geometry = new BezierGroup2d(beziers);

                return bezierGroup.WithGeometry(geometry);
            }

            if (entity is SplineEntity spline)
            {
                var points = spline.ControlPoints.ToList();
                // With exactly three control points, if the new start equals one of the last two,
                // overwriting the first point would leave two equal control points. In that case
                // the new point is added in front, giving four.
                if (points.Count == 3 && points.Skip(1).Any(p => p.Equals(newStartPt)))
                {
                    points.Insert(0, newStartPt);
                }
                else
                {
                    points[0] = newStartPt;
                }
                return spline.WithGeometry(new Spline2d(points));
            }

            if (entity is ArcEntity arc)
            {
                var geometry = arc.Geometry;
                geometry = geometry.WithStart(newStartPt);

                return arc.WithGeometry(geometry);
            }

            // arguably, I should never see this.
            return entity;
        }

        /// <summary>
        /// Mirror of MoveStartPoint for the end: the last vertex, the end handle or the last
        /// control point changes. Types not listed come back unchanged.
        /// </summary>
        public static ContinuousEntity MoveEndPoint(ContinuousEntity entity, Point2d newEndPt)
        {
            if (entity is LineEntity line)
            {
                return line.WithEnd(newEndPt);
            }

            if (entity is PolyEntity poly)
            {
                var points = poly.Geometry;
                points[points.Count - 1] = newEndPt;

                return poly.With(geometry: points);
            }

            if (entity is BezierEntity bezier)
            {
                var geometry = bezier.Geometry;
                // The end handle follows the end point by the same offset, which keeps the end
                // tangent.
                var delta = newEndPt - geometry.End;

                geometry = geometry.WithEnd(newEndPt).WithEndHandle(geometry.EndHandle + delta);

                return bezier.WithGeometry(geometry);
            }

            if (entity is BezierGroupEntity bezierGroup)
            {
                var geometry = bezierGroup.Geometry;
                var beziers = geometry.Curves.Cast<Bezier2d>().ToList();
                var last = beziers.Count - 1;
                var delta = newEndPt - beziers[last].End;
                beziers[last] = beziers[last].WithEnd(newEndPt).WithEndHandle(beziers[last].EndHandle + delta);

                geometry = new BezierGroup2d(beziers);

                return bezierGroup.WithGeometry(geometry);
            }

            if (entity is SplineEntity spline)
            {
                var points = spline.ControlPoints.ToList();
                // Same three-point case as for the start: if the new end equals one of the first
                // two control points, it is appended, giving four points, instead of overwriting
                // the last one.
                if (points.Count == 3 && points.Take(2).Any(p => p.Equals(newEndPt)))
                {
                    points.Add(newEndPt);
                }
                else
                {
                    points[points.Count - 1] = newEndPt;
                }

                return spline.WithGeometry(new Spline2d(points));
            }

            if (entity is ArcEntity arc)
            {
                var geometry = arc.Geometry;
                geometry = geometry.WithEnd(newEndPt);

                return arc.WithGeometry(geometry);
            }

            // arguably, I should never see this.
            return entity;
        }

        /// <summary>
        /// Builds a straight line on the seam entity's layer between an endpoint of the entity and
        /// the matching endpoint of its seam entity. Whichever style is not None chooses the ends.
        /// When the previous style is None the line runs from entity to seam; otherwise it runs
        /// from seam to entity. The line has no seam and no dynamic entities.
        /// </summary>
        private static ContinuousEntity GetSelfJoinEntity(ContinuousEntity entity, ContinuousEntity seamEntity, JoinStyle previousJoinStyle, JoinStyle nextJoinStyle)
        {
            // Both styles set to None give no direction to join from, so the call throws
            // ArgumentException.
            if (previousJoinStyle == JoinStyle.None && nextJoinStyle == JoinStyle.None)
            {
                throw new ArgumentException("Exactly one join style must be JoinStyle.None");
            }

            Point2d start;
            Point2d end;

            if (previousJoinStyle == JoinStyle.None)
            {
                // EndToEnd and the default join the two start points; StartToEnd and StartToStart
                // join the two end points.
                switch (nextJoinStyle)
                {
                    case JoinStyle.EndToEnd:
                        // previous end to this start
                        start = entity.Start;
                        end = seamEntity.Start;
                        break;
                    case JoinStyle.StartToEnd:
                        // previous end to this end
                        start = entity.End;
                        end = seamEntity.End;
                        break;
                    case JoinStyle.StartToStart:
                        // previous end to this end
                        start = entity.End;
                        end = seamEntity.End;
                        break;
                    default:
                        // previous end to this start
                        start = entity.Start;
                        end = seamEntity.Start;
                        break;

                }
            }
            else
            {
                // Here the line runs from seam to entity. EndToEnd and StartToEnd use the start
                // points; StartToStart and the default use the end points.
                switch (previousJoinStyle)
                {
                    case JoinStyle.EndToEnd:
                        // this start to previous end
                        start = seamEntity.Start;
                        end = entity.Start;
                        break;
                    case JoinStyle.StartToEnd:
                        // this start to previous end
                        start = seamEntity.Start;
                        end = entity.Start;
                        break;
                    case JoinStyle.StartToStart:
                        // this end to previous start
                        start = seamEntity.End;
                        end = entity.End;
                        break;
                    default:
                        // this end to previous start
                        start = seamEntity.End;
                        end = entity.End;
                        break;

                }
            }

            return new LineEntity(seamEntity.Layer, entity.SecondaryLayers, start, end, null, EmptyDynamicEntityCollection);
        }

        /// <summary>
        /// Cuts this entity where it meets other and keeps the part the join style selects. The
        /// split uses the given tolerance, and if nothing splits, the whole entity is returned.
        /// JoinStyle.None is refused because it gives no rule for choosing a part.
        /// </summary>
        public ContinuousEntity GetTrimmedEntity(ContinuousEntity other, JoinStyle joinStyle, TrimStyle trimStyle = TrimStyle.Greedy, double tolerance = 0.005)
        {
            if (joinStyle == JoinStyle.None)
            {
                throw new InvalidOperationException("Can't trim with JoinStyle.None");
            }

            var result = SplitAtIntersections(other, tolerance);

            ContinuousEntity chosenPart;
            if (result.Type == EntitySplitResult.SplitType.None)
            {
                chosenPart = this;
            }
            else
            {
                switch (joinStyle)
                {
                    case JoinStyle.StartToEnd:
                    case JoinStyle.EndToEnd:
                        // Reluctant keeps the first piece. Greedy joins every piece except the last back
                        // into one entity.
                        chosenPart = trimStyle == TrimStyle.Reluctant ? result.Result.First() : CombineExcludingLast(result.Result);
                        break;
                    // Prefers a piece spanning from other's start to other's end, then a piece
                    // ending at other's end, then the first piece. These checks use
                    // IsWithinCircle's default tolerance, not the trim tolerance.
                    case JoinStyle.EquiDistantStartToStart:
                        chosenPart = result.Result.FirstOrDefault(entity => entity.Start.IsWithinCircle(other.Start) && entity.End.IsWithinCircle(other.End))
                                     ?? result.Result.FirstOrDefault(entity => entity.End.IsWithinCircle(other.End))
                                     ?? result.Result.First();
                        break;
                    // Looks for the reversed span first, then a piece ending at other's start, and
                    // falls back to the last piece.
                    case JoinStyle.EquiDistantStartToEnd:
                        chosenPart = result.Result.FirstOrDefault(entity => entity.Start.IsWithinCircle(other.End) && entity.End.IsWithinCircle(other.Start))
                                     ?? result.Result.FirstOrDefault(entity => entity.End.IsWithinCircle(other.Start))
                                     ?? result.Result.Last();
                        break;
                    default:
                        // Every other style keeps the tail: Reluctant takes only the last piece,
                        // and Greedy joins every piece except the first.
                        chosenPart = trimStyle == TrimStyle.Reluctant ? result.Result.Last() : CombineExcludingFirst(result.Result);
                        break;
                }
            }

            // An arc trimmed by another arc, with the split landing at an end, is cut again by
            // hand at the parameter closest to other's end. For EndToEnd, EndToStart and
            // EquiDistantStartToEnd this replaces the choice made above.
            if (result.Type == EntitySplitResult.SplitType.End)
            {
                if (this is ArcEntity thisArc && other is ArcEntity)
                {
                    // Find the tval of the intersecting point and cut the arc from the correct part; each case differs.
                    // Splitting at one end of the arc returns the whole arc because the extremities are not ignored.

                    switch (joinStyle)
                    {
                        case JoinStyle.None:
                        case JoinStyle.StartToStart:
                        case JoinStyle.StartToEnd:
                        case JoinStyle.EquiDistantStartToStart:
                        case JoinStyle.EquiDistantEndToEnd:
                        case JoinStyle.EquiDistantEndToStart:
                            break;
                        case JoinStyle.EndToEnd:
                            {   // using curly brackets to make tval and fixedArc scoped just to this case
                                var tval = thisArc.Geometry.GetClosestTval(other.End);
                                // EndToEnd keeps the part of the arc before the cut.
                                var fixedArc = (Arc2d)thisArc.Geometry.Split(tval).First();
                                chosenPart = thisArc.WithGeometry(fixedArc);
                            }
                            break;
                        case JoinStyle.EndToStart:
                        case JoinStyle.EquiDistantStartToEnd:
                            // EndToStart and EquiDistantStartToEnd keep the part of the arc after
                            // the cut.
                            var tval1 = thisArc.Geometry.GetClosestTval(other.End);
                            var fixedArc1 = (Arc2d)thisArc.Geometry.Split(tval1).Last();
                            chosenPart = thisArc.WithGeometry(fixedArc1);
                            break;
                        default:
                            // A join style outside the listed cases throws
                            // ArgumentOutOfRangeException.
                            throw new ArgumentOutOfRangeException(nameof(joinStyle), joinStyle, null);
                    }
                }
            }

            return chosenPart;
        }

        /// <summary>
        /// Joins every split piece except the last into one entity of the first piece's type. With
        /// two pieces or fewer it returns the first piece as it is, and an empty input throws from
        /// First.
        /// </summary>
        private static ContinuousEntity CombineExcludingLast(IEnumerable<ContinuousEntity> input)
        {
            IList<ContinuousEntity> result = input as IList<ContinuousEntity> ?? input.ToList();
            if (result.Count() <= 2)
            {
                return result.First();
            }

            switch (result.First())
            {
                case ArcEntity _:
                {
                    // The joined arc takes its centre and radius from the first piece, starts
                    // where the first piece starts, and sweeps the sum of the kept sweeps; kept
                    // sweeps of 30 and 45 give 75.
                    var startAngle = ((ArcEntity)result.First()).StartAngle;
                    var sweepAngle = result.Take(result.Count() - 1).Sum(arc => ((ArcEntity)arc).SweepAngle);
                    return ((ArcEntity)result.First()).WithGeometry(new Arc2d(((ArcEntity)result.First()).Center, ((ArcEntity)result.First()).Radius, startAngle, sweepAngle));
                }

                case LineEntity _:
                    // The line runs from the first piece's start to the start of the dropped last
                    // piece, which is where the kept part ends.
                    return ((LineEntity)result.First()).WithGeometry(new Line2d(result.First().Start, result.Last().Start));

                case PolyEntity poly:
                    {
                        // Each kept polyline contributes all but its final vertex, because that
                        // vertex repeats as the next piece's first, and the dropped piece's start
                        // closes the list. Pieces A-B, B-C and C-D give A and B, then C is added,
                        // so the result is A, B, C.
                        var pointList = result.Take(result.Count() - 1).Select(p => (p as PolyEntity).Points).SelectMany(p => p.Take(p.Count() - 1), (polyList, item) => item).ToList();
                        pointList.Add(result.Last().Start);
                        return poly.With(geometry: new Poly2d(pointList));
                    }

                case SplineEntity spline:
                    {
                        // Spline pieces are refitted through the Bezier endpoints that
                        // GetSplinePoints gathers from the kept pieces.
                        var points = GetSplinePoints(result.Take(result.Count() - 1));
                        return spline.WithGeometry(new Spline2d(points));
                    }

                case BezierGroupEntity bezierGroup:
                    {
                        var curves = new List<Bezier2d>();
                        foreach (var entity in result.Take(result.Count - 1))
                        {
                            switch (entity)
                            {
                                case BezierEntity bezier:
                                    curves.Add(bezier.Geometry);
                                    break;

                                case BezierGroupEntity bezierGroupEntity:
                                    curves.AddRange(bezierGroupEntity.Geometry.Curves.Cast<Bezier2d>());
                                    break;

                                default:
                                    // A kept piece that is neither a Bezier nor a Bezier group
                                    // makes the join throw ArgumentException.
                                    throw new ArgumentException(string.Format("Unexpected entity type {0} in {1}.", entity.GetType(), "BezierGroupEntity"));
                            }
                        }
                        return bezierGroup.WithGeometry(new BezierGroup2d(curves));
                    }

                // A plain BezierEntity holds a single curve, so the joined result is a new
                // BezierGroupEntity on the first piece's layers, with no seam and no dynamic
                // entities.
                case BezierEntity bezier:
                    {
                        var curves = new List<Bezier2d>();
                        foreach (var entity in result.Take(result.Count - 1))
                        {
                            switch (entity)
                            {
                                case BezierEntity bezierEntity:
                                    curves.Add(bezierEntity.Geometry);
                                    break;

                                case BezierGroupEntity bezierGroupEntity:
                                    curves.AddRange(bezierGroupEntity.Geometry.Curves.Cast<Bezier2d>());
                                    break;

                                default:
                                    throw new ArgumentException(string.Format("Unexpected entity type {0} in {1}.", entity.GetType(), "BezierEntity"));
                            }
                        }
                        return new BezierGroupEntity(bezier.Layer, bezier.SecondaryLayers, new BezierGroup2d(curves), null, DynamicEntityCollection.EmptyCollection);
                    }
                // Types without a join rule keep only the first piece.
                default:
                    return result.First();
            }
        }

        /// <summary>
        /// Mirror of CombineExcludingLast that joins every piece except the first. The cases test
        /// different pieces: arcs and polylines test the last piece, lines and single Beziers test
        /// the first, and splines and Bezier groups use the first piece of that type found anywhere
        /// in the list.
        /// </summary>
        private static ContinuousEntity CombineExcludingFirst(IEnumerable<ContinuousEntity> input)
        {
            IList<ContinuousEntity> result = input as IList<ContinuousEntity> ?? input.ToList();
            if (result.Count() <= 2)
            {
                return result.Last();
            }

            switch (result.Last())
            {
                case ArcEntity _:
                {
                    // The joined arc starts at the second piece, the first one kept, and sweeps
                    // the total of all kept sweeps.
                    var startAngle = ((ArcEntity)result.ElementAt(1)).StartAngle;
                    var sweepAngle =
                        result.Skip(1).Sum(arc => ((ArcEntity)arc).SweepAngle);
                    return ((ArcEntity)result.Last()).WithGeometry(new Arc2d(((ArcEntity)result.Last()).Center, ((ArcEntity)result.Last()).Radius, startAngle, sweepAngle));
                }

                case ContinuousEntity _ when result.First() is LineEntity:
                    // The line runs from the first piece's end, where the kept part begins, to the
                    // last piece's end.
                    return ((LineEntity)result.First()).WithGeometry(new Line2d(result.First().End, result.Last().End));

                case PolyEntity poly:
                    {
                        // Vertices are joined as in CombineExcludingLast, but the first piece is
                        // skipped and the list closes with the last piece's end.
                        var pointList = result.Skip(1).Select(p => (p as PolyEntity).Points).SelectMany(p => p.Take(p.Count() - 1), (polyList, item) => item).ToList();
                        pointList.Add(result.Last().End);
                        return poly.With(geometry: new Poly2d(pointList));
                    }

                // The refit spline is built through the Bezier endpoints of every piece after the
                // first, and it takes its settings from the first spline piece found.
                case ContinuousEntity _ when result.FirstOrDefault(e => e is SplineEntity) is SplineEntity spline:
                    {
                        var points = GetSplinePoints(result.Skip(1));
                        return spline.WithGeometry(new Spline2d(points));
                    }

                case ContinuousEntity _ when result.FirstOrDefault(e => e is BezierGroupEntity) is BezierGroupEntity bezierGroup:
                    {
                        var curves = new List<Bezier2d>();
                        foreach (var entity in result.Skip(1))
                        {
                            switch (entity)
                            {
                                case BezierEntity bezier:
                                    curves.Add(bezier.Geometry);
                                    break;

                                case BezierGroupEntity bezierGroupEntity:
                                    curves.AddRange(bezierGroupEntity.Geometry.Curves.Cast<Bezier2d>());
                                    break;
                                default:
                                    throw new ArgumentException(string.Format("Unexpected entity type {0} in {1}.", entity.GetType(), "BezierGroupEntity"));
                            }
                        }
                        return bezierGroup.WithGeometry(new BezierGroup2d(curves));

                    }

                case ContinuousEntity _ when result.First() is BezierEntity bezier:
                    {
                        var curves = new List<Bezier2d>();
                        foreach (var entity in result.Skip(1))
                        {
                            switch (entity)
                            {
                                case BezierEntity bezierEntity:
                                    curves.Add(bezierEntity.Geometry);
                                    break;

                                case BezierGroupEntity bezierGroupEntity:
                                    curves.AddRange(bezierGroupEntity.Geometry.Curves.Cast<Bezier2d>());
                                    break;

                                default:
                                    throw new ArgumentException(string.Format("Unexpected entity type {0} in {1}.", entity.GetType(), "BezierEntity"));
                            }
                        }
                        // The new group sits on the first piece's layers, with no seam and the
                        // shared empty dynamic entity collection.
                        return new BezierGroupEntity(bezier.Layer, bezier.SecondaryLayers, new BezierGroup2d(curves), null, EmptyDynamicEntityCollection);
                    }

                // Anything else keeps only the last piece.
                default:
                    return result.Last();
            }
        }

        /// <summary>
        /// Extracts the Point2d from the resulting list so that the path is a nice smooth line.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        private static IEnumerable<Point2d> GetSplinePoints(IEnumerable<ContinuousEntity> entities)
        {
            // Yields the start of the very first curve once, then the end of every curve in order,
            // so two Beziers A to B and B to C give A, B, C. Spline pieces are read through their
            // Curves as Bezier2d, and other entity types add nothing.
            var first = true;
            foreach (var entity in entities)
            {
                if (entity is BezierEntity asBezier)
                {
                    if (first)
                    {
                        first = false;
                        yield return asBezier.Geometry.Start;
                    }
                    yield return asBezier.Geometry.End;
                }

                if (entity is BezierGroupEntity bezierGroup)
                {
                    foreach (var curve in bezierGroup.Geometry.Curves)
                    {
                        if (first)
                        {
                            first = false;
                            yield return ((Bezier2d)curve).Start;
                        }
                        yield return ((Bezier2d)curve).End;
                    }
                }

                if (entity is SplineEntity spline)
                {
                    foreach (var curve in spline.Geometry.Curves)
                    {
                        if (first)
                        {
                            first = false;
                            yield return ((Bezier2d)curve).Start;
                        }
                        yield return ((Bezier2d)curve).End;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the inserts. At each notch it splits the remaining part of this entity, then
        /// appends the head piece and the notch primitives to the result in path order. Only Notch
        /// keys are handled, and other dynamic entities are skipped. The outer primitives are cast
        /// to LineEntity for splitting, so they must be lines.
        /// </summary>
        public List<ContinuousEntity> GetSplicedDynamics(Dictionary<DynamicEntity, IEnumerable<ContinuousEntity>> inserts, PerimeterPathOptions perimeterPathOptions)
        {
            // Local function to convert primitives back into a partial entity that's closed, so we can do the intersect. 
            ContinuousEntity PrimitivesToPoly(IList<NotchPrimitive> primitives)
            {
                // The first primitive's terminus and vertex and the last primitive's terminus form
                // a two-segment polyline, used to split a closed remainder against the notch
                // outline.
                var startAndEndPoints = new List<Point2d>()
                {
                    primitives.First().Terminus,
                    primitives.First().Vertex,
                    primitives.Last().Terminus
                };
                return new PolyEntity(Layer.DefaultLayer, EmptySecondaryLayerCollection, startAndEndPoints, Seam.EmptySeam, EmptyDynamicEntityCollection);
            }

            // remainder holds the part of the entity not yet emitted. It starts as the whole
            // entity, is replaced by the part after each handled notch, and becomes null once the
            // end has been emitted.
            ContinuousEntity remainder = this;
            var splicedPerimeter = new List<ContinuousEntity>();

            // A slit is placed by where its last primitive ends. At the remainder's start, the
            // slit goes in before it. At the remainder's end, the remainder is emitted and
            // finished. Anywhere else, the remainder is cut by that primitive, and only a Normal
            // split moves it forward.
            void SpliceSlitNotch(IList<NotchPrimitive> primitives)
            {
                if (primitives.Last().End.IsWithinCircle(remainder.Start, 0.011))
                {
                    // Slit that joins at the opposite end of seam
                    splicedPerimeter.AddRange(primitives);
                }
                else if (primitives.Last().End.IsWithinCircle(remainder.End, 0.011))
                {
                    // Slit that joins at the seam
                    splicedPerimeter.Add(remainder);
                    splicedPerimeter.AddRange(primitives);
                    remainder = null;
                }
                else
                {
                    var split = remainder.SplitAtIntersections((LineEntity)primitives.Last(), 0.011);
                    if (split.Type != EntitySplitResult.SplitType.Normal)
                    {
                        splicedPerimeter.AddRange(primitives);
                    }
                    else
                    {
                        splicedPerimeter.Add(split.Result.First());
                        splicedPerimeter.AddRange(primitives);
                        remainder = split.Result.Last();
                    }
                }
            }

            // Inserts are handled in the order the dictionary enumerates them, and each step works
            // on whatever the previous steps left in remainder.
            foreach (var insert in inserts)
            {
                if (insert.Key is Notch notch)
                {
                    // Materialized as a list because ConnectPrimitivesToSplitEntity replaces
                    // trimmed primitives in it; a value that is not a NotchPrimitive becomes null
                    // here.
                    IList<NotchPrimitive> primitives = insert.Value.Select(p => p as NotchPrimitive).ToList();
                    
                    // Once the entity has been fully emitted, later notches have nothing left to
                    // cut and are appended unchanged.
                    if (remainder == null)
                    {
                        splicedPerimeter.AddRange(primitives);
                        continue;
                    }
                    
                    if (notch.Style == Style.Slit)
                    {
                        SpliceSlitNotch(primitives);
                        continue;
                    }

                    // try to split against the notch at both ends of the notch
                    var notchSplitFirst = remainder.SplitAtIntersections((LineEntity)primitives.First(), 0.011);
                    // Each outer primitive is tried on its own, so the cases below can tell
                    // whether the notch crosses the remainder on one side, on both or on neither.
                    var notchSplitLast = remainder.SplitAtIntersections((LineEntity)primitives.Last(), 0.011);

                    if (notchSplitFirst.Type == EntitySplitResult.SplitType.Normal && notchSplitLast.Type == EntitySplitResult.SplitType.Normal)
                    {
                        // Split at both ends
                        // check the actual location of this notch along the entity to determine which way the notch was "cut".
                        var notchLocations = notch.FractionalPathLocation(GetArcLength(), perimeterPathOptions);
                        
                        if (notchLocations.Count == 2)
                        {
                            // if the notch location is starting before 0 or ending after 1, this is a split notch that is "cut" by the 
                            // seam but joins at the seam on both cut ends instead of on one end and the remainder of this notch on the
                            // other end
                            if (notchLocations[0] < 0 || notchLocations[1] > 1)
                            {

                                // this is the case where the remainder is closed and the notch was clean cut by the remainder, the 
                                // topology of the entity we're calculating moves to be the line segment between the two intersection points
                                // of the notch joining the remainder
                                if (remainder.IsClosed)
                                {
                                    splicedPerimeter.AddRange(primitives);
                                    // On a closed remainder the notch is appended whole. The
                                    // remainder is then split against the notch outline, and its
                                    // second part becomes the new remainder, or null if there is
                                    // none.
                                    var notchLineOnly = PrimitivesToPoly(primitives);
                                    var remainderSplitAgain = remainder.SplitAtIntersections(notchLineOnly, 0.011);
                                    // take the second part of the result, the first portion was insignificantly short with essentially no length.
                                    remainder = remainderSplitAgain.Result.Skip(1).FirstOrDefault();
                                    continue;
                                }

                                // this is the case where the remainder is not closed and the notch was clean cut by the remainder, the 
                                // notch joins the seam at both ends of the cut.
                                if (notchSplitFirst.Result.First().GetArcLength() < notchSplitLast.Result.First().GetArcLength())
                                {
                                    // The cut that comes first along the remainder, judged by the
                                    // shorter head piece, sets the direction in which the notch is
                                    // entered.
                                    splicedPerimeter.Add(notchSplitFirst.Result.First());
                                    splicedPerimeter.AddRange(primitives);
                                    remainder = notchSplitLast.Result.Last();
                                }
                                else
                                {
                                    splicedPerimeter.Add(notchSplitLast.Result.First());
                                    // primitives has static type IList, so Reverse here is the
                                    // LINQ operator that returns a reversed sequence; the list
                                    // itself keeps its order.
                                    splicedPerimeter.AddRange(primitives.Reverse());
                                    remainder = notchSplitFirst.Result.Last();
                                }

                                continue;
                            }
                        }

                        // For an ordinary crossing on both sides, the shorter head decides the
                        // direction. The outer primitives are trimmed to end on the head and tail
                        // pieces, and the tail after the other cut becomes the remainder. A head
                        // of 2 at the first cut against 5 at the last means the notch is entered
                        // at its first primitive.
                        if (notchSplitFirst.Result.First().GetArcLength() < notchSplitLast.Result.First().GetArcLength())
                        {
                            // Notch start is closer to seam start.
                            // Trim the notch primitives
                            splicedPerimeter.Add(notchSplitFirst.Result.First());
                            ConnectPrimitivesToSplitEntity(primitives, notchSplitFirst.Result.First(), notchSplitLast.Result.Last(), false);
                            splicedPerimeter.AddRange(primitives);
                            remainder = notchSplitLast.Result.Last();
                        }
                        else
                        {
                            // Notch start is closer to seam end.
                            // Trim the notch primitives
                            splicedPerimeter.Add(notchSplitLast.Result.First());
                            // swaps reverse
                            ConnectPrimitivesToSplitEntity(primitives, notchSplitLast.Result.First(), notchSplitFirst.Result.Last(), true);
                            splicedPerimeter.AddRange(primitives.Reverse());
                            remainder = notchSplitFirst.Result.Last();
                        }
                    }
                    else
                    {
                        // When at most one side splits normally, the pair of split types selects a
                        // case. End means the primitive met the remainder only at one of its
                        // endpoints.
                        switch (notchSplitFirst.Type)
                        {
                            case EntitySplitResult.SplitType.None:
                                // None of this works
                                switch (notchSplitLast.Type)
                                {
                                    case EntitySplitResult.SplitType.None:
                                        // Leave notch in place
                                        splicedPerimeter.AddRange(primitives);
                                        break;
                                    
                                    // With only the last primitive crossing, the cut point is
                                    // compared with this entity's Start and End, not the
                                    // remainder's, and is accepted when it lies closer than the
                                    // notch width.
                                    case EntitySplitResult.SplitType.Normal:
                                        // Notch ends next to seam
                                        if (notchSplitLast.Result.First().End.DistanceTo(Start) < notch.Width)
                                        {
                                            // notch ends close to start of seam, on seam included tail
                                            // cut off notch append notch piece at the beginning
                                            ConnectPrimitivesToSplitEntity(primitives, null, notchSplitLast.Result.Last(), false);
                                            // Nothing comes before the notch, so the primitives
                                            // are trimmed to end on the tail piece, which stays as
                                            // the remainder.
                                            splicedPerimeter.AddRange(primitives);
                                            remainder = notchSplitLast.Result.Last();
                                        }
                                        else if (notchSplitLast.Result.First().End.DistanceTo(End) < notch.Width)
                                        {
                                            // notch ends close to the end of seam
                                            // cut off notch put notch piece into result, tail is nothing
                                            splicedPerimeter.Add(notchSplitLast.Result.First());
                                            // The head piece is emitted, the primitives follow in
                                            // reverse so the path continues from the head, and
                                            // nothing remains.
                                            ConnectPrimitivesToSplitEntity(primitives, notchSplitLast.Result.First(), null, true);
                                            splicedPerimeter.AddRange(primitives.Reverse());
                                            remainder = null;
                                        }
                                        else
                                        {
                                            // notch isn't close to either end of the seam, and really shouldn't have split it.  It needs to remain as is.
                                            splicedPerimeter.AddRange(primitives);
                                        }
                                        break;
                                    
                                    // Here 0.02 is a looser match than the 0.011 used for
                                    // splitting, and it only decides which end of the remainder
                                    // the notch meets.
                                    case EntitySplitResult.SplitType.End:
                                        // notch ends on seam,
                                        if (primitives.Last().End.IsWithinCircle(remainder.Start, 0.02))
                                        {
                                            // notch is on seam start, tail is nothing
                                            ConnectPrimitivesToSplitEntity(primitives, null, remainder, false);
                                            splicedPerimeter.AddRange(primitives);
                                        }
                                        else
                                        {
                                            // notch is on seam end, tail is whole seam
                                            splicedPerimeter.Add(notchSplitLast.Result.First());
                                            ConnectPrimitivesToSplitEntity(primitives, notchSplitLast.Result.First(), null, true);
                                            splicedPerimeter.AddRange(primitives.Reverse());
                                            remainder = null;
                                        }
                                        break;

                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                                break;
                                
                            // The first primitive cut the remainder. A Normal split on both sides
                            // never reaches this switch, because that pair was handled above, so
                            // its case does nothing.
                            case EntitySplitResult.SplitType.Normal:
                                // The start of the notch cut the seam
                                switch (notchSplitLast.Type)
                                {
                                    case EntitySplitResult.SplitType.Normal:
                                        break;
                                    
                                    case EntitySplitResult.SplitType.None:
                                        // This branch measures against the remainder's start,
                                        // while the next one measures against this entity's end.
                                        if (notchSplitFirst.Result.First().End.DistanceTo(remainder.Start) < notch.Width)
                                        {
                                            // Second half is close enough to seam start, head is smaller piece
                                            // cut off beginning of seam
                                            ConnectPrimitivesToSplitEntity(primitives, null, notchSplitFirst.Result.Last(), true);
                                            splicedPerimeter.AddRange(primitives.Reverse());
                                            remainder = notchSplitFirst.Result.Last();
                                        }
                                        else if (notchSplitFirst.Result.First().End.DistanceTo(End) < notch.Width)
                                        {
                                            // Second half is close enough to seam end, tail is small piece
                                            // cut the end off at the notch, the reset is eliminated
                                            if (IsClosed)
                                            {
                                                // if the entity is closed, this is the end of the catalog, and the previous end of the perimeter should be fixed.
                                                var split = splicedPerimeter[0].SplitAtIntersections((LineEntity)primitives.Last(), 0.005);
                                                // On a closed entity the first emitted piece is
                                                // split again by the notch's last primitive at 0.005
                                                // and replaced by its final part, before the head
                                                // and notch are appended.
                                                splicedPerimeter[0] = split.Result.Last();
                                            }
                                            splicedPerimeter.Add(notchSplitFirst.Result.First());
                                            ConnectPrimitivesToSplitEntity(primitives, notchSplitFirst.Result.First(), null, false);
                                            splicedPerimeter.AddRange(primitives);
                                            remainder = null;
                                        }
                                        else
                                        {
                                            // notch isn't close to either end of the seam, and really shouldn't have split it.  It needs to remain as is.
                                            splicedPerimeter.AddRange(primitives);
                                        }
                                        break;
                                    
                                    case EntitySplitResult.SplitType.End:
                                        // On a closed remainder the notch finishes the splice
                                        // either way, and no remainder is left.
                                        if (remainder.IsClosed)
                                        {
                                            // if the entity is closed, this is the case where we leave the entity and use them as key entities
                                            if (primitives.Last().End.IsWithinCircle(remainder.Start, 0.02))
                                            {
                                                // Both trims use the same head piece, so the
                                                // reversed primitives are fitted against that piece
                                                // at both ends.
                                                ConnectPrimitivesToSplitEntity(primitives, notchSplitFirst.Result.First(), notchSplitFirst.Result.First(), true);
                                                splicedPerimeter.Add(notchSplitFirst.Result.First());
                                                splicedPerimeter.AddRange(primitives.Reverse());
                                                remainder = null;
                                            }
                                            else
                                            {
                                                // The seam was cut by the start of the notch, append this notch to the whole
                                                // end of the seam
                                                splicedPerimeter.Add(notchSplitFirst.Result.First());
                                                ConnectPrimitivesToSplitEntity(primitives, notchSplitFirst.Result.First(), null, false);
                                                splicedPerimeter.AddRange(primitives);
                                                remainder = null;
                                            }                                            
                                        }
                                        else
                                        {
                                            // On an open remainder, a notch ending at the
                                            // remainder's start keeps the part after the cut as
                                            // the remainder, and otherwise the splice finishes at
                                            // the head.
                                            if (primitives.Last().End.IsWithinCircle(remainder.Start, 0.02))
                                            {
                                                // notch is on seam start, head and tail are small pieces
                                                ConnectPrimitivesToSplitEntity(primitives, null, notchSplitFirst.Result.Last(), true);
                                                splicedPerimeter.AddRange(primitives.Reverse());
                                                remainder = notchSplitFirst.Result.Last();
                                            }
                                            else
                                            {
                                                // notch is on seam end, head is small piece, tail is big piece.
                                                // cut off seam at head point
                                                splicedPerimeter.Add(notchSplitFirst.Result.First());
                                                // connect tail of prev to head of notchSplitFirstResult...
                                                ConnectPrimitivesToSplitEntity(primitives, notchSplitFirst.Result.First(), null, false);
                                                // append notch to seam
                                                splicedPerimeter.AddRange(primitives);
                                                remainder = null;
                                            }
                                        }
                                        break;

                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                                break;
                                
                            // The first primitive meets the remainder only at an endpoint, and the
                            // last primitive's split type decides the rest.
                            case EntitySplitResult.SplitType.End:
                                // The end of the notch cut the seam
                                switch (notchSplitLast.Type)
                                {
                                    case EntitySplitResult.SplitType.None:
                                        // Here the first primitive's end, not the last's, is
                                        // matched against the remainder's start, using the looser
                                        // 0.02.
                                        if (primitives.First().End.IsWithinCircle(remainder.Start, 0.02))
                                        {
                                            // notch is on seam start, tail is small piece
                                            ConnectPrimitivesToSplitEntity(primitives, null, remainder, true);
                                            splicedPerimeter.AddRange(primitives.Reverse());
                                        }
                                        else
                                        {
                                            // notch is on seam end, head is nothing
                                            splicedPerimeter.Add(notchSplitFirst.Result.First());
                                            // connect tail of prev to head of notchSplitFirstResult...
                                            ConnectPrimitivesToSplitEntity(primitives, notchSplitFirst.Result.First(), null, false);
                                            splicedPerimeter.AddRange(primitives);
                                            remainder = null;
                                        }
                                        break;
                                    
                                    case EntitySplitResult.SplitType.Normal:
                                        if (primitives.First().End.IsWithinCircle(remainder.Start, 0.02))
                                        {
                                            // notch is on seam start, tail is small piece
                                            ConnectPrimitivesToSplitEntity(primitives, null, notchSplitLast.Result.Last(), false);
                                            splicedPerimeter.AddRange(primitives);
                                            remainder = notchSplitLast.Result.Last();
                                        }
                                        else
                                        {
                                            // notch is on seam end, head is small piece
                                            splicedPerimeter.Add(notchSplitLast.Result.First());
                                            ConnectPrimitivesToSplitEntity(primitives, notchSplitLast.Result.First(), null, true);
                                            splicedPerimeter.AddRange(primitives.Reverse());
                                            remainder = null;
                                        }
                                        break;
                                    
                                    case EntitySplitResult.SplitType.End:
                                        // Both outer primitives touch endpoints of the remainder,
                                        // so the notch is appended whole, reversed when the first
                                        // primitive ends at the remainder's end, and nothing
                                        // remains.
                                        splicedPerimeter.AddRange(primitives.First().End.IsWithinCircle(remainder.End, 0.02) ? primitives.Reverse() : primitives);
                                        remainder = null;
                                        break;
                                    
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                                break;
                            
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }

            // Whatever part no notch used up closes the result.
            if (remainder != null)
            {
                splicedPerimeter.Add(remainder);
            }

            return splicedPerimeter;
        }

        /// <summary>
        /// Trims the outer notch primitives so they meet the neighbouring pieces, replacing entries
        /// in the caller's list. The primitive facing previous ends at previous.End, and the one
        /// facing next ends at next.Start, both through WithTrimmedEnd. reverse swaps which end of
        /// the list faces previous, for callers that append the primitives reversed. A null
        /// neighbour or a null entry is left alone.
        /// </summary>
        private static void ConnectPrimitivesToSplitEntity(IList<NotchPrimitive> primitives, ContinuousEntity previous, ContinuousEntity next, bool reverse)
        {
            if (primitives.Count <= 0)
            {
                return;
            }

            int firstPrimitive = reverse ? primitives.Count - 1 : 0;
            int lastPrimitive = reverse ? 0 : primitives.Count - 1;

            if (previous != null)
            {
                var first = primitives[firstPrimitive];
                if (first != null)
                {
                    primitives[firstPrimitive] = first.WithTrimmedEnd(previous.End);
                }
            }

            if (next != null)
            {
                var last = primitives[lastPrimitive];
                if (last != null)
                {
                    primitives[lastPrimitive] = last.WithTrimmedEnd(next.Start);
                }
            }
        }

        public IEnumerable<Point2d> GetIntersectionPoints(ContinuousEntity intersecter, double tolerance = JoinTolerance)
        {
            // The strict pass runs first, with a tolerance of at most 1E-12, so a clean crossing
            // is reported exactly and without averaging.
            var strictIntersections = GetIntersectionPointsCore(intersecter, Math.Min(1E-12, tolerance), IntersectionStyle.Strict).ToList();
            if (strictIntersections.Any())
            {
                return strictIntersections;
            }

            // Loose results are clustered within the caller's tolerance because a near-tangent
            // contact can report several points. With a tolerance of 1E-12 or less no loose pass
            // runs, and the result is empty.
            if (tolerance > 1E-12)
            {
                // try for close tangents, intersections of tangent curves that are just outside the tolerance by a tiny amount
                var looseIntersectionPoints = GetIntersectionPointsCore(intersecter, tolerance, IntersectionStyle.Loose);
                return AverageCloseIntersections(this, looseIntersectionPoints, tolerance);
            }

            return new List<Point2d>();
        }

        /// <summary>
        /// Greedy clustering: the first remaining point seeds a group, every other point within
        /// tolerance of the seed joins it and is removed, and the group's mean is yielded. Points
        /// (0,0), (0.004,0) and (5,5) at tolerance 0.005 give (0.002,0) and (5,5). Membership is
        /// measured from the seed only, not chained from point to point.
        /// </summary>
        private static IEnumerable<Point2d> AverageCloseIntersections(ContinuousEntity intersectee, IEnumerable<Point2d> intersections, double tolerance)
        {
            var resultList = intersections.ToList();
            while (resultList.Any())
            {
                var point = resultList[0];
                var group = new List<Point2d> { point };
                resultList.Remove(point);

                for (var i = 0; i < resultList.Count; i++)
                {
                    var otherPoint = resultList[i];
                    if (point.IsWithinCircle(otherPoint, tolerance))
                    {
                        group.Add(otherPoint);
                        resultList.Remove(otherPoint);
                        // Steps back after a removal so the element that shifted into this index
                        // is not skipped.
                        i--;
                    }
                }
                // On a circle, a group whose seed lies within 0.011 of the start snaps to the
                // exact start point instead of being averaged.
                if (intersectee is CircleEntity && point.IsWithinCircle(intersectee.Start, 0.011))
                {
                    yield return intersectee.Start;
                    continue;
                }

                var xAvg = group.Average(closeIntersection => closeIntersection.X);
                var yAvg = group.Average(closeIntersection => closeIntersection.Y);
                yield return new Point2d(xAvg, yAvg);
            }
        }

        public abstract Point2d ClosestCurvePoint(Point2d point);

        public ReadOnlyCollection<DynamicEntity> DynamicEntities
        {
            get
            {
                // Read-only view over the owned collection; changes go through the protected
                // members.
                return _dynamicEntities.AsReadOnly();
            }
        }

        protected void ReverseDynamicEntities(double entityLength)
        {
            _dynamicEntities.Reverse(entityLength);
        }

        /// <summary>
        /// Notches and anchors build their own primitives from this entity; any other dynamic type
        /// throws NotSupportedException.
        /// </summary>
        public IEnumerable<Entity> GetDynamicEntityPrimitives(DynamicEntity dynamicEntity)
        {
            if (dynamicEntity is Notch notch)
            {
                return notch.GetNotchPrimitives(this);
            }
            if (dynamicEntity is Anchor anchor)
            {
                return anchor.GetAnchorPrimitives(this);
            }
            throw new NotSupportedException("Dynamic entity type not supported.");
        }

        /// <summary>
        /// Returns the dynamic entities for a piece that covers a fractional range of this entity:
        /// notches inside the range, re-expressed against the piece, then a refitted copy of the
        /// first anchor only, or no anchor if none of its points fall in the range. Anchors are
        /// handled here because GetFilteredDynamicEntities admits only notches.
        /// </summary>
        protected IEnumerable<DynamicEntity> GetUpdatedDynamicEntities(Interval<double> range)
        {
            foreach (var notch in GetUpdatedNotchEntities(range))
            {
                yield return notch;
            }
            var originalAnchor = DynamicEntities.OfType<Anchor>().FirstOrDefault();
            if (originalAnchor == null)
            {
                yield break;
            }
            var newAnchor = GetUpdatedAnchor(originalAnchor, range);
            if (newAnchor != null)
            {
                yield return newAnchor;
            }
        }

        /// <summary>
        /// Keeps the anchor points whose distance lies in the range, inclusive at both ends, and
        /// rebuilds the anchor with that count and its offsets from the range ends. For length 20
        /// and range 0.5 to 1, points at 4, 12 and 18 leave 12 and 18, giving a count of 2 with
        /// offsets 2 and 2. No points in range gives null.
        /// </summary>
        private DynamicEntity GetUpdatedAnchor(Anchor anchor, Interval<double> range)
        {
            var length = GetArcLength();
            var distanceA = range.A * length;
            var distanceB = range.B * length;
            var anchorPoints = Quaneren.Core.Entities.Anchors.Anchor.GetAnchorPoints(this, anchor).Where(p => p.Distance >= distanceA && p.Distance <= distanceB).ToList();
            if (anchorPoints.Count == 0)
            {
                return null;
            }

            var startOffset = anchorPoints.First().Distance - distanceA;
            var endOffset = distanceB - anchorPoints.Last().Distance;
            return anchor.With(anchorCount: anchorPoints.Count, distanceFromStart: new NonnegativeDouble(startOffset, 1E-05), distanceFromEnd: new NonnegativeDouble(endOffset, 1E-05));
        }

        /// <summary>
        /// Converts each in-range notch's fraction of the whole entity into a fraction of the
        /// piece, according to its placement. For Start, a notch at 0.6 with range 0.5 to 1 gives
        /// (0.6 - 0.5) / 0.5 = 0.2.
        /// </summary>
        private IEnumerable<DynamicEntity> GetUpdatedNotchEntities(Interval<double> range)
        {
            foreach (var dynamicEntity in GetFilteredDynamicEntities(range))
            {
                if (!(dynamicEntity is Notch notch))
                    continue;

                var fractionalPosition = GetNotchInsertionFraction(notch);
                double newFraction;
                switch (notch.Position.Placement)
                {
                    // End positions count back from the end, so the shift uses the distance from
                    // range.B to 1. A notch 0.2 from the end, with range 0.5 to 1, gives 0.2 / 0.5
                    // = 0.4.
                    case Placement.End:
                        newFraction = (fractionalPosition - (1.0 - range.B)) / (range.B - range.A);
                        break;
                    // Middle positions are offsets from the midpoint. The value is made absolute
                    // by adding 0.5, rescaled, then made relative to the new midpoint: offset 0.1
                    // with range 0.5 to 1 gives (0.6 - 0.5) / 0.5 - 0.5 = -0.3.
                    case Placement.Middle:
                        fractionalPosition += 0.5;
                        newFraction = (fractionalPosition - range.A) / (range.B - range.A) - 0.5;
                        break;
                    case Placement.Start:
                        newFraction = (fractionalPosition - range.A) / (range.B - range.A);
                        break;

                    default:
                        throw new InvalidEnumArgumentException("Unknown notch placement value");
                }

                double newDistance;
                switch (notch.Position.DistanceUnits)
                {
                    case DistanceUnits.Native:
                        // Native units are scaled by the piece length from GetArcLength(range);
                        // percentages and fractions need no length.
                        newDistance = newFraction * GetArcLength(range);
                        break;
                    case DistanceUnits.Percentage:
                        newDistance = newFraction * 100.0;
                        break;
                    case DistanceUnits.Fractional:
                        newDistance = newFraction;
                        break;
                    default:
                        throw new InvalidEnumArgumentException("Unknown notch distance units value");
                }

                // Placement, units and side carry over, so only the distance changes.
                var position = new Notches.Position(newDistance, notch.Position.Placement, notch.Position.DistanceUnits, notch.Position.Side, -1);
                var result = notch.WithPosition(position);

                yield return result;
            }
        }

        /// <summary>
        /// Rebuilds notch positions for this entity from notches held by consecutive segments,
        /// adding the lengths of earlier segments to each segment's own distance. Segments of 4 and
        /// 6 with a notch 1 from the start of the second give a distance of 5, which is passed with
        /// this entity's full length to Position.MinimumPosition. Anchors are ignored here.
        /// </summary>
        public IEnumerable<DynamicEntity> GetUpdatedNotchesFromDynamicEntities(IEnumerable<ContinuousEntity> segments)
        {
            var lengthAccumulator = 0.0;
            foreach (var segment in segments)
            {
                var segmentArcLength = segment.GetArcLength();
                foreach (var dynamic in segment.DynamicEntities)
                {
                    if (dynamic is Notch notch)
                    {
                        var distance = segment.GetDistanceFromStart(dynamic) + lengthAccumulator;
                        yield return notch.WithPosition(notch.Position.MinimumPosition(new PositiveDouble(GetArcLength()), new NonnegativeDouble(distance, 0.01)));
                    }
                }
                lengthAccumulator += segmentArcLength;
            }
        }

        /// <summary>
        /// Notches are gathered again from the segments, and the first anchor found in any segment
        /// is carried over unchanged; the result replaces this entity's dynamic entities through
        /// With.
        /// </summary>
        public ContinuousEntity GetEntityWithUpdatedDynamicEntities(IList<ContinuousEntity> entities)
        {
            var dynamicEntities = GetUpdatedNotchesFromDynamicEntities(entities).ToList();
            var updatedCatalog = entities.SelectMany(e => e.DynamicEntities).FirstOrDefault(e => e is Anchor);
            if (updatedCatalog != null)
            {
                dynamicEntities.Add(updatedCatalog);
            }
            return With(dynamicEntities: dynamicEntities.AsReadOnly());
        }

        /// <summary>
        /// Removes native-unit notches whose distance no longer fits the current length: past the
        /// length for Start and End, and more than half of it in either direction for Middle. With
        /// length 10, a Middle notch at -6 is removed. Fractional and percentage notches are kept.
        /// </summary>
        public void UpdateNotchesFromGeometryChange()
        {
            // Materialized first so that removing from _dynamicEntities does not disturb the loop.
            var results = _dynamicEntities.OfType<Notch>().Where(n => n.Position.DistanceUnits == DistanceUnits.Native).ToList();
            foreach (var notch in results)
            {
                switch (notch.Position.Placement)
                {
                    case Placement.Start:
                        if (notch.Position.Distance > GetArcLength())
                        {
                            _dynamicEntities.Remove(notch);
                        }

                        break;
                    case Placement.Middle:
                        if (Math.Abs(notch.Position.Distance) > GetArcLength() / 2)
                        {
                            _dynamicEntities.Remove(notch);
                        }

                        break;
                    case Placement.End:
                        if (notch.Position.Distance > GetArcLength())
                        {
                            _dynamicEntities.Remove(notch);
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Gives the fraction of the whole length that the notch's distance value stands for,
        /// before placement is applied: 25 percent gives 0.25, and a native 3 on a length of 12
        /// also gives 0.25.
        /// </summary>
        protected double GetNotchInsertionFraction(Notch notch)
        {
            switch (notch.Position.DistanceUnits)
            {
                case DistanceUnits.Fractional:
                    return notch.Position.Distance;
                case DistanceUnits.Percentage:
                    return notch.Position.Distance / 100.0;
                case DistanceUnits.Native:
                    return notch.Position.Distance / GetArcLength();
                default:
                    throw new InvalidEnumArgumentException("Unknown value for notch distance units");
            }
        }

        /// <summary>
        /// Counterpart that gives a native length: a fraction of 0.25 on a length of 12 gives 3.
        /// </summary>
        protected double GetNotchInsertionDistance(Notch notch)
        {
            switch (notch.Position.DistanceUnits)
            {
                case DistanceUnits.Fractional:
                    return notch.Position.Distance * GetArcLength();
                case DistanceUnits.Percentage:
                    return notch.Position.Distance / 100.0 * GetArcLength();
                case DistanceUnits.Native:
                    return notch.Position.Distance;
                default:
                    throw new InvalidEnumArgumentException("Unknown value for notch distance units");
            }
        }

        public Position GetPosition(DynamicEntity dynamicEntity)
        {
            if (dynamicEntity is Notch notch)
            {
                return GetPosition(notch);
            }
            throw new NotSupportedException("Dynamic entity type not supported.");
        }

        /// <summary>
        /// Set by the constructor and reset to the defaults after deserialization when null, so the
        /// defaults stand in for a missing value.
        /// </summary>
        public ExtensionStyleContainer ExtensionStyles { get; private set; }

        protected IEnumerable<DynamicEntity> GetFilteredDynamicEntities(Interval<double> inclusionRange)
        {
            return DynamicEntities.Where(entity => DynamicEntityIsInRange(entity, inclusionRange));
        }

        /// <summary>
        /// Only notches can be in range. A notch's distance from the start is turned into a
        /// fraction of the whole length and tested against the range, and every other dynamic type
        /// is excluded.
        /// </summary>
        protected bool DynamicEntityIsInRange(DynamicEntity dynamicEntity, Interval<double> inclusionRange)
        {
            if (dynamicEntity is Notch notch)
            {
                var fractionalPoint = GetDistanceFromStart(notch) / GetArcLength();
                return inclusionRange.Contains(fractionalPoint);
            }
            return false;
        }

        /// <summary>
        /// Only notches have a distance; any other dynamic type throws, so ordering by this method
        /// fails for anchors.
        /// </summary>
        protected double GetDistanceFromStart(DynamicEntity entity)
        {
            if (entity is Quaneren.Core.Entities.Notches.Notch notch)
            {
                return GetDistanceFromStart(notch);
            }
            throw new NotSupportedException("Dynamic entity type not supported.");
        }

        /// <summary>
        /// Turns the notch's placement-relative offset into a distance from the start. Start uses
        /// the offset directly, End subtracts it from the length, and Middle adds it to half the
        /// length. With length 10 and a native offset of 2, these give 2, 8 and 7.
        /// </summary>
        public double GetDistanceFromStart(Notch notch)
        {
            var offset = GetNotchInsertionDistance(notch);
            switch (notch.Position.Placement)
            {
                case Placement.End:
                    return GetArcLength() - offset;

                case Placement.Middle:
                    return GetArcLength() / 2 + offset;

                case Placement.Start:
                    return offset;

                default:
                    throw new InvalidEnumArgumentException("Unknown value for notch placement");
            }
        }

        /// <summary>
        /// Circles, ellipses, rectangles and closed polylines count as having meeting ends
        /// outright. A spline counts when it is closed or when its ends meet within
        /// IsWithinCircle's default tolerance. Every other type, including lines and arcs, gives
        /// false.
        /// </summary>
        public static bool AreStartAndEndPointSame(ContinuousEntity entity)
        {
            if (entity is CircleEntity || entity is EllipseEntity || entity is RectangleEntity || (entity is PolyEntity polyEntity && polyEntity.IsClosed))
            {
                return true;
            }
            if (entity is SplineEntity splineEntity)
            {
                return !splineEntity.IsClosed ? splineEntity.Start.IsWithinCircle(splineEntity.End) : true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Spreads count distances along a length, between the start and end offsets, and yields
        /// nothing when count is not positive or the offsets do not fit. Open, length 10, count 3,
        /// offsets 1 and 1 gives 1, 5, 9. Closed, length 12, count 3, zero offsets gives 0, 4, 8,
        /// because start and end are one point and the end is not repeated.
        /// </summary>
        public static IEnumerable<double> GetEvenlySpacedDistances(bool isClosed, double length, int count, double distanceFromStart, double distanceFromEnd)
        {
            if (count <= 0 || distanceFromStart > length || distanceFromEnd > length || (distanceFromStart + distanceFromEnd) > length)
            {
                yield break;
            }
            // The offsets are compared with exactly zero, so even a tiny offset makes the ends
            // separate points.
            var startAndEndAreSamePoint = isClosed && distanceFromStart.Equals((double)NonnegativeDouble.Zero) && distanceFromEnd.Equals((double)NonnegativeDouble.Zero);

            yield return distanceFromStart;
            if (count == 1)
            {
                yield break;
            }
            if (count == 2)
            {
                // Two points on a closed loop sit opposite each other, at 0 and half the length.
                if (startAndEndAreSamePoint)
                {
                    yield return length / 2;
                    yield break;
                }
                yield return length - distanceFromEnd;
                yield break;
            }

            var remainingDistance = length - distanceFromStart - distanceFromEnd;

            // With separate ends, the final point is yielded after the loop, so the gaps number
            // one fewer than the points.
            if (!startAndEndAreSamePoint)
            {
                count--;
            }

            var spacing = remainingDistance / count;

            for (var i = 1; i < count; i++)
            {
                yield return distanceFromStart + i * spacing;
            }

            if (!startAndEndAreSamePoint)
            {
                yield return length - distanceFromEnd;
            }
        }

        /// <summary>
        /// Clamps distance to the range from minimum to maximum.
        /// </summary>
        private static double ConstrainDistance(double distance, double minimum, double maximum)
        {
            return Math.Min(Math.Max(distance, minimum), maximum);
        }

        private static double ConvertToFractional(double length, double distance)
        {
            return distance / length;
        }

        private static double ConvertToPercentage(double length, double distance)
        {
            return distance / length * 100;
        }

        /// <summary>
        /// Expresses a distance measured from the start as a notch distance for the given placement
        /// and units, clamped to that placement's range. Start measures from the start, End from
        /// the end, and Middle from the midpoint, negative before it. With length 10 and distance
        /// 7: Start gives 7, 0.7 or 70; End gives 3, 0.3 or 30; Middle gives 2, 0.2 or 20.
        /// </summary>
        public static double ConvertToNotchDistance(Placement placement, DistanceUnits units, double length, double distance)
        {
            switch (placement)
            {
                case Placement.Start:
                    switch (units)
                    {
                        case DistanceUnits.Native:
                            return ConstrainDistance(distance, 0.0, length);
                        case DistanceUnits.Fractional:
                            return ConstrainDistance(ConvertToFractional(length, distance), 0.0, 1.0);
                        case DistanceUnits.Percentage:
                            return ConstrainDistance(ConvertToPercentage(length, distance), 0.0, 100.0);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(units), units, null);
                    }

                case Placement.Middle:
                    var halfLength = length / 2;

                    switch (units)
                    {
                        case DistanceUnits.Native:
                            return ConstrainDistance(distance - halfLength, -halfLength, halfLength);
                        case DistanceUnits.Fractional:
                            return ConstrainDistance(ConvertToFractional(length, distance - halfLength), -0.5, 0.5);
                        case DistanceUnits.Percentage:
                            return ConstrainDistance(ConvertToPercentage(length, distance - halfLength), -50.0, 50.0);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(units), units, null);
                    }

                case Placement.End:
                    switch (units)
                    {
                        case DistanceUnits.Native:
                            return ConstrainDistance(length - distance, 0.0, length);
                        case DistanceUnits.Fractional:
                            return ConstrainDistance(ConvertToFractional(length, length - distance), 0.0, 1.0);
                        case DistanceUnits.Percentage:
                            return ConstrainDistance(ConvertToPercentage(length, length - distance), 0.0, 100.0);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(units), units, null);
                    }

                default:
                    throw new ArgumentOutOfRangeException(nameof(placement), placement, null);
            }
        }

        /// <summary>
        /// DataContract deserialization does not run constructors, so a missing collection is
        /// replaced by an empty one here. ExtensionStyles is not a data member, so when it is null
        /// it is reset to the default styles.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            if (_dynamicEntities == null)
            {
                _dynamicEntities = new DynamicEntityCollection();
            }

            ExtensionStyles = ExtensionStyles ?? ExtensionStyleContainer.DefaultExtensionStyles;
        }
    }
}
