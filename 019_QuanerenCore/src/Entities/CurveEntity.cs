/*
 * Turns a geometric Curve2d into a drawing entity: each derived class supplies the Curve property,
 * and every endpoint, tangent, length, polyline, split, intersection and notch query here is
 * answered by delegating to that curve. Splitting runs in two steps: intersection t values are
 * found against the other entity's geometry, then the curve is cut at those t values and each
 * piece is turned back into an entity. Intersection code checks the other entity's runtime type
 * and breaks curve groups into their sub-curves before pairing them. Notch placement maps a
 * distance along the curve to a t value, a point and a tangent angle.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Any entity that can be described as a mathematical curve.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = @"http://quaneren.com/xml/entities")]
    [Obfuscation(Exclude=true)]
    public abstract class CurveEntity : ContinuousEntity
    {
        #region Curve base class members

        /// <summary>
        /// This curve's calculated geometric representation.
        /// </summary>
        public abstract Curve2d Curve { get; }

        /// <summary>
        /// The start point as calculated from the curve.
        /// </summary>
        public override Point2d Start { get { return Curve.Start; } }
        /// <summary>
        /// The end point as calculated from the curve.
        /// </summary>
        public override Point2d End { get { return Curve.End; } }
        /// <summary>
        /// The calculated normalized tangent vector at the start point.
        /// </summary>
        public override Point2d StartVector { get { return Curve.TangentAtStart(); } }
        /// <summary>
        /// The calculated normalized tangent vector at the end point.
        /// </summary>
        public override Point2d EndVector { get { return Curve.TangentAtEnd(); } }
        /// <summary>
        /// Calculates the arc length of this entity's curve.
        /// </summary>
        public override double GetArcLength() { return Curve.GetArcLength(); }
        /// <summary>
        /// Calculates the arc length of our individual curve segments
        /// </summary>
        public override IEnumerable<double> GetIndividualArcLengths()
        {
            // Returns one length per segment of the curve, as Curve2d reports them, rather than a
            // single total.
            return Curve.GetIndividualArcLengths();
        }

        /// <summary>
        /// Measures the range on a polyline approximation built at a fixed tolerance of 0.001, not
        /// on the exact curve, so the result carries that approximation error.
        /// </summary>
        public override double GetArcLength(Interval<double> range)
        {
            return GetPoly(new PositiveDouble(0.001)).GetArcLength(range);
        }

        /// <summary>
        /// The tolerance sets how far the polyline may deviate from the true curve.
        /// </summary>
        public override Poly2d GetPoly(PositiveDouble tolerance) { return Curve.GetPoly(tolerance); }

        /// <summary>
        /// Points are spaced by interpolationDistance along the curve instead of being bounded by a
        /// deviation tolerance.
        /// </summary>
        public override Poly2d GetInterpolatedPoly(double interpolationDistance = 0.001)
        {
            return Curve.GetInterpolatedCurve(interpolationDistance);
        }

        /// <summary>
        /// Uses the curve's own external polyline approximation for the given tolerance.
        /// </summary>
        public override Poly2d GetExternalPoly(PositiveDouble tolerance)
        {
            return Curve.GetExternalPoly(tolerance);
        }

        /// <summary>
        /// Yields exactly one PolyEntity, the curve flattened with maximumDeviation as the
        /// tolerance; layer, secondary layers, seam, dynamic entities, extension styles and order
        /// are all passed to it.
        /// </summary>
        public override IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation)
        {

            yield return new PolyEntity(Layer, SecondaryLayers, GetPoly(maximumDeviation), Seam, DynamicEntities, ExtensionStyles, Order);
        }

        public override Point2d GetPointAtDistance(double d, double tolerance = 0.005)
        {
            return Curve.PointAtDistance(d, tolerance);
        }

        /// <summary>
        /// Passes every argument through to ContinuousEntity unchanged; order -1 and a null
        /// persistent id are the defaults.
        /// </summary>
        protected CurveEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities,  ExtensionStyleContainer extensionStyles, int order = -1, Guid? persistentId = null, string partTemplateId = null, bool excludeFromPerimeter = false)
            : base(layer, secondaryLayers, seam, dynamicEntities, extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter)
        {
        }

        /// <summary>
        /// Builds a new entity that takes its layers, seam, dynamic entities, styles, order,
        /// persistent id, template id and perimeter flag from an existing one.
        /// </summary>
        protected CurveEntity(CurveEntity entity)
            : base(entity.Layer, entity.SecondaryLayers, entity.Seam, entity.DynamicEntities, entity.ExtensionStyles, entity.Order, entity.PersistentId, entity.PartTemplateId, entity.ExcludeFromPerimeter)
        {
        }

        #endregion

        /// <summary>
        /// Splits the curve at the vertical line through x and wraps each resulting piece as an
        /// entity on the matching side.
        /// </summary>
        public override SplitXEntityCollection SplitX(double x)
        {
            ICollection<Curve2d> left, right;
            Curve.SplitX(x, out left, out right);

            var leftEntities = new EntityCollection();
            var rightEntities = new EntityCollection();

            foreach (var curve in left)
            {
                // Each piece keeps the layers and seam, but gets an empty dynamic-entity
                // collection; extension styles and order are not passed to GetEntity.
                leftEntities.Add(curve.GetEntity(Layer, SecondaryLayers, _seam, DynamicEntityCollection.EmptyCollection));
            }

            foreach (var curve in right)
            {
                rightEntities.Add(curve.GetEntity(Layer, SecondaryLayers, _seam, DynamicEntityCollection.EmptyCollection));
            }
            return new SplitXEntityCollection(leftEntities,rightEntities);
        }

        /// <summary>
        /// Cuts the curve at the given t values and classifies the cut, then GetSplitEntities
        /// builds the resulting entities from both.
        /// </summary>
        public virtual EntitySplitResult Split(double[] tValues, double tolerance)
        {
            var subCurves = Curve.Split(tValues);
            // The predicate marks a t value whose point lies within tolerance of Start or End; for
            // example, with tolerance 0.01 a point 0.005 from Start counts as an endpoint hit.
            var splitType = EntitySplitResult.GetSplitType(tValues, tValue =>
            {
                var intersectionPoint = Curve.AtT(tValue);
                return intersectionPoint.IsWithinCircle(Start,tolerance) || intersectionPoint.IsWithinCircle(End,tolerance);
            });
            return GetSplitEntities(subCurves,splitType);
        }

        public override EntitySplitResult SplitAtIntersections(CurveEntity other, double tolerance)
        {
            // Curve-against-curve uses the Loose intersection style; the PolyEntity overload below
            // passes no style.
            var tValues = (Curve.GetIntersectionTvals(other.Curve, tolerance, ContinuousGeometry.IntersectionStyle.Loose)).ToArray();
            return Split(tValues, tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(PolyEntity other, double tolerance)
        {
            var tValues = (Curve.GetIntersectionTvals(other.Geometry, tolerance)).ToArray();
            return Split(tValues, tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(LineEntity other, double tolerance)
        {
            // Lines are intersected directly, and the t values come back already as an array.
            var tValues = Curve.IntersectLine(other.Geometry, tolerance);
            return Split(tValues, tolerance);
        }

        /// <summary>
        /// Checks the intersecter's type from most specific geometry to most general; a CurveEntity
        /// is tested first, so any curve subclass takes that branch.
        /// </summary>
        protected override IEnumerable<Point2d> GetIntersectionPointsCore(ContinuousEntity intersecter, double tolerance, ContinuousGeometry.IntersectionStyle intersectionStyle)
        {
            if (intersecter is CurveEntity intersecterCurveEntity)
            {
                var intersectionPoints = new List<Point2d>();
                // When either curve is a CurveGroup2d, its sub-curves are intersected one at a
                // time instead of the group as a whole.
                var intersecterCurveGroup = intersecterCurveEntity.Curve as CurveGroup2d;
                var curveGroup = Curve as CurveGroup2d;

                if (curveGroup != null && intersecterCurveGroup != null)
                {
                    // @formatter: off
                    // ReSharper disable PossibleNullReferenceException
                    foreach (var intersecterSubCurve in intersecterCurveGroup.Curves)
                        foreach (var subCurve in curveGroup.Curves)
                        {
                            // With both sides grouped, every pair of sub-curves is tested: a group
                            // of 3 against a group of 4 gives 12 intersection calls.
                            var tValues = intersecterSubCurve.GetIntersectionTvals(subCurve, tolerance, intersectionStyle);
                            // Points are evaluated on the intersecter's sub-curve, since the t
                            // values belong to that curve.
                            intersectionPoints.AddRange(tValues.Select(tValue => intersecterSubCurve.AtT(tValue)));
                        }
                    // ReSharper restore PossibleNullReferenceException
                    // @formatter: on
                }
                else if (intersecterCurveGroup != null)
                {
                    // @formatter: off
                    // ReSharper disable PossibleNullReferenceException
                    foreach (var subCurve in intersecterCurveGroup.Curves)
                    {
                        // Only the intersecter is grouped, so each of its sub-curves is tested
                        // against this whole curve.
                        var tValues = subCurve.GetIntersectionTvals(Curve, tolerance, intersectionStyle);
                        intersectionPoints.AddRange(tValues.Select(tValue => subCurve.AtT(tValue)));
                    }
                    // ReSharper restore PossibleNullReferenceException
                    // @formatter: on
                }
                else if (curveGroup != null)
                {
                    // @formatter: off
                    // ReSharper disable PossibleNullReferenceException
                    foreach (var subCurve in curveGroup.Curves)
                    {
                        // Only this curve is grouped, so each of its sub-curves is tested against
                        // the intersecter's whole curve.
                        var tValues = subCurve.GetIntersectionTvals(intersecterCurveEntity.Curve, tolerance, intersectionStyle);
                        intersectionPoints.AddRange(tValues.Select(tValue => subCurve.AtT(tValue)));
                    }
                    // ReSharper restore PossibleNullReferenceException
                    // @formatter: on
                }
                else
                {
                    // @formatter: off
                    // ReSharper disable PossibleNullReferenceException
                    var intersectionTvals = Curve.GetIntersectionTvals(intersecterCurveEntity.Curve, tolerance, intersectionStyle);
                    // Here the t values belong to this curve, so points are evaluated on Curve.
                    intersectionPoints.AddRange(intersectionTvals.Select(tval => Curve.AtT(tval)));
                    // ReSharper restore PossibleNullReferenceException
                    //  @formatter: on
                }
                // Sub-curves that share an endpoint can both report the same point; Distinct drops
                // points that Point2d counts as equal.
                return intersectionPoints.Distinct();
            }
            if (intersecter is PolyEntity intersecterPolyEntity)
            {
                // Poly intersections are computed from the poly's side and already return points,
                // not t values.
                return intersecterPolyEntity.Geometry.Intersect(Curve, tolerance);
            }
            if (intersecter is LineEntity intersecterLineEntity)
            {
                // @formatter: off
                // ReSharper disable PossibleNullReferenceException
                return (Curve.IntersectLine(intersecterLineEntity.Geometry, tolerance)).Select(tval => Curve.AtT(tval));
                // ReSharper restore PossibleNullReferenceException
                //  @formatter: on
            }
            if (intersecter is RectangleEntity rectangleEntity)
            {
                // A rectangle is treated as its polyline form.
                return rectangleEntity.AsPoly.Geometry.Intersect(Curve, tolerance);
            }
            // Any other entity type pauses an attached debugger before the exception is thrown.
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
            throw new InvalidOperationException("Unrecognized continuous entity type.");

        }

        /// <summary>
        /// Maps the notch's distance from the start to a t value, then reads the point and the
        /// tangent angle at that t.
        /// </summary>
        public override Position GetPosition(Notches.Notch notch)
        {
            double distanceFromStart = GetDistanceFromStart(notch);
            double notchTo = Curve.TAtDistance(distanceFromStart);
            Point2d pp = Curve.AtT(notchTo);
            double ang = Curve.TangentAtT(notchTo).Angle;

            if (HasSeam)
            {
                // With a seam, the point is pushed off the curve by Seam.Width along a direction
                // rotated a quarter turn from the tangent; with ang 0 the rotation is by -π/2, so
                // the offset is perpendicular to the curve.
                var transform = new Transform2d();
                transform.Rotate(ang - (Math.PI / 2.0));
                var seamVector = transform.Transform(new Point2d(Seam.Width, 0));
                pp += seamVector;
            }

            // Internal notches point 90 degrees to the left of the tangent and all other sides
            // point 90 degrees to the right.
            double notchAngle = notch.Position.Side == Notches.Side.Internal ? ang + (Math.PI / 2.0) : ang - (Math.PI / 2.0);

            // The notch angle is perpendicular to the tangent on the side chosen above, and it is
            // not changed by the seam offset.
            return new Position(pp, notchAngle);
        }

        /// <summary>
        /// Returns the point on the curve nearest the given point, as Curve2d computes it.
        /// </summary>
        public override Point2d ClosestCurvePoint(Point2d point)
        {
            return Curve.ClosestCurvePoint(point);
        }

        public override double GetNotchDistance(Point2d point)
        {
            // Projects the point to its closest t on the curve and returns the arc length from the
            // start to that t.
            return Curve.ArcLengthAtT(Curve.GetClosestTval(point));
        }
    }
}
