using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;

using Quaneren.Core.Entities;
using Quaneren.Core.Nesting;

namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// An SMRectangularBounds is the rectangular bounds of an object. Usually the bounds of a graphics object or Most Minimal Rectangle
    /// in continuous space.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    [Serializable]
    public sealed class RectangularBounds : IEnumerable<Point2d>
    {
        public static readonly RectangularBounds UnitSquare =
            new RectangularBounds(new Point2d(0, 0), new Point2d(1, 1));

        [DataMember(Name="Min")]
        private Point2d _min;

        [DataMember(Name="Max")]
        private Point2d _max;


        /// <summary>
        /// Not a data member; after deserialization it is set again from the restored Min and Max.
        /// </summary>
        private bool _hasFirstPoint;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _hasFirstPoint = _hasFirstPoint || !IsEmpty;
        }

        /// <summary>
        /// An empty bounds is a zero box at the origin with no first point, so the next Include
        /// replaces it rather than also taking in the origin.
        /// </summary>
        public RectangularBounds()
        {
            _min = new Point2d(0, 0);
            _max = new Point2d(0, 0);
        }

        public RectangularBounds(Point2d pt)
        {
            Include(pt);
        }

        public RectangularBounds(params Point2d[] args)
        {
            Include(args);
        }
        
        public RectangularBounds(IEnumerable<Point2d> pts)
        {
            Include(pts);
        }

        public RectangularBounds(IRectangularBoundsProvider mm)
        {
            Include(mm.GetBounds());
        }

        public RectangularBounds(IEnumerable<Pattern> pts)
        {
            Include(pts);
        }

        public RectangularBounds(IEnumerable<Quaneren.Core.Nesting.Pattern.Copy> pts)
        {
            Include(pts);
        }
        public RectangularBounds(IEnumerable<Entity> pts)
        {
            Include(pts);
        }
        public RectangularBounds(IEnumerable<IRectangularBoundsProvider> pts)
        {
            Include(pts);
        }
        public RectangularBounds(IEnumerable<RectangularBounds> pts)
        {
            Include(pts);
        }

        public Point2d Min { get { return _min; } }
        public Point2d Max { get { return _max; } }
        public Point2d Center { get { return (_max).Center(_min); } }
        /// <summary>
        /// Gets a clockwise, start= end path of four
        /// points describing the bounds rect.
        /// </summary>
        public Poly2d AsPoly
        {
            get { return new Poly2d(Min,
                                    new Point2d(Max.X, Min.Y),
                                    Max,
                                    new Point2d(Min.X, Max.Y),
                                    Min); }
        }
        public double Width { get { return _max.X - _min.X; } }
        public double Height { get { return _max.Y - _min.Y; } }
        public double Area { get { return Width * Height; } }
        /// <summary>
        /// Provides a closed interval for the X dimension.
        /// </summary>
        public Interval<double> ClosedIntervalX { get { return Interval<double>.Closed(_min.X, _max.X); } }
        /// <summary>
        /// Provides a closed interval for the Y dimension.
        /// </summary>
        public Interval<double> ClosedIntervalY { get { return Interval<double>.Closed(_min.Y, _max.Y); } }
        public bool HasAtLeastOnePoint { get { return _hasFirstPoint; } }
        /// <summary>
        /// This is not a particularly robust check. It just determines whether either of the
        /// dimensions is zero which happens when the object is a line.
        /// </summary>
        public bool IsLineBounds { get { return Min.X.Equals(Max.X) || Min.Y.Equals(Max.Y); } }

        void Include(Point2d pt)
        {
            // The first point sets both corners; including the origin from the zero start would
            // wrongly grow the box.
            if (!_hasFirstPoint)
            {
                _min = pt;
                _max = pt;
                _hasFirstPoint = true;
            }
            else
            {
                _min = _min.Minimize(pt);
                _max = _max.Maximize(pt);
            }
        }
        void Include(params Point2d[] args)
        {
            foreach (var point in args)
            {
                Include(point);
            }
        }

        void Include(IEnumerable<Point2d> pts)
        {
            foreach (var pt in pts)
            {
                Include(pt);
            }
        }
        void Include(IRectangularBoundsProvider mm)
        {
            Include(mm.GetBounds());
        }
        void Include(IEnumerable<Pattern> patterns)
        {
            foreach (var pattern in patterns)
            {
                Include(pattern.GetBounds());
            }
        }
        void Include(IEnumerable<Quaneren.Core.Nesting.Pattern.Copy> copies)
        {
            foreach (var copy in copies)
            {
                Include(copy.GetBounds());
            }
        }
        void Include(IEnumerable<Entity> entities)
        {
            foreach (var entity in entities)
            {
                Include(entity);
            }
        }
        void Include(IEnumerable<IRectangularBoundsProvider> pts)
        {
            foreach (var pt in pts)
            {
                Include(pt);
            }
        }
        void Include(IEnumerable<RectangularBounds> pts)
        {
            foreach (var pt in pts)
            {
                Include(pt);
            }
        }
        public RectangularBounds Combine(IRectangularBoundsProvider mm)
        {
            // Copies this bounds through its Min and Max points, then adds the other, leaving this
            // instance unchanged.
            var newbounds = new RectangularBounds(this);
            newbounds.Include(mm);
            return newbounds;
        }

        public RectangularBounds Combine(RectangularBounds mm)
        {
            var newbounds = new RectangularBounds(this);
            // Including only the two corners is enough, since they hold both extremes of the other
            // box.
            newbounds.Include(mm.Min, mm.Max);
            return newbounds;
        }

        public RectangularBounds Inflate(Point2d v)
        {
            // Moves each side out by v, so width grows by 2 v.X: a 10 x 4 box with v (1,1) becomes
            // 12 x 6.
            return new RectangularBounds(Min - v, Max + v);
        }

        /// <summary>
        /// Returns a new bounds that is larger by the specified fraction on each side. Specifying
        /// 0.1 will increase the size to 120% (adding 10% per side)
        /// </summary>
        public RectangularBounds InflateByFraction(double f)
        {
            if (!HasAtLeastOnePoint)
                return this;
            // Each side grows by f times its size: a 10 x 4 box with f 0.1 becomes 12 x 4.8.
            var amount = new Point2d(Width * f, Height * f);
            return new RectangularBounds(Min - amount, Max + amount);
        }
        /// <summary>
        /// A protection against zero area by inflating it when necessary.
        /// </summary>
        public RectangularBounds InflateZeroDimension(double amount = 3)
        {
            var bounds = this;
            // Abs guards against a reversed box with negative width; amount is added per side, so
            // a zero width becomes 2 x amount.
            if (System.Math.Abs(bounds.Width) < 0.001)
            {
                bounds = bounds.Inflate(new Point2d(amount, 0));
            }
            if (System.Math.Abs(bounds.Height) < 0.001)
            {
                bounds = bounds.Inflate(new Point2d(0, amount));
            }
            return bounds;
        }

        #region Operators

        public static RectangularBounds operator +(RectangularBounds mm, Point2d v)
        {
            return new RectangularBounds(mm.Min + v, mm.Max + v);
        }
        public static RectangularBounds operator +(Point2d v, RectangularBounds mm)
        {
            return new RectangularBounds(mm.Min + v, mm.Max + v);
        }

        public static RectangularBounds operator -(RectangularBounds mm, Point2d v)
        {
            return new RectangularBounds(mm.Min - v, mm.Max - v);
        }
        public static RectangularBounds operator -(Point2d v, RectangularBounds mm)
        {
            // Min and Max are swapped by the subtraction, but the point constructor reorders them
            // into a valid box.
            return new RectangularBounds(v - mm.Min, v - mm.Max);
        }
        #endregion

        public RectangularBounds Rotate(double a)
        {
            // Rotates all four corners about the center and rebounds them, so the result is the
            // axis-aligned box around the turned rectangle and grows unless the angle is a
            // multiple of 90 degrees.
            var center = (Min + Max)/2;
            var pts = new[] { Min, Max, new Point2d(Min.X, Max.Y), new Point2d(Max.X, Min.Y) };
            var tm = new Transform2d();
            tm.Translate(-center);
            tm.Rotate(a);
            tm.Translate(center);
            return new RectangularBounds(tm.Transform(pts));
        }
        public RectangularBounds Transform(ITransform2d tm)
        {
            // All four corners are mapped, not just two, so rotation and shear still give the full
            // enclosing box.
            var pts = new[] { Min, Max, new Point2d(Min.X, Max.Y), new Point2d(Max.X, Min.Y) };
            return new RectangularBounds(tm.Transform(pts));
        }

        public bool ContainsExcludingEdge(Point2d pt, double tolerance = 0.01)
        {
            // The tolerance shrinks each side inward; a box narrower than twice the tolerance
            // contains no point.
            return pt.X >=  Min.X+tolerance && 
                    pt.X <= Max.X - tolerance && 
                     pt.Y >= Min.Y + tolerance && 
                      pt.Y <= Max.Y-tolerance;
        }

        public bool Contains(Point2d pt)
        {
            return pt.X >= Min.X && pt.X <= Max.X && pt.Y >= Min.Y && pt.Y <= Max.Y;
        }
        public bool Contains(RectangularBounds bounds)
        {
            return Contains(bounds.Min) && Contains(bounds.Max);
        }

        /// <summary>
        /// Computes whether the specified otherBounds rectangle intersects this rectangle.
        /// If the rectangles are adjacent, they will be considered intersecting.
        /// </summary>
        public bool Intersects(RectangularBounds otherBounds)
        {
            // Compares center distance with summed half sizes. Strict less-than applies when the
            // sizes sum past 0.001; otherwise less-or-equal lets degenerate boxes at one spot
            // still match.
            if (Width + otherBounds.Width > 0.001
                    ? Math.Abs(Center.X - otherBounds.Center.X) * 2 < (Width + otherBounds.Width)
                    : Math.Abs(Center.X - otherBounds.Center.X) * 2 <= (Width + otherBounds.Width))
                if (Height + otherBounds.Height > 0.001
                        ? Math.Abs(Center.Y - otherBounds.Center.Y) * 2 < (Height + otherBounds.Height)
                        : Math.Abs(Center.Y - otherBounds.Center.Y) * 2 <= (Height + otherBounds.Height)) return true;
            return false;
        }

        /// <summary>
        /// Computes whether this rectangle is entirely to the left of the specified X value,
        /// </summary>
        public bool IsLeftOf(double x)
        {
            return Max.X < x;
        }

        /// <summary>
        /// Computes whether this rectangle is entirely to the right of the specified X value.
        /// </summary>
        public bool IsRightOf(double x)
        {
            // IsRightOf and IsAbove use >=, while IsLeftOf and IsBelow use <, so a box touching x
            // is counted as right of it, not left.
            return Min.X >= x;
        }

        /// <summary>
        /// Computes whether this rectangle is entirely above the specified Y value.
        /// </summary>
        public bool IsAbove(double y) { return Min.Y >= y; }

        /// <summary>
        /// Computes whether this rectangle is entirely below the specified Y value.
        /// </summary>
        public bool IsBelow(double y) { return Max.Y < y; }

        public override string ToString()
        {
            return _hasFirstPoint
                ? String.Format("{0} {1}", Min, Max)
                : "Waiting for first point.";
        }

        public IEnumerator<Point2d> GetEnumerator()
        {
            yield return _min;
            yield return _max;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Keeps the specified location point from moving outside the specified bounds.
        /// (the 'this' rectangle.)
        /// </summary>
        public Point2d KeepWithin(Point2d location, RectangularBounds bounds)
        {
            double dx = location.X, dy = location.Y;

            // The right check is followed by the left check, so if bounds is wider than this box
            // on both sides, the left shift wins.
            if (bounds.Max.X > Max.X)
                dx = location.X - (bounds.Max.X - Max.X);

            if (bounds.Min.X < Min.X)
                dx = location.X + Math.Abs(bounds.Min.X - Min.X);

            if (bounds.Max.Y > Max.Y)
                dy = location.Y - (bounds.Max.Y - Max.Y);

            if (bounds.Min.Y < Min.Y)
                dy = location.Y + Math.Abs(bounds.Min.Y - Min.Y);

            return new Point2d(dx, dy);
        }
        /// <summary>
        /// Tests only that both corners sit at the origin, so a real point bounds at the origin
        /// also counts as empty.
        /// </summary>
        public bool IsEmpty { get { return Min == Point2d.Zero && Max == Point2d.Zero; } }

        /// <summary>
        /// Builds a drawing type of rectangle for the bounds.
        /// </summary>
        public Rect ToRect()
        {
            return new Rect(new Point(_min.X, _min.Y), new Point(_max.X, _max.Y));
        }

        /// <summary>
        /// Constructs a bounds around the origin with the specified width and height.
        /// </summary>
        public static RectangularBounds Centered(double width, double height)
        {
            var halfWidth = width * 0.5;
            var halfHeight = height * 0.5;
            return new RectangularBounds(new Point2d(-halfWidth, -halfHeight), new Point2d(halfWidth, halfHeight));
        }
    }
}
