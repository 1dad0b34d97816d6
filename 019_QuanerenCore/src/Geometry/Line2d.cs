using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;


namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// Line2d is the preferred method to store a 2D linear segment. The
    /// line is defined by an starting coordinate and a vector direction.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct Line2d : IRectangularBoundsProvider, IEnumerable<Point2d>
    {
        /// <summary>
        /// Only the start point and the vector are stored; B is derived, so every constructor must
        /// set _v to B minus A.
        /// </summary>
        private readonly Point2d _pt;
        private Point2d _v;

        #region Properties

        /// <summary>
        /// This is the starting point of the linear segment.
        /// </summary>
        [TypeConverter(typeof(Point2dConverter))]
        public Point2d A => _pt;

        /// <summary>
        /// This is the terminating point of the linear segment. This value is
        /// computed as the A + V.
        /// </summary>
        [TypeConverter(typeof(Point2dConverter))]
        public Point2d B => _pt + _v;

        /// <summary>
        /// A direction vector of the linear segment, from A to B.
        /// </summary>
        public Point2d V => _v;

        /// <summary>
        /// The distance between A and B.
        /// </summary>
        public double Length => V.Abs();

        #endregion Properties

        #region Static

        /// <summary>
        /// Each point after the first closes one segment, so n points give n - 1 segments. Fewer
        /// than two points yield nothing, and a repeated point yields a zero-length segment.
        /// </summary>
        public static IEnumerable<Line2d> Segments(IEnumerable<Point2d> pts)
        {
            using (IEnumerator<Point2d> ept = pts.GetEnumerator())
                if (ept.MoveNext())
                {
                    Point2d start = ept.Current;
                    while (ept.MoveNext())
                    {
                        Point2d end = ept.Current;
                        yield return new Line2d(start, end);
                        start = end;
                    }
                }
        }

        #endregion Static

        #region Constructors

        /// <summary>
        /// Constructs a line from it's two points.
        /// </summary>
        /// <param name="x1">The x value of the A point.</param>
        /// <param name="y1">The y value of the A point.</param>
        /// <param name="x2">The x value of the B point.</param>
        /// <param name="y2">The y value of the B point.</param>
        public Line2d(double x1, double y1, double x2, double y2)
        {
            _pt = new Point2d(x1, y1);
            _v = new Point2d(x2, y2) - _pt;
        }

        /// <summary>
        /// Constructs a copy of a line.
        /// </summary>
        /// <param name="ln">The line to copy.</param>
        public Line2d(Line2d ln)
        {
            _pt = ln.A;
            _v = ln.V;
        }

        /// <summary>
        /// Constructs a line from its two points.
        /// </summary>
        /// <param name="a">The starting point of the line.</param>
        /// <param name="b">The end point of the line.</param>
        public Line2d(Point2d a, Point2d b)
        {
            _pt = a;
            _v = b - a;
        }

        /// <summary>
        /// Construct a from an origin and a vector.
        /// </summary>
        /// <param name="startPoint">The starting point of the line.</param>
        /// <param name="vector">The direction and length of the line.</param>
        public static Line2d FromVector(Point2d startPoint, Point2d vector)
        {
            return new Line2d(startPoint, startPoint + vector);
        }

        /// <summary>
        /// Constructs a line from an origin with a direction and magnitude.
        /// </summary>
        /// <param name="ptOrg">The starting point of the line.</param>
        /// <param name="dMagnitude">The length of the line.</param>
        /// <param name="dDir">The direction of the line.</param>
        public Line2d(Point2d ptOrg, double dMagnitude, double dDir)
        {
            _pt = ptOrg;
            // The third argument is the length, so the vector gets magnitude dMagnitude along
            // angle dDir; for example, 2 along 0 gives a vector of about (2, 0).
            _v = new Point2d(Math.Cos(dDir), Math.Sin(dDir), dMagnitude);
        }

        #endregion Constructors

        #region Obj Functions

        /// <summary>
        /// Comparing with anything other than a Line2d throws rather than returning false, so a
        /// list of mixed objects cannot be searched with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Line2d)
            {
                Line2d l = (Line2d) obj;
                // Equality is exact on start point and vector with no tolerance, so lines that
                // only differ by roundoff are unequal, and a line is not equal to its Reverse().
                return (_pt == l._pt) && (_v == l._v);
            }
            throw new InvalidOperationException(@"Line2d can only be compared to another Line2d.");
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes makes a line whose start point equals its vector hash to zero.
            return _pt.GetHashCode() ^ _v.GetHashCode();
        }

        public static bool operator==(Line2d a, Line2d b)
        {
            return (a._pt == b._pt) && (a._v == b._v);
        }

        public static bool operator!=(Line2d a, Line2d b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return $@"{A:R} {B:R}";
        }

        #endregion Obj Functions

        #region Operators

        //Addition
        public static Line2d operator+(Line2d a, Point2d b)
        {
            // Translation moves the start point and keeps the vector, so the length and direction
            // do not change.
            return FromVector(a._pt + b, a._v);
        }

        public static Line2d operator+(Point2d b, Line2d a)
        {
            return FromVector(a._pt + b, a._v);
        }

        public static Line2d operator+(Line2d a, Line2d b)
        {
            // Adds the endpoints pairwise, which is not the same as adding start points and
            // vectors when B is derived.
            return new Line2d(a.A + b.A, a.B + b.B);
        }

        //Unary Negation
        public static Line2d operator-(Line2d a)
        {
            // Negating both endpoints reflects the line through the origin and keeps the point
            // order.
            return new Line2d(-a.A, -a.B);
        }

        //Subtraction
        public static Line2d operator-(Line2d a, Point2d b)
        {
            return FromVector(a.A - b, a._v);
        }

        public static Line2d operator-(Line2d a, Line2d b)
        {
            return new Line2d(a.A - b.A, a.B - b.B);
        }

        //Multiplication
        public static Line2d operator*(Line2d a, double b)
        {
            // Scaling the start point as well as the vector scales the whole line about the
            // origin, not about A; for example, (1,0)-(2,0) times 2 gives (2,0)-(4,0).
            return FromVector(a.A * b, a.V * b);
        }

        public static Line2d operator*(double b, Line2d a)
        {
            return FromVector(a.A * b, a.V * b);
        }

        //Division
        public static Line2d operator/(Line2d a, double b)
        {
            // Dividing by zero produces infinite or NaN coordinates; there is no check.
            return FromVector(a.A / b, a.V / b);
        }

        #endregion Operators

        #region Methods

        /// <summary>
        /// The indexer is exposed as "FromIndex" to languages that use the indexer name.
        /// </summary>
        [IndexerName(@"FromIndex")]
        public Point2d this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return A;
                    case 1:
                        return B;
                    default:
                        throw new IndexOutOfRangeException(@"Line2d has point array indexes in the range [0, 1].");
                }
            }
        }

        /// <summary>
        /// Creates a new line where the start and end points have been swapped;
        /// </summary>
        public Line2d Reverse()
        {
            return new Line2d(B, A);
        }

        /// <summary>
        /// Creates a new line where the x and y points are scaled by a linear amount.
        /// </summary>
        /// <param name="sx">The amount to scale the point's x values.</param>
        /// <param name="sy">The amount to scale the point's y values.</param>
        /// <returns>The new scaled line.</returns>
        public Line2d Scale(double sx, double sy)
        {
            return new Line2d(A.X * sx, A.Y * sy, B.X * sx, B.Y * sy);
        }

        /// <summary>
        /// Creates a new line that has been rounded for a given number of digits.
        /// </summary>
        /// <param name="digits">The number of digits to round the line's position points to.</param>
        public Line2d Round(int digits)
        {
            return new Line2d(A.Round(digits), B.Round(digits));
        }

        /// <summary>
        /// Gets a point that's located in the center of the line segment.
        /// </summary>
        public Point2d Center()
        {
            return A + (V / 2);
        }

        /// <summary>
        /// Gets the distance from a point to the line through A and B.
        /// </summary>
        /// <param name="pt">The point to get the distance.</param>
        public double DistanceToLine(Point2d pt)
        {
            return pt.DistanceToLine(A, B);
        }

        /// <summary>
        /// Determines if a point is perpendicularly on the segment of the
        /// line given to this method, or if the point is closer to the A or
        /// B of the line.
        /// </summary>
        public LocalT DistanceToWithEnd(Point2d pt)
        {
            Point2d v1 = B - A;
            Point2d v2 = A - pt;
            Point2d v3 = B - pt;

            // Both tests are dot products written as X*X >= -(Y*Y). The first one catches a point
            // at or behind A, and the second a point at or past B.
            if (v2.X * v1.X >= -(v2.Y * v1.Y))
                return new LocalT(0, v2.Abs());

            if (v3.X * v1.X <= -(v3.Y * v1.Y))
                return new LocalT(1, v3.Abs());

            double dp1 = v2.Dot(v1);
            double dp2 = v3.Dot(v1);

            // 0 stands for the A end and 1 for the B end, the same values used in the early
            // returns.
            int end = 0;
            if (Math.Abs(dp1) > Math.Abs(dp2))
                end = 1;

            // The foot of the perpendicular lies inside the segment here, and the distance is the
            // cross product divided by the length. The end reported is the endpoint whose dot
            // product is smaller in magnitude. A zero-length line fails the first test only for
            // NaN input, so it returns the distance to A.
            return new LocalT(end, Math.Abs(v2.Cross(v1)) / v1.Abs());
        }

        /// <summary>
        /// Gets the distance from the line to another line.
        /// </summary>
        /// <param name="ln">The line to get the distance to.</param>
        /// <returns>The distance of the line.</returns>
        public double DistanceTo(Line2d ln)
        {
            // Intersection uses a fixed tolerance of 0.001, so segments that come closer than that
            // may report OnAandB and a distance of 0.
            IntersectionCode intCode = Intersection(ln, out var point2D);

            switch (intCode)
            {
                case IntersectionCode.InputWasParallel:
                case IntersectionCode.InputWasCollinear:
                    // For parallel or collinear input, the ends of each line are measured against
                    // the other line, and the smallest of the four distances is taken.
                    return Math.Min(Math.Min(ln.DistanceTo(A), ln.DistanceTo(B)), Math.Min(DistanceTo(ln.A), DistanceTo(ln.B)));

                    // Hack to deal with roundoff and tolerance errors in the intersection
                    // - want to return the distance to the closest point or end
                case IntersectionCode.OnAandB:
                    return 0;

                case IntersectionCode.OnA:
                    return Math.Min(DistanceTo(ln.A), DistanceTo(ln.B));

                case IntersectionCode.OnB:
                    return Math.Min(ln.DistanceTo(A), ln.DistanceTo(B));

                case IntersectionCode.InputWasPoint:
                case IntersectionCode.NotOnAorB:
                    // When neither segment reaches the other, the closest approach is always at
                    // one of the four endpoints, so the smallest of four point-to-segment
                    // distances is taken.
                    return Math.Min(Math.Min(ln.DistanceTo(A), ln.DistanceTo(B)), Math.Min(DistanceTo(ln.A), DistanceTo(ln.B)));
                default:
                    throw new InvalidOperationException($@"Unknown intersection code: {intCode}");
            }
        }

        /// <summary>
        /// Gets the distance from the line to a point.
        /// </summary>
        /// <param name="pt">The point to get the distance.</param>
        /// <returns>The distance to the point.</returns>
        public double DistanceTo(Point2d pt)
        {
            // The same clamped projection as DistanceToWithEnd, but only the distance is returned.
            Point2d v1 = B - A, v2 = A - pt, v3 = B - pt;

            if (v2.X * v1.X >= -(v2.Y * v1.Y))
                return v2.Abs();

            if (v3.X * v1.X <= -(v3.Y * v1.Y))
                return v3.Abs();

            return Math.Abs(v2.Cross(v1)) / v1.Abs();
        }

        /// <summary>
        /// Expands the line by a certain distance either above or below the direction of the
        /// line. You can expand the A point, B point, or both.
        /// </summary>
        /// <param name="width">The amount of widened expansion with a negative value going to the inside of the body, and a positive value going away from the body.</param>
        /// <param name="addToStart">Expands the start point that way.</param>
        /// <param name="addToEnd">Expands the end point that way.</param>
        public Line2d Expand(double width, bool addToStart, bool addToEnd)
        {
            Point2d uVector = B - A;
            // The offset is perpendicular to AB with length |width|. Its sign follows width
            // through Rotate(0, -1); a negative width flips the side.
            Point2d perpVector = uVector.PointAtDistance(width).Rotate(0, -1);

            Point2d startPoint = A + perpVector;
            // The end is computed as start plus the full vector, so the offset line keeps the
            // original length before any end extension.
            Point2d endPoint = A + perpVector + uVector;

            if (addToStart || addToEnd)
            {
                // Each requested end is lengthened along the line by |width|, so negative widths
                // still extend rather than shorten.
                Point2d unitPinVect = uVector.PointAtDistance(Math.Abs(width));

                if (addToStart)
                    startPoint -= unitPinVect;

                if (addToEnd)
                    endPoint += unitPinVect;
            }

            return new Line2d(startPoint, endPoint);
        }

        public Line2d ExtendTo(Point2d pt, bool moveEnd)
        {
            // The kept end is compared against pt; if pt is within 0.1 of it, moving the other end
            // would collapse the line, so the line is returned unchanged.
            if ((moveEnd ? A.DistanceTo(pt) : B.DistanceTo(pt)) <= 0.1)
                return this;

            return moveEnd ? new Line2d(A, pt) : new Line2d(pt, B);
        }

        /// <summary>
        /// Determines if the line is parallel to another line.
        /// </summary>
        /// <param name="otherA">The A coordinate of the test line.</param>
        /// <param name="otherB">The B coordinate of the test line.</param>
        /// <param name="tolerance">The tolerance to use when checking for parallel lines.</param>
        /// <param name="isCoLinear">Determines if the two same exactly.</param>
        /// <returns>True if the two lines are parallel.</returns>
        public bool IsParallel(Point2d otherA, Point2d otherB, double tolerance, out bool isCoLinear)
        {
            // The out point is ignored; only the intersection code decides whether the lines are
            // parallel.
            IntersectionCode isecCode = Point2d.Intersection(A, B, otherA, otherB, out Point2d point2D, tolerance);
            isCoLinear = (isecCode == IntersectionCode.InputWasCollinear);
            // Collinear lines also count as parallel.
            return ((isecCode == IntersectionCode.InputWasParallel) || isCoLinear);
        }

        /// <summary>
        /// Determines if the line is parallel to another line.
        /// </summary>
        /// <param name="lnB">The line to test for parallel.</param>
        /// <param name="tolerance">The tolerance to use when checking for parallel lines.</param>
        /// <param name="isCoLinear">Determines if the two same exactly.</param>
        /// <returns>True if the two lines are parallel.</returns>
        public bool IsParallel(Line2d lnB, double tolerance, out bool isCoLinear)
        {
            return IsParallel(lnB.A, lnB.B, tolerance, out isCoLinear);
        }

        public bool IsPerpendicular(Line2d lnb, double tolerance)
        {
            // tolerance is an angle in radians. The cross product of unit vectors is the sine of
            // the angle between them, so the test passes when that sine is at least
            // cos(tolerance). For example, with a tolerance of 0.1 the sine must be at least about
            // 0.995.
            double ang = Math.Cos(tolerance);
            Point2d un1 = V.Unit();
            // A zero-length line on either side gives a zero or undefined unit vector, and the
            // test then fails or yields NaN.
            double tested = un1.Cross(lnb.V.Unit());
            return (Math.Abs(tested) >= ang);
        }

        public IntersectionCode Intersection(Line2d lnB, out Point2d ptInt)
        {
            // The 0.001 tolerance is fixed here and in the other Intersection helpers below.
            return Point2d.Intersection(A, B, lnB.A, lnB.B, out ptInt, 0.001);
        }

        /// <summary>
        /// Gets the set of points that intersect with a second line.
        /// </summary>
        /// <param name="lnB">The line to see if we're intersecting with.</param>
        public IEnumerable<Point2d> Intersection(Line2d lnB)
        {
            var ints = new List<Point2d>();
            if (Point2d.Intersection(A, B, lnB.A, lnB.B, out Point2d pt, 0.001) == IntersectionCode.OnAandB)
                ints.Add(pt);
            return ints;
        }

        /// <summary>
        /// Gets the set of tvalues that intersect with a second line.
        /// </summary>
        /// <param name="lnB">The line to see if we're intersecting with.</param>
        public IEnumerable<double> IntersectionTvals(Line2d lnB)
        {
            // Holds one value when the segments cross, and is empty when they do not.
            return Point2d.Intersection(A, B, lnB.A, lnB.B, out Point2d pt, 0.001) == IntersectionCode.OnAandB ? new List<double> { FractionOf(pt) } : new List<double>();
        }

        /// <summary>
        /// Finds if two lines intersect in the middle.
        /// </summary>
        /// <param name="lnB">The line to test.</param>
        /// <returns>True if the two lines are intersecting in the middle.</returns>
        public bool IsIntersectingInMiddle(Line2d lnB)
        {
            // The endpoint checks use exact equality, so a crossing within roundoff of an endpoint
            // still counts as in the middle.
            return (Intersection(lnB, out var point2D) == IntersectionCode.OnAandB) && ((A != point2D) && (B != point2D) && (lnB.A != point2D) && (lnB.B != point2D));
        }

        /// <summary>
        /// Finds if two line segments has any intersections with each other.
        /// </summary>
        /// <param name="lnB">The line to test.</param>
        /// <returns>True if the two lines are intersecting.</returns>
        public bool IsIntersecting(Line2d lnB)
        {
            // The bounding box test is only a quick rejection. The intersection code still decides
            // the result.
            if (!GetBounds().Intersects(lnB.GetBounds()))
                return false;
            return (Intersection(lnB, out var point2D) == IntersectionCode.OnAandB);
        }

        /// <summary>
        /// Finds if two line segments has any intersections with each other.
        /// </summary>
        /// <param name="lnB">The line to test.</param>
        /// <param name="pt">The point of intersection.</param>
        /// <returns>True if the two lines are intersecting.</returns>
        public bool IsIntersecting(Line2d lnB, out Point2d pt)
        {
            if (!GetBounds().Intersects(lnB.GetBounds()))
            {
                pt = Point2d.InvalidPoint;
                return false;
            }
            if (Intersection(lnB, out var point2D) == IntersectionCode.OnAandB)
            {
                pt = point2D;
                return true;
            }
            else
            {
                pt = Point2d.InvalidPoint;
                return false;
            }
        }

        /// <summary>
        /// Splits a line into a left and right side. If a line is greater than the X or less than the X, the left or right
        /// is null.
        /// </summary>
        /// <param name="x">The x value to split the line on.</param>
        /// <param name="left">Returns the left side of the line split.</param>
        /// <param name="right">Returns the right side of the line split.</param>
        public void SplitX(double x, out ICollection<Line2d> left, out ICollection<Line2d> right)
        {
            left = new List<Line2d>();
            right = new List<Line2d>();

            if (GetBounds().IsLeftOf(x))
            {
                left.Add(this);
                return;
            }
            if (GetBounds().IsRightOf(x))
            {
                right.Add(this);
                return;
            }

            // A vertical line has a zero X component, so t cannot be solved. The midpoint is used
            // instead, and it falls on x because the bounds checks above have already excluded the
            // purely left and purely right cases.
            double t = _v.X.Equals(0) ? .5 : (x - _pt.X) / _v.X;
            // Clamping keeps the split point on the segment even when roundoff puts t slightly
            // outside the range 0 to 1.
            t = Math.Min(Math.Max(t, 0), 1);
            Point2d sp = PointAtFraction(t);

            if (A.X < x)
            {
                // Pieces shorter than 0.01 are dropped, so a line that only touches x goes to just
                // one side.
                if (A.DistanceTo(sp) > 0.01) left.Add(new Line2d(A, sp));
                if (B.DistanceTo(sp) > 0.01) right.Add(new Line2d(sp, B));
            }
            else
            {
                if (A.DistanceTo(sp) > 0.01) right.Add(new Line2d(A, sp));
                if (B.DistanceTo(sp) > 0.01) left.Add(new Line2d(sp, B));
            }
        }

        /// <summary>
        /// Adds two lines together to make a single line. Will join the lines at the first found intersection
        /// if the two lines are intersecting.
        /// </summary>
        /// <param name="a">The line to join to the end of the other line.</param>
        /// <param name="b">The line to join to the head of this line.</param>
        /// <returns>Returns the combined line.</returns>
        public static Line2d[] JoinLines(Line2d a, Line2d b)
        {
            Point2d ptBridge;
            // Relies on the ordering of IntersectionCode values: only codes after InputWasPoint
            // count as a usable crossing. The lines are joined there, keeping a's start and b's
            // end.
            if (a.Intersection(b, out ptBridge) > IntersectionCode.InputWasPoint)
                return new[] { new Line2d(a.A, ptBridge), new Line2d(ptBridge, b.B) };
            else
                return new[] { a ,b };
        }

        /// <summary>
        /// Returns the perpendicular of our line to a point.
        /// </summary>
        /// <param name="pt">The point to get the perpendicular.</param>
        /// <returns>The perpendicular of our line to a point outside of it.</returns>
        public Point2d Perpendicular(Point2d pt)
        {
            // Segments shorter than 0.001 have no reliable direction, so A stands in for the foot
            // of the perpendicular.
            if (Length < 0.001)
                return A;
            else
                return pt.Perpendicular(A, B);
        }

        /// <summary>
        /// Returns a point on the line at a local fraction value where 0 is the A side of the line
        /// and a 1.0 is the B point of the line.
        /// </summary>
        /// <param name="fraction">The local value of the line.</param>
        /// <returns>Returns the point on the line.</returns>
        public Point2d PointAtFraction(double fraction)
        {
            // Fractions outside 0 to 1 give points on the infinite line beyond A or B.
            return A + V * fraction;
        }

        /// <summary>
        /// Returns the fraction of a given point on the x value of the line. THis should be the opposite
        /// of the Point() result since we're saying that point is on our line segment. This isn't an easy function
        /// and requires a few checks for edge cases.
        /// </summary>
        public double FractionOf(Point2d thePoint)
        {
            // Normally we return a fraction, but to handle common roundoff and tolerance error issues
            // we return 0 or 1 for lines that are almost the same length as the tolerance
            if (Length < 0.01)
                return 0.0;

            // The axis with the larger change is used so the division avoids a near-zero
            // denominator; the result assumes thePoint lies on the line and ignores the other
            // coordinate. For example, for (0,0)-(10,2) and the point (5,1), the result is 5/10 =
            // 0.5.
            if (Math.Abs(_v.Y) > Math.Abs(_v.X))
                return (thePoint.Y - _pt.Y) / _v.Y;
            else
               return (thePoint.X - _pt.X) / _v.X;
        }

        /// <summary>
        /// Rotates a line.
        /// </summary>
        /// <param name="angle">The rotation of the line.</param>
        /// <returns>The rotated line.</returns>
        public Line2d Rotate(double angle)
        {
            return Rotate(Math.Cos(angle), Math.Sin(angle));
        }

        /// <summary>
        /// Rotate a line.
        /// </summary>
        /// <param name="cosine">The amount to rotate about the y axis.</param>
        /// <param name="sine">The amount to rotate about the x axis.</param>
        /// <returns>The rotated line.</returns>
        public Line2d Rotate(double cosine, double sine)
        {
            // Both endpoints rotate about the origin, not about the line's own points.
            return new Line2d(A.Rotate(cosine, sine), B.Rotate(cosine, sine));
        }

        /// <summary>
        /// Rotates a line about its A or B a certain amount.
        /// </summary>
        /// <param name="i">0 for A, or 1 for B.</param>
        /// <param name="angle">The angle to rotate by.</param>
        /// <returns>The new rotated line.</returns>
        public Line2d RotateAbout(int i, double angle)
        {
            // Only the low bit of i is used, so any odd i pivots about B and any even i pivots
            // about A.
            if ((i & 1) != 0)
                return new Line2d(A.RotateAbout(B, angle), B);
            else
                return new Line2d(A, B.RotateAbout(A, angle));
        }

        /// <summary>
        /// Rotates a line about its A or B a certain amount.
        /// </summary>
        /// <param name="i">0 for A, or 1 for B.</param>
        /// <param name="cosine">The cosine of rotation.</param>
        /// <param name="sine">The sine of rotation.</param>
        /// <returns>The new rotated line.</returns>
        public Line2d RotateAbout(int i, double cosine, double sine)
        {
            // The same parity rule as the angle overload.
            if ((i & 1) != 0)
                return new Line2d(A.RotateAbout(B, cosine, sine), B);
            else
                return new Line2d(A, B.RotateAbout(A, cosine, sine));
        }

        /// <summary>
        /// Rotates a line about a given point.
        /// </summary>
        /// <param name="point">The point to rotate around.</param>
        /// <param name="angle">The angle to rotate by.</param>
        /// <returns>The rotated line.</returns>
        public Line2d RotateAbout(Point2d point, double angle)
        {
            return RotateAbout(point, Math.Cos(angle), Math.Sin(angle));
        }

        /// <summary>
        /// Rotates a line about a given point.
        /// </summary>
        /// <param name="point">The point to rotate around.</param>
        /// <param name="cosine">The cosine of rotation.</param>
        /// <param name="sine">The sin of rotation.</param>
        /// <returns>The rotated line.</returns>
        public Line2d RotateAbout(Point2d point, double cosine, double sine)
        {
            return new Line2d(A.RotateAbout(point, cosine, sine), B.RotateAbout(point, cosine, sine));
        }

        /// <summary>
        /// Returns a line perpendicular to the line passed in passing through
        /// the point parmeter with length parameter.
        /// </summary>
        /// <param name="point">The origin of the perpendicular line.</param>
        /// <param name="length">Desired length of the returned line.</param>
        /// <returns>A perpendicular line to the original line.</returns>
        public Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            Point2d a, b;

            Point2d unitVect = V.Unit();
            // Rotating by +90 degrees fixes which end comes first. The new line is centred on
            // point and runs from the right side of V to the left side.
            Point2d perpVect = unitVect.Rotate(Math.PI / 2.0);

            // A zero-length line gives an undefined unit vector, and so an undefined result.
            a = point - (perpVect * length / 2);
            b = point + (perpVect * length / 2);

            return new Line2d(a, b);
        }

        /// <summary>
        /// Determines if a given point is on our line within the segment's bounding box, so a
        /// point on the infinite line beyond either end is not on it.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <param name="tolerance">The tolerance to use for testing</param>
        /// <returns>Returns true if the point is on our segment, false otherwise.</returns>
        public bool IsPointOnLine(Point2d point, double tolerance = .00001)
        {
            //Check easy situation
            if (!GetBounds().Contains(point))
                return false;

            double dY = B.Y - A.Y;
            double dX = B.X - A.X;
            // Near-horizontal and near-vertical lines are handled separately, because the slope
            // form below breaks down for a near-vertical line and loses precision for a
            // near-horizontal one.
            if (Math.Abs(dY) <= tolerance)
                return Math.Abs(B.Y - point.Y) <= tolerance;
            else if (Math.Abs(dX) <= tolerance)
                return Math.Abs(B.X - point.X) <= tolerance;

            //Y = A.Y + (B.Y - A.Y) / (B.X - A.X) * (X - A.X)
            // Y = mX + b
            double m = (B.Y - A.Y) / (B.X - A.X);
            // The bounds test above means this only holds within the segment's box.
            double b = A.Y - (m * A.X);

            // The tolerance is measured vertically, not perpendicular to the line, so a steep line
            // accepts points further from it.
            return Math.Abs(point.Y - ((m * point.X) + b)) <= tolerance;
        }

        /// <summary>
        /// Determines if a given point is anywhere on our segment.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <param name="tolerance">The tolerance to use for testing</param>
        /// <returns>Returns true if the point is on our segment, false otherwise.</returns>
        public bool IsPointOnLineSegment(Point2d point, double tolerance = .00001)
        {
            //easy
            if (!GetBounds().Inflate(new Point2d(tolerance, tolerance)).Contains(point))
                return false;

            // The bounds are grown by the tolerance first, so points just past an end or beside an
            // axis-aligned line are not rejected by the box test alone.
            return DistanceToLine(point) <= tolerance;
        }

        /// <summary>
        /// Determines the point that lies on our line.
        /// </summary>
        /// <param name="value">Values known</param>
        /// <param name="isX">Is the known value an x value?</param>
        /// <returns>Point of x value</returns>
        public Point2d GetPointOnLine(double value, bool isX)
        {
            double dY = B.Y - A.Y;
            double dX = B.X - A.X;

            // For a horizontal or vertical line, the other coordinate is copied from A. For a
            // vertical line given isX, or a horizontal line given a Y, the result may not lie on
            // the line.
            if (Math.Abs(dY) <= 0.00001 || Math.Abs(dX) <= 0.00001)
            {
                if (isX) return new Point2d(value, A.Y);
                else return new Point2d(A.X, value);
            }

            //Y = A.Y + (B.Y - A.Y) / (B.X - A.X) * (X - A.X)
            // Y = mX + b
            var a = (B.Y - A.Y) / (B.X - A.X);
            var b = A.Y - a * A.X;

            // Solves y = a*x + b for the unknown coordinate. For example, for (0,0)-(2,4), a is 2
            // and b is 0, so an X of 3 gives (3,6).
            if (isX) return new Point2d(value, a * value + b);
            else return new Point2d((value - b) / a, value);
        }

        #endregion Methods

        #region IRectangularBoundsProvider Members

        public RectangularBounds GetBounds()
        {
            return new RectangularBounds(new[] { A, B });
        }

        #endregion IRectangularBoundsProvider Members

        public SameSideCode SameSide(Point2d a, Point2d b)
        {
            return (B - A).SameSide(a - A, b - A);
        }

        public LeftOfCode IsLeftOf(Point2d pt)
        {
            // The cross product is rounded to 5 decimals before taking its sign, so points within
            // about 1e-5 of the infinite line read as on it. The enum must map to -1, 0 and 1.
            return (LeftOfCode)Math.Sign(Math.Round(V.Cross(pt - A), 5));
        }

        public bool IsSinglePoint()
        {
            return (A == B);
        }

        public bool IsSinglePoint(double tolerance)
        {
            // A tolerance-based version of the exact A == B test above.
            return A.IsWithinCircle(B, tolerance);
        }

        public bool IsConnectedTo(Point2d pt, double tolerance)
        {
            return A.IsWithinCircle(pt, tolerance) || B.IsWithinCircle(pt, tolerance);
        }

        public bool IsCloseEnough(Point2d pt, double tolerance)
        {
            return DistanceTo(pt) <= tolerance;
        }

        #region IEnumerable<Point2d> Members

        public IEnumerator<Point2d> GetEnumerator()
        {
            yield return A;
            yield return B;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable<Point2d> Members

        /// <summary>
        /// A unit line along the x axis starting at the origin.
        /// </summary>
        public static Line2d HorizontalVector { get; } = new Line2d(0, 0, 1, 0);

        /// <summary>
        /// A unit line along the y axis starting at the origin.
        /// </summary>
        public static Line2d VerticalVector { get; } = new Line2d(0, 0, 0, 1);

        /*
         * Helper functions for the poly curve.
         */

        /// <summary>
        /// Extends a curve in one direction.
        /// </summary>
        public Line2d ExtendHeel(Point2d point)
        {
            return ExtendTo(point, false);
        }

        /// <summary>
        /// Extends a curve in one direction with a number of given points.
        /// </summary>
        public Line2d ExtendHeel(double extensionLength)
        {
            return WithExtensions(extensionLength, 0);
        }

        /// <summary>
        /// Extends a curve in one direction.
        /// </summary>
        public Line2d ExtendToe(Point2d point)
        {
            return ExtendTo(point, true);
        }

        /// <summary>
        /// Extends a curve in one direction with a number of given points.
        /// </summary>
        public Line2d ExtendToe(double extensionLength)
        {
            return WithExtensions(0, extensionLength);
        }

        /// <summary>
        /// Extends a curve at both ends in a linear fashion and gives you a new curve.
        /// </summary>
        public Line2d WithExtensions(double heelExtension, double toeExtension)
        {
            // A zero-length line has no direction, so the unit vector and the result are not
            // meaningful. A negative extension shortens that end.
            Point2d direction = _v.Unit();
            return new Line2d(A - heelExtension * direction, B + toeExtension * direction);
        }

        public ReadOnlyCollection<Line2d> Split(double[] tvals)
        {
            // An empty array returns the line unchanged; a null array throws.
            if (!tvals.Any())
                return new List<Line2d> {this}.AsReadOnly();

            var orderedTvals = new List<double>(tvals);
            orderedTvals.Sort();
            // Closing at 1.0 makes the last piece reach B. Values above 1 extend past B, and
            // values below 0 start before A.
            if (orderedTvals.Last() < 1.0)
                orderedTvals.Add(1.0);

            double length = Length;

            List<Line2d> results = new List<Line2d>();

            Point2d startingPoint = A;
            foreach (var tval in orderedTvals)
            {
                // tval times length along the unit vector is the same point as
                // PointAtFraction(tval).
                Point2d pt = (V.Unit() * (tval * length)) + A;
                // Pieces of 1e-3 or less, including those from duplicate or zero values, are
                // skipped, but the start still advances so the pieces stay contiguous.
                if (startingPoint.DistanceTo(pt) > 1e-3)
                    results.Add(new Line2d(startingPoint, pt));
                startingPoint = pt;
            }

            return results.AsReadOnly();
        }

        /// <summary>
        /// Get the closest point of our line to a given point.
        /// </summary>
        /// <param name="point">The point to test against our line.</param>
        /// <returns>Returns the closest point of our line against the other point.</returns>
        public Point2d ClosestCurvePoint(Point2d point)
        {
            var transform = new Transform2d();
            transform.Translate(-A);
            // Moves the line onto the positive x axis starting at the origin, so the perpendicular
            // from the point is a vertical test line.
            transform.Rotate(-V.Angle);

            Point2d result = transform.Transform(point);
            Line2d line = transform.Transform(this);
            Line2d testPerp = new Line2d(result, new Point2d(result.X, result.Y + 1.0));
            Point2d pt;
            // Relies on IntersectionCode ordering: codes from NotOnAorB onward carry a computed
            // point. Because the test line is vertical through the point, that point is its
            // projection.
            if (testPerp.Intersection(line, out pt) >= IntersectionCode.NotOnAorB)
            {
                transform = new Transform2d();
                // The inverse applies the steps in reverse order, rotation then translation, to
                // map back to world coordinates.
                transform.Rotate(V.Angle);
                transform.Translate(A);
                return transform.Transform(pt);
            }

            // Reached for parallel or degenerate input, where the nearer endpoint is used.
            return point.DistanceTo(A) < point.DistanceTo(B) ? A : B;
        }

        public bool EqualWithTolerance(Line2d other, double tolerance)
        {
            // Endpoints are matched in order, so a line and its Reverse() are not treated as
            // equal.
            return A.IsWithinCircle(other.A, tolerance) && B.IsWithinCircle(other.B, tolerance);
        }
    }
}
