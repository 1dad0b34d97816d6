using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// Line3d is the preferred method to store a 3D linear segment. The
    /// line is defined by an starting coordinate and a vector direction.
    /// </summary>
    public struct Line3d : IEnumerable<Point3d>
    {
        /// <summary>
        /// As in Line2d, only the start and vector are stored, and B is derived as A + V.
        /// </summary>
        private Point3d _pt;
        private Point3d _v;

        #region Properties

        /// <summary>
        /// This is the starting point of the linear segment.
        /// </summary>
        public Point3d A
        {
            get
            {
                return _pt;
            }
        }

        /// <summary>
        /// This is the terminating point of the linear segment. This value is
        /// computed as the A + V.
        /// </summary>
        public Point3d B
        {
            get
            {
                return (_pt + _v);
            }
        }

        /// <summary>
        /// A direction vector of the linear segment, from A to B.
        /// </summary>
        public Point3d V
        {
            get
            {
                return _v;
            }
        }

        #endregion Properties

        #region Static

        /// <summary>
        /// n points give n - 1 connected segments; fewer than two give none.
        /// </summary>
        public static IEnumerable<Line3d> Segments(IEnumerable<Point3d> pts)
        {
            using (IEnumerator<Point3d> ept = pts.GetEnumerator())
                if (ept.MoveNext())
                {
                    Point3d start = ept.Current;
                    while (ept.MoveNext())
                    {
                        Point3d end = ept.Current;
                        yield return new Line3d(start, end);
                        start = end;
                    }
                    yield break;
                }
        }

        #endregion Static

        #region Constructors

        /// <summary>
        /// The vector is divided by t2, so B ends up at pt1 + (pt2 - pt1) / t2. For example, with
        /// t2 = 0.5, B lies twice as far from pt1 as pt2 does. A t2 of zero gives infinite or NaN
        /// components.
        /// </summary>
        public Line3d(Point3d pt1, Point3d pt2, double t2)
        {
            _pt = pt1;
            _v = pt2 - pt1;
            _v = _v / t2;
        }

        /// <summary>
        /// Constructs a line from it's two points.
        /// </summary>
        /// <param name="x1">The x value of the A point.</param>
        /// <param name="y1">The y value of the A point.</param>
        /// <param name="z1">The z value of the A point.</param>
        /// <param name="x2">The x value of the B point.</param>
        /// <param name="y2">The y value of the B point.</param>
        /// <param name="z2">The z value of the B point.</param>
        public Line3d(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            _pt = new Point3d(x1, y1, z1);
            _v = new Point3d(x2, y2, z2) - _pt;
        }

        /// <summary>
        /// Constructs a copy of a line.
        /// </summary>
        /// <param name="ln">The line to copy.</param>
        public Line3d(Line3d ln)
        {
            // Assigning this copies both fields at once, which a struct constructor allows.
            this = ln;
        }

        /// <summary>
        /// Constructs a line from its two points.
        /// </summary>
        /// <param name="a">The starting point of the line.</param>
        /// <param name="b">The end point of the line.</param>
        public Line3d(Point3d a, Point3d b)
        {
            _pt = a;
            _v = b - a;
        }

        #endregion Constructors

        #region Static Helpers

        public static Line3d Zero { get { return new Line3d(0, 0, 0, 0, 0, 0); } }
        public static Line3d FromVector(Point3d pt, Point3d v)
        {
            // Sets the fields directly, so the vector is taken as given, unlike Line2d.FromVector
            // which goes through the two-point constructor.
            return new Line3d() { _pt = pt, _v = v };
        }

        #endregion

        #region Obj Functions

        public override bool Equals(object obj)
        {
            if (obj is Line3d)
            {
                Line3d l = (Line3d)obj;
                return (_pt == l._pt) && (_v == l._v);
            }
            // Unlike Line2d, a non-Line3d argument throws ArgumentException, but it still throws
            // rather than returning false.
            throw new ArgumentException(@"Line3d can only be compared to another Line3d.");
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes makes a line whose start point equals its vector hash to zero.
            return _pt.GetHashCode() ^ _v.GetHashCode();
        }

        public static bool operator ==(Line3d a, Line3d b)
        {
            return (a._pt == b._pt) && (a._v == b._v);
        }

        public static bool operator !=(Line3d a, Line3d b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return String.Format(@"{0} {1}", A, B);
        }

        #endregion Obj Functions

        #region Operators

        //Addition
        public static Line3d operator +(Line3d a, Point3d b)
        {
            return FromVector(a._pt + b, a._v);
        }

        public static Line3d operator +(Line3d a, Line3d b)
        {
            // Endpoints are added pairwise, matching Line2d.
            return new Line3d(a.A + b.A, a.B + b.B);
        }

        //Unary Negation
        public static Line3d operator -(Line3d a)
        {
            return new Line3d(-a.A, -a.B);
        }

        //Subtraction
        public static Line3d operator -(Line3d a, Point3d b)
        {
            return FromVector(a.A - b, a._v);
        }

        public static Line3d operator -(Line3d a, Line3d b)
        {
            return new Line3d(a.A - b.A, a.B - b.B);
        }

        //Multiplication
        public static Line3d operator *(Line3d a, double b)
        {
            // Scales about the origin, so the start point moves too.
            return FromVector(a.A * b, a.V * b);
        }

        public static Line3d operator *(double b, Line3d a)
        {
            return FromVector(a.A * b, a.V * b);
        }

        //Division
        public static Line3d operator /(Line3d a, double b)
        {
            return FromVector(a.A / b, a.V / b);
        }

        #endregion Operators

        #region IEnumerable Members

        public IEnumerator<Point3d> GetEnumerator()
        {
            yield return A;
            yield return B;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members

        [IndexerName("FromIndex")]
        public Point3d this[int index]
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
                        throw new IndexOutOfRangeException(@"Line3d has point array indexes of the range [0, 1]");
                }
            }
        }

        /// <summary>
        /// Fractions outside 0 to 1 reach beyond A or B on the infinite line.
        /// </summary>
        public Point3d PointAtFraction(double fraction)
        {
            return A + V * fraction;
        }

        /// <summary>
        /// This is the segment's length, the same as Line2d.Length.
        /// </summary>
        public double Abs()
        {
            return V.Abs();
        }
    }
}
