/*
 * Models a full circle as a curve from one start point around to itself, stored as a center, an
 * offset vector from the center to the start point, and a travel direction. The parameter t runs
 * from 0 at the start point to 1 back at it, in the stored direction. VAtT turns t into an angle,
 * and AtT, TangentAtT, SplitCore and the polygon builders all build on that. GetClosestTval,
 * GetTofAngle and RootsY do the reverse, turning angles or points back into t. Extensions are done
 * by rebuilding the circle as a full-sweep Arc2d, and line and arc intersections reduce to the
 * circle-circle case or to a tangent point.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Geometry
{
    [DataContract(Name = "Circle", Namespace = "http://quaneren.com/xml/geometry")]
    [Obfuscation(Exclude = true)]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class Circle2d : Curve2d
    {
        #region constructors
        /// <summary>
        /// The start point sits on the +X side of the center, so StartAngle is 0. With a negative
        /// radius, _v becomes (-|radius|, 0): the start lands on the -X side, at angle π, and
        /// Radius still reports |radius|.
        /// </summary>
        public Circle2d(Point2d center, double radius, CircularDirection direction)
            : this(center, new Point2d(center.X + radius, center.Y), direction) { }

        /// <summary>
        /// Counterclockwise, the direction Ellipse2d also takes when none is given.
        /// </summary>
        public Circle2d(Point2d center, double radius)
            : this(center, radius, CircularDirection.Counterclockwise) { }

        /// <summary>
        /// Takes the arc's center, start point and direction but not its sweep, so the result is
        /// the full circle through the arc's start.
        /// </summary>
        public Circle2d(Arc2d arc) : this(arc.Center, arc.Start, arc.Direction) { }

        public Circle2d(Circle2d source) : this(source.Center, source.Start, source.Direction) { }

        /// <summary>
        /// The radius is the distance from center to start; if the two points coincide, the radius
        /// is 0.
        /// </summary>
        public Circle2d(Point2d center, Point2d start, CircularDirection direction)
        {
            _center = center;
            // The offset vector from the center to the start point; it sets both the radius (its
            // length) and StartAngle (its angle).
            _v = start - center;
            _direction = direction;
        }
        #endregion

        #region members
        private Point2d _center;
        private Point2d _v; //Vector from center
        private CircularDirection _direction;
        #endregion

        #region properties
        [DataMember]
        public Point2d Center
        {
            get { return _center; }
            private set { _center = value; }
        }

        [DataMember]
        public double Radius
        {
            get { return _v.Abs(); }
            // Used only by data-contract deserialization. Center, Radius and Direction are the
            // data members, but the start vector's angle is not. When _v is still zero, the start
            // is placed on the +X side of the center.
            private set
            {
                if (Radius != value)
                {
                    // A zero vector has no direction to scale, so (1, 0) is used first to give
                    // Unit() something to work on.
                    if (_v.IsZero)
                    {
                        _v = new Point2d(1, 0);
                    }
                    _v = _v.Unit() * value;
                }
            }
        }

        public override RectangularBounds GetBounds()
        {
            // The axis-aligned square that encloses the circle, with half-side Radius. For center
            // (2, 3) and radius 1, it spans (1, 2) to (3, 4).
            return new RectangleBuilder(new Point2d(Center.X - Radius, Center.Y - Radius), new Point2d(Center.X + Radius, Center.Y + Radius)).GetBounds();
        }

        public override Point2d Start
        {
            get { return _center + _v; }
        }

        public override Point2d End
        {
            get { return Start; }
        }

        public double Sweep
        {
            // One full turn, signed by direction: +2π for counterclockwise and -2π for clockwise,
            // matching the sweep convention of Arc2d used by the extension methods.
            get { return (Direction == CircularDirection.Counterclockwise) ? 2 * Math.PI : -1 * 2 * Math.PI; }
        }

        /// <summary>
        /// Angle from center to start point (in Radians)
        /// </summary>
        public double StartAngle
        {
            get { return _v.Angle; }
        }

        /// <summary>
        /// Use this instead of Sweep if you are using start*sin(theta)+end*cos(theta) version of VAtT
        /// </summary>
        public double EndAngleUsingStartVevtor
        {
            // The start angle plus or minus one full turn. For a start angle of 0, this gives 2π
            // counterclockwise and -2π clockwise.
            get
            {
                return (Direction == CircularDirection.Counterclockwise) ?
                    _v.Angle + 2 * Math.PI :
                    _v.Angle - 2 * Math.PI;
            }
        }

        public double EndAngle
        {
            get
            {
                // A closed circle ends where it starts, so this is the same angle as StartAngle.
                return _v.Angle;
            }
        }

        [DataMember]
        public CircularDirection Direction
        {
            get { return _direction; }
            private set { _direction = value; }
        }
        #endregion

        public override double GetArcLength()
        {
            // Circumference. Radius 10 gives about 62.83.
            return 2 * Math.PI * Radius;
        }

        /// <summary>
        /// Measures the point's polar angle about the center from StartAngle, in the direction of
        /// travel, as a fraction of a turn. The point's distance from the center is ignored.
        /// </summary>
        public override double GetClosestTval(Point2d point)
        {
            //Consider orientation
            var angle = (point - Center).Angle;
            angle = (angle - StartAngle).ConstrainAngle(); //unsigned
            if (this.Direction == CircularDirection.Clockwise)
            {
                // Example with start angle 0 and a point straight above the center. The difference
                // is π/2, giving t 0.25 counterclockwise; clockwise it becomes 3π/2 and t 0.75.
                angle = 2 * Math.PI - angle; //inversion on the angle because direction
            }
            return angle / (2 * Math.PI);
        }

        /// <summary>
        /// Chooses how many equal chords keep their distance from the circle (the sagitta) within
        /// the tolerance. A chord c with sagitta s on radius R satisfies c² = 8Rs - 4s², which is
        /// the value computed below.
        /// </summary>
        private int NumberOfChordsForTolerance(PositiveDouble tolerance)
        {
            double denom = (Radius - tolerance / 2) * 8 * tolerance;
            // Divides the circumference by the largest allowed chord, with at least 4 chords. A
            // tolerance of at least 2R makes the denominator non-positive and also gives 4.
            // Example: R=10, tol=0.1 gives denom 7.96 and chord about 2.82, so 62.83 / 2.82 rounds
            // up to 23 chords.
            return (denom <= 0) ? 4 : Math.Max(4, (int)Math.Ceiling(GetArcLength() / Math.Sqrt(denom)));
        }
        /// <summary>
        /// Builds an inscribed polygon of n+1 points, with chord corners at t = i/n. The last point
        /// is End, which equals Start, so the polygon closes.
        /// </summary>
        public override Poly2d GetPoly(PositiveDouble tolerance)
        {
            var numChords_pos = NumberOfChordsForTolerance(tolerance);
            var points = new List<Point2d>(numChords_pos + 1);
            points.Add(Start);
            for (var i = 1; i < numChords_pos; i++)
            {
                var t = (double)i / (double)numChords_pos;
                points.Add(AtT(t));
            }
            points.Add(End);
            return new Poly2d(points);
        }

        public override Poly2d GetExternalPoly(PositiveDouble tolerance)
        {
            var numChords_pos = NumberOfChordsForTolerance(tolerance);
            var points = new List<Point2d>(numChords_pos + 1);
            var prevPoint = this.AtT(0);
            // A second point one tangent vector further along, so that each tangent line can be
            // passed to Intersection as two points.
            var prevTangentExt = prevPoint + this.TangentAtT(0);
            for (var i = 1; i <= numChords_pos; i++)
            {
                var t = (double)i / (double)numChords_pos;
                var curPoint = this.AtT(t);
                var tangentExt = curPoint + this.TangentAtT(t);

                // Adjacent tangent lines meet outside the circle, at R / cos(π/n) from the center.
                // The polygon therefore circumscribes the circle; with 4 chords, the corners lie
                // R·√2 from the center.
                Point2d.Intersection(prevPoint, prevTangentExt, curPoint, tangentExt, out var point);
                points.Add(point);

                prevPoint = curPoint;
                prevTangentExt = tangentExt;
            }

            // Repeats the first corner so the circumscribed polygon closes, giving n+1 points.
            points.Add(points.First());

            return new Poly2d(points);
        }

        public override Curve2d Clone()
        {
            return new Circle2d(this);
        }

        public override Curve2d Reverse()
        {
            // Keeps the same start point and flips only the direction, so t now runs the other way
            // around from the same point.
            return new Circle2d(Center, Start, GetReverseDirection(Direction));
        }

        public override bool IsLine(double maxDeviation)
        {
            return false;
        }

        /// <summary>
        /// Intersects with the arc's full circle, then keeps only those hits whose points lie on
        /// the arc itself. The returned values are t values on this circle.
        /// </summary>
        protected override ReadOnlyCollection<double> GetIntersectionTvals(Arc2d curve, double tolerance, ContinuousGeometry.IntersectionStyle intersectionStyle)
        {
            var intersections = new List<double>();
            var ths = new Circle2d(curve);
            var t = GetIntersectionTvals(ths, tolerance, intersectionStyle);
            if (t.Any())
                intersections.AddRange(t.Select(intersection => new { intersection, intersectionPoint = AtT(intersection) }).Where(a => curve.PointIsOnArc(a.intersectionPoint, tolerance)).Select(a => a.intersection));
            return intersections.AsReadOnly();
        }

        protected override ReadOnlyCollection<double> GetIntersectionTvals(Circle2d curve, double tolerance, ContinuousGeometry.IntersectionStyle intersectionStyle)
        {
            var intersections_tvals = new List<double>();
            var d = Center.DistanceTo(curve.Center);
            var angle = (curve.Center - Center).Angle;
            // Distances from the sum of the radii up to the sum plus the tolerance count as
            // external tangency.
            var innerDistance = new ClosedInterval<double>(Radius + curve.Radius, Radius + curve.Radius + tolerance);
            bool containedInTheTolerance = innerDistance.Contains(d);
            // Exclusive style reports a near-touching pair as one hit, at the angle pointing
            // toward the other center. In other styles, that distance band gives no hit.
            if (containedInTheTolerance && intersectionStyle == ContinuousGeometry.IntersectionStyle.Exclusive)
            {
                intersections_tvals.Add(GetTofAngle(angle));
            }
            else if (d <= (Radius + curve.Radius) && d > tolerance)
            {
                // Distance from this center, along the line of centers, to the common chord, found
                // by the law of cosines. The guard d > tolerance keeps d away from 0, which
                // excludes concentric circles.
                var x = (Radius * Radius - curve.Radius * curve.Radius + d * d) / (2 * d);
                var underRoot = Radius * Radius - x * x;
                if (underRoot >= 0)
                {
                    // Half the angle that the common chord subtends at this center; the hits lie
                    // at ± this angle around the center line. Example: both radii 5 and d = 6 give
                    // x = 3, underRoot = 16, and an angle of atan2(4, 3) ≈ 0.927 rad. At exact
                    // tangency, underRoot is 0 and the same t is added twice.
                    var angleToAdd = Math.Atan2(Math.Sqrt(underRoot), x);
                    intersections_tvals.Add(GetTofAngle(angleToAdd + angle));
                    intersections_tvals.Add(GetTofAngle(angle - angleToAdd));
                }
            }

            return intersections_tvals.AsReadOnly();
        }

        /// <summary>
        /// Converts an absolute polar angle about the center into t. 0 always takes the place of 1,
        /// so t lies in [0, 1).
        /// </summary>
        public double GetTofAngle(double angle)
        {
            var a = angle - StartAngle;
            // C# % keeps the sign of the dividend, so negative differences stay negative here and
            // are lifted into [0, 2π) on the next step.
            a = a % (2 * Math.PI);
            if (a < 0)
            {
                a += (2 * Math.PI);
            }

            // Clockwise travel reaches an angle a counterclockwise of the start only after a full
            // turn minus a. Example with start 0 and angle -π/2: a = 3π/2, so t is 0.75
            // counterclockwise and 0.25 clockwise.
            var t = (Direction == CircularDirection.Counterclockwise) ? a / (2 * Math.PI) : 1 - (a / (2 * Math.PI));
            //0-ify
            return (t.Equals(1.0)) ? 0 : t;
        }

        /// <summary>
        /// Get x-values for point on circle with given y value
        /// </summary>
        public override double[] RootsY(Interval<double> I, double yValue)
        {
            // Vertical offset of the horizontal line from the center; the hits are where the
            // circle reaches that height.
            double deltaY = yValue - Center.Y;
            // StartAngle as a fraction of a turn, so that the top (0.25) and bottom (0.75) points
            // can be converted to t with plain fractions.
            double normalizedStartAngle = StartAngle / (2 * Math.PI);

            const double tolerance = 0.001;
            // A line within 0.001 of the top gives a single touching point at angle π/2. The ((x %
            // 1) + 1) % 1 pattern wraps negative fractions into [0, 1). Example: a start angle of
            // π gives a counterclockwise t of (0.25 - 0.5) → 0.75. If the t falls outside I, the
            // final empty result is returned.
            if (Math.Abs(deltaY - Radius) < tolerance)
            {
                //There will be one intersection at the top (or bottom) of the circle
                double[] toReturn;
                if (Direction == CircularDirection.Counterclockwise)
                    toReturn = new double[] { ((0.25 - normalizedStartAngle) % 1 + 1) % 1 };
                else
                    toReturn = new double[] { ((0.75 + normalizedStartAngle) % 1 + 1) % 1 };
                if (I.Contains(toReturn[0]))
                    return toReturn;
            }
            //Same as above, there could be only one intersection at the bottom of the circle
            else if (Math.Abs(deltaY + Radius) < tolerance)
            {
                double[] toReturn;
                if (Direction == CircularDirection.Counterclockwise)
                    toReturn = new double[] { ((0.75 - normalizedStartAngle) % 1 + 1) % 1 };
                else
                    toReturn = new double[] { ((0.25 + normalizedStartAngle) % 1 + 1) % 1 };
                if (I.Contains(toReturn[0]))
                    return toReturn;
            }
            else
            {
                // Half the chord length, squared. At or below zero, the line misses the circle.
                var underRoot = Radius * Radius - deltaY * deltaY;
                if (underRoot <= 0)
                    return new double[0];
                var values = Math.Sqrt(underRoot);
                // Both hits are expressed relative to the center, at (±half-chord, deltaY).
                var point1 = new Point2d(values, deltaY); //Transformed "positive" intersection
                double angle;
                // Angle from the start to the hit, measured in the direction of travel; negatives
                // are wrapped by adding one turn.
                if (Direction == CircularDirection.Counterclockwise)
                    angle = point1.Angle - (Start - Center).Angle;
                else
                    angle = (Start - Center).Angle - point1.Angle;
                if (angle < 0)
                    angle += 2 * Math.PI;
                // The angle is turned into arc length and then into t through TAtDistance, which
                // gives angle / 2π.
                double arcLength = angle * Radius;
                double tval1 = TAtDistance(arcLength);
                var point2 = new Point2d(-values, deltaY); //Transformed "negative" intersection
                if (Direction == CircularDirection.Counterclockwise)
                    angle = point2.Angle - (Start - Center).Angle;
                else
                    angle = (Start - Center).Angle - point2.Angle;
                if (angle < 0)
                    angle += 2 * Math.PI;
                arcLength = angle * Radius;
                double tval2 = TAtDistance(arcLength);
                // Returns only the hits whose t lies in I: the +X-side hit first, then the -X-side
                // hit.
                if (I.Contains(tval1))
                {
                    if (I.Contains(tval2))
                        return new[] { tval1, tval2 };
                    else
                        return new[] { tval1 };
                }
                else if (I.Contains(tval2))
                    return new[] { tval2 };
            }
            return new double[0];
        }

        /// <summary>
        /// Returns the offset from the center at parameter t, which AtT then shifts by Center.
        /// </summary>
        private Point2d VAtT(double t)
        {
            double radians;
            if (Direction == CircularDirection.Counterclockwise)
            {
                radians = t * 2 * Math.PI + StartAngle;
            }
            else
            {
                // Clockwise uses (1 - t), which lands on the same point as stepping back 2πt from
                // the start. For start 0 and t 0.25, that is angle 3π/2.
                radians = (1 - t) * 2 * Math.PI + StartAngle;
            }

            return new Point2d(Math.Cos(radians), Math.Sin(radians), Radius);
        }

        public override Point2d AtT(double t)
        {
            return VAtT(t) + Center;
        }

        /// <summary>
        /// Fraction of the circumference. Radius 1 and d = π give 0.5. The tolerance parameter is
        /// not used, and d is not clamped, so a distance longer than the circumference gives t
        /// above 1.
        /// </summary>
        public override double TAtDistance(double d, double tolerance = 0.005)
        {
            return d / (2 * Math.PI * Radius);
        }

        /// <summary>
        /// Unit tangent: the unit radial direction (x, y) is turned +90° to (-y, x) for
        /// counterclockwise travel, and -90° otherwise.
        /// </summary>
        public override Point2d TangentAtT(double t)
        {
            var point = VAtT(t).Unit();
            if (Direction != CircularDirection.Counterclockwise)
            {
                //Principle: Tangent vector is other way if clockwise (negative t)
                return new Point2d(point.Y, -point.X);
            }

            return new Point2d(-point.Y, point.X);
        }

        /// <summary>
        /// A radial line centered on the point, with the given total length. Counterclockwise, it
        /// runs from the outside toward the center; clockwise, it is flipped.
        /// </summary>
        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            // Unit direction from the point toward the center. If the point is the center, there
            // is no direction to normalize.
            var v = (Center - point).Unit();
            if (this.Direction == CircularDirection.Clockwise)
                v = -v;
            var start = point - v * length / 2.0;
            var end = point + v * length / 2.0;
            return new Line2d(start, end);
        }

        public override RoCValue CurvaturePair(double t)
        {
            //constant at all times so we don't care
            return RoCValue.FromRadius(Radius);
        }

        /// <summary>
        /// Cuts the circle into consecutive Arc2d pieces, taking the t values in the order given.
        /// Each piece runs from the previous accepted cut (refAngle, relative to StartAngle) to the
        /// current one, so the circle is covered only up to the last cut.
        /// </summary>
        protected override List<Curve2d> SplitCore(IEnumerable<double> tvals)
        {
            var curves = new List<Curve2d>();
            var refAngle = 0.0;
            foreach (var t in tvals)
            {
                var p = VAtT(t);
                var angle = p.Angle - StartAngle;
                const double tolerance = 0.001;
                if (this.Direction == CircularDirection.Counterclockwise)
                {
                    // A cut that lands back on the start after some piece already exists is the
                    // end of a full turn, so it counts as ±2π rather than 0. Example,
                    // counterclockwise with start 0 and t = 0.25, 0.5, 1: the cuts are π/2, π and
                    // 2π, giving three arcs of π/2, π/2 and π.
                    if (curves.Any() && Math.Abs(0 - angle) < tolerance)
                    {
                        angle = 2 * Math.PI;
                    }
                    // Wraps the relative angle into one turn in the direction of travel: positive
                    // for counterclockwise, negative for clockwise.
                    if (angle < 0)
                    {
                        angle += 2 * Math.PI;
                    }
                }
                else if (this.Direction == CircularDirection.Clockwise)
                {
                    if (curves.Any() && Math.Abs(0 - angle) < tolerance)
                    {
                        angle = -2 * Math.PI;
                    }
                    if (angle > 0)
                    {
                        angle -= 2 * Math.PI;
                    }
                }
                var toAdd = new Arc2d(Center, Radius, StartAngle + refAngle, angle - refAngle);
                // Pieces of length 0.001 or less (such as a cut at t = 0 first) are dropped
                // without moving refAngle, so the next piece still starts at the last real cut.
                if (toAdd.GetArcLength() > 0.001)
                {
                    curves.Add(toAdd);
                    refAngle = angle;
                }
            }
            return curves;
        }

        /// <summary>
        /// Unsigned distance to the circle line. For radius 5, a point 3 from the center and a
        /// point 7 from the center both give 2.
        /// </summary>
        public override double DistanceTo(Point2d pt)
        {
            var amt = (pt - Center).Abs() - Radius;
            return Math.Abs(amt);
        }

        public override TransformResult Transform(ITransform2d tm)
        {
            var cTrans = tm.Transform(Center);
            var start = tm.Transform(Start);
            // Only the center and start point are mapped, and the radius becomes the distance
            // between them, so the result is always a circle with the same direction.
            var toReturn = new Circle2d(cTrans, start, Direction);
            return new TransformResult(true, toReturn);
        }

        /// <summary>
        /// Rebuilds the circle as a full-sweep Arc2d from the same start so that the arc's
        /// extension logic applies; the two methods below do the same.
        /// </summary>
        public override ContinuousGeometry WithHeelExtension(double extension)
        {
            return new Arc2d(Center, Radius, StartAngle, Sweep).WithHeelExtension(extension);
        }

        public override ContinuousGeometry WithToeExtension(double extension)
        {
            return new Arc2d(Center, Radius, StartAngle, Sweep).WithToeExtension(extension);
        }

        public override ContinuousGeometry WithExtensions(double heelExtension, double toeExtension)
        {
            return new Arc2d(Center, Radius, StartAngle, Sweep).WithExtensions(heelExtension, toeExtension);
        }

        protected override double[] IntersectLineFallback(Line2d ln, Interval<double> I, double tolerance)
        {
            var perp = ln.Perpendicular(Center);
            // perp is used as the foot of the perpendicular from the center onto the line. When it
            // is farther than radius plus tolerance, the line misses.
            if (ln.Perpendicular(Center).DistanceTo(Center) > Radius + tolerance)
                return Array.Empty<double>();
            // Reports a single hit: the t of the circle point nearest that foot, which is the
            // touching point of a tangent line.
            var t = GetClosestTval(perp);
            return new[]{t};
        }

        public override Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection <DynamicEntity> dynamicEntities)
        {
            return new CircleEntity(layer, secondaryLayers, this, seam, dynamicEntities);
        }

        /// <summary>
        /// The radius is compared first; then the centers must be within the tolerance. Start point
        /// and direction are ignored.
        /// </summary>
        public bool EqualWithTolerance(Circle2d other, double tolerance)
        {
            var shouldContinue = (Math.Abs(Radius - other.Radius) <= tolerance);
            return (!shouldContinue) ? false : Center.IsWithinCircle(other.Center, tolerance);
        }
    }
}
