/*
 * Holds an ordered list of 2D points that serves as an open polyline or, when the first and last
 * points are equal, a closed polygon. It provides the geometry built on that list: distances,
 * centroid, arc length, intersections, widening, splitting, point-in-polygon tests, area and
 * thinning. Members that change points either clear the cached bounding box or extend it, and the
 * MinMax property rebuilds it lazily from the list. GetArea tries a static delegate first, then
 * the cross-product formula for small polygons with no crossings, and otherwise rasterises onto a
 * shared bitmap under a lock. Thin builds a sorted index list over the source points and refines
 * it until every dropped point lies within tolerance of its chord.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// Implements IList&lt;Point2d&gt; over a private list. It is marked serializable, but the
    /// cached box is NonSerialized, so a deserialized instance starts with no cache and rebuilds
    /// the box on its first MinMax read.
    /// </summary>
    [DebuggerVisualizer("PSMCoreVisualizer.PolyVisualizer")]
    [Serializable]
    public class Poly2d : IList<Point2d>, IMinMaxable
    {
        private List<Point2d> _pts;
        /// <summary>
        /// The getter returns the live list itself, not a copy. The setter copies the incoming
        /// sequence into a new list and drops the cached box, because the extent may be entirely
        /// different.
        /// </summary>
        public IEnumerable<Point2d> Points
        {
            get { return _pts; }
            set
            {
                _mmCache = null;
                _pts = new List<Point2d>(value);
            }
        }
        /// <summary>
        /// Wraps the live list, so later changes to this poly show through the read-only view.
        /// </summary>
        public IList<Point2d> AsReadOnly()
        {
            return _pts.AsReadOnly();
        }
        /// <summary>
        /// A snapshot copy; changing the array afterwards does not affect the poly.
        /// </summary>
        public Point2d[] ToArray()
        {
            return _pts.ToArray();
        }
        public bool IsEmpty
        {
            get { return _pts.Count == 0; }
        }

        /// <summary>
        /// Bounding box of all points, or null when it must be recomputed. Mutators either null it
        /// or replace it with a widened box. They never edit the object in place, so a box a caller
        /// already holds keeps its old extent.
        /// </summary>
        [NonSerialized]
        private MinMax _mmCache = null;

        // Separate constructors to allow flexible passing of collections of points in
        public Poly2d()
        {
            _pts = new List<Point2d>();
        }
        /// <summary>
        /// A List&lt;Point2d&gt; argument binds here, because ICollection is more specific than
        /// IEnumerable. Both overloads copy the points.
        /// </summary>
        public Poly2d(ICollection<Point2d> col )
        {
            _pts = new List<Point2d>(col);
        }
        public Poly2d(IEnumerable<Point2d> col)
        {
            _pts = new List<Point2d>(col);
        }
        /// <summary>
        /// Presizes the list to the array length and copies element by element.
        /// </summary>
        public Poly2d(params Point2d[] ptsIn)
        {
            _pts = new List<Point2d>(ptsIn.Length);
            for (int i = 0; i < ptsIn.Length; ++i)
                _pts.Add(ptsIn[i]);
        }
        /// <summary>
        /// Enumerates the other poly into a new list. The source's cached box is not carried over,
        /// so the copy computes its own on first use.
        /// </summary>
        public Poly2d(Poly2d poly)
        {
            _pts = new List<Point2d>(poly);
        }
        /// <summary>
        /// Sets capacity only; the poly starts empty.
        /// </summary>
        public Poly2d(int nInitCapacity)
        {
            _pts = new List<Point2d>(nInitCapacity);
        }
        public int Count
        {
            get { return _pts.Count; }
        }
        public void CopyTo(Point2d[] array, int index)
        {
            _pts.CopyTo(array, index);
        }
        public IEnumerator<Point2d> GetEnumerator()
        {
            return _pts.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public bool IsReadOnly
        {
            get { return ((ICollection<Point2d>)_pts).IsReadOnly; }
        }
        #region IList<Point2d> Implementation

        /// <summary>
        /// The box can shrink when a point goes, so the cache is dropped rather than adjusted.
        /// </summary>
        public void RemoveAt(int index)
        {
            _mmCache = null;
            _pts.RemoveAt(index);
        }

        public void Insert(int index, Point2d value)
        {
            _mmCache = null;
            _pts.Insert(index, value);
        }
        public void InsertRange(int index, ICollection<Point2d> c)
        {
            _mmCache = null;
            _pts.InsertRange(index, c);
        }
        /// <summary>
        /// Clears the cache even when the point is not found and nothing is removed.
        /// </summary>
        public bool Remove(Point2d value)
        {
            _mmCache = null;
            return _pts.Remove(value);
        }

        public bool Contains(Point2d value)
        {
            return _pts.Contains(value);
        }

        public void Clear()
        {
            _mmCache = null;
            _pts.Clear();
        }

        public int IndexOf(Point2d value)
        {
            return _pts.IndexOf(value);
        }

        /// <summary>
        /// When both polys have a cached box, passes the corners of both boxes to MinMax, so the
        /// cache stays populated without rescanning every point. Otherwise the cache ends up null
        /// and is rebuilt on demand.
        /// </summary>
        public void Append(Poly2d poly)
        {
            if (_mmCache != null)
            {
                if (poly._mmCache != null)
                    _mmCache = new MinMax(
                        _mmCache.Min, _mmCache.Max,
                        poly._mmCache.Min, poly.MinMax.Max);
                else
                    _mmCache = null;
            }
            _pts.AddRange(poly);
        }
        /// <summary>
        /// Copies poly[startIndex] through poly[startIndex + length - 1]. For example, startIndex 2
        /// and length 3 appends items 2, 3 and 4. An index past the end throws from the source
        /// indexer.
        /// </summary>
        public void Append(Poly2d poly, int startIndex, int length)
        {
            _mmCache = null;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                _pts.Add(poly[i]);
            }
        }
        public void Append(IEnumerable<Point2d> poly)
        {
            _mmCache = null;
            _pts.AddRange(poly);
        }
        /// <summary>
        /// The counter advances only while skipping. Once c reaches startIndex, every remaining
        /// point is added. With startIndex 2 over a, b, c, d, the result appends c and d; a
        /// startIndex of 0 or less appends all of them.
        /// </summary>
        public void Append(IEnumerable<Point2d> poly, int startIndex)
        {
            _mmCache = null;
            int c = 0;
            foreach (Point2d pt in poly)
            {
                if (c >= startIndex)
                    _pts.Add(pt);
                else
                    ++c;
            }
        }
        /// <summary>
        /// Here the counter advances on every item, so the window is [startIndex, startIndex +
        /// length). Enumeration stops at the window's end. Over a, b, c, d with startIndex 1 and
        /// length 2, b and c are appended; a length of 0 appends nothing.
        /// </summary>
        public void Append(IEnumerable<Point2d> poly, int startIndex, int length)
        {
            _mmCache = null;
            int c = 0;
            foreach (Point2d pt in poly)
            {
                if (c >= startIndex)
                {
                    if( c>=startIndex+length)
                    {
                        break;
                    }
                    _pts.Add(pt);
                }
                ++c;
            }
        }

        public void Add(Point2d value)
        {
            // Widens an existing cache by the new point instead of discarding it. A null cache
            // stays null and is later computed from all points.
            if (_mmCache != null)
                _mmCache=new MinMax(_mmCache.Min,_mmCache.Max,value);

            _pts.Add(value);
        }
        public void Add( double x, double y )
        {
            Point2d pt = new Point2d(x,y);
            if (_mmCache != null)
                _mmCache=new MinMax(_mmCache.Min,_mmCache.Max,pt);
            _pts.Add(pt);
        }
        #endregion

        /// <summary>
        /// Starts at 17 and folds in each point's hash times 31, so an empty poly hashes to 17. The
        /// unchecked block lets the running value wrap instead of throwing in a checked build.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            foreach (Point2d pt in _pts)
                hash = unchecked(hash * 31 + pt.GetHashCode());
            return hash;
        }

        public override string ToString()
        {
            // Seeds the builder with _pts[0], so the poly must have at least one point. The result
            // is the points separated by single spaces.
            StringBuilder sb = new StringBuilder(_pts[0].ToString());
            for (int i = 1; i < Count; ++i)
            {
                sb.AppendFormat(" {0}", _pts[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Equal to any ICollection of points with the same points in the same order, compared with
        /// !=. GetHashCode combines the points in order, so equal polys hash the same.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Shortcut for reference equality (the base implementation) before the
            // element-by-element comparison.
            if (base.Equals(obj))
                return true;

            // Arrays and lists of Point2d qualify too, so a Poly2d can compare equal to a plain
            // collection.
            if (!(obj is ICollection<Point2d>))
                return false;

            var col = obj as ICollection<Point2d>;
            if (col.Count != Count)
                return false;

            int i = 0;
            var c = obj as IEnumerable<Point2d>;
            if (c == null)
                return false;

            // Walks the other collection in its own enumeration order while i indexes this poly,
            // comparing pairs with Point2d's != operator.
            foreach( var j in c )
            {
                if( _pts[i++] != j )
                    return false;
            }
            return true;
        }

        #region Property Accessors
        /// <summary>
        /// Sets the indexer's metadata name, so languages that see indexers as named properties
        /// call it FromIndex instead of Item.
        /// </summary>
        [IndexerName("FromIndex")]
        public Point2d this[int i]
        {
            get
            {
                return _pts[i];
            }
            // Setting a point through the indexer clears _mmCache, so MinMax is rebuilt on demand.
            set
            {
                _mmCache = null;
                _pts[i] = value;
            }
        }
        public double DistanceToStart(Point2d pt)
        {
            // Reads _pts[0] directly, so an empty poly throws from the list rather than with a
            // custom message.
            return pt.DistanceTo( _pts[0] );
        }
        public double DistanceToEnd(Point2d pt)
        {
            return pt.DistanceTo( _pts[Count-1] );
        }
        public double DistanceToIndex(Point2d pt, int i)
        {
            if (i<0 || i>=Count)
                throw new ArgumentOutOfRangeException("i");

            return pt.DistanceTo(_pts[i]);
        }

        /// <summary>
        /// Returns the smallest distance from pt to any segment; a single point falls back to a
        /// point-to-point distance. For an empty poly, Double.MaxValue is returned unchanged, which
        /// callers can treat as "no geometry".
        /// </summary>
        public double DistanceTo(Point2d pt)
        {
            double distMin = Double.MaxValue;

            if( Count==1 )
                distMin = _pts[0].DistanceTo(pt);
            else if( Count>1 )
            {
                double dist;
                for( int i=1; i<Count; ++i)
                {
                    Line2d line = new Line2d( _pts[i-1], _pts[i] );
                    dist = line.DistanceTo(pt);
                    if( dist<distMin )
                        distMin = dist;
                }
            }
            return distMin;
        }

        /// <summary>
        /// Length-weighted mean of segment midpoints, which is the centroid of the path as a wire,
        /// not of the enclosed area. For (0,0), (2,0), (2,2), the segments of length 2 with
        /// midpoints (1,0) and (2,1) give (6,2) / 4 = (1.5, 0.5).
        /// </summary>
        public Point2d Centroid
        {
            get
            {
                if (IsEmpty) return Point2d.Zero;
                double len = 0.0;
                Point2d centroid = Point2d.Zero;
                for (int i = 0; i < Count - 1; ++i)
                {
                    Point2d del = _pts[i + 1] - _pts[i];
                    Point2d mid = (_pts[i] + _pts[i + 1]) / 2.0;
                    double l = del.Abs();
                    len += l;
                    centroid += l * mid;
                }
                // A single point or a run of coincident points has zero total length, so the first
                // point is returned instead of dividing by zero.
                if( len==0 )
                    return _pts[0];

                return centroid / len;
            }
        }
        public double ArcLength
        {
            get
            {
                double sum = 0.0;
                // Sums Count - 1 segment lengths, giving 0 for fewer than two points.
                for (int i = 0; i < Count - 1; ++i)
                    sum += _pts[i].DistanceTo(_pts[i + 1]);
                return sum;
            }
        }
        public MinMax MinMax
        {
            get
            {
                // Computed only on demand, so a run of mutations that clear the cache costs one
                // full scan at the next read.
                if (_mmCache == null)
                    _mmCache = new MinMax(_pts);
                return _mmCache;
            }
        }
        public IEnumerable<Line2d> Segments
        {
            get
            {
                // Lazily yields Count - 1 segments, with segment k running from point k to point k
                // + 1. Fewer than two points yields nothing.
                for (int i = 1; i < _pts.Count; ++i)
                    yield return new Line2d(_pts[i - 1], _pts[i]);
            }
        }
        /// <summary>
        /// Adds the closing segment only when the first and last points differ, so a poly that
        /// already repeats its start gets no zero-length edge. It reads _pts[0] after the loop, so
        /// at least one point is required.
        /// </summary>
        public IEnumerable<Line2d> PolygonSegments
        {
            get
            {
                for (int i = 1; i < _pts.Count; ++i)
                    yield return new Line2d(_pts[i - 1], _pts[i]);
                if (_pts[0] != _pts[_pts.Count - 1])
                    yield return new Line2d(_pts[_pts.Count - 1], _pts[0]);
            }
        }
        public IEnumerable<Point2d> Reverse
        {
            get
            {
                // Yields the points last to first without changing the list.
                for (int i = _pts.Count - 1; i >= 0; --i)
                    yield return _pts[i];
            }
        }
        public Point2d Start
        {
            get
            {
                if (_pts.Count == 0)
                    throw new InvalidOperationException(
                       "There are no points on this poly so it does not have a start.");
                return _pts[0];
            }
        }
        public Point2d End
        {
            get
            {
                if (_pts.Count == 0)
                    throw new InvalidOperationException(
                        "There are no points on this poly so it does not have an end.");
                return _pts[_pts.Count - 1];
            }
        }

        /// <summary>
        /// Returns the line segment for this Poly2d that is at the end,
        /// i.e. the segment defined by the last two points in the poly.
        /// This property will throw an exception if the poly does not have two points.
        /// </summary>
        public Line2d EndLine
        {
            get
            {
                if (_pts.Count < 2)
                    throw new InvalidOperationException(
                        "There are not enough points on this poly so it does " +
                        "not have an end line.");

                Line2d l = new Line2d(_pts[_pts.Count - 2], _pts[_pts.Count - 1]);

                return l;
            }
        }
        /// <summary>
        /// Returns the line segment for this Poly2d that is at the start,
        /// i.e. the segment defined by the first two points in the poly.
        /// This property will throw an exception if the poly does not have two points.
        /// </summary>
        public Line2d StartLine
        {
            get
            {
                if (_pts.Count < 2)
                    throw new InvalidOperationException(
                        "There are not enough points on this poly so it does " +
                        "not have an end line.");

                Line2d l = new Line2d(_pts[0], _pts[1]);

                return l;
            }
        }

        #endregion

        /// <summary>
        /// Valid indexes run from 0 to Count - 2, with the same numbering used by Segments and
        /// ClosestSegment.
        /// </summary>
        public Line2d GetSegment(int i)
        {
            if( i<0 || i>=Count-1 )
                throw new ArgumentOutOfRangeException("i");
            return new Line2d(this[i], this[i + 1]);
        }
        /// <summary>
        /// Returns the index, in Segments order, of the segment nearest pt. The strict comparison
        /// keeps the earlier segment on ties, and fewer than two points returns -1.
        /// </summary>
        public int ClosestSegment(Point2d pt)
        {
            int c = 0, iMin = -1;
            double dMin = Double.MaxValue;
            foreach (Line2d line in Segments)
            {
                double d = line.DistanceTo(pt);
                if (d < dMin)
                {
                    iMin = c;
                    dMin = d;
                }
                ++c;
            }
            return iMin;
        }

        /// <summary>
        /// Deletes any consecutive duplicate points in the Poly2d with a default tolerence.
        /// This is equivelent to calling DeleteDuplicates(0.1).
        /// Note, this method wont delete the first and last point, even if they are duplicates
        /// </summary>
        public void DeleteDuplicates()
        {
            // Uses a fixed tolerance of 0.1 in the poly's own units.
            DeleteDuplicates(0.1);
        }
        /// <summary>
        /// Deletes any consecutive duplicate points in the Poly2d with the given tolerence.
        /// Note, this method wont delete the first and last point, even if they are duplicates
        /// </summary>
        /// <param name="tolerence">A tolerence for the criteria of two points being duplicates.</param>
        public void DeleteDuplicates(double tolerence)
        {
            // With fewer than three points there is nothing between the ends to drop, so the poly
            // is left as is.
            if (Count < 3)
                return;

            // The ends are captured because the backward scan can remove the last point when it
            // matches its predecessor. The surviving last point is then overwritten with the
            // original end coordinates. For example, with (0,0), (5,0), (5,0.05), if CloseEnough
            // accepts the last pair, index 2 is removed and (5,0) becomes (5,0.05).
            Point2d startPt = Start;
            Point2d endPt = End;
            // Remove any duplicate points
            for (int i = Count - 1; i > 0; i--)
            {
                // Scanning backwards means a removal never shifts an index still to be visited.
                // Only i > 0 is ever removed, so index 0 survives. RemoveAt clears the cache,
                // which makes the direct _pts writes below safe for the box.
                if (this[i-1].CloseEnough(this[i], tolerence))
                    RemoveAt(i);
            }
            _pts[0] = startPt;
            _pts[Count-1] = endPt;
        }

        /// <summary>
        /// Looks for an earlier segment of the path being built that the last segment crosses, and
        /// cuts out the loop the crossing forms. It either deletes points or, when removePoints is
        /// false, collapses them onto the crossing point so Count stays the same. It returns true
        /// when a crossing was handled.
        /// </summary>
        private bool ClipEndCross( bool removePoints )
        {
            if (Count < 2)
                return false;

            // Find crossings
            int i;
            // The loop tests segments (i - 1, i) for i up to Count - 3, which leaves out the
            // segment sharing a point with the end line.
            int count = Count - 2;
            Line2d end = EndLine;
            for (i = 1; i < count; ++i)
            {
                Line2d seg = new Line2d(this[i - 1], this[i]);
                Point2d pt;
                IntersectionCode ic = (IntersectionCode)seg.Intersection(end, out pt);
                // Only a hit lying on both segments counts; touching extensions are ignored.
                if (ic == IntersectionCode.OnAandB)
                {
                    // Found intersection.
                    int n = count - i;
                    // The 2/3 threshold uses integer division. With Count 10, (20)/3 is 6, so n
                    // must be at least 7, which happens only for i = 1.
                    if (i < 4 && n > (Count*2)/3)
                    {
                        // This indicates that most of the points are beyond the end line
                        // In this case we end up constructing a thin bridge back to the
                        // start point, quite far from the rest of the poly.
                        // It is usually better to reverse this and only keep the end points.
                        if( removePoints )
                        {
                            // Drops the first i - 1 points so the crossing segment starts the
                            // poly. It then sets both ends to the crossing point, closing the kept
                            // tail into a loop.
                            for (int j = 0; j < i - 1; ++j)
                                RemoveAt(0);
                            Point2d pt1;
                            this[Count-1] = pt1 = pt;
                            this[0] = pt1;
                        }
                        else
                        {
                            // Instead make all points to this point
                            this[i] = pt;
                            // Collapses points 0 through i onto the crossing point, leaving
                            // duplicates in place of removed points.
                            for (int j = 0; j < i; ++j)
                                this[j] = this[i];
                            Point2d pt1;
                            this[Count - 1] = pt1 = pt;
                            this[0] = pt1;
                        }
                    }
                    else
                    {
                        if (removePoints)
                        {
                            // Remove unnecessary points and store intersection point
                            for (int j = 0; j < n; ++j)
                                RemoveAt(i);
                            this[i] = pt;
                        }
                        else
                        {
                            // Make all points as though they were removed
                            this[i + 1] = pt;
                            // Overwrites points i through i + n - 1 with the crossing point. Count
                            // is unchanged and point i + n keeps its coordinates.
                            for (int j = i; j < i + n; ++j)
                                this[j] = this[i + 1];
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public Poly2d FilterAllCrossings()
        {
            // Keeps a segment, then skips every following segment up to and including the first
            // one that crosses it, and rebuilds points from what remains. For s0 to s5 with s0
            // crossing s3, s1, s2 and s3 are dropped. The points become s0.A, s4.A, s5.A and s5.B,
            // so the loop is replaced by a straight jump.
            return new Poly2d(Unsegments(FilterPairs<Line2d>(IsCrossing, Segments)));
        }

        private static bool AHitsB(Line2d a, Line2d b)
        {
            // U is a.V turned a quarter turn. The ratio is the parameter t for which b.A + t·b.V
            // lies on the line through a.A along a.V. Parallel lines make the denominator zero,
            // and the resulting infinity or NaN fails both comparisons, giving false.
            Point2d U = new Point2d(-a.V.Y, a.V.X);
            double iL1 = (a.A - b.A).Dot(U) / b.V.Dot(U);
            // The open interval excludes touches at b's endpoints, so segments sharing a vertex
            // are not treated as crossing.
            return iL1 > 0.0 && iL1 < 1.0;
        }

        private static bool IsCrossing(Line2d a, Line2d b)
        {
            // Requiring the test both ways means each segment's interior reaches the other's line,
            // which is a proper crossing.
            return AHitsB(a, b) && AHitsB(b, a);
        }

        /// <summary>
        /// Assumes the lines are chained end to start. It emits each line's A and then the last
        /// line's B, so k lines give k + 1 points and no lines give none.
        /// </summary>
        public static IEnumerable<Point2d> Unsegments(IEnumerable<Line2d> lines)
        {
            Line2d? last = null;
            foreach (Line2d line in lines)
            {
                yield return line.A;
                last = line;
            }

            if (last.HasValue)
                yield return last.Value.B;
        }

        /// <summary>
        /// Yields an element, then hands the enumerator to SkipTo, which either returns it
        /// positioned on the matching element or replaces it with the elements it had buffered. The
        /// MoveNext at the loop head then steps past the matched element, so the match itself is
        /// never yielded.
        /// </summary>
        public static IEnumerable<T> FilterPairs<T>(Func<T, T, bool> isPair, IEnumerable<T> values)
        {
            IEnumerator<T> ts = values.GetEnumerator();
            while (ts.MoveNext())
            {
                yield return ts.Current;
                ts = SkipTo(isPair, ts.Current, ts);
            }
        }

        /// <summary>
        /// Buffers every element it reads. If no later element pairs with t, it returns a fresh
        /// enumerator over that buffer, so none of the remaining elements are lost and each is
        /// checked in turn against its own followers.
        /// </summary>
        private static IEnumerator<T> SkipTo<T>(
            Func<T, T, bool> isPair, T t, IEnumerator<T> ts)
        {
            List<T> list = new List<T>();
            while (true)
            {
                if (!ts.MoveNext())
                    return list.GetEnumerator();
                list.Add(ts.Current);
                if (isPair(t, ts.Current))
                    return ts;
            }
        }

        /// <summary>
        /// Increase the width of the polygon by the specified amount either side.
        /// </summary>
        public Poly2d Expand(double width, bool metStart, bool metEnd)
        {
            return Expand(width, metStart, metEnd, true);
        }
        /// <summary>
        /// Increase the width of the polygon by the specified amount either side.
        /// </summary>
        public Poly2d Expand(double width, bool metStart, bool metEnd, bool removePoints)
        {
            // Returns null rather than an empty poly for fewer than two points or a width below
            // 1e-5, so callers must check for null.
            if (Count < 2 || width<0.00001 )
                return null;

            Line2d endline;
            Line2d last;

            // Closure uses exact equality of the end points. Requesting special treatment at
            // either end forces the poly to be handled as open.
            bool closed = this[0] == this[Count-1];
            int i = 0;

            if (metStart || metEnd) closed = false;
            // Eight extra slots of capacity allow for corner points added beyond one per vertex.
            Poly2d result = new Poly2d(Count + 8);
            // Compute initial extended line
            if( closed )
            {
                endline = EndLine;
                last = endline.Expand(width, false, true);
            }
            else
            {
                endline = StartLine;

                last = endline.Expand(width,metStart,true);

                // Add initial point
                result.Add(last.A);
                ++i;
            }
            Line2d original = last;
            // On the first pass original stays as the initial widened line; on later passes it
            // takes the previous iteration's line, unless the OnA branch asked to keep it.
            bool skipFirst = false;
            // Iterate through all lines
            while (i < Count-1)
            {
                if( skipFirst )
                    original=last;
                skipFirst=true;
                endline = new Line2d(this[i],this[i+1]);                        
                last = endline.Expand(width,true,true);
                IntersectionCode result2;
                Point2d pt;
                // Intersects the previous widened line with the current one to decide how the
                // corner is joined.
                result2 = (IntersectionCode)original.Intersection(last, out pt);
                // Codes below 1 add only the previous line's end point, then trim any loop that
                // point created.
                if ((int)result2 < 1)
                {
                    result.Add(original.B);
                    result.ClipEndCross(removePoints);
                }
                else
                {
                    // When the intersection lies on neither line, the previous line's end and the
                    // next line's start are both added, bridging the gap between them.
                    if (result2 == IntersectionCode.NotOnAorB)
                    {
                        result.Add(original.B);                        
                        result.ClipEndCross(removePoints);
                        result.Add(last.A);
                    }
                    else if( result2==IntersectionCode.OnA)
                    {
                        result.Add(original.B);
                        // Keeps original for the next iteration instead of replacing it with the
                        // current widened line.
                        skipFirst = false;
                    }
                    else
                    {
                        // Otherwise the corner becomes the intersection, and the current line is
                        // trimmed to start there so the next corner is measured from it.
                        result.Add(pt);
                        last = new Line2d(pt,last.B);
                    }
                    result.ClipEndCross(removePoints);
                }

                ++i;
            }
                
            // A closed result is closed by repeating its own first point. An open one adds the far
            // end of the last widened segment; that segment is recomputed with both flags false
            // unless metEnd is set. With Count 2 the loop never runs and endline is still
            // StartLine.
            if( closed)
                result.Add(result[0]);
            else
            {
                if (!metEnd)
                    last = endline.Expand(width, false, false);
                // Add final point
                result.Add(last.B);
            }
            return result;
        }

        /// <summary>
        /// Collects one point per segment whose intersection with line lies on both, in segment
        /// order.
        /// </summary>
        public ICollection<Point2d> Intersect(Line2d line)
        {
            List<Point2d> crossings=new List<Point2d>();
            foreach (Line2d seg in Segments)
            {
                Point2d pt;
                IntersectionCode ic = (IntersectionCode)seg.Intersection( line, out pt );

                if (ic == IntersectionCode.OnAandB)
                {
                    crossings.Add(pt);
                }
            }
            return crossings;
        }
        /// <summary>
        /// Codes of 0 or below are discarded before the caller's test runs.
        /// </summary>
        public ICollection<Point2d> Intersect(Line2d line, Predicate<IntersectionCode> test)
        {
            List<Point2d> crossings = new List<Point2d>();
            if (Count < 2)
                return crossings;

            int i = 0;
            foreach (Line2d seg in Segments)
            {
                ++i;
                Point2d pt;
                IntersectionCode ic = (IntersectionCode)seg.Intersection(line, out pt);
                if (ic > 0 && test(ic))
                {
                    // Hits on this segment are taken directly. For the other codes the point
                    // counts only on the poly's extensions: before the start of segment 1 (nearer
                    // A) or past the end of the last segment (nearer B).
                    if (ic == IntersectionCode.OnA || ic == IntersectionCode.OnAandB)
                        crossings.Add(pt);
                    else
                    {
                        double dA = pt.DistanceTo(seg.A);
                        double dB = pt.DistanceTo(seg.B);
                        if (i == 1 && dA < dB)
                            crossings.Add(pt);
                        if (i == Count-1 && dA > dB)
                            crossings.Add(pt);
                    }
                }
            }
            return crossings;
        }

        /// <summary>
        /// For this poly's first and last segments, every hit the other poly reports is considered.
        /// A hit is kept when it is closer than the segment's length to both ends, or when it lies
        /// beyond the open end. For a segment of length 10, a point 3 from A and 7 from B is kept;
        /// a point 12 from A and 2 from B is kept only on the last segment.
        /// </summary>
        public ICollection<Point2d> Intersect(
            Poly2d poly, Predicate<IntersectionCode> test)
        {
            List<Point2d> pts = new List<Point2d>();

            int i = 0;
            foreach (Line2d seg in Segments)
            {
                ++i;
                bool start = i == 1;
                bool end = i == Count-1;
                if (start || end)
                {
                    var crossings = poly.Intersect(seg, ic=>true);
                    foreach (Point2d pt in crossings)
                    {
                        double dA = pt.DistanceTo(seg.A);
                        double dB = pt.DistanceTo(seg.B);
                        double dAB = seg.Abs();
                        if (dA < dAB && dB < dAB)
                            pts.Add(pt);
                        else if (start && dA < dB)
                            pts.Add(pt);
                        else if (end && dA > dB)
                            pts.Add(pt);
                    }
                }
                else
                {
                    // Interior segments keep only hits reported as OnB or OnAandB. Here this
                    // poly's segment is the line argument, so B is this segment.
                    var crossings = poly.Intersect(seg, ic => ic == IntersectionCode.OnB || ic == IntersectionCode.OnAandB);
                    pts.AddRange(crossings);
                }
            }
            return pts;
        }

        public bool InPolygon( Point2d pt )
        {
            // Points outside the cached bounding box are rejected before any segment is scanned.
            MinMax mm = MinMax;
            if (!mm.Contains(pt))
                return false;

            int n=0;

            // Counts signed crossings over PolygonSegments, so the ring is closed implicitly. The
            // half-open test A.Y <= y < B.Y makes a vertex at pt's height count for only one of
            // its two edges.
            foreach( Line2d l in PolygonSegments)
            {
                if( l.A.Y <= pt.Y )
                {
                    if( l.B.Y > pt.Y )
                        if( l.IsLeftOf(pt) > 0 )
                            ++n;
                }
                else if( l.B.Y <= pt.Y )
                {
                    if( l.IsLeftOf(pt) < 0 )
                        --n;
                }
            }
            // Any nonzero count is inside, which is the nonzero winding rule that BitmapArea's
            // FillMode.Winding also uses. Where a region is wound twice, n is 2, so this returns
            // true and InPolygonOdd returns false.
            return n!=0;
        }
        public bool InPolygonOdd(Point2d pt)
        {
            MinMax mm = MinMax;
            if (!mm.Contains(pt))
                return false;

            int n = 0;

            foreach (Line2d l in PolygonSegments)
            {
                if (l.A.Y <= pt.Y)
                {
                    if (l.B.Y > pt.Y)
                        if (l.IsLeftOf(pt) > 0)
                            ++n;
                }
                else if (l.B.Y <= pt.Y)
                {
                    if (l.IsLeftOf(pt) < 0)
                        --n;
                }
            }
            // The same count judged by parity, which is the even-odd rule.
            return (n&1)!=0;
        }

        /// <summary>
        /// Each point is replaced by its Point2d.Rotate result. The cache is cleared because the
        /// extent changes.
        /// </summary>
        public void Rotate(double dRads)
        {
            _mmCache = null;
            for (int i = 0; i < Count; ++i)
            {
                Point2d pt = _pts[i];
                _pts[i] = pt.Rotate(dRads);
            }
        }
        public void RotateAbout(Point2d ptAbout, double dRads)
        {
            _mmCache = null;
            for (int i = 0; i < Count; ++i)
            {
                Point2d pt = _pts[i];
                _pts[i] = pt.RotateAbout(ptAbout, dRads);
            }
        }
        /// <summary>
        /// Walks the segments, subtracting each length until one is longer than the remaining
        /// distance. With segments of length 3 and 4 and d = 5, the first gives d = 2 and the
        /// second returns its point at fraction 0.5. Zero-length segments never satisfy the test,
        /// which avoids dividing by zero.
        /// </summary>
        public Point2d PointAtDistance(double d)
        {
            if (_pts.Count == 0)
                return Point2d.Zero;
            if (d < 0)
                return _pts[0];
            foreach (Line2d l in Segments)
            {
                if (l.Abs() > d)
                    return l.PointAtFraction(d / l.Abs());
                d -= l.Abs();
            }
            // A distance at or beyond the arc length yields the last point.
            return _pts[_pts.Count - 1];
        }

        public bool SplitX(double x, ICollection<Poly2d> left, ICollection<Poly2d> right)
        {
            if (left == null) throw new ArgumentNullException("left");
            if (right == null) throw new ArgumentNullException("right");
 
            // A poly wholly on one side is cloned into that side's collection, and the method
            // returns false.
            if (MinMax.IsLeftOf(x))
            {
                left.Add(Clone());
                return false;
            }
            if (MinMax.IsRightOf(x))
            {
                right.Add(Clone());
                return false;
            }
            var leftLines = new List<Line2d>();
            var rightLines = new List<Line2d>();
            var verticalLine = new Line2d(
                x, MinMax.Min.Y - 1.0, x, MinMax.Max.Y + 1.0);

            // Line2d.SplitX divides each segment at x, and the pieces are collected in segment
            // order so JoinLines can chain them back together.
            foreach (var line in Segments)
            {
                var leftNewLines = new List<Line2d>();
                var rightNewLines = new List<Line2d>();
                line.SplitX(x, leftNewLines, rightNewLines);

               foreach (var newLine in leftNewLines)
                   leftLines.Add(newLine);
               foreach (var newLine in rightNewLines)
                   rightLines.Add(newLine);
            }

            JoinLines(leftLines, left);
            JoinLines(rightLines, right);

            // Returns true unless exactly one piece was produced across both sides.
            return leftLines.Count + rightLines.Count != 1;
        }
        public Poly2d Clone()
        {
            // Point2d is a value type (it appears as Point2d?), so the clone shares no point
            // storage with this poly.
            return new Poly2d(this);
        }
        /// <summary>
        /// Extends the current poly while each line starts exactly where it ends, and starts a new
        /// poly otherwise. The match is exact, so (0,0)-(1,0), (1,0)-(2,0), (5,0)-(6,0) gives two
        /// polys. Polys are added to the collection in the order they were built.
        /// </summary>
        public static void JoinLines(IEnumerable<LineCurve2d> lines, ICollection<Poly2d> polys)
        {
            Poly2d last = null;
            foreach (var line in lines)
            {
                if (last != null && line.A == last.End)
                    last.Add(line.B);
                else
                {
                    if (last != null) polys.Add(last);
                    last = new Poly2d(new[] { line.A, line.B });
                }
            }
            if (last != null)
                polys.Add(last);
        }

        public static void JoinLines(IEnumerable<Line2d> lines, ICollection<Poly2d> polys)
        {
            Poly2d last = null;
            foreach (var line in lines)
            {
                if (last != null && line.A == last.End)
                    last.Add(line.B);
                else
                {
                    if (last != null) polys.Add(last);
                    last = new Poly2d(new[] { line.A, line.B });
                }
            }
            if (last != null)
                polys.Add(last);
        }

        #region Area Functions

        /// <summary>
        /// When set, GetArea uses this delegate for every Poly2d instance.
        /// </summary>
        private static Poly2d.AreaFunction _areaFunction = null;
        /// <summary>
        /// Guards the shared bitmap, pixel buffer and scale, so concurrent BitmapArea calls cannot
        /// overwrite each other's drawing.
        /// </summary>
        private static object _bitmapAreaSync = new Object();
        private static Bitmap _bmp = null;
        private static byte[] _values = null;
        private static int _scale = 0;


        /// <summary>
        /// Maps the bounding box onto a width × height pixel square, truncating to whole pixels.
        /// With a box from 0 to 10 and width 500, x = 5 maps to pixel 250.
        /// </summary>
        private static Point[] ToBox(
            Poly2d poly, MinMax mm, int width, int height)
        {
            Point[] result = new Point[poly.Count];
            int i = 0;
            foreach (Point2d pt in poly)
            {
                result[i++] = new Point(
                    (int)((pt.X - mm.Min.X) / mm.Width * width),
                    (int)((pt.Y - mm.Min.Y) / mm.Height * height));
            }
            return result;
        }

        /// <summary>
        /// Rasterises the polygon white on black into a scale × scale bitmap. It counts lit pixels
        /// and scales the lit fraction by the box area. With scale 500, 62,500 lit pixels gives a
        /// quarter of the box's area.
        /// </summary>
        public static double BitmapArea(Poly2d poly, int scale)
        {
            lock (_bitmapAreaSync)
            {
                // The bitmap and buffer sizes depend on scale, so a new scale discards both before
                // they are reallocated.
                if (_scale != scale)
                {
                    _bmp = null;
                    _values = null;
                    _scale = scale;
                }
                if (_bmp == null)
                    _bmp = new Bitmap(scale, scale, PixelFormat.Format24bppRgb);
                MinMax mm = poly.MinMax;
                Rectangle bmpRect = new Rectangle(0, 0, scale, scale);
                using (Graphics g = Graphics.FromImage(_bmp))
                {
                    g.FillRectangle(Brushes.Black, bmpRect);
                    g.FillPolygon(Brushes.White, ToBox(poly, mm, scale, scale), FillMode.Winding);
                    g.Flush();
                }
                // The pixels are copied out of the locked bitmap into the managed buffer, and the
                // lock is released before counting.
                BitmapData bmpData = _bmp.LockBits(
                    bmpRect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                IntPtr ptr = bmpData.Scan0;
                int count = bmpData.Stride * _bmp.Height;

                if (_values == null)
                    _values = new byte[count];

                Marshal.Copy(ptr, _values, 0, count);
                _bmp.UnlockBits(bmpData);

                long n = 0;
                // In 24-bit format each pixel takes three bytes. White sets all of them and black
                // none, so testing one byte per pixel (offset 2) is enough.
                for (int i = 2; i < _values.Length;i+=3 )
                {
                    if(_values[i]!=0)
                        ++n;
                }

                return (n / ((double)scale * (double)scale))*mm.Width*mm.Height;
            }
        }

        public static double PS2005Area(Poly2d poly)
        {
            double Ps2005Area = 0.0;
            Point2d Ptn;
            Point2d Ptn1;

            double PtnLen;
            double PtnAxis;
            double Th;
            double StartA;

            double Ang;
            double Hyp;
            double Cosa;

            // Builds a signed area as a fan of triangles around the centroid. Each vertex is
            // expressed in a frame whose x axis points at the first vertex, and angles are
            // measured from that axis.
            Point2d ptCentroid = poly.Centroid;

            double CosAxis, SinAxis;

            StartA = 0.0;
            // A repeated closing point is left out of the vertex count. Index n % count then wraps
            // back to vertex 0 on the last pass.
            int count = poly[0] == poly[poly.Count - 1] ? poly.Count - 1 : poly.Count;
            Ptn1 = poly[0] - ptCentroid;

            PtnAxis = Ptn1.Abs();
            // Guards against a first vertex at the centroid, which would otherwise divide by zero.
            if (PtnAxis < 0.00001)
            {
                PtnAxis = 1.0;
            }
            CosAxis = Ptn1.X / PtnAxis;
            SinAxis = Ptn1.Y / PtnAxis;

            for (int n = 1; n <= count; ++n)
            {
                Point2d pt = poly[n % count] - ptCentroid;
                Ptn = new Point2d(
                    pt.X * CosAxis + pt.Y * SinAxis,
                    pt.Y * CosAxis - pt.X * SinAxis
                );

                PtnLen = Ptn.X * Ptn.X + Ptn.Y * Ptn.Y;
                // A vertex within about 0.003 of the centroid is treated as being at unit
                // distance, which keeps the cosine division finite.
                if (PtnLen < 0.00001)
                {
                    PtnLen = 1.0;
                }
                Hyp = Math.Sqrt(PtnLen);
                // Th is the squared distance from (Hyp, 0) to Ptn, so the law of cosines gives
                // Cosa = 1 - Th / (2·Hyp²), which equals Ptn.X / Hyp.
                Th = (Hyp - Ptn.X) * (Hyp - Ptn.X) + Ptn.Y * Ptn.Y;
                Cosa = 1.0 - Th / (2.0 * PtnLen);

                // The clamp keeps Acos inside its domain despite rounding.
                Cosa = Math.Max(-0.99999, Cosa);
                Cosa = Math.Min(0.99999, Cosa);
                Ang = Math.Acos(Cosa);
                // Acos gives only 0 to pi, so points below the axis are reflected to give a full 0
                // to 2·pi angle.
                if (Ptn.Y < 0.0) Ang = 2.0 * Math.PI - Ang;
                // The first angle fixes StartA at 0 or 2*pi, depending on which half-turn the
                // winding starts in. The closing return to the first vertex is then forced back onto the same reference,
                // so the sum of sin(Ang - StartA) triangles closes the fan.
                if (n == 1) //initialise first line so that 0.0<Ang<2PI and simplify code after loop
                {
                    if (Ang > Math.PI) StartA = 2.0 * Math.PI; else StartA = 0.0;
                }
                if (n == count)
                {
                    if (StartA > Math.PI) Ang = 2.0 * Math.PI; else Ang = 0.0;
                }

                //calculate result
                Ps2005Area += 0.5 * Hyp * PtnAxis * Math.Sin(Ang - StartA);

                // The current vertex becomes the previous one, so the next triangle uses this
                // radius and angle.
                StartA = Ang;
                PtnAxis = Hyp;
                Ptn1 = Ptn;
            }

            return Ps2005Area;
        }
        /// <summary>
        /// Shoelace sum of the A × B cross products over all segments, plus the closing edge when
        /// the ends differ. The result is signed by winding direction, and it reads poly[0], so at
        /// least one point is required.
        /// </summary>
        public static double CrossProductArea(Poly2d poly)
        {
            double sum = 0.0;
            foreach (Line2d line in poly.Segments)
                sum += line.A.Cross(line.B);
            if (poly[0] != poly[poly.Count - 1])
                sum += poly[poly.Count - 1].Cross(poly[0]);
            return sum * 0.5;
        }
        /// <summary>
        /// Samples n uniform points in the bounding box and scales the inside fraction by the box
        /// area. With a 4 × 5 box and 250 of 1000 samples inside, the estimate is 5. With n = 0 the
        /// division gives NaN.
        /// </summary>
        public static double MonteCarloArea(Poly2d poly, int n)
        {
            MinMax mm = poly.MinMax;
            RandomNumberGenerator rng = RandomNumberGenerator.Create();
            double numInside = 0.0;
            for (int i = 0; i < n; ++i)
            {
                Point2d pt = RandomPoint(rng, mm);
                if (poly.InPolygon(pt))
                    ++numInside;
            }
            return (mm.Width * mm.Height) * numInside / n;
        }
        private static Point2d RandomPoint(RandomNumberGenerator rng, MinMax mm)
        {
            double x = RandomDouble(rng) * mm.Width + mm.Min.X;
            double y = RandomDouble(rng) * mm.Height + mm.Min.Y;
            return new Point2d(x, y);
        }
        private static double RandomDouble(RandomNumberGenerator rng)
        {
            var bytes = new byte[4];
            rng.GetBytes(bytes);
            uint uI = BitConverter.ToUInt32(bytes, 0);
            // Divides by 2^32 rather than uint.MaxValue, so the result lies in [0, 1) and a sample
            // never lands on the box's far edge.
            return (double)uI / (double)(((ulong)uint.MaxValue+1));
        }

        /// <summary>
        /// Static, so it changes area calculation for every poly; passing null restores the
        /// built-in choice.
        /// </summary>
        public static void SetAreaFunction(AreaFunction function)
        {
            _areaFunction = function;
        }

        /// <summary>
        /// Compares each segment with every later non-adjacent one (j starts at i + 2), since
        /// neighbours always share a vertex. The first and last segments are skipped as a pair
        /// because they meet when the ring closes. The quadratic cost is why GetArea only runs this
        /// on small polys.
        /// </summary>
        private static bool HasCrossings(Poly2d poly)
        {
            List<Line2d> segs = new List<Line2d>(poly.Segments);
            for (int i = 0; i < segs.Count; ++i)
            {
                Line2d seg1 = segs[i];
                for (int j = i+2; j < segs.Count; ++j)
                {
                    if (i == 0 && j == segs.Count - 1)
                        continue;
                    Line2d seg2 = segs[j];
                    Point2d pt;
                    // Relies on the IntersectionCode ordering: OnAandB and any codes after it
                    // count as a crossing.
                    if ((IntersectionCode)seg1.Intersection(seg2, out pt) >= IntersectionCode.OnAandB)
                        return true;
                }
            }
            return false;
        }

        public delegate double AreaFunction(Poly2d poly);

        /// <summary>
        /// The cross-product path is used only when Count is strictly below this value.
        /// </summary>
        public static int MaxAreaCrossingCount
        {
            get { return 20; }
        }
        public bool HasQuickArea
        {
            // Mirrors the choice GetArea makes when no area delegate is set.
            get { return Count < MaxAreaCrossingCount && !HasCrossings(this); }
        }
        public double GetQuickArea()
        {
            return CrossProductArea(this);
        }
        public double GetSlowArea()
        {
            return BitmapArea(this, 500);
        }

        /// <summary>
        /// Precedence is the delegate, then the cross-product formula for fewer than 20 points with
        /// no crossings, then rasterisation at 500 × 500. The formula is only valid for a simple
        /// polygon, so self-crossing or larger polys fall through to the bitmap.
        /// </summary>
        public double GetArea()
        {
            if (_areaFunction != null)
                return _areaFunction(this);
            if( Count<MaxAreaCrossingCount )
            {
                if( !HasCrossings(this) )
                    return CrossProductArea(this);
            }
            return BitmapArea(this, 500);
        }

        #endregion

        /// <summary>
        /// Douglas–Peucker style simplification: the end points are kept, and the farthest point
        /// beyond tolerance in each span is added until none remains.
        /// </summary>
        public Poly2d Thin(double tolerance)
        {
            var tp = new IndexPoly(this);
            tp.Refine(tolerance);
            return new Poly2d(tp.Points);
        }

        /// <summary>
        /// Clears the cached box so it is rebuilt on the next read.
        /// </summary>
        internal void Invalidate()
        {
            _mmCache = null;
        }

        /// <summary>
        /// Its invariant is an ascending list of indexes into the source. Each inserted index lies
        /// strictly between its neighbours, so the order holds.
        /// </summary>
        private class IndexPoly
        {
            private Poly2d _source;
            private List<Int32> _indexes = new List<int>();

            public IndexPoly(Poly2d source)
            {
                _source = source;
                // An empty source gets no indexes, while a one-point source gets [0, 0]; the
                // Points property collapses that pair to one point.
                if (source.Count > 0)
                {
                    _indexes.Add(0);
                    _indexes.Add(source.Count - 1);
                }
            }

            public IEnumerable<Point2d> Points
            {
                get
                {
                    Point2d? last = null;
                    foreach (var i in _indexes)
                    {
                        Point2d pt = _source[i];
                        // Consecutive indexes that resolve to equal points are emitted once. An
                        // unrefined closed ring with index list [0, n - 1] therefore yields a
                        // single point.
                        if (last != null && pt == last)
                            continue;
                        yield return (Point2d)(last = pt);
                    }
                }
            }

            public Point2d this[int i]
            {
                get { return _source[_indexes[i]]; }
            }

            /// <summary>
            /// Returns the interior point farthest from the chord between the span's ends, provided
            /// it lies strictly beyond tolerance, or null otherwise. Adjacent indexes have no
            /// interior, and on ties the first point is kept.
            /// </summary>
            public int? MaxOffset(int segmentIndex, double tolerance)
            {
                int von = _indexes[segmentIndex];
                int nach = _indexes[segmentIndex + 1];
                if (von == (nach - 1))
                    return null;

                Point2d a = _source[von];
                Point2d b = _source[nach];
                double maxDist = tolerance;
                int? maxIndex = null;
                for (int i = von + 1; i < nach; ++i)
                {
                    Point2d p = _source[i];
                    double dist = p.DistanceToLine(a, b);

                    if (dist <= maxDist)
                        continue;

                    maxIndex = i;
                    maxDist = dist;
                }
                return maxIndex;
            }

            /// <summary>
            /// After an insert, i is not advanced, so the new left half is examined next. The loop
            /// ends because every span shrinks. Indexes [0, 9] with point 4 farthest become [0, 4,
            /// 9], and the span 0 to 4 is checked next.
            /// </summary>
            public void Refine(double tolerance)
            {
                int i = 0;
                while (i < (_indexes.Count-1))
                {
                    int? maxOffs = MaxOffset(i, tolerance);
                    if (maxOffs == null)
                    {
                        ++i;
                    }
                    else
                    {
                        _indexes.Insert(i + 1, maxOffs.Value);
                    }
                }
            }
        }


        #region IList<Point2d> Members

        /// <summary>
        /// The explicit interface indexer forwards to the public one, so writes through an IList
        /// reference also clear the cache.
        /// </summary>
        Point2d System.Collections.Generic.IList<Point2d>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }

        #endregion
    }
}
