/*
 * Models a circular arc as a center, a non-negative radius, a start angle and a signed sweep
 * angle, where a positive sweep runs counterclockwise. Endpoints, bounds, tangents, lengths and
 * polylines are all derived from those four values. The constructors turn three points, two points
 * plus a bulge, start/center/end plus a direction, or a circle into that form. The StartAngle and
 * SweepAngle setters reject NaN and reduce angles. Parameter t runs linearly in angle from
 * StartAngle at 0 to EndAngle at 1, and AtT, GetClosestTval, RootsY, SplitCore and the
 * intersection routines convert between t and angle by that rule. Line and arc intersections are
 * found on a Circle2d built from this arc and then filtered back to the sweep.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using System.Xml.Serialization;
using System.Windows;


namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// The four [DataMember] properties, Radius, Center, StartAngle and SweepAngle, are the whole
    /// serialized state. EndAngle, Direction, Start, End and the rest are recomputed from them.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "Arc", Namespace = "http://quaneren.com/xml/geometry")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Arc2d : Curve2d
    {
        /// <summary>
        /// the minimum value of bulge for arc accuracy 
        /// calculation below 0.000015, acos(-1) will return NAN
        /// </summary>
        public static readonly double MinimumBulge = 0.00001;


        /// <summary>
        /// Holds a non-negative radius. The center/radius constructor stores Math.Abs(radius), the
        /// point-based constructors use distances, and the three-point constructor substitutes
        /// 0.001 for a zero radius.
        /// </summary>
        private double _radius;

        /// <summary>
        /// The setter is private, so only constructors assign the radius. Reshaping methods such as
        /// WithStart, Reverse and the extensions return new arcs instead of changing this one.
        /// </summary>
        [DataMember]
        public double Radius
        {
            get { return _radius; }
            private set { _radius = value; }
        }

        /// <summary>
        /// The center is also assigned only in constructors. Every point on the arc is the center
        /// plus a radius-length offset.
        /// </summary>
        [DataMember]
        public Point2d Center
        {
            get { return _center; }
            private set { _center = value; }
        }

        /// <summary>
        /// Defaults to the origin until a constructor assigns the real center.
        /// </summary>
        private Point2d _center = Point2d.Zero;
        /// <summary>
        /// Starts from the two endpoints and then adds each axis-extreme point (right, top, left,
        /// bottom of the circle) whose angle falls inside the sweep. SweepInterval holds raw angles
        /// that can be negative or above 2π, so each extreme is tested at more than one equivalent
        /// angle. Example: StartAngle π/4 with sweep π gives [π/4, 5π/4]. That interval contains
        /// π/2 and π, so the top point (cx, cy+r) and the left point (cx−r, cy) are added to the
        /// endpoints.
        /// </summary>
        public override RectangularBounds GetBounds()
        {
            var bounds = new RectangleBuilder();
            bounds.Include(this.Start);
            bounds.Include(this.End);

            var sweepInterval = this.SweepInterval;
            // The rightmost point sits at angle 0, so it is tested at 0 and at ±2π to catch sweeps
            // that start negative or pass one full turn.
            if (sweepInterval.Contains(0) || sweepInterval.Contains(+Math.PI * 2) || sweepInterval.Contains(-Math.PI * 2))
            {
                bounds.Include(this.Center + new Point2d(this.Radius, 0));
            }
            // The topmost point is at π/2, which is the same direction as −3π/2.
            if (sweepInterval.Contains(+Math.PI / 2) || sweepInterval.Contains(-Math.PI / 2 * 3))
            {
                bounds.Include(this.Center + new Point2d(0, this.Radius));
            }
            // The leftmost point is at π, tested from both sides of zero.
            if (sweepInterval.Contains(+Math.PI) || sweepInterval.Contains(-Math.PI))
            {
                bounds.Include(this.Center + new Point2d(-this.Radius, 0));
            }
            // The bottommost point is at 3π/2, which is the same direction as −π/2.
            if (sweepInterval.Contains(+Math.PI / 2 * 3) || sweepInterval.Contains(-Math.PI / 2))
            {
                bounds.Include(this.Center + new Point2d(0, -this.Radius));
            }
            return bounds.GetBounds();
        }
        /// <summary>
        /// Start of the arc
        /// </summary>
        public override Point2d Start
        {
            get
            {
                // Builds the point at StartAngle on a circle of radius _radius around the origin;
                // the next line shifts it to the arc's center.
                var startPoint = new Point2d(Math.Cos(this.StartAngle), Math.Sin(this.StartAngle), _radius);
                return _center + startPoint;
            }
        }

        /// <summary>
        /// Moves the start to newStart while End stays fixed, and builds a new center by mapping
        /// the center's offset from End through the same similarity that carries the old chord onto
        /// the new one. The scale is the ratio of the new chord length to the old. The two Rotate
        /// calls add up to a turn of (newAngle − originalAngle), so the offset is turned by the
        /// change in chord direction.
        /// </summary>
        public Arc2d WithStart(Point2d newStart)
        {
            var origStart = this.Start;
            var origEnd = this.End;

            // Ratio of the new chord length to the old chord length, both measured from the fixed
            // end. Example: an old chord of 4 and a new chord of 6 give a scale of 1.5, so the
            // center moves 1.5 times as far from End.
            var scale = newStart.DistanceTo(origEnd) / origStart.DistanceTo(origEnd);

            var originalAngleBetweenStartAndEnd = (origEnd - origStart).Angle;
            var newAngleBetweenStartAndEnd = (origEnd - newStart).Angle;

            var originalCenterRelativeToEnd = this.Center - origEnd;
            var centerRelativeToEndRotated = originalCenterRelativeToEnd.Rotate(originalAngleBetweenStartAndEnd);
            var scaledCenterRelativeToEnd = centerRelativeToEndRotated * scale;
            var unrotatedCenter = scaledCenterRelativeToEnd.Rotate((-originalAngleBetweenStartAndEnd) + (newAngleBetweenStartAndEnd - originalAngleBetweenStartAndEnd));
            var newCenter = unrotatedCenter + origEnd;

            // Passes SweepAngle < 0 as the clockwise flag so the new arc keeps this arc's turning
            // direction. The sweep itself is recomputed from the new angles by that constructor.
            return new Arc2d(newStart, newCenter, origEnd, this.SweepAngle < 0);
        }

        /// <summary>
        /// The end of the arc
        /// </summary>
        public override Point2d End
        {
            get
            {
                // Same construction as Start, but at EndAngle = StartAngle + SweepAngle.
                var endPoint = new Point2d(Math.Cos(this.EndAngle), Math.Sin(this.EndAngle), _radius);
                return _center + endPoint;
            }
        }

        /// <summary>
        /// Mirror of WithStart: Start stays fixed, the end moves to newEnd, and the center's offset
        /// from Start is scaled by the chord-length ratio and turned by the change in chord
        /// direction.
        /// </summary>
        public Arc2d WithEnd(Point2d newEnd)
        {
            var origStart = this.Start;
            var origEnd = this.End;

            var scale = newEnd.DistanceTo(origStart) / origEnd.DistanceTo(origStart);

            var originalAngleBetweenStartAndEnd = (origStart - origEnd).Angle;
            var newAngleBetweenStartAndEnd = (origStart - newEnd).Angle;

            var originalCenterRelativeToStart = this.Center - origStart;
            var centerRelativeToStartRotated = originalCenterRelativeToStart.Rotate(originalAngleBetweenStartAndEnd);
            var scaledCenterRelativeToStart = centerRelativeToStartRotated * scale;
            var unrotatedCenter = scaledCenterRelativeToStart.Rotate((-originalAngleBetweenStartAndEnd) + (newAngleBetweenStartAndEnd - originalAngleBetweenStartAndEnd));
            var newCenter = unrotatedCenter + origStart;

            // The direction flag again comes from the current sweep sign, so a clockwise arc stays
            // clockwise.
            return new Arc2d(origStart, newCenter, newEnd, this.SweepAngle < 0);
        }


        [DataMember]
        public double StartAngle
        {
            get { return _startAngle; }
            // Throws on NaN. Otherwise the remainder operator keeps the sign of the input, so the
            // stored start lies strictly between −2π and 2π and is not forced positive. Example: 7
            // becomes about 0.717 and −7 becomes about −0.717.
            private set
            {
                if (double.IsNaN(value))
                {
                    throw new InvalidOperationException("Start angle cannot be NaN.");
                }

                // Try to normalize startAngle
                _startAngle = value % (2 * Math.PI);
            }
        }

        /// <summary>
        /// True when the sweep covers at least a full turn. Such sweeps come from the
        /// ignoreConstraints constructor or from a sweep of exactly ±2π, which the SweepAngle
        /// setter stores unchanged.
        /// </summary>
        private bool IsCircle()
        {
            return Math.Abs(_sweepAngle) >= (2 * Math.PI);
        }


        private double _startAngle;
        [DataMember]
        public double SweepAngle
        {
            get { return _sweepAngle; }
            // Reads Radius, so every constructor must assign Radius before SweepAngle. A value
            // within ±2π is stored as is, so a full turn of exactly 2π survives.
            private set
            {
                if (double.IsNaN(value))
                {
                    throw new InvalidOperationException("Sweep angle cannot be NaN.");
                }

                // Beyond a full turn the remainder is used only when it spans more than 0.001 of
                // arc length (remainder × Radius). Otherwise the raw value is kept. Example:
                // radius 10 and value 7 give a remainder of about 0.717 and a length of 7.17, so
                // 0.717 is stored. For a negative value the remainder is negative, the product is
                // never above 0.001, and the raw value is kept.
                if (Math.Abs(value) > (2 * Math.PI))
                {
                    var sweep = value % (2 * Math.PI);
                    if (sweep * Radius > 0.001)
                    {
                        _sweepAngle = sweep;
                    }
                    else
                    {
                        _sweepAngle = value;
                    }
                }
                else
                {
                    _sweepAngle = value;
                }
            }
        }


        private double _sweepAngle;
        /// <summary>
        /// Gives the sweep as raw angles ordered low to high: [Start, End] for counterclockwise and
        /// [End, Start] for clockwise. The values are not wrapped into 0..2π, so callers test
        /// equivalent angles themselves, as GetBounds does.
        /// </summary>
        public ClosedInterval<double> SweepInterval
        {
            get
            {
                switch (this.Direction)
                {
                    case CircularDirection.Counterclockwise:
                        return new ClosedInterval<double>(this.StartAngle, this.EndAngle);
                    case CircularDirection.Clockwise:
                        return new ClosedInterval<double>(this.EndAngle, this.StartAngle);
                    default:
                        throw new NotSupportedException("Circular direction not supported.");
                }
            }
        }

        /// <summary>
        /// Not normalized. With a start in (−2π, 2π) and a sweep of up to a full turn or more, the
        /// end can lie well outside that range.
        /// </summary>
        public double EndAngle
        {
            get { return _startAngle + _sweepAngle; }
        }

        public CircularDirection Direction
        {
            get
            {
                // A zero sweep is reported as counterclockwise.
                return (_sweepAngle >= 0.0) ? CircularDirection.Counterclockwise : CircularDirection.Clockwise;
            }
        }

        public Point2d Middle
        {
            get
            {
                // Taken at half of the sweep angle, so it is the angular midpoint, which is also
                // the midpoint by arc length.
                return this.AtT(0.5);
            }
        }

        /// <summary>
        /// Keeps both endpoints and chooses the arc whose middle is closest to desiredMiddle. The
        /// desired point is projected onto the line from the center through the current middle, and
        /// its signed height above the chord becomes a bulge. The arc is then rebuilt with the
        /// two-point/bulge constructor.
        /// </summary>
        public Arc2d WithClosestMiddle(Point2d desiredMiddle)
        {
            var projectedMiddle = ((desiredMiddle - this.Center).VectorProjection(this.Middle - this.Center)) + this.Center;

            var chordLength = this.Start.DistanceTo(this.End);        // Distance from arc start to end
            var heightFromBulge = projectedMiddle.DistanceToLineSigned(this.Start, this.End);         // Height of bulge measured from the center of the chord and up perpendicular to the chord
            // A chord of 0.001 or less would make the height-to-chord ratio unreliable, so that
            // case keeps a small fixed bulge instead.
            var bulgeFactor = 0.0001;
            if (Math.Abs(chordLength) > 0.001)
            {
                // Bulge equals sagitta divided by half the chord. The sign is flipped to match the
                // sign rule of the two-point/bulge constructor. Example: chord 10 and height −2.5
                // give a bulge of 0.5, which that constructor turns into a sweep of 4·atan(0.5) ≈
                // 1.855 rad.
                bulgeFactor = -2 * heightFromBulge / chordLength;                    // The "bulgeFactor" is the bulge-height  / half-chord-length for a conic shape
            }
            return new Arc2d(this.Start, this.End, bulgeFactor);
        }

        public Point2d OnPoint
        {
            get
            {
                // Same as Middle: a point that lies on the arc strictly between its ends whenever
                // the sweep is non-zero.
                return this.Middle;
            }
        }

        /// <summary>
        /// Returns the bulge of the arc, which can be used as an alternative to sweep
        /// 
        /// <![CDATA[ 
        /// bulge = tan(sweep / 4) 
        /// ]]>
        /// </summary>
        public double Bulge
        {
            get
            {
                // Example: a counterclockwise semicircle (sweep π) gives tan(π/4) = 1, and a
                // clockwise semicircle gives −1.
                return Math.Tan(this.SweepAngle * 0.25);
            }
        }
        /// <summary>
        /// Generates an arc with the specified center, radius, start angle, and sweep angle.
        /// </summary>
        /// <param name="center">Center point.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="startAngle">Start angle in radians.</param>
        /// <param name="sweepAngle">Sweep angle in radians.  Positive for counterclockwise sweep.</param>
        /// <param name="ignoreConstraints">This is to allow a special constructor from circle. Do not use this for regular arcs.</param>
        public Arc2d(Point2d center, double radius, double startAngle, double sweepAngle, bool ignoreConstraints = false)
        {
            // Center and Radius are assigned before the angles because the SweepAngle setter reads
            // Radius.
            Center = center;
            Radius = Math.Abs(radius);

            // When ignoreConstraints is set, the fields are written directly, skipping the NaN
            // checks and the reduction of both angles. This lets full-circle and extended sweeps
            // beyond 2π survive; the circle constructor, the extension methods, Transform and
            // Clone use it.
            if (ignoreConstraints)
            {
                _startAngle = startAngle;
                _sweepAngle = sweepAngle;
            }
            else
            {
                StartAngle = startAngle;
                SweepAngle = sweepAngle;
            }
        }

        /// <summary>
        /// Generates an arc from three points.
        /// </summary>
        /// <param name="start">Start point.</param>
        /// <param name="bulge">Interior point.</param>
        /// <param name="end">End point.</param>
        public Arc2d(Point2d start, Point2d bulge, Point2d end)
        {
            // The circumcenter of the three points becomes the arc's center.
            var p_center = AbsoluteThreePointCenter(start, bulge, end);

            var a = new Point2d(start - p_center);
            var b = new Point2d(bulge - p_center);
            var c = new Point2d(end - p_center);

            // Law of cosines in the triangle center–start–bulge: the chord start→bulge is the
            // opposite side and the two radii are the adjacent sides, giving the central angle
            // from start to bulge. The next line does the same for the bulge→end part.
            var fiabs = CosLaw(start.DistanceTo(bulge), a.Abs(), b.Abs());
            var fibce = CosLaw(end.DistanceTo(bulge), c.Abs(), b.Abs());
            // Each part comes from acos and is at most π, so the total sweep is at most 2π.
            // Example: start (1,0), bulge (0,1), end (−1,0) give center (0,0) with π/2 for each
            // part, so the sweep is π.
            var sweepAmount = fiabs + fibce;

            // The sign of the cross product of the chord with start→bulge tells which side of the
            // chord the bulge point lies on, and so which way the arc turns.
            var fnDirection = (end - start).Cross(bulge - start) >= 0 ? -1 : 1;

            Center = p_center;
            Radius = p_center.DistanceTo(bulge);
            // Coincident points can yield a zero radius, which is replaced by 0.001 so the radius
            // stays positive.
            Radius = Radius > 0.0 ? Radius : 0.001;
            StartAngle = a.Angle;
            SweepAngle = sweepAmount * fnDirection;
        }

        /// <summary>
        /// Generates an arc from two points and a bulge.
        /// </summary>
        /// <param name="start">Start point.</param>
        /// <param name="end">End point.</param>
        /// <param name="bulge">Bulge the defines the arc.</param>
        public Arc2d(Point2d start, Point2d end, double bulge)
        {
            // First rounds the bulge away from zero with CheckBulge. It then derives the signed
            // sagitta h, the radius r = chord·(1+b²)/(4b) and the sweep 4·atan(b), and places the
            // center at distance r − |h| from the chord midpoint, on the side given by h's sign.
            // Example: start (−1,0), end (1,0), bulge 0.5 give h = −0.5, r = 1.25 and center (0,
            // 0.75). The sweep is ≈ 1.855 counterclockwise and the start angle is that of (−1,
            // −0.75).
            var chord = start.DistanceTo(end);
            var bulge_checked = CheckBulge(bulge, chord);
            // h is the sagitta with its sign flipped, so a positive bulge gives a negative h.
            var h = (bulge_checked * chord) / -2.0;
            var r = bulge_checked.Equals(0.0) ? 1.0 : Math.Abs(chord * ((1.0 / (4.0 * bulge_checked)) + (bulge_checked / 4.0)));
            var sweepAmount = Math.Atan(bulge_checked) * 4.0;

            var chordMiddle = start.Center(end);
            // w is the distance from the chord midpoint to the center, and l turns it into a
            // multiple of the chord vector. Example: r 1.25, |h| 0.5 and chord 2 give w 0.75 and l
            // 0.375.
            var w = r - Math.Abs(h);
            var l = 0.0001;
            if (!chord.Equals(0.0))
            {
                l = w / chord;
            }

            var chordArc2d = end - start;
            chordArc2d = chordArc2d * l;
            // Turns the scaled chord vector 90° one way or the other to reach the center. A
            // positive h (negative bulge) uses (y, −x) and a negative h uses (−y, x). A bulge of
            // exactly 1 gives w = 0, which puts the center on the chord midpoint (a semicircle).
            Point2d center = h > 0.0 ? new Point2d(chordMiddle.X + chordArc2d.Y, chordMiddle.Y - chordArc2d.X) : new Point2d(chordMiddle.X - chordArc2d.Y, chordMiddle.Y + chordArc2d.X);

            this.Center = center;
            this.Radius = r;
            // Radius is assigned first because the SweepAngle setter reads it.
            this.SweepAngle = sweepAmount;
            this.StartAngle = (start - center).Angle;
        }

        /// <summary>
        /// Makes an Arc2d from a start point, a center, an end point and a direction.
        /// </summary>
        public Arc2d(Point2d start, Point2d center, Point2d end, bool clockWise)
        {
            this.Center = center;
            this.Radius = center.DistanceTo(start);
            this.StartAngle = (start - center).Angle;
            // The raw angle difference is first brought strictly inside (−2π, 2π) and then given
            // the sign the clockwise flag asks for. Example: start angle 0.5, end angle 2.0 and
            // clockwise give 1.5, which becomes 1.5 − 2π ≈ −4.783. Identical start and end angles
            // give a sweep of 0, which neither sign fix changes.
            double sweepAngle = (end - center).Angle - StartAngle;

            while (sweepAngle <= -2 * Math.PI)
            {
                sweepAngle += 2 * Math.PI;
            }

            while (sweepAngle >= 2 * Math.PI)
            {
                sweepAngle -= 2 * Math.PI;
            }

            // remove crossing 0 threshold
            if (clockWise && sweepAngle > 0)
            {
                sweepAngle -= 2 * Math.PI;
            }
            if (!clockWise && sweepAngle < 0)
            {
                sweepAngle += 2 * Math.PI;
            }

            SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Pushes bulges strictly closer to zero than min_bulge out to ±min_bulge, scaling the
        /// limit up for chords longer than 2. Example: chord 10 gives min_bulge 5e−5, so 1e−6
        /// becomes 5e−5. A bulge of exactly 0 takes the else branch and becomes −5e−5, so the
        /// result is never zero.
        /// </summary>
        private static double CheckBulge(double bulge, double chord)
        {
            // The limit is 1e−5 for chords up to 2 and grows in proportion to the chord beyond
            // that.
            var min_bulge = Math.Max(Arc2d.MinimumBulge, Arc2d.MinimumBulge * chord / 2);
            if (bulge < min_bulge && bulge > -min_bulge)
            {
                if (bulge > 0)
                {
                    return min_bulge;
                }
                else
                {
                    bulge = -min_bulge;
                }
            }

            return bulge;
        }

        /// <summary>
        /// Converts a Circle2d to an Arc2d of the same radius and center.
        /// </summary>
        public Arc2d(Circle2d circle) : this(circle.Center, circle.Radius, circle.StartAngle, 2 * Math.PI, true)
        {
        }

        /// <summary>
        /// The full circle this arc lies on.
        /// </summary>
        public Circle2d ToCircle() => new Circle2d(this);

        //********************************************************************************
        public override double GetClosestTval(Point2d point)
        {
            // Measures the point's angle from StartAngle and maps it linearly to t when it lies
            // inside the sweep; otherwise it snaps to whichever endpoint is closer. The
            // comparisons treat the constrained offset as lying in 0..2π. Example: start 0 and
            // sweep π/2 with a point at angle π/4 give t = 0.5.
            double closestTval;
            var angleToPoint = (point - this.Center).Angle;
            angleToPoint = (angleToPoint - this.StartAngle).ConstrainAngle();

            if (this.Direction == CircularDirection.Counterclockwise && angleToPoint < this.SweepAngle)
            {
                closestTval = angleToPoint / this.SweepAngle;
            }
            else if (this.Direction == CircularDirection.Clockwise && angleToPoint > (2 * Math.PI) + this.SweepAngle)
            {
                closestTval = (angleToPoint - (2 * Math.PI)) / this.SweepAngle;
            }
            else
            {
                // For points outside the sweep only 0 or 1 is returned; ties go to the end (1).
                closestTval = (point.DistanceTo(this.Start) < point.DistanceTo(this.End)) ? 0 : 1;
            }

            return closestTval;
        }

        public override double GetArcLength()
        {
            return Math.Abs(SweepAngle) * Radius;
        }

        public override Curve2d Reverse()
        {
            // Begins at the old end and sweeps back by the same amount, so it traces the same
            // points in reverse order. It uses the checking constructor, so the new start angle is
            // reduced into (−2π, 2π).
            return new Arc2d(this.Center, this.Radius, this.EndAngle, -this.SweepAngle);
        }

        public override double ArcLengthAtT(double t)
        {
            // t maps linearly to angle, so length at t is simply a fraction of the total.
            return Radius * Math.Abs(SweepAngle) * t;
        }

        public override double[] RootsY(Interval<double> I, double yValue)
        {
            // A zero sweep would make every t division below meaningless, so it returns no roots.
            if (Math.Abs(SweepAngle) < double.Epsilon)
            {
                return new double[] { };
            }
            var value = yValue;
            double dy = value - Center.Y;
            var error = Math.Abs(dy) - Radius;
            // A line beyond the circle by more than 1e−3 has no roots. A line beyond it by less
            // than that is treated as a tangent touch with an x offset of 0.
            if (error > 1e-3)
            {
                return new double[] { };
            }
            var turningTest = error > 0 ? 0 : Math.Sqrt(Radius * Radius - dy * dy);
            var results = new List<double>();
            var sweepInterval = Direction == CircularDirection.Counterclockwise ? Interval<double>.Closed(StartAngle, StartAngle + SweepAngle) : Interval<double>.Closed(StartAngle + SweepAngle, StartAngle);
            // To account for floating point error the interval is extended by a small angular buffer
            double testBuffer = 0.011 / Radius;
            // The buffer is 0.011 of arc length turned into an angle, so it shrinks as the radius
            // grows.
            sweepInterval = Interval<double>.Closed(sweepInterval.A - testBuffer, sweepInterval.B + testBuffer);

            Point2d turningPoint = new Point2d(turningTest, dy);
            // UnModTwoPi yields every angle equal to this one modulo 2π inside the widened sweep,
            // so angles reported in a different turn still match the arc's raw start and end
            // angles.
            foreach (var angle in UnModTwoPi(turningPoint.Angle, sweepInterval))
            {
                var t = (angle - StartAngle) / SweepAngle;
                var tLow = (angle - testBuffer - StartAngle) / SweepAngle;
                var tHigh = (angle + testBuffer - StartAngle) / SweepAngle;
                if (I.Contains(tLow) || I.Contains(tHigh))
                {
                    results.Add(I.A < I.B ? Math.Min(Math.Max(t, I.A), I.B) : Math.Min(Math.Max(t, I.B), I.A));
                }
            }

            // Second candidate: the mirror point on the other side of the vertical through the
            // center.
            turningPoint = new Point2d(-turningTest, dy);
            foreach (var angle in UnModTwoPi(turningPoint.Angle, sweepInterval))
            {
                var t = (angle - StartAngle) / SweepAngle;
                var tLow = (angle - testBuffer - StartAngle) / SweepAngle;
                var tHigh = (angle + testBuffer - StartAngle) / SweepAngle;
                if (I.Contains(tLow) || I.Contains(tHigh))
                {
                    results.Add(I.A < I.B ? Math.Min(Math.Max(t, I.A), I.B) : Math.Min(Math.Max(t, I.B), I.A));
                }
            }

            return results.ToArray();
        }


        //********************************************************************************
        protected override double[] IntersectLineFallback(Line2d ln, Interval<double> I, double tolerance)
        {
            // very small arcs give unreliable results, so they have no intersections
            if (Math.Abs(SweepAngle) < 1e-06)
            {
                // Arcs under 1e−6 rad return no intersections at all.
                return new double[] { };
            }

            var circle = new Circle2d(this);
            // Intersects the line with the full circle, then turns each circle parameter into an
            // arc t by dividing by the arc's fraction of a full turn.
            var results = circle.IntersectLine(ln, I, tolerance, LineIntersectionStyle.Segment);

            List<double> newresults = new List<double>();
            foreach (var result in results)
            {
                // The tolerance is turned into a fraction of the whole circumference. Example:
                // radius 10 and tolerance 0.01 give about 1.59e−4.
                var differentialAngleAbs = tolerance / this.Radius / (2 * Math.PI);
                // Example: for a quarter arc the fraction is 0.25, so a circle result of 0.1
                // becomes t 0.4 and 0.3 becomes 1.2, which falls outside 0..1.
                var parameter = result / (Math.Abs(this.SweepAngle) / (2 * Math.PI));

                if (new ClosedInterval<double>(0, 1).Contains(parameter))
                {
                    newresults.Add(parameter);
                }
                else
                {
                    // Hits outside the arc but within the angular tolerance of its end snap to t =
                    // 1; hits just below a full turn, near the circle's start, snap to 0.
                    var diff = result - this.GetArcLength() / circle.GetArcLength();
                    if (diff <= differentialAngleAbs)
                    {
                        newresults.Add(1);
                    }

                    if (1 - result < differentialAngleAbs)
                    {
                        newresults.Add(0);
                    }
                }
            }

            return newresults.ToArray();
        }

        /// <summary>
        /// Lists every angle that equals theta modulo 2π and lies inside range.
        /// </summary>
        private static IEnumerable<double> UnModTwoPi(double theta, Interval<double> range)
        {
            return MultiplesInRange(theta, 2 * Math.PI, range);
        }

        /// <summary>
        /// Steps start below range.A, then back up to the first value at or above it, and yields
        /// every factor-spaced value up to range.B. The sequence is empty when no multiple fits.
        /// Example: theta π/6 over [−2π, π] yields −11π/6 and π/6. The factor must be positive for
        /// the first loop to end.
        /// </summary>
        private static IEnumerable<double> MultiplesInRange(double start, double factor, Interval<double> range)
        {
            while (start > range.A)
            {
                start -= factor;
            }

            while (start < range.A)
            {
                start += factor;
            }

            for (double d = start; d <= range.B; d += factor)
            {
                yield return d;
            }
        }

        public override Point2d AtT(double t)
        {
            // t outside 0..1 keeps going around the circle, so values past the ends extrapolate
            // the arc.
            var angleFromCenter = t * SweepAngle + StartAngle;
            return Center + new Point2d(Radius * Math.Cos(angleFromCenter), Radius * Math.Sin(angleFromCenter));
        }

        public override double TAtDistance(double d, double tolerance = 0.005)
        {
            return d / GetArcLength();
        }

        /// <summary>
        /// Rotates a vector 90° counterclockwise: (x, y) becomes (−y, x).
        /// </summary>
        private static Point2d Perp(Point2d v)
        {
            return new Point2d(-v.Y, v.X);
        }

        public override Point2d TangentAtT(double t)
        {
            // The unit radius vector turned toward the direction of travel, so the tangent points
            // the way t increases. Example: a counterclockwise arc at angle 0 has radial (1,0) and
            // tangent (0,1).
            var un = (AtT(t) - Center).Unit();
            if (Direction == CircularDirection.Counterclockwise)
            {
                return Perp(un);
            }
            return -Perp(un);
        }

        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            // Builds a segment of the given length centered on point and lying along the radius.
            // It is meant for points on or near the arc. For counterclockwise arcs the normal
            // points toward the center; for clockwise arcs it is flipped to point away.
            var normal = (Center - point).Unit();
            if (Direction == CircularDirection.Clockwise)
            {
                normal = -normal;
            }
            var extension = normal * length / 2;
            var normalStart = point - extension;
            var normalEnd = point + extension;
            return new Line2d(normalStart, normalEnd);
        }

        public override RoCValue CurvaturePair(double t)
        {
            // A circle has the same radius of curvature everywhere, so t is ignored.
            return RoCValue.FromRadius(Radius);
        }


        public override Poly2d GetInterpolatedCurve(double tolerance, bool forceNew)
        {
            // The cached polyline is rebuilt when none exists, when forced, or when the stored
            // tolerance is larger than the one requested.
            if (_interpolatedCurve == null || forceNew || _interpolatedCurveTolerance > tolerance)
            {
                var center = Center;
                var radius = Radius;
                var sweepAngle = SweepAngle;
                var startAngle = StartAngle;
                var segments = 4; // minimum number of edges to create approximations

                int numberOfPointsToPlot;
                double incrementalAngle;
                if (tolerance < radius)
                {
                    // acos(1 − tol/r) is the angle whose chord deviation from a full step would
                    // equal the tolerance; using it as the step keeps each chord's deviation below
                    // the tolerance. Example: r 10 and tol 0.1 give 0.1415 rad, so a quarter turn
                    // needs ceil(11.1) = 12 segments.
                    var dRadians = Math.Acos(1 - (tolerance / radius));
                    numberOfPointsToPlot = (int)Math.Ceiling(Math.Abs(sweepAngle) / dRadians);
                    if (numberOfPointsToPlot < segments)
                    {
                        numberOfPointsToPlot = segments;
                    }
                }
                else
                {
                    // When the tolerance reaches the radius the formula no longer applies, so the
                    // four-segment minimum is used.
                    numberOfPointsToPlot = segments;
                }

                incrementalAngle = Math.Abs(sweepAngle) / numberOfPointsToPlot;
                _interpolatedCurveTolerance = radius * Math.Cos(incrementalAngle / 2);


                _interpolatedCurve = new Poly2d();
                // Produces segments + 1 points from t = 0 to 1 inclusive, so the first and last
                // points are the arc's endpoints.
                for (var iterator = 0; iterator <= numberOfPointsToPlot; iterator++)
                {
                    var currentAngle = (double)iterator / numberOfPointsToPlot * sweepAngle + startAngle;
                    _interpolatedCurve.Add(center + new Point2d(Math.Cos(currentAngle), Math.Sin(currentAngle), radius));
                }
            }
            return _interpolatedCurve;
        }

        /// <summary> determines if an arc is a straight line for a given deviation
        /// </summary>
        /// <param name="maxDeviation">when the arc points differ by that much, it is no longer a line</param>
        /// <returns>true if arc is near straight</returns>
        public override bool IsLine(double maxDeviation)
        {
            // The middle's distance from the chord line is the sagitta. Example: r 100 and sweep
            // 0.1 give 100·(1 − cos 0.05) ≈ 0.125, so the arc counts as a line for any
            // maxDeviation of 0.125 or more.
            var middle = this.Middle;
            return middle.DistanceToLine(this.Start, this.End) <= maxDeviation;
        }



        protected override ReadOnlyCollection<double> GetIntersectionTvals(Arc2d curve, double tolerance, ContinuousGeometry.IntersectionStyle intersectionStyle)
        {
            var results = new List<double>();
            // Intersects this arc with the other arc's full circle, then keeps only the points
            // that also lie on the other arc within 0.001.
            var curve_c = new Circle2d(curve);

            var curveIntersections = this.GetIntersectionTvals(curve_c, tolerance, intersectionStyle);

            if (curveIntersections.Any())
            {
                results.AddRange(curveIntersections.Select(intersection => new
                {
                    intersection,
                    intersectionPoint = this.AtT(intersection)
                })
                                                    .Where(a => curve.PointIsOnArc(a.intersectionPoint, 0.001))
                                                    .Select(a => a.intersection));
            }
            // check for the same circle
            else if (this.Center.IsWithinCircle(curve.Center, 1e-12) &&
                     Math.Abs(this.Radius - curve.Radius) < 1e-12)
            {
                double delta = tolerance / this.Radius;
                ClosedInterval<double> original = this.SweepInterval;
                original = new ClosedInterval<double>(original.A - delta, original.B + delta);
                ClosedInterval<double> other = curve.SweepInterval;
                other = new ClosedInterval<double>(other.A - delta, other.B + delta);

                if (this.Direction == curve.Direction)
                {
                    // If the other arc starts inside this one, it returns 1 when that start sits
                    // within delta before this arc's end (end meets start). Otherwise it returns
                    // the t of the other arc's start.
                    if (Arc2d.Contains(original, curve.StartAngle))
                    {
                        ClosedInterval<double> startOverlap = new ClosedInterval<double>(original.B - delta, original.B);

                        if (Contains(startOverlap, curve.StartAngle))
                        {
                            results.Add(1);
                        }
                        else
                        {
                            results.Add(this.GetClosestTval(curve.Start));
                        }
                    }
                    else if (Arc2d.Contains(other, this.StartAngle))
                    {
                        // Otherwise, if this arc starts inside the other, the overlap begins at
                        // this arc's start, t = 0.
                        results.Add(0);
                    }
                }
            } // overlaps.

            // The Lazy style adds near-touches only when nothing else was found. Endpoints of this
            // arc that lie within tolerance of the other curve give 0 and 1, and endpoints of the
            // other arc that lie near this one give their closest t.
            if (!results.Any() && intersectionStyle == ContinuousGeometry.IntersectionStyle.Lazy)
            {
                if (curve.ClosestCurvePoint(this.Start).DistanceTo(this.Start) < tolerance)
                {
                    results.Add(0);
                }

                if (curve.ClosestCurvePoint(this.End).DistanceTo(this.End) < tolerance)
                {
                    results.Add(1);
                }

                var tStart = this.GetClosestTval(curve.Start);
                if (this.AtT(tStart).DistanceTo(curve.Start) < tolerance)
                {
                    results.Add(tStart);
                }

                var tEnd = this.GetClosestTval(curve.End);
                if (this.AtT(tEnd).DistanceTo(curve.End) < tolerance)
                {
                    results.Add(tEnd);
                }
            }

            return results.AsReadOnly();
        }

        /// <summary>
        /// Tests an angle against an angular interval after wrapping both into 0..2π. When the
        /// wrapped start is not below the wrapped end, the interval crosses 0 and the test becomes
        /// an OR. Example: [5π/3, 7π/3] wraps to [5π/3, π/3], so 0.1 is inside. A full-turn
        /// interval such as [0, 2π] wraps to [0, 0] and contains every angle.
        /// </summary>
        private static bool Contains(ClosedInterval<double> interval, double angle)
        {
            double constrainedAngle = Arc2d.NormalizeAngle(angle);

            ClosedInterval<double> delimitedInterval = new ClosedInterval<double>(Arc2d.NormalizeAngle(interval.A % (2 * Math.PI)), Arc2d.NormalizeAngle(interval.B % (2 * Math.PI)));

            if (delimitedInterval.A < delimitedInterval.B)
            {
                return constrainedAngle >= delimitedInterval.A && constrainedAngle <= delimitedInterval.B;
            }
            else
            {
                return constrainedAngle >= delimitedInterval.A || constrainedAngle <= delimitedInterval.B;
            }
        }

        private static double NormalizeAngle(double angle)
        {
            // Adding 2π before the final remainder turns negative remainders positive, so results
            // lie in [0, 2π). Example: −π/2 becomes 3π/2 and 2π becomes 0.
            return (2 * Math.PI + (angle % (2 * Math.PI))) % (2 * Math.PI);
        }

        //********************************************************************************
        protected override ReadOnlyCollection<double> GetIntersectionTvals(Circle2d curve, double tolerance, ContinuousGeometry.IntersectionStyle intersectionStyle)
        {
            var results = new List<double>();
            // Intersects on the full circles, keeps circle parameters that fall within the arc's
            // part of the circle, and rescales them by circumference ÷ arc length into arc t.
            // Example: for a quarter arc the ratio is 4, so circle parameter 0.125 becomes t 0.5.
            var circle = new Circle2d(this);
            var intersections = ((Curve2d)circle).GetIntersectionTvals((Curve2d)curve, tolerance, intersectionStyle);
            if (intersections.Any())
            {
                // Both curves are parameterized the same, but they have different domains of t0-t1.
                // circle: 0-1; arc: StartAngle-EndAngle
                // We'll convert the results back to an arc domain at the end

                var arcToCircleRatio = circle.GetArcLength() / this.GetArcLength();
                var arcEndTInterval = circle.GetTofAngle(this.StartAngle + this.SweepAngle);

                // The tolerance as a fraction of the circumference, used to widen the accepted
                // range at both ends.
                var differentialT = tolerance / (2 * Math.PI * this.Radius);

                // the scalar for calculating differentialT equals 2 PI because we're just going full circle with the scalar for differentialT in both cases, so just be wary of where it came from

                var startT = 0.0;
                // arcEndTInterval is extended by differentialT to absorb rounding errors
                var endT = arcEndTInterval + differentialT;

                var arcTInterval = new ClosedInterval<double>(startT, endT);
                // Also accepts parameters just below 1, which lie just before the circle's start
                // point after wrapping.
                var startToleranceInterval = new ClosedInterval<double>(1.0 - differentialT, 1.0);

                results.AddRange(intersections.Where(intersection => arcTInterval.Contains(intersection) || startToleranceInterval.Contains(intersection)).Select(intersection => intersection * arcToCircleRatio));
            }
            return results.AsReadOnly();
        }


        /// <summary>
        /// Pairs each item with the next one. Example: [0, 0.3, 1] gives (0, 0.3) and (0.3, 1). A
        /// single item yields nothing, and an empty sequence throws when enumeration starts.
        /// </summary>
        private static IEnumerable<KeyValuePair<T, T>> Segments<T>(IEnumerable<T> items)
        {
            using (var i = items.GetEnumerator())
            {
                if (!i.MoveNext())
                {
                    throw new InvalidOperationException("No segments found.");
                }

                var a = i.Current;
                while (i.MoveNext())
                {
                    yield return new KeyValuePair<T, T>(a, i.Current);
                    a = i.Current;
                }
            }
        }

        /// <summary>
        /// Yields a and then every element of vs.
        /// </summary>
        private static IEnumerable<T> Cons<T>(T a, IEnumerable<T> vs)
        {
            yield return a;
            foreach (var v in vs)
            {
                yield return v;
            }
        }

        protected override List<Curve2d> SplitCore(IEnumerable<double> tvals)
        {
            var results = new List<Curve2d>();

            // Puts 0 in front of tvals and turns each consecutive pair (a, b) into an arc starting
            // at StartAngle + a·sweep with sweep (b − a)·sweep. The pieces stop at the last value
            // given, so tvals must end at 1 for the final piece to reach End. Example: start 0,
            // sweep π and tvals [0.5, 1] give arcs (0, π/2) and (π/2, π/2). Empty tvals give no
            // pieces, because the added 0 has no partner.
            var arcs = Segments(Cons(0.0, tvals)).Select(a => new Arc2d(this.Center, this.Radius, (a.Key * this.SweepAngle) + this.StartAngle, (a.Value - a.Key) * this.SweepAngle));

            results.AddRange(arcs);

            return results;
        }

        /// <summary>
        /// Solves a non-right triangle using cosine law for angles
        /// </summary>
        /// <param name="a">The magnitude of the opposite side</param>
        /// <param name="b">The magnitude of one of the sides</param>
        /// <param name="c">The magnitude of the other side</param>
        /// <returns>The angle (radians) between side b and side c</returns>
        private static double CosLaw(double a, double b, double c)
        {
            // Negative side lengths return 0.
            if (a >= 0 && b >= 0 && c >= 0)
            {
                var angleInRadians = ((b * b) + (c * c) - (a * a)) / (2.0 * b * c);
                // Rounding can push the cosine slightly past ±1, where Math.Acos returns NaN, so
                // it is clamped first. Example: CosLaw(√2, 1, 1) = acos(0) = π/2.
                angleInRadians = Math.Max(-1.0, angleInRadians);
                angleInRadians = Math.Min(1.0, angleInRadians);
                return Math.Acos(angleInRadians);
            }

            return 0;
        }


        /// <summary>
        /// Spread between the farthest and the nearest of the three points from pt. It is zero for
        /// an exact circumcenter, and BestThreePointCenter uses it to rank candidates.
        /// </summary>
        private static double CalcCenterError(Point2d pt, Point2d a, Point2d b, Point2d c)
        {
            var dist3Pts1 = pt.DistanceTo(a);
            var dist3Pts2 = pt.DistanceTo(b);
            var dist3Pts3 = pt.DistanceTo(c);

            var max3Pts = Math.Max(dist3Pts1, Math.Max(dist3Pts2, dist3Pts3));
            var min3Pts = Math.Min(dist3Pts1, Math.Min(dist3Pts2, dist3Pts3));
            return max3Pts - min3Pts;
        }

        /// <summary>
        /// Gets the center of an arc from three points using the absolute algorithm 
        /// </summary>
        public static Point2d AbsoluteThreePointCenter(Point2d pt1, Point2d pt2, Point2d pt3)
        {
            // Closed-form circumcenter: x and y are each a weighted sum of the squared distances
            // from the origin, divided by the triangle's determinant. tmp1 and tmp2 are that
            // determinant with opposite signs. Example: (1,0), (0,1), (−1,0) give tmp1 −2, tmp2 2
            // and center (0,0).
            var ax = pt1.X;
            var ay = pt1.Y;
            var bx = pt2.X;
            var by = pt2.Y;
            var cx = pt3.X;
            var cy = pt3.Y;

            var tmp1 = ax * (cy - by) + bx * (ay - cy) + cx * (by - ay);
            // Collinear points make the determinant exactly zero; the tiny replacement yields a
            // huge far-away center instead of a division by zero.
            if (object.Equals(0.0, tmp1))
            {
                tmp1 = 0.00000000000000001;
            }

            var tmp2 = ay * (cx - bx) + by * (ax - cx) + cy * (bx - ax);
            if (object.Equals(0.0, tmp2))
            {
                tmp2 = 0.00000000000000001;
            }

            var x = 0.5 * ((System.Math.Pow(ax, 2) + System.Math.Pow(ay, 2)) * (cy - by) + (System.Math.Pow(bx, 2) + System.Math.Pow(by, 2)) * (ay - cy) + (System.Math.Pow(cx, 2) + System.Math.Pow(cy, 2)) * (by - ay)) / tmp1;
            var y = 0.5 * ((System.Math.Pow(ax, 2) + System.Math.Pow(ay, 2)) * (cx - bx) + (System.Math.Pow(bx, 2) + System.Math.Pow(by, 2)) * (ax - cx) + (System.Math.Pow(cx, 2) + System.Math.Pow(cy, 2)) * (bx - ax)) / tmp2;

            return new Point2d(x, y);
        }

        /// <summary>
        /// Runs ThreePointCenter with three different point orders and returns the candidate whose
        /// distances to the three points agree best (smallest CalcCenterError). Ties keep the
        /// earlier candidate.
        /// </summary>
        public static Point2d BestThreePointCenter(Point2d a, Point2d b, Point2d c)
        {
            // This can be used to get the center with apparently less error
            // It avoids flipping the sides, and find the best side to initialize the solution
            var prospectiveCenters = new[]{
                ThreePointCenter(a, b, c),
                ThreePointCenter(b, a, c),
                ThreePointCenter(c, a, b)
            };
            var err3Pts = double.MaxValue;
            var pick3Pts = prospectiveCenters[0];
            foreach (var prospectiveCenter in prospectiveCenters)
            {
                var newError = Arc2d.CalcCenterError(prospectiveCenter, a, b, c);
                if (newError < err3Pts)
                {
                    err3Pts = newError;
                    pick3Pts = prospectiveCenter;
                }
            }

            return pick3Pts;
        }

        /// <summary>
        /// Gets the center of an arc given three points
        /// </summary>
        public static Point2d ThreePointCenter(Point2d a, Point2d b, Point2d c)
        {
            // Intersects the perpendicular bisectors of ab and bc. Each bisector is given by a
            // chord midpoint and that midpoint shifted one unit along the chord's left normal.
            Point2d intersection;

            // One of the situations where the algorithm fails. 
            if (a.IsWithinCircle(c, 0.011))
            {
                return a.Center(b);
            }
            // When b nearly coincides with a or c, the midpoint of the outer pair a and c is used
            // instead.
            if (a.IsWithinCircle(b, 0.011) || b.IsWithinCircle(c, 0.011))
            {
                return a.Center(c);
            }

            var aEnd = a.Center(b);
            var bEnd = b.Center(c);

            var unitA = new Point2d(b - a).Unit();
            var unitB = new Point2d(c - b).Unit();
            var normA = new Point2d(aEnd.X - unitA.Y, aEnd.Y + unitA.X);
            var normB = new Point2d(bEnd.X - unitB.Y, bEnd.Y + unitB.X);

            bool result = Point2d.Intersection(aEnd, normA, bEnd, normB, out intersection) != IntersectionCode.InputWasParallel;

            // Parallel bisectors mean collinear points. The result is then (double.MaxValue,
            // double.MaxValue) rather than an exception.
            if (!result)
            {
                return new Point2d(double.MaxValue, double.MaxValue);
            }

            return intersection;
        }

        /// <summary>
        /// Creates an arc of the specified radius between the two, tangent to both segments.
        /// </summary>
        public static ArcFilletResult Fillet(double radius, Point2d point1, Point2d intersectionPoint, Point2d point2)
        {
            // Fits an arc of the given radius into the corner at intersectionPoint, tangent to
            // both legs toward point1 and point2. Each tangent point lies r·tan((π − θ)/2) from
            // the corner, where θ is the angle between the legs. Example: a right angle gives a
            // tangent distance equal to the radius. The result has Success false and no geometry
            // when a leg has zero length, the legs are opposite, or a tangent point would fall at
            // or beyond a leg's end.
            Point2d arc2dStart_to_interSectionPoint = point1 - intersectionPoint;
            Point2d arc2dEnd_to_interSectionPoint = point2 - intersectionPoint;

            var denom = arc2dStart_to_interSectionPoint.Abs() * arc2dEnd_to_interSectionPoint.Abs();
            if (denom == 0)
            {
                return new ArcFilletResult(null, false);
            }

            var interiorAngle = Math.Acos(arc2dStart_to_interSectionPoint.Dot(arc2dEnd_to_interSectionPoint) / denom);
            if (interiorAngle >= Math.PI)
            {
                return new ArcFilletResult(null, false);
            }

            // Half of the turning angle between the legs, not half of the angle between them.
            var halfInteriorAngle = (Math.PI - interiorAngle) / 2.0;
            var distanceToTangentPoint = radius * Math.Tan(halfInteriorAngle);
            if (double.IsNaN(distanceToTangentPoint) || distanceToTangentPoint >= arc2dStart_to_interSectionPoint.Abs() || distanceToTangentPoint >= arc2dEnd_to_interSectionPoint.Abs())
            {
                return new ArcFilletResult(null, false);
            }

            // we have our tangent points offset from the intersection now lets calculate the center of the arc2d, we will need the distance of the lines between the calculated tangent points.
            Point2d tangentPoint1 = intersectionPoint.PointAtDistance(point1, distanceToTangentPoint);
            Point2d tangentPoint2 = intersectionPoint.PointAtDistance(point2, distanceToTangentPoint);
            double tangentPointDistance = tangentPoint1.DistanceTo(tangentPoint2);


            // Base angle of the isosceles triangle formed by the two tangent points and the center
            // (sides r, r and the tangent chord). Example: right angle with r 1: chord √2, base
            // angle acos(1/√2) = π/4.
            var l = Arc2d.CosLaw(radius, radius, tangentPointDistance);
            var tangentPoint1ToTangentPoint2 = tangentPoint2 - tangentPoint1;

            var rads = 0.0;
            if (tangentPoint1ToTangentPoint2.IsZero)
            {
                // well i guess this wont work... 
                rads = tangentPoint1ToTangentPoint2.X;
            }
            else
            {

                // Direction of the chord between the tangent points, wrapped into [0, 2π).
                var angle = Math.Atan2(tangentPoint1ToTangentPoint2.Y, tangentPoint1ToTangentPoint2.X);

                while (angle < 0)
                {
                    angle += (2 * Math.PI);
                }
                // this next part deals with accuracy, because preceding math can sometimes be accurate to 1.0000001 and we don't want that so let's nip the inaccuracies
                if (Math.Abs(rads - angle) > 1e-12)
                {
                    rads = angle;
                }

            }

            var angle3 = rads;

            while (angle3 - (2 * Math.PI) > 1e-12)
            {
                angle3 -= 2 * Math.PI;
            }
            rads = angle3;

            // Turning the chord direction by plus and minus the base angle gives two possible
            // center directions from tangentPoint1, each one radius long.
            angle3 = angle3 + l;

            arc2dStart_to_interSectionPoint = new Point2d(Math.Cos(angle3), Math.Sin(angle3), (radius));
            angle3 = rads;
            angle3 = angle3 - l;
            arc2dEnd_to_interSectionPoint = new Point2d(Math.Cos(angle3), Math.Sin(angle3), radius);

            var arcCenterCandidate1 = tangentPoint1 + arc2dStart_to_interSectionPoint;
            var arcCenterCandidate2 = tangentPoint1 + arc2dEnd_to_interSectionPoint;

            // The true center lies on the far side of the chord from the corner, so the candidate
            // farther from intersectionPoint is chosen.
            var arcCenter = intersectionPoint.DistanceTo(arcCenterCandidate1) > intersectionPoint.DistanceTo(arcCenterCandidate2) ? arcCenterCandidate1 : arcCenterCandidate2;

            var arcStart = tangentPoint1;
            
            var arcStart_to_arcCenter = tangentPoint1 - arcCenter;
            var arcEnd_to_arcCenter = tangentPoint2 - arcCenter;

            var arcStartAngle = Math.Atan2(arcStart_to_arcCenter.Y, arcStart_to_arcCenter.X);
            var arcSweepAngle = Math.Atan2(arcEnd_to_arcCenter.Y, arcEnd_to_arcCenter.X) - arcStartAngle;

            // Wrapping into [−π, π] makes the fillet take the short way between the tangent
            // points; the sign then carries the direction.
            if (arcSweepAngle > Math.PI)
            {
                arcSweepAngle -= 2 * Math.PI;
            }

            if (arcSweepAngle < -Math.PI)
            {
                arcSweepAngle += 2 * Math.PI;
            }

            return new ArcFilletResult(new Arc2d(arcCenter, radius, (arcStart - arcCenter).Angle, arcSweepAngle), true);
        }

        /// <summary>
        /// Applies a transform to the arc.
        /// </summary>
        /// <param name="tm">The transform to be applied to the arc.</param>
        public override TransformResult Transform(ITransform2d tm)
        {
            // if the arc is a circle
            if (this.IsCircle())
            {
                // For a full circle only the center is transformed; radius, start and sweep are
                // copied through unchanged.
                var newCenter = tm.Transform(this.Center);
                return new TransformResult(true, new Arc2d(newCenter, this.Radius, this.StartAngle, this.SweepAngle, true));
            }

            // else
            var i = 0;
            // Transforms start, middle and end and rebuilds the arc through those three points, so
            // radius, position and direction all follow the transform. The copy loop expects the
            // transform to return the points in the same count and order.
            var trPoints = new Point2d[] { this.Start, this.Middle, this.End };
            foreach (var pt in tm.Transform(trPoints))
            {
                trPoints[i++] = pt;
            }

            return new TransformResult(true, new Arc2d(trPoints[0], trPoints[1], trPoints[2]));
        }

        public override ContinuousGeometry WithHeelExtension(double extension)
        {
            // Converts the extension length into an angle and grows the sweep backwards from the
            // start. Example: r 10 and extension 1 give 0.1 rad, so a counterclockwise arc at
            // start 0 with sweep 1 becomes start −0.1 with sweep 1.1. A negative extension
            // shortens the arc. ignoreConstraints keeps sweeps beyond a full turn.
            var extensionAngle = extension / this.Radius;
            return new Arc2d(this.Center, this.Radius, this.StartAngle + (this.Direction == CircularDirection.Counterclockwise ? -extensionAngle : extensionAngle), this.SweepAngle + (this.Direction == CircularDirection.Counterclockwise ? extensionAngle : -extensionAngle), true);
        }

        public override ContinuousGeometry WithToeExtension(double extension)
        {
            var extensionAngle = extension / this.Radius;
            // Only the sweep grows, in the arc's own direction; the start stays put.
            return new Arc2d(this.Center, this.Radius, this.StartAngle, this.SweepAngle + (this.Direction == CircularDirection.Counterclockwise ? +extensionAngle : -extensionAngle), true);
        }

        public override ContinuousGeometry WithExtensions(double heelExtension, double toeExtension)
        {
            // A full circle has no free start to extend, so only the toe extension is applied.
            if (IsCircle()) { return WithToeExtension(toeExtension); }
            double toeExtensionAngle = toeExtension / this.Radius;
            double heelExtensionAngle = heelExtension / this.Radius;
            double newStartAngle = StartAngle + (this.Direction == CircularDirection.Counterclockwise ? -heelExtensionAngle : heelExtensionAngle);
            // The heel part both moves the start and lengthens the sweep, while the toe part only
            // lengthens it, each signed by the direction.
            double newSweepAngle = SweepAngle + (this.Direction == CircularDirection.Counterclockwise ? heelExtensionAngle : -heelExtensionAngle) + (this.Direction == CircularDirection.Counterclockwise ? +toeExtensionAngle : -toeExtensionAngle);
            return new Arc2d(this.Center, this.Radius, newStartAngle, newSweepAngle, true);
        }

        /// <summary>
        /// Returns a copy of the arc.
        /// </summary>
        public override Curve2d Clone()
        {
            // Passes IsCircle() as ignoreConstraints so a full-circle sweep is copied without the
            // setters' reduction.
            return new Arc2d(this.Center, this.Radius, this.StartAngle, this.SweepAngle, IsCircle());
        }

        /// <summary>
        /// A chord whose sagitta equals the tolerance s has squared length 8·s·(r − s/2), so
        /// requiredChordSize is the longest chord that stays within tolerance. Example: r 10 and s
        /// 0.1 give √7.96 ≈ 2.82; a quarter turn (length 15.71) then needs ceil(5.57) = 6 chords. A
        /// tolerance of 2r or more gives no valid chord and falls back to the minimum.
        /// </summary>
        private int NumberOfChordsForTolerance(PositiveDouble tolerance, int minimumPoints = 4)
        {
            // Crude estimation of number of points based on outer chord deviation.
            var minimumChords = minimumPoints - 1;
            var chordDistToOuterCircumference = (this.Radius - ((double)tolerance / 2.0));
            var requiredChordLength = (chordDistToOuterCircumference * 8.0 * (double)tolerance);
            if (requiredChordLength <= 0)
            {
                return minimumChords;
            }
            var requiredChordSize = Math.Sqrt(requiredChordLength);
            return Math.Max(minimumChords, (int)Math.Ceiling(this.GetArcLength() / requiredChordSize));
        }

        private Poly2d GetPoly(PositiveDouble tolerance, int minimumPoints)
        {
            var numChords = NumberOfChordsForTolerance(tolerance, minimumPoints);
            // Start and End are added directly, not through AtT, so the polyline's ends match the
            // arc's endpoints exactly. The result has numChords + 1 points.
            var points = new List<Point2d>(numChords + 1) { this.Start };
            for (var i = 1; i < numChords; i++)
            {
                var t = ((double)i / (double)numChords);
                points.Add(this.AtT(t));
            }
            points.Add(this.End);
            return new Poly2d(points);
        }

        public Spline2d GetSpline(PositiveDouble tolerance)
        {
            // because splines are floating point, we don't need the minimum resolution the arcs need.
            return new Spline2d(GetPoly(tolerance, 4).Points, false);
        }

        /// <summary>
        /// Gets a polyline roughly approximating the curvature to the specified deviation tolerance.
        /// </summary>
        public override Poly2d GetPoly(PositiveDouble tolerance)
        {
            // A minimum of 2 points allows a single chord for a very flat arc.
            return GetPoly(tolerance, 2);
        }

        /// <summary>
        /// Returns a polyline which is outside or tangent to the actual shape of the arc.
        /// </summary>
        public override Poly2d GetExternalPoly(PositiveDouble tolerance)
        {
            // Only counterclockwise arcs build the outer polyline here; clockwise arcs return the
            // ordinary polyline with at least four points.
            if (this.SweepAngle < 0)
            {
                // The algorithm for this is wrong and needs to be reworked.  So Until it is, we'll just use the regular poly.
                return GetPoly(tolerance, 4);
            }
            else
            {
                var numChords = NumberOfChordsForTolerance(tolerance, 4);
                var points = new List<Point2d>(numChords + 2) { this.Start };
                Point2d currentPoint = this.Start;
                // currentNormal is actually a second point on the tangent line at currentPoint,
                // which lets Point2d.Intersection intersect neighboring tangent lines.
                Point2d currentNormal = currentPoint + this.TangentAtT(0);
                for (var i = 1; i <= numChords; i++)
                {
                    var t = (double)i / numChords;
                    var nextPoint = this.AtT(t);
                    var nextNormal = nextPoint + this.TangentAtT(t);
                    // Neighboring tangent lines meet outside the circle, so each intersection is a
                    // corner of a polyline that wraps the arc from outside. With Start and End
                    // added, the result has numChords + 2 points.
                    var intersectionCode = Point2d.Intersection(currentPoint, currentNormal, nextPoint, nextNormal, out var intersection);
                    // Parallel or degenerate tangent lines have no usable corner, so the sample
                    // point on the arc is used instead.
                    if (intersectionCode == IntersectionCode.InputWasParallel || intersectionCode == IntersectionCode.InputWasPoint)
                    {
                        points.Add(nextPoint);
                    }
                    else
                    {
                        points.Add(intersection);
                    }
                    currentPoint = nextPoint;
                    currentNormal = nextNormal;
                }
                points.Add(this.End);
                return new Poly2d(points);
            }
        }

        /// <summary>
        /// Determines if a point is within a specified distance of this arc
        /// </summary>
        /// <param name="point">The point in question</param>
        /// <param name="tolerance">How close the point has to be to landing on the path of the arc</param>
        /// <returns>Whether the point is within a certain distance of this arc</returns>
        public bool PointIsOnArc(Point2d point, double tolerance)
        {
            // Checks the radial distance first and then the angle, turning the length tolerance
            // into an angle of tolerance / Radius.
            var distanceFromCenter = this.Center.DistanceTo(point);
            var distanceError = Math.Abs(distanceFromCenter - this.Radius);
            if (distanceError > tolerance)
            {
                return false;
            }

            var constrainedAngle = (point - this.Center).Angle.ConstrainAngle();
            var angleTolerance = tolerance / this.Radius;

            if (this.SweepAngle >= 0)
            {
                // For counterclockwise arcs, the point's offset from the start, measured
                // counterclockwise, must not exceed the sweep plus the angle tolerance.
                return (constrainedAngle - this.StartAngle).ConstrainAngle() <= this.SweepAngle + angleTolerance;
            }

            // For clockwise arcs the same test runs from EndAngle, since the arc spans −SweepAngle
            // counterclockwise from its end. Example: start 0 and sweep −π/2 with a point at −π/4:
            // the offset from −π/2 is π/4, which is within π/2.
            var endAngle = this.StartAngle + this.SweepAngle;

            return (constrainedAngle - endAngle).ConstrainAngle() <= (-this.SweepAngle) + angleTolerance;

        }

        public override Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities)
        {
            // Wraps the arc in an ArcEntity on the given layers with the default extension styles.
            return new ArcEntity(layer, secondaryLayers, this, seam, dynamicEntities, ContinuousEntity.ExtensionStyleContainer.DefaultExtensionStyles);
        }

        public bool EqualWithTolerance(Arc2d other, double tolerance)
        {
            // A single tolerance is applied to angles in radians and to lengths alike. Start
            // angles are compared as stored, without wrapping.
            return Math.Abs(this.StartAngle - other.StartAngle) <= tolerance &&
                this.Center.IsWithinCircle(other.Center, tolerance) &&
                Math.Abs(this.SweepAngle - other.SweepAngle) <= tolerance &&
                Math.Abs(this.Radius - other.Radius) <= tolerance;
        }

        /// <summary>
        /// Returned by Fillet: Success is true only when an arc was built, and Geometry is null
        /// whenever Success is false.
        /// </summary>
        public class ArcFilletResult
        {
            public ArcFilletResult(Arc2d geometry, bool success)
            {
                this.Geometry = geometry;
                this.Success = success;
            }

            public Arc2d Geometry
            {
                get;
                private set;
            }

            public bool Success
            {
                get;
                private set;
            }
        }
    }
}
