/*
 * Models a straight cut or drawn edge between two points as a continuous entity with seam, notches
 * and dynamic entities. The whole geometry is one Line2d that is replaced on every change, and
 * each replacement is followed by a notch update so the notch positions follow the line. The line
 * measures itself by fractions (0 at A, 1 at B): point lookup, arc length and splitting all turn
 * distances or intersection points into fractions first. Intersections with curves, polylines,
 * lines and rectangles are dispatched on the other entity's type. The With overloads build new
 * entities, while Transform and Reverse change this one in place.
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
using static Quaneren.Core.Geometry.ContinuousGeometry;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Straight segment from Start to End. The geometry is an immutable Line2d that is replaced as a
    /// whole; Transform and Reverse swap it in place like the other entities do.
    /// </summary>
    [Serializable]
    [DataContract(Name = "Line", Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    public class LineEntity : ContinuousEntity
    {
        /// <summary>
        /// Line2d is replaced, never edited; A is the start and B the end.
        /// </summary>
        private Line2d _geometry;

        public LineEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Point2d start, Point2d end,
                          Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                          ExtensionStyleContainer extensionStyles = null, int order = -1, Guid? persistentId = null,
                          string partTemplateId = null, bool excludeFromPerimeter = false)
            : this(layer, secondaryLayers, new Line2d(start, end), seam, dynamicEntities, extensionStyles, order,
                   persistentId, partTemplateId, excludeFromPerimeter)
        {
        }

        /// <summary>
        /// The base constructor runs before the geometry is set, so the notches are brought up to
        /// date here, once the line exists.
        /// </summary>
        public LineEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Line2d line,
                          Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                          ExtensionStyleContainer extensionStyles = null, int order = -1, Guid? persistentId = null,
                          string partTemplateId = null, bool excludeFromPerimeter = false)
            : base(layer, secondaryLayers, seam, dynamicEntities ?? EmptyDynamicEntityCollection, extensionStyles, order,
                   persistentId, partTemplateId, excludeFromPerimeter)
        {
            _geometry = line;
            UpdateNotchesFromGeometryChange();
        }

        public LineEntity(LineEntity source)
            : base(source)
        {
            // The source's Line2d is reused directly, because it is only ever replaced and never
            // edited.
            _geometry = source._geometry;
            UpdateNotchesFromGeometryChange();
        }

        public Line2d Geometry => _geometry;

        public LineEntity WithGeometry(Line2d geometry) => With(geometry: geometry);

        public Point2d A => _geometry.A;

        public Point2d B => _geometry.B;

        public LineEntity WithStart(Point2d start) => With(geometry: new Line2d(start, End));

        public LineEntity WithEnd(Point2d end) => With(geometry: new Line2d(Start, end));

        private string DebuggerDisplay => ToString();

        #region Serialization

        /// <summary>
        /// The end points go on the wire; Start must be read before End is set, which the data
        /// contract order gives.
        /// </summary>
        [DataMember(Name = "Start", Order = 0)]
        private Point2d SerializableStart
        {
            get => _geometry.A;
            // Setting both ends to the start point keeps the line whole until End arrives.
            set => _geometry = new Line2d(value, value);
        }

        [DataMember(Name = "End", Order = 1)]
        private Point2d SerializableEnd
        {
            get => _geometry.B;
            set => _geometry = new Line2d(_geometry.A, value);
        }

        #endregion

        #region Geometry

        public override Point2d Start => _geometry.A;

        public override Point2d End => _geometry.B;

        /// <summary>
        /// Both end directions are the same unit vector from A to B, since a line does not turn.
        /// </summary>
        public override Point2d StartVector => _geometry.V.Unit();

        public override Point2d EndVector => _geometry.V.Unit();

        public override bool IsClosed => false;

        public override double GetArcLength() => _geometry.Length;

        /// <summary>
        /// The range is a fraction of the line: 0.25 to 0.75 gives half its length.
        /// </summary>
        public override double GetArcLength(Interval<double> range) => _geometry.Length * Math.Abs(range.B - range.A);

        public override bool EqualWithTolerance(ContinuousEntity other, double tolerance = 0.011)
        {
            // Only another line can be equal; any other entity type gives false.
            return other is LineEntity otherLine && _geometry.EqualWithTolerance(otherLine._geometry, tolerance);
        }

        public override RectangularBounds GetBounds() => _geometry.GetBounds();

        /// <summary>
        /// A line is exact as two points, so the tolerance is not needed.
        /// </summary>
        public override Poly2d GetPoly(PositiveDouble tolerance) => new Poly2d(Start, End);

        public override Poly2d GetExternalPoly(PositiveDouble tolerance) => new Poly2d(Start, End);

        public override Poly2d GetInterpolatedPoly(double interpolationDistance = 0.001)
        {
            // Unlike GetPoly, this version adds intermediate points spaced along the line.
            return new LineCurve2d(_geometry).GetInterpolatedCurve(interpolationDistance);
        }

        /// <summary>
        /// A line is already as simple as an entity gets.
        /// </summary>
        public override IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation)
        {
            yield return this;
        }

        /// <summary>
        /// Distances outside the line are held to its ends.
        /// </summary>
        public override Point2d GetPointAtDistance(double d, double tolerance = 0.005)
        {
            // On a line of length 4, d = 1 gives the point at fraction 0.25, d = 5 gives End, and
            // d = -1 gives Start.
            var length = _geometry.Length;
            // A zero-length line returns Start before the division, which would otherwise divide
            // by zero.
            if (length <= 0 || d <= 0)
            {
                return Start;
            }
            return d >= length ? End : _geometry.PointAtFraction(d / length);
        }

        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            return _geometry.GetPerpendicularLineAtPoint(point, length);
        }

        public override Point2d ClosestCurvePoint(Point2d point) => _geometry.ClosestCurvePoint(point);

        public override bool Transform(ITransform2d tm)
        {
            // The transform gives back a new line; notches are recomputed and listeners told
            // before returning.
            _geometry = tm.Transform(_geometry);
            UpdateNotchesFromGeometryChange();
            RaisePropertyChanged();
            return true;
        }

        protected override bool IsValidWithMinimum(double minimumLength) => _geometry.Length >= minimumLength;

        public override string ToString()
        {
            return $"<Line Start:{Start} End:{End}>";
        }

        #endregion

        #region Split

        public override SplitXEntityCollection SplitX(double x)
        {
            // The parts of the line on either side of x go to left and right; each side can hold
            // any number of pieces.
            _geometry.SplitX(x, out var left, out var right);
            var leftEntities = new EntityCollection();
            var rightEntities = new EntityCollection();
            foreach (var line in left)
            {
                // The pieces keep layer, secondary layers and seam, but start with no dynamic
                // entities and the default order.
                leftEntities.Add(new LineEntity(Layer, SecondaryLayers, line, _seam, DynamicEntityCollection.EmptyCollection));
            }
            foreach (var line in right)
            {
                rightEntities.Add(new LineEntity(Layer, SecondaryLayers, line, _seam, DynamicEntityCollection.EmptyCollection));
            }
            return new SplitXEntityCollection(leftEntities, rightEntities);
        }

        /// <summary>
        /// The fraction of the line (0 at A, 1 at B) where the point lies.
        /// </summary>
        public double FractionOf(Point2d point) => _geometry.FractionOf(point);

        /// <summary>
        /// Splits at the given fractions of the line (0 at A, 1 at B); a fraction whose point lies
        /// within the tolerance of an end only touches that end.
        /// </summary>
        public EntitySplitResult Split(double[] fractions, double tolerance)
        {
            // The callback marks a fraction whose point lies within tolerance of Start or End, so
            // the split type can tell a real cut from a touch at an end.
            var splitType = EntitySplitResult.GetSplitType(fractions, fraction =>
            {
                var point = _geometry.PointAtFraction(fraction);
                return point.IsWithinCircle(Start, tolerance) || point.IsWithinCircle(End, tolerance);
            });
            var pieces = new LineCurve2d(_geometry).Split(fractions);
            return GetSplitEntities(pieces, splitType);
        }

        /// <summary>
        /// Splits at the fractions of the line where the given points lie; the split type tells
        /// whether a point only touches an end.
        /// </summary>
        private EntitySplitResult SplitAtPoints(IEnumerable<Point2d> points, double tolerance)
        {
            // The points are turned into fractions of this line, so a point off the line is
            // measured by where it falls along it.
            var fractions = points.Select(point => _geometry.FractionOf(point)).ToArray();
            var splitType = EntitySplitResult.GetSplitType(fractions, fraction =>
            {
                var point = _geometry.PointAtFraction(fraction);
                return point.IsWithinCircle(Start, tolerance) || point.IsWithinCircle(End, tolerance);
            });
            var pieces = new LineCurve2d(_geometry).Split(fractions);
            return GetSplitEntities(pieces, splitType);
        }

        public override EntitySplitResult SplitAtIntersections(CurveEntity other, double tolerance)
        {
            var curve = other.Curve;
            // IntersectLine gives parameters on the curve; AtT turns them into points, which
            // SplitAtPoints turns back into fractions of this line.
            return SplitAtPoints(curve.IntersectLine(_geometry, tolerance).Select(curve.AtT), tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(PolyEntity other, double tolerance)
        {
            return SplitAtPoints(other.Geometry.Intersect(_geometry), tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(LineEntity other, double tolerance)
        {
            return SplitAtPoints(_geometry.Intersection(other._geometry), tolerance);
        }

        protected override IEnumerable<Point2d> GetIntersectionPointsCore(ContinuousEntity intersecter, double tolerance, IntersectionStyle intersectionStyle)
        {
            switch (intersecter)
            {
                case CurveEntity curveEntity:
                    var curve = curveEntity.Curve;
                    return curve.IntersectLine(_geometry, tolerance).Select(curve.AtT).ToList();
                case PolyEntity polyEntity:
                    return polyEntity.Geometry.Intersect(_geometry);
                case LineEntity lineEntity:
                    return _geometry.Intersection(lineEntity._geometry);
                case RectangleEntity rectangleEntity:
                    // A rectangle is intersected as its polyline form.
                    return rectangleEntity.AsPoly.Geometry.Intersect(_geometry);
            }
            // Any other entity type stops in the debugger when one is attached, then throws.
            if (Debugger.IsAttached) Debugger.Break();
            throw new InvalidOperationException("Unrecognized continuous entity type.");
        }

        #endregion

        #region Modify

        public override void Reverse()
        {
            // The line now runs from the old B to the old A.
            _geometry = _geometry.Reverse();

            // The seam is only swapped when its two end styles differ; with equal styles it is
            // kept as it is.
            if (HasSeam && _seam.StartStyle != _seam.EndStyle)
            {
                _seam = _seam.Reverse();
            }

            // Reversing does not change the length, so the value passed here is the same before
            // and after the swap.
            ReverseDynamicEntities(_geometry.Length);
        }

        public override void ReverseForFlip() => Reverse();

        /// <summary>
        /// The seam lies to the right of the direction of travel, Seam.Width away.
        /// </summary>
        public override ContinuousEntity GetSeamEntity()
        {
            if (!HasSeam)
            {
                // Without a seam, a copy of the line with the same seam, dynamic entities,
                // extension styles and order stands in.
                return new LineEntity(Layer, SecondaryLayers, _geometry, Seam, DynamicEntities, ExtensionStyles, Order);
            }

            // The offset line goes on the seam's layer and carries no seam or dynamic entities of
            // its own.
            return new LineEntity(Seam.Layer, SecondaryLayers, _geometry.Expand(Seam.Width, false, false),
                                  null, EmptyDynamicEntityCollection, ExtensionStyles);
        }

        public override ContinuousEntity WithHeelExtension(double extensionLength)
            => With(geometry: _geometry.ExtendHeel(extensionLength));

        public override ContinuousEntity WithToeExtension(double extensionLength)
            => With(geometry: _geometry.ExtendToe(extensionLength));

        public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
            => With(geometry: _geometry.WithExtensions(heelExtension, toeExtension));

        #endregion

        #region Notches

        /// <summary>
        /// The notch sits its distance along the line, pushed out by the seam width on the right;
        /// leading notches point left of the line and all others right.
        /// </summary>
        public override Position GetPosition(Notch notch)
        {
            // The notch's stored distance along the line is turned into a fraction; a zero-length
            // line puts it at Start.
            var distanceFromStart = GetDistanceFromStart(notch);
            var length = _geometry.Length;
            var point = length > 0 ? _geometry.PointAtFraction(distanceFromStart / length) : Start;
            var angle = _geometry.V.Angle;

            if (HasSeam)
            {
                // Turning (width, 0) by a quarter turn clockwise from the line direction points
                // right: on a line along +x with a width of 0.5, the point moves by (0, -0.5).
                point += new Point2d(Seam.Width, 0).Rotate(angle - Math.PI / 2.0);
            }

            // On a line along +x an internal notch points at a quarter turn (+y) and any other
            // notch at minus a quarter turn (-y).
            var notchAngle = notch.Position.Side == Side.Internal ? angle + Math.PI / 2.0 : angle - Math.PI / 2.0;
            return new Position(point, notchAngle);
        }

        public override double GetNotchDistance(Point2d point)
        {
            // On a straight line, the distance from Start to the closest point equals the distance
            // along the line.
            return Start.DistanceTo(ClosestCurvePoint(point));
        }

        #endregion

        #region Clone and With

        /// <summary>
        /// A clone keeps the same persistent id.
        /// </summary>
        public override Entity Clone() => MakeClonedEntity(PersistentId);

        protected override Entity MakeClonedEntity(Guid persistentId)
            => With(persistentId: persistentId, seam: Seam?.Clone());

        /// <summary>
        /// Positional arguments resolve to the full With below, with geometry, seam, dynamic
        /// entities, extension styles and the perimeter flag kept.
        /// </summary>
        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null,
                                    Guid? persistentId = null, string partTemplateId = null)
            => With(layer, secondaryLayers, _geometry, order, Seam, DynamicEntities, ExtensionStyles, persistentId,
                    partTemplateId, ExcludeFromPerimeter);

        /// <summary>
        /// This overload cannot change the geometry, secondary layers, order or part template id; a
        /// null seam keeps the current seam.
        /// </summary>
        public override ContinuousEntity With(Layer layer = null, Seam seam = null,
                                              ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                                              bool? excludeFromPerimeter = null,
                                              ExtensionStyleContainer extensionStyles = null,
                                              Guid? persistentId = null)
            => With(layer ?? Layer, SecondaryLayers, _geometry, Order, seam, dynamicEntities, extensionStyles, persistentId,
                    PartTemplateId, excludeFromPerimeter);

        public LineEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null,
                               Line2d? geometry = null, int? order = null, Seam seam = null,
                               ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                               ExtensionStyleContainer extensionStyles = null, Guid? persistentId = null,
                               string partTemplateId = null, bool? excludeFromPerimeter = null)
            => new LineEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, geometry ?? _geometry, seam ?? Seam,
                              dynamicEntities ?? DynamicEntities, extensionStyles ?? ExtensionStyles, order ?? Order,
                              persistentId ?? PersistentId, partTemplateId ?? PartTemplateId,
                              excludeFromPerimeter ?? ExcludeFromPerimeter);

        #endregion
    }
}
