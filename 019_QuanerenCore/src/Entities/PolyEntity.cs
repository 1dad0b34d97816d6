/*
 * Wraps a Poly2d polyline as a drawable entity with a seam, dynamic entities and notches. Every
 * constructor stores its own Poly2d and then recomputes the notches. Transform does the same after
 * the geometry changes, and raises PropertyChanged. Most queries pass straight to the Poly2d.
 * Splitting turns arc length fractions into Poly2d pieces and hands them to GetSplitEntities.
 * Modifying methods either change this instance in place (Transform, Reverse) or build a new
 * entity through the widest With overload, which all the other With and clone methods call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Tools;
using static Quaneren.Core.Geometry.ContinuousGeometry;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Polyline entity around a Poly2d. The entity keeps its own copy of the points, so later
    /// changes to the poly passed in do not reach it.
    /// </summary>
    [Serializable]
    [DataContract(Name = "Poly", Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    public class PolyEntity : ContinuousEntity
    {
        private Poly2d _geometry;

        /// <summary>
        /// Builds the Poly2d from the raw points and then runs the Poly2d constructor, so this path
        /// and that one set up an entity the same way.
        /// </summary>
        public PolyEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, IEnumerable<Point2d> points,
                          Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                          ExtensionStyleContainer extensionStyles = null, int order = -1, Guid? persistentId = null,
                          string partTemplateId = null, bool excludeFromPerimeter = false)
            : this(layer, secondaryLayers, new Poly2d(points, true), seam, dynamicEntities, extensionStyles, order,
                   persistentId, partTemplateId, excludeFromPerimeter)
        {
        }

        public PolyEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Poly2d poly,
                          Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                          ExtensionStyleContainer extensionStyles = null, int order = -1, Guid? persistentId = null,
                          string partTemplateId = null, bool excludeFromPerimeter = false)
            : base(layer, secondaryLayers, seam, dynamicEntities ?? EmptyDynamicEntityCollection, extensionStyles, order,
                   persistentId, partTemplateId, excludeFromPerimeter)
        {
            // The base constructor has already run by this point, so the geometry is set here
            // first. Notches are then rebuilt from it, because notch positions depend on the
            // geometry.
            _geometry = new Poly2d(poly);
            UpdateNotchesFromGeometryChange();
        }

        public PolyEntity(PolyEntity source)
            : base(source)
        {
            // The source's geometry is copied, not shared, so changing either entity's points
            // later leaves the other untouched.
            _geometry = new Poly2d(source._geometry);
            UpdateNotchesFromGeometryChange();
        }

        public Poly2d Geometry => _geometry;

        /// <summary>
        /// Serialization goes through this property. Writing gives the current points, and reading
        /// replaces the whole Poly2d with one built from the stored points.
        /// </summary>
        [DataMember(Name = "Points")]
        public IEnumerable<Point2d> Points
        {
            get => _geometry.Points;
            private set => _geometry = new Poly2d(value, true);
        }

        public PolyEntity WithGeometry(Poly2d geometry) => With(geometry: geometry);

        private string DebuggerDisplay => ToString();

        #region Geometry

        public override Point2d Start => _geometry.Start;

        public override Point2d End => _geometry.End;

        /// <summary>
        /// The unit direction of the first segment, taken from its vector. The vector at the end is
        /// found the same way from the last segment.
        /// </summary>
        public override Point2d StartVector => _geometry.StartLine.V.Unit();

        public override Point2d EndVector => _geometry.EndLine.V.Unit();

        /// <summary>
        /// Closed when it has more than two points and ends where it starts.
        /// </summary>
        public override bool IsClosed => _geometry.Count > 2 && Start.IsWithinCircle(End);

        public override double GetArcLength() => _geometry.GetArcLength();

        public override double GetArcLength(Interval<double> range) => _geometry.GetArcLength(range);

        public override bool EqualWithTolerance(ContinuousEntity other, double tolerance = 0.011)
        {
            // Only another PolyEntity can be equal, so a LineEntity over the same two points
            // compares unequal.
            return other is PolyEntity otherPoly && _geometry.EqualWithTolerance(otherPoly._geometry, tolerance);
        }

        public override RectangularBounds GetBounds() => _geometry.GetBounds();

        /// <summary>
        /// The tolerance is not used, because a polyline is already exact. A copy is returned so
        /// that callers can change it without touching this entity.
        /// </summary>
        public override Poly2d GetPoly(PositiveDouble tolerance) => new Poly2d(_geometry);

        public override Poly2d GetExternalPoly(PositiveDouble tolerance) => new Poly2d(_geometry);

        public override Poly2d GetInterpolatedPoly(double interpolationDistance = 0.001)
        {
            // The result starts with the first point. Each segment's interpolated points then skip
            // their first point, which is the end already appended by the previous segment, so no
            // vertex appears twice.
            var result = new Poly2d { Start };
            foreach (var segment in _geometry.Segments)
            {
                result.Append(new LineCurve2d(segment).GetInterpolatedCurve(interpolationDistance).Skip(1));
            }
            return result;
        }

        /// <summary>
        /// A polyline is already as simple as an entity gets.
        /// </summary>
        public override IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation)
        {
            // The entity itself is returned, not a copy.
            yield return this;
        }

        /// <summary>
        /// The tolerance argument is not passed on. The Poly2d finds the point by walking the arc
        /// length.
        /// </summary>
        public override Point2d GetPointAtDistance(double d, double tolerance = 0.005) => _geometry.PointAtDistance(d);

        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            return _geometry.GetPerpendicularLineAtPoint(point, length);
        }

        public override Point2d ClosestCurvePoint(Point2d point) => _geometry.ClosestCurvePoint(point);

        public override bool Transform(ITransform2d tm)
        {
            // The Poly2d reports the transformed geometry together with whether the transform
            // could be applied exactly.
            var result = _geometry.Transform(tm);
            // Only a Poly2d result replaces the geometry; any other result leaves the old points
            // in place. Notches and change notification still follow in either case.
            if (result.Result is Poly2d poly)
            {
                _geometry = poly;
            }
            UpdateNotchesFromGeometryChange();
            RaisePropertyChanged();
            return result.IsExact;
        }

        protected override bool IsValidWithMinimum(double minimumLength)
        {
            // At least two points are needed, and the total length must reach the minimum. A
            // two-point polyline of length 0.01 fails for a minimum of 0.02.
            return _geometry.Count >= 2 && _geometry.GetArcLength() >= minimumLength;
        }

        public override string ToString()
        {
            // Start is only read when there is at least one point.
            return $"<Poly Count:{_geometry.Count} Start:{(_geometry.Count > 0 ? Start.ToString() : "")}>";
        }

        #endregion

        #region Split

        public override SplitXEntityCollection SplitX(double x)
        {
            // Splitting at a vertical line gives zero or more Poly2d pieces on each side. Each
            // piece becomes an entity with this layer, secondary layers and seam, but with no
            // dynamic entities.
            _geometry.SplitX(x, out var left, out var right);
            var leftEntities = new EntityCollection();
            var rightEntities = new EntityCollection();
            foreach (var poly in left)
            {
                leftEntities.Add(poly.GetEntity(Layer, SecondaryLayers, _seam, DynamicEntityCollection.EmptyCollection));
            }
            foreach (var poly in right)
            {
                rightEntities.Add(poly.GetEntity(Layer, SecondaryLayers, _seam, DynamicEntityCollection.EmptyCollection));
            }
            return new SplitXEntityCollection(leftEntities, rightEntities);
        }

        /// <summary>
        /// Splits at the arc length fractions where the given points lie.
        /// </summary>
        private EntitySplitResult SplitAtPoints(IEnumerable<Point2d> points, double tolerance)
        {
            // Each point maps to the fraction of the arc length at the closest place on the
            // polyline.
            var fractions = _geometry.ClosestFractions(points);
            // The predicate turns a fraction back into a point and reports whether it lies within
            // tolerance of either end, so GetSplitType can tell end hits apart from inner cuts.
            var splitType = EntitySplitResult.GetSplitType(fractions, fraction =>
            {
                var point = _geometry.PointAtDistance(fraction * _geometry.GetArcLength());
                return point.IsWithinCircle(Start, tolerance) || point.IsWithinCircle(End, tolerance);
            });
            // Without fractions, the only piece is a copy of the whole polyline.
            var pieces = fractions.Any() ? _geometry.Split(fractions) : new List<Poly2d> { new Poly2d(_geometry) }.AsReadOnly();
            return GetSplitEntities(pieces, splitType);
        }

        public override EntitySplitResult SplitAtIntersections(CurveEntity other, double tolerance)
        {
            // Only curve intersections use the tolerance here. The poly and line intersections
            // below are exact, but the tolerance still decides the end checks in SplitAtPoints.
            return SplitAtPoints(_geometry.Intersect(other.Curve, tolerance), tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(PolyEntity other, double tolerance)
        {
            return SplitAtPoints(_geometry.Intersect(other._geometry), tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(LineEntity other, double tolerance)
        {
            return SplitAtPoints(_geometry.Intersect(other.Geometry), tolerance);
        }

        /// <summary>
        /// Splits after the given segments: index i cuts at point i, where segment i - 1 ends.
        /// </summary>
        public EntitySplitResult Split(int[] segmentIndexes)
        {
            // cumulative[i] is the arc length from the start to point i. For segment lengths 2, 3
            // and 5, it is [0, 2, 5, 10].
            var length = _geometry.GetArcLength();
            var cumulative = new List<double> { 0 };
            foreach (var segment in _geometry.Segments)
            {
                cumulative.Add(cumulative.Last() + segment.Length);
            }

            // Index 0 and the last index lie on the ends and are dropped. With the lengths above,
            // indexes 1 and 2 give fractions 0.2 and 0.5, and the split yields three pieces.
            var fractions = segmentIndexes
                .Where(i => i > 0 && i < _geometry.Count - 1)
                .Select(i => cumulative[i] / length)
                .ToArray();
            // With no inner index, or a polyline of no length, the result is this same instance
            // with split type None.
            if (!fractions.Any() || length <= 0)
            {
                return new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity> { this });
            }
            return GetSplitEntities(_geometry.Split(fractions), EntitySplitResult.SplitType.Normal);
        }

        /// <summary>
        /// Splits at the given fractions of the whole length (0 at the start, 1 at the end);
        /// fractions at or beyond the ends are left out.
        /// </summary>
        public EntitySplitResult Split(double[] fractions)
        {
            // Only fractions strictly between 0 and 1 are kept, and they are sorted, so [1, 0.7,
            // 0.3] splits at 0.3 and then 0.7.
            var inside = fractions.Where(f => f > 0 && f < 1).OrderBy(f => f).ToArray();
            if (!inside.Any() || _geometry.GetArcLength() <= 0)
            {
                return new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity> { this });
            }
            return GetSplitEntities(_geometry.Split(inside), EntitySplitResult.SplitType.Normal);
        }

        /// <summary>
        /// Splits at every inner point, so each segment becomes its own polyline.
        /// </summary>
        public EntitySplitResult SplitIntoSegments()
        {
            // For four points, this passes indexes 1 and 2 and gives three one-segment pieces.
            // Math.Max keeps the count at zero for polylines of fewer than two points, because
            // Enumerable.Range throws on a negative count.
            return Split(Enumerable.Range(1, Math.Max(0, _geometry.Count - 2)).ToArray());
        }

        /// <summary>
        /// The pieces of this polyline after breaking it at every bend of at least the given angle
        /// in degrees; empty when there is no such bend.
        /// </summary>
        public IEnumerable<ContinuousEntity> BreakAtAngle(double angle)
        {
            // The angle is given in degrees and converted to radians for BreakAtCornersTool.
            return BreakAtCornersTool.BreakAtCorners(this, CallabexMath.ToRadians(angle)).Cast<ContinuousEntity>();
        }

        protected override IEnumerable<Point2d> GetIntersectionPointsCore(ContinuousEntity intersecter, double tolerance, IntersectionStyle intersectionStyle)
        {
            switch (intersecter)
            {
                // Curves are intersected with tolerance. Rectangles are handled through their
                // polyline form.
                case CurveEntity curveEntity:
                    return _geometry.Intersect(curveEntity.Curve, tolerance).ToList();
                case PolyEntity polyEntity:
                    return _geometry.Intersect(polyEntity._geometry);
                case LineEntity lineEntity:
                    return _geometry.Intersect(lineEntity.Geometry);
                case RectangleEntity rectangleEntity:
                    return _geometry.Intersect(rectangleEntity.AsPoly.Geometry);
            }
            // Any other entity type stops in the debugger when one is attached, and then throws.
            if (Debugger.IsAttached) Debugger.Break();
            throw new InvalidOperationException("Unrecognized continuous entity type.");
        }

        #endregion

        #region Modify

        public override void Reverse()
        {
            // The points are reversed in place on this instance. The end vectors and fractions now
            // run the other way.
            _geometry = new Poly2d(_geometry.Reverse, true);

            // The seam is only reversed when its two end styles differ, since swapping identical
            // ends changes nothing.
            if (HasSeam && _seam.StartStyle != _seam.EndStyle)
            {
                _seam = _seam.Reverse();
            }

            // Dynamic entities are mirrored along the length, which stays the same after a
            // reversal.
            ReverseDynamicEntities(_geometry.GetArcLength());
        }

        /// <summary>
        /// Flipping a polyline needs nothing beyond the plain reversal.
        /// </summary>
        public override void ReverseForFlip() => Reverse();

        /// <summary>
        /// The seam outline is the polyline expanded by the seam width to the right of its
        /// direction.
        /// </summary>
        public override ContinuousEntity GetSeamEntity()
        {
            // Without a seam, the result is a new entity over the same geometry that keeps the
            // seam, dynamic entities, extension styles and order, but not the persistent id.
            if (!HasSeam)
            {
                return new PolyEntity(Layer, SecondaryLayers, _geometry, Seam, DynamicEntities, ExtensionStyles, Order);
            }

            // The outline goes on the seam's layer. It has no seam and no dynamic entities of its
            // own.
            return new PolyEntity(Seam.Layer, SecondaryLayers, _geometry.Expand(Seam.Width), null,
                                  EmptyDynamicEntityCollection, ExtensionStyles);
        }

        /// <summary>
        /// The casts rely on the extension methods of a Poly2d returning a Poly2d.
        /// </summary>
        public override ContinuousEntity WithHeelExtension(double extensionLength)
            => With(geometry: (Poly2d)_geometry.WithHeelExtension(extensionLength));

        public override ContinuousEntity WithToeExtension(double extensionLength)
            => With(geometry: (Poly2d)_geometry.WithToeExtension(extensionLength));

        public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
            => With(geometry: (Poly2d)_geometry.WithExtensions(heelExtension, toeExtension));

        #endregion

        #region Notches

        /// <summary>
        /// The notch sits its distance along the polyline, pushed out by the seam width on the
        /// right of the segment it lies on; leading notches point left and all others right.
        /// </summary>
        public override Position GetPosition(Notch notch)
        {
            // The notch's distance gives both the point on the polyline and the direction of the
            // segment under it.
            var distance = GetDistanceFromStart(notch);
            var point = _geometry.PointAtDistance(distance);
            var angle = SegmentAtDistance(distance).V.Angle;

            if (HasSeam)
            {
                // A unit-free shift of Seam.Width along +X, rotated by the direction minus 90
                // degrees, points to the right of travel. For a segment heading along +Y, the
                // shift is +X.
                point += new Point2d(Seam.Width, 0).Rotate(angle - Math.PI / 2.0);
            }

            // Notches on the internal side point 90 degrees left of the direction of travel. All
            // other notches point 90 degrees right.
            var notchAngle = notch.Position.Side == Side.Internal ? angle + Math.PI / 2.0 : angle - Math.PI / 2.0;
            return new Position(point, notchAngle);
        }

        private Line2d SegmentAtDistance(double distance)
        {
            // The walk subtracts each segment's length until the remaining distance falls inside a
            // segment. For lengths 3 and 4, a distance of 5 gives the second segment, and a
            // distance of exactly 3 also gives the second. Distances past the end give the last
            // segment. With no segments, the first line is returned.
            var last = _geometry.StartLine;
            foreach (var segment in _geometry.Segments)
            {
                last = segment;
                if (segment.Length > distance)
                {
                    break;
                }
                distance -= segment.Length;
            }
            return last;
        }

        public override double GetNotchDistance(Point2d point)
        {
            // The closest fraction is scaled by the total length, which turns it into a distance
            // from the start along the polyline.
            return _geometry.ClosestFraction(point) * _geometry.GetArcLength();
        }

        #endregion

        #region Clone and With

        /// <summary>
        /// A clone keeps the persistent id.
        /// </summary>
        public override Entity Clone() => MakeClonedEntity(PersistentId);

        /// <summary>
        /// Cloning the seam keeps the copy from sharing the seam object with this entity.
        /// </summary>
        protected override Entity MakeClonedEntity(Guid persistentId)
            => With(persistentId: persistentId, seam: Seam?.Clone());

        /// <summary>
        /// The current geometry, seam, dynamic entities, extension styles and perimeter flag are
        /// carried over. Null arguments fall back to this entity's values in the full overload.
        /// </summary>
        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null,
                                    Guid? persistentId = null, string partTemplateId = null)
            => With(layer, secondaryLayers, _geometry, order, Seam, DynamicEntities, ExtensionStyles, persistentId,
                    partTemplateId, ExcludeFromPerimeter);

        /// <summary>
        /// Secondary layers, geometry, order and part template id always stay as they are. A null
        /// seam or null dynamic entities keep the current ones, because the full overload falls
        /// back on them.
        /// </summary>
        public override ContinuousEntity With(Layer layer = null, Seam seam = null,
                                              ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                                              bool? excludeFromPerimeter = null,
                                              ExtensionStyleContainer extensionStyles = null,
                                              Guid? persistentId = null)
            => With(layer ?? Layer, SecondaryLayers, _geometry, Order, seam, dynamicEntities, extensionStyles, persistentId,
                    PartTemplateId, excludeFromPerimeter);

        /// <summary>
        /// Every With and clone path ends here. Each null argument takes this entity's value, and
        /// the constructor copies the chosen Poly2d.
        /// </summary>
        public PolyEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null,
                               Poly2d geometry = null, int? order = null, Seam seam = null,
                               ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                               ExtensionStyleContainer extensionStyles = null, Guid? persistentId = null,
                               string partTemplateId = null, bool? excludeFromPerimeter = null)
            => new PolyEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, geometry ?? _geometry, seam ?? Seam,
                              dynamicEntities ?? DynamicEntities, extensionStyles ?? ExtensionStyles, order ?? Order,
                              persistentId ?? PersistentId, partTemplateId ?? PartTemplateId,
                              excludeFromPerimeter ?? ExcludeFromPerimeter);

        #endregion
    }
}
