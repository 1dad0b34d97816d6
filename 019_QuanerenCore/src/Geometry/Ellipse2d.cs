/*
 * Represents an ellipse by its center, its A and B axis lengths, a rotation of the A axis, and a
 * travel direction. Almost every curve query is handed to a BezierGroup2d approximation. That
 * group is built on first use by EntityToBezierConverter and cached together with its arc length,
 * and the values it depends on cannot change after construction. On its own, the class supplies
 * the axis-point geometry, the unit-circle transforms, the affine transform, a tolerance
 * comparison, and Expand, which offsets the ellipse into a closed spline by sampling t values over
 * one quarter and mirroring them. A deserialization hook turns an old negative sweep angle into
 * clockwise direction.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// Represents an ellipse that exists in 2 dimensions
    /// </summary>
    [DataContract(Name = "Ellipse", Namespace = "http://quaneren.com/xml/geometry")]
    [Obfuscation(Exclude = true)]
    [Serializable]
    public class Ellipse2d : Curve2d
    {
        /// <summary>
        /// Center of the ellipse
        /// </summary>
        [DataMember]
        public Point2d Center { get; }

        /// <summary>
        /// Rotation of the ellipse's "A" axis. (radians)
        /// </summary>
        [DataMember]
        public double Rotation { get; }

        /// <summary>
        /// Length of the ellipse's "A" axis when it has no Y rotation
        /// </summary>
        [DataMember]
        public double A { get; }

        /// <summary>
        /// Length of the ellipse's "B" axis when it has no Y rotation
        /// </summary>
        [DataMember]
        public double B { get; }

        /// <summary>
        /// A mutable field rather than a get-only property, so that OnDeserialized can overwrite it
        /// after the data members are read.
        /// </summary>
        [DataMember]
        private CircularDirection _direction;

        /// <summary>
        /// Read only from older serialized data, which stored an angle range instead of a
        /// direction; only the sign of the sweep is used.
        /// </summary>
        [DataMember(Name = "StartAngle", IsRequired = false)]
        private readonly double _startAngleDeprecated;

        [DataMember(Name = "SweepAngle", IsRequired = false)]
        private readonly double _sweepAngleDeprecated;

        public CircularDirection Direction => _direction;

        private BezierGroup2d _asBezierGroup;
        /// <summary>
        /// Built once from this ellipse and reused, so the geometry queries below share one
        /// approximation.
        /// </summary>
        public BezierGroup2d AsBezierGroup => _asBezierGroup ?? (_asBezierGroup = EntityToBezierConverter.BezierFromEllipse(this));

        private double? _arcLength;
        /// <summary>
        /// Cached after the first call. The value is the length of the Bezier approximation, not an
        /// exact ellipse perimeter.
        /// </summary>
        public override double GetArcLength() => _arcLength ?? (_arcLength = AsBezierGroup.GetArcLength()).Value;

        /// <summary>
        /// Main constructor for Ellipse
        /// </summary>
        public Ellipse2d(Point2d center, double a, double b, double rotation, CircularDirection direction = CircularDirection.Counterclockwise)
        {
            Center = center;
            Rotation = rotation;
            A = a;
            B = b;
            _direction = direction;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Ellipse2d(Ellipse2d ellipse) : this(ellipse.Center, ellipse.A, ellipse.B, ellipse.Rotation, ellipse.Direction) { }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // Old data with a negative sweep meant clockwise travel. Data without the field leaves
            // it at 0, so the stored direction stays as read.
            if (_sweepAngleDeprecated < 0)
            {
                _direction = CircularDirection.Clockwise;
            }
        }

        public override Curve2d Clone()
        {
            return new Ellipse2d(this);
        }

        public override Curve2d Reverse()
        {
            return new Ellipse2d(Center, A, B, Rotation, GetReverseDirection(Direction));
        }

        protected override double[] IntersectLineFallback(Line2d ln, Interval<double> I, double tolerance)
        {
            //Intersections should have already addressed
            //If the line is the start or end (accounting for tolerance), we can consider it an intersection
            var c = ln.DistanceTo(Start) < tolerance;
            // The line counts as a hit only when it passes within the tolerance of the start
            // point. The hit is reported as t = 0, which is the default value of the single array
            // element.
            if (c)
                return new double[1];
            return Array.Empty<double>();
        }

        public override double[] RootsY(Interval<double> I, double yValue)
        {
            return AsBezierGroup.RootsY(I, yValue);
        }

        public override Poly2d GetInterpolatedCurve(double tolerance, bool forceNew)
        {
            return AsBezierGroup.GetInterpolatedCurve(tolerance, forceNew);
        }

        public override bool IsLine(double maxDeviation)
        {
            return AsBezierGroup.IsLine(maxDeviation);
        }

        public override Point2d AtT(double t)
        {
            return AsBezierGroup.AtT(t);
        }

        public override double TAtDistance(double d, double tolerance = 0.005)
        {
            if (d <= 0)
            {
                return 0;
            }

            // Distances are clamped to [0, 1] here before the Bezier group is asked, so only
            // distances strictly inside the arc length reach it.
            if (d >= GetArcLength())
            {
                return 1;
            }

            return AsBezierGroup.TAtDistance(d, tolerance);
        }

        public override Point2d TangentAtT(double t)
        {
            // Unlike AtT, this check rejects t outside [0, 1] before delegating.
            if (t < 0 || t > 1)
            {
                throw new ArgumentOutOfRangeException(nameof(t), "Parameter must be between 0 and 1.");
            }

            return AsBezierGroup.TangentAtT(t);
        }

        public override double GetClosestTval(Point2d point)
        {
            return AsBezierGroup.GetClosestTval(point);
        }

        public override Point2d PointAtDistance(double d, double tolerance = 0.005)
        {
            return AsBezierGroup.PointAtDistance(d, tolerance);
        }

        public override RectangularBounds GetBounds()
        {
            return AsBezierGroup.GetBounds();
        }

        public override RoCValue CurvaturePair(double t)
        {
            return AsBezierGroup.CurvaturePair(t);
        }

        #region functions
        /// <summary>
        /// Center plus (A, 0) rotated by Rotation, so A acts as the distance from the center to
        /// this point along the rotated A direction; BPoint does the same with (0, B).
        /// </summary>
        public Point2d APoint => P_e(new Point2d(A, 0));

        public Point2d BPoint => P_e(new Point2d(0, B));

        private Point2d P_e(Point2d point)
        {
            return Center + point.Rotate(Rotation);
        }

        public ITransform2d ToUnitCircleTransform
        {
            get
            {
                var T = new Transform2d();
                // Undoes the position, then the rotation, then the axis lengths, so the ellipse
                // maps onto the unit circle at the origin. Each access builds a new read-only
                // transform.
                T.Translate(-Center);
                T.Rotate(-Rotation);
                T.Scale(1 / A, 1 / B);
                return T.AsReadOnly();
            }
        }

        public ITransform2d FromUnitCircleTransform
        {
            get
            {
                // Copies the forward transform into an editable one before inverting it, since the
                // forward property returns a read-only instance.
                Transform2d T = new Transform2d(ToUnitCircleTransform);
                T.Inverse();
                return T.AsReadOnly();
            }
        }

        public override TransformResult Transform(ITransform2d tm)
        {
            Point2d pTrans = tm.Transform(Center);
            Point2d aPointTrans = tm.Transform(APoint);
            Point2d bPointTrans = tm.Transform(BPoint);

            // The new axis lengths are the distances from the mapped center to the mapped A and B
            // points. The new rotation is the direction of the mapped A point, and the direction
            // is kept unchanged.
            var toReturn = new Ellipse2d(pTrans, aPointTrans.DistanceTo(pTrans), bPointTrans.DistanceTo(pTrans),
                ((aPointTrans - pTrans).Angle), this.Direction);

            return new TransformResult(true, toReturn);
        }
        #endregion

        #region others

        public override ContinuousGeometry WithHeelExtension(double extension)
        {
            return AsBezierGroup.WithHeelExtension(extension);
        }

        public override ContinuousGeometry WithToeExtension(double extension)
        {
            return AsBezierGroup.WithToeExtension(extension);
        }

        public override ContinuousGeometry WithExtensions(double heelExtension, double toeExtension)
        {
            return AsBezierGroup.WithExtensions(heelExtension, toeExtension);
        }

        public override Poly2d GetPoly(PositiveDouble tolerance)
        {
            return AsBezierGroup.GetPoly(tolerance);
        }

        public override Poly2d GetExternalPoly(PositiveDouble tolerance)
        {
            return AsBezierGroup.GetExternalPoly(tolerance);
        }

        /// <summary>
        /// Spline version of stroking an Ellipse.
        /// The given width will always be the width of the drawing along the minor axis of the ellipse.
        /// The along the Major-axis line, the width will typically be offset-dependent.
        /// </summary>
        public Spline2d Expand(double width)
        {
            // Running totals for the first-eighth walk: the t reached so far and the arc length
            // travelled so far.
            double tValueTotalDistanceStroked = 0;
            double distanceTotalStroked = 0;

            // Caps the first step: each step may be at most 1.5 times the previous one, and this
            // seeds the previous step as 2·|width|.
            double distanceForThisPoint = Math.Abs(width) * 2;
            // A width of zero, or a width on one particular side (positive while clockwise,
            // negative while counterclockwise), goes through the Bezier group's expansion. Only
            // the other side uses the sampled path below.
            if (width == 0 || (width > 0 && Direction == CircularDirection.Clockwise) ||
                (width < 0 && Direction == CircularDirection.Counterclockwise))
            {
                //NOTE: This spline expansion is unrealiable, often leading to little spikes, and is less accurate usually. So
                //I will only use it in these cases, otherwise I will force using bezier approximation.
                //The "Expand along Ellipse" is better and more general though so I should look into upgrading it.
                return new Spline2d(AsBezierGroup.Expand(width, true).ControlPoints, true);
            }

            var topLeftTValues = new List<double>();
            // Walks forward from t = 0 to just before 0.125. Each step is the smallest of a third
            // of the radius of curvature, 3·|width|, and 1.5 times the previous step, so tight
            // bends and narrow widths get denser samples.
            while (tValueTotalDistanceStroked < 0.125)
            {
                topLeftTValues.Add(tValueTotalDistanceStroked);
                // RadiusOfCurvature is evaluated at the current t; the resulting distance is
                // turned back into t through TAtDistance, which clamps to [0, 1].
                var distanceThisTime = Math.Min(Math.Min(this.RadiusOfCurvature(tValueTotalDistanceStroked) / 3, Math.Abs(width) * 3), distanceForThisPoint * 1.5);
                distanceTotalStroked += distanceThisTime;
                distanceForThisPoint = distanceThisTime;
                tValueTotalDistanceStroked = TAtDistance(distanceTotalStroked);
            }

            // Walks backward from the quarter point t = 0.25 (a quarter of the arc length) down to
            // just above 0.125. This loop does not update distanceForThisPoint, so its 1.5× cap
            // stays at the last step of the forward walk.
            var bottomLeftTValues = new List<double>();
            tValueTotalDistanceStroked = 0.25;
            distanceTotalStroked = GetArcLength() / 4;
            // The loop ends once t reaches 0.125 or less, so the two walks meet near the eighth
            // point without overlapping.
            while (tValueTotalDistanceStroked > 0.125)
            {
                bottomLeftTValues.Add(tValueTotalDistanceStroked);
                var distanceThisTime = Math.Min(Math.Min(this.RadiusOfCurvature(tValueTotalDistanceStroked) / 3, Math.Abs(width) * 3), distanceForThisPoint * 1.5);
                distanceTotalStroked -= distanceThisTime;
                tValueTotalDistanceStroked = TAtDistance(distanceTotalStroked);
            }

            var tValuesSoFar = new List<double>();
            // Builds the first quarter in ascending order: the forward samples, then the backward
            // samples reversed, ending at 0.25.
            tValuesSoFar.AddRange(topLeftTValues);

            for (int i = bottomLeftTValues.Count - 1; i >= 0; i--)
            {
                tValuesSoFar.Add(bottomLeftTValues[i]);
            }

            // Reflects the quarter about t = 0.25 to fill 0.25 to 0.5. Skip(1) leaves out the
            // mirror of 0.25, which is already present, and the last value added is 0.5 - 0 = 0.5.
            tValuesSoFar.AddRange(bottomLeftTValues.Skip(1).Select(tValue => 0.5 - tValue));

            for (int i = topLeftTValues.Count - 1; i >= 0; i--)
            {
                tValuesSoFar.Add(0.5 - topLeftTValues[i]);
            }

            // Reflects the first half about 0.5 to fill 0.5 to 1. Starting at Count - 2 avoids
            // repeating 0.5, and the list ends at 1 - 0 = 1.
            for (int i = tValuesSoFar.Count - 2; i >= 0; i--)
            {
                tValuesSoFar.Add(1 - tValuesSoFar[i]);
            }

            var normalTransform = new Transform2d();
            // A -90° turn sends the tangent to its right-hand side. For counterclockwise travel,
            // that side faces outward: a tangent (0, 1) at the rightmost point becomes (1, 0).
            normalTransform.Rotate(-Math.PI / 2);
            var toReturn = new List<Point2d>();
            double prevTvalue = -1;
            foreach (var tValue in tValuesSoFar)
            {
                // Skips a t within 1e-6 of the one before it, so samples that land on the same
                // spot at the joins give one point.
                if (Math.Abs(tValue - prevTvalue) < 0.000001) continue;
                prevTvalue = tValue;
                var currentPoint = AtT(tValue);
                var normal = normalTransform.Transform(TangentAtT(tValue));
                // Each spline control point is the curve point moved by width along the normal, so
                // a negative width moves to the other side.
                var insertPoint = currentPoint + normal * width;
                toReturn.Add(insertPoint);
            }

            return new Spline2d(toReturn, true);
        }

        /// <summary>
        /// Delegates to the Bezier group's Split; the pieces come back as Bezier curves rather than
        /// ellipses.
        /// </summary>
        protected override List<Curve2d> SplitCore(IEnumerable<double> tValues)
        {
            return AsBezierGroup.Split(tValues.ToArray());
        }

        public override Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection <DynamicEntity> dynamicEntities)
        {
            return new EllipseEntity(layer, secondaryLayers, this, seam, dynamicEntities);
        }

        public bool EqualWithTolerance(Ellipse2d other, double tolerance)
        {
            // Compares A, B and Rotation value by value, and then the centers. Swapped axes, or
            // rotations that differ by a full turn or a half turn, count as different even when
            // the shapes coincide.
            var shouldContinue = (Math.Abs(A - other.A) <= tolerance && Math.Abs(B - other.B) <= tolerance && Math.Abs(Rotation - other.Rotation) <= tolerance);
            return (!shouldContinue) ? false : Center.IsWithinCircle(other.Center, tolerance);
        }
        #endregion
    }
}
