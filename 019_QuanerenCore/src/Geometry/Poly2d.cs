/*
 * Represents an ordered list of 2D points as an editable polyline that can also be read as a
 * polygon, and answers geometric questions about it: lengths, areas, centroid, distances,
 * containment, intersections, offsetting, thinning, splitting and trimming. Mutating methods reset
 * or adjust the lazily filled caches for arc length, area, bounds and centroid and, except for the
 * Points setter, raise CollectionChanged. Query methods build Line2d segments on the fly from
 * consecutive points, through Segments or, for polygon tests, through PolygonSegments, which adds
 * the closing edge. GetArea uses a cross-product sum for small non-crossing shapes and otherwise
 * rasterizes the shape into one static bitmap shared under a lock. Points is the only
 * data-contract member, and its setter resets every cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// Under the data contract only members marked DataMember are written, which in this class is
    /// Points; the cache fields are also marked NonSerialized for the binary formatter.
    /// </summary>
    [Serializable]
    [DataContract(Name = "Polyline", Namespace = "http://quaneren.com/xml/geometry")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    public class Poly2d : ContinuousGeometry, INotifyCollectionChanged,
        IList<Point2d>
    {

        /// <summary>
        /// Holds a growing, ordered list of indexes into a source polyline, starting with just the
        /// first and last index, and refines it by inserting the index of the point that deviates
        /// most from each chord until no skipped point is beyond tolerance. Thin reads the kept
        /// points back through Points.
        /// </summary>
        private class IndexPoly
        {
            private readonly Poly2d _source;
            private readonly List<int> _indexes = new List<int>();

            public IndexPoly(Poly2d source)
            {
                _source = source;
                if (source.Count > 0)
                {
                    _indexes.Add(0);
                    _indexes.Add(source.Count - 1);
                }
            }

            /// <summary>
            /// Yields the referenced points in index order and drops a point equal to the one just
            /// yielded, so a one-point source, whose index list is 0 and 0, yields a single point.
            /// </summary>
            public IEnumerable<Point2d> Points
            {
                get
                {
                    Point2d? last = null;
                    foreach (var index in _indexes)
                    {
                        var pt = _source[index];
                        if (last == null || pt != last.Value)
                        {
                            yield return pt;
                        }
                        last = pt;
                    }
                }
            }

            public Point2d this[int i]
            {
                get { return _source[_indexes[i]]; }
            }

            /// <summary>
            /// Returns the index of the interior point between the two kept indexes that lies
            /// farthest from the line through them, as measured by DistanceToLine, or null when the
            /// indexes are adjacent or no interior point is farther than tolerance. Because dMax
            /// starts at tolerance, a point only wins by strictly exceeding it.
            /// </summary>
            public int? MaxOffset(int segmentIndex, double tolerance)
            {
                int i1 = _indexes[segmentIndex];
                int i2 = _indexes[segmentIndex + 1];
                if (i1 == i2 - 1)
                {
                    return null;
                }
                var a = _source[i1];
                var b = _source[i2];
                double dMax = tolerance;
                int? iMax = null;
                for (int i = i1 + 1; i < i2; ++i)
                {
                    var c = _source[i];
                    var d = c.DistanceToLine(a, b);
                    if (d > dMax)
                    {
                        iMax = i;
                        dMax = d;
                    }
                }
                return iMax;
            }

            /// <summary>
            /// Walks the kept chords left to right; when a chord has an outlying point, its index
            /// is inserted and the same segmentIndex is examined again, now covering the shorter
            /// first half. Each insertion lies strictly between two kept indexes, so the loop ends.
            /// Example with tolerance 0.5 and points (0,0),(1,1),(2,0): chord 0 to 2 has (1,1) at
            /// distance 1, so index 1 is inserted and both new chords are adjacent.
            /// </summary>
            public void Refine(double tolerance)
            {
                int segmentIndex = 0;
                while (segmentIndex < _indexes.Count - 1)
                {
                    var maxOffset = MaxOffset(segmentIndex, tolerance);
                    if (maxOffset == null)
                    {
                        segmentIndex++;
                        continue;
                    }
                    _indexes.Insert(segmentIndex + 1, maxOffset.Value);
                }
            }
        }

        /// <summary>
        /// Signature for a method that computes an area from a poly, such as the static PS2005Area
        /// and CrossProductArea.
        /// </summary>
        public delegate double AreaFunction(Poly2d poly);

        /// <summary>
        /// Point-count limit below which GetArea and HasQuickArea may use the exact cross-product
        /// sum; polys with this many points or more go to the bitmap estimate.
        /// </summary>
        public const int MaxAreaCrossingCount = 20;
        /// <summary>
        /// Backing list for all points; every accessor and mutator works on it directly, and the
        /// cached values are only valid for its current contents.
        /// </summary>
        private List<Point2d> _pts;
        public List<double> SegLen;
        /// <summary>
        /// _bmp, _values and _scale are shared by every instance and only touched inside BitmapArea
        /// under BitmapAreaSync; they are rebuilt when a different scale is requested.
        /// </summary>
        private static Bitmap _bmp;
        private static byte[] _values;
        private static int _scale;
        /// <summary>
        /// Centroid value, valid only while _hasValidCentroid is true.
        /// </summary>
        [NonSerialized] private Point2d _centroidCache;
        [NonSerialized] private bool _hasValidCentroid;
        /// <summary>
        /// Bounds cache; null means not yet computed. Add and Append(Poly2d) extend it instead of
        /// dropping it.
        /// </summary>
        [NonSerialized] private RectangularBounds _boundsCache;

        // Object which is safe for locking
        private static readonly object BitmapAreaSync = new object();

        [DataMember]
        public IEnumerable<Point2d> Points
        {
            // Returns a read-only wrapper over the live list, so later edits to this poly show
            // through it.
            get { return _pts.AsReadOnly(); }
            set
            {
                // Resets every cache, including the -1 sentinels for arc length and area, before
                // the new list is installed.
                InvalidateCaches();
                // first copy points in a new values object, then attempt to overwrite values member
                // this is done to ensure all points are correct before attempt to add(partial failure can occur, when overwriting during enumerating)
                var copied = new List<Point2d>(value);
                _pts = copied;
            }
        }

        /// <summary>
        /// -1 marks arc length and area as not yet computed; real values are zero or positive, so
        /// the getters tell the two apart with a sign test.
        /// </summary>
        [NonSerialized] private double _arcLengthCache = -1.0;
        [NonSerialized] private double _areaCache = -1.0;

        /// <summary>
        /// Forwards to the backing List&lt;Point2d&gt;, which reports false.
        /// </summary>
        public bool IsReadOnly => ((ICollection<Point2d>)_pts).IsReadOnly;

        public Poly2d()
        {
            _pts = new List<Point2d>();
        }

        /// <summary>
        /// Routes through the checked constructor, so a two-point input gets the short-line
        /// adjustment below.
        /// </summary>
        public Poly2d(ICollection<Point2d> points)
            : this(points.AsEnumerable(), false)
        {
        }

        public Poly2d(IEnumerable<Point2d> points, bool ignoreCheck = false)
        {
            _pts = new List<Point2d>(points);
            // Only an exact two-point line is checked; longer polys and callers passing
            // ignoreCheck keep their points unchanged.
            if (ignoreCheck || _pts.Count != 2)
            {
                return;
            }
            // Check for lines that are too small to measure accurately, adjust them a tiny bit
            if (_pts[0].IsWithinCircle(_pts[1], 0.001))
            {
                // The end is moved to lie 0.011 from the start along the original direction,
                // falling back to +X when the two points coincide. Example: (0,0),(0.0005,0)
                // becomes (0,0),(0.011,0).
                var diff = (_pts[1] - _pts[0]).Unit();
                if (diff == Point2d.Zero)
                {
                    diff = new Point2d(1, 0);
                }
                _pts[1] = _pts[0] + (diff * 0.011);
            }
        }

        public bool IsEmpty => _pts.Count == 0;
        public int Count => _pts.Count;

        /// <summary>
        /// Start and End need at least one point; StartLine and EndLine need at least two,
        /// otherwise the list indexer throws.
        /// </summary>
        public Point2d Start => _pts[0];
        public Point2d End => _pts.Last();
        public Line2d StartLine => new Line2d(_pts[0], _pts[1]);
        public Line2d EndLine => new Line2d(_pts[_pts.Count - 2], _pts[_pts.Count - 1]);

        /// <summary>
        /// Same test GetArea uses to pick the exact cross-product area over the bitmap estimate.
        /// </summary>
        public bool HasQuickArea => Count < MaxAreaCrossingCount && !HasCrossings(this);

        public Poly2d WithStart(Point2d start)
        {
            // Copies the points, replaces the first, and builds the result through the ICollection
            // constructor, so the two-point adjustment applies to it; this poly is unchanged.
            var newList = _pts.Select(point => new Point2d(point)).ToList();
            newList[0] = start;
            return new Poly2d(newList);
        }

        public Poly2d WithEnd(Point2d end)
        {
            // Same as WithStart but replaces the last point.
            var newList = _pts.Select(point => new Point2d(point)).ToList();
            newList[newList.Count - 1] = end;
            return new Poly2d(newList);
        }

        /// <summary>
        /// Keeps the first point and then each point that is not within tolerance of the last point
        /// kept, so each comparison is against the kept list, not the raw predecessor. Example with
        /// tolerance 0.001 and x values 0, 0.0006, 0.0012: 0.0006 is dropped as close to 0, and
        /// 0.0012 is kept because it is 0.0012 from 0. Empty input gives an empty list.
        /// </summary>
        public static IEnumerable<Point2d> RemoveDuplicatePoints(IEnumerable<Point2d> points, double tolerance = .001)
        {
            var newPoints = new List<Point2d>();
            var pointsList = points as IList<Point2d> ?? points.ToList();
            if (!pointsList.Any())
            {
                return newPoints;
            }
            newPoints.Add(pointsList.First());
            foreach (var point in pointsList.Skip(1))
            {
                if (!point.IsWithinCircle(newPoints.Last(), tolerance))
                {
                    newPoints.Add(point);
                }
            }
            return newPoints;
        }

        public Poly2d(params Point2d[] ptsIn)
        {
            // Copies the points as given; unlike the IEnumerable constructor it does not adjust a
            // very short two-point line.
            _pts = new List<Point2d>(ptsIn.Length);
            foreach (Point2d pt in ptsIn)
            {
                _pts.Add(pt);
            }
        }
        /// <summary>
        /// Copies points and all cached values, so the copy answers GetArcLength, GetArea,
        /// GetBounds and GetCentroid without recomputing; the bounds go into a new
        /// RectangularBounds instead of the same object.
        /// </summary>
        public Poly2d(Poly2d poly) :
            this(poly, poly._arcLengthCache, poly._areaCache, poly._boundsCache,
            poly._hasValidCentroid, poly._centroidCache)
        {
        }
        /// <summary>
        /// Seeds the caches directly for the copy constructor and Transform; pass -1 for arc length
        /// or area and null for bounds to leave them uncomputed.
        /// </summary>
        protected Poly2d(IEnumerable<Point2d> poly, double arcLength, double area,
            RectangularBounds bounds, bool hasValidCentroid, Point2d centroid)
        {
            _pts = new List<Point2d>(poly);
            _arcLengthCache = arcLength;
            _areaCache = area;
            _boundsCache = bounds == null ? null : new RectangularBounds(bounds);
            _hasValidCentroid = hasValidCentroid;
            _centroidCache = centroid;
        }

        public Poly2d(int nInitCapacity)
        {
            // Empty poly with reserved list capacity.
            _pts = new List<Point2d>(nInitCapacity);
        }

        // Returns the result of the poly as an array of data. 
        public Point2d[] ToArray()
        {
            return _pts.ToArray();
        }

        // Copy the data of this poly to the target array at the target index position 
        public void CopyTo(Point2d[] array, int index)
        {
            _pts.CopyTo(array, index);
        }

        #region IEnumerable implementation

        public IEnumerator<Point2d> GetEnumerator()
        {
            // Hands out the backing list's enumerator, so changing the list while enumerating
            // throws InvalidOperationException.
            return _pts.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        //==========================================================================
        public void Append(Poly2d poly)
        {
            // Expand bounds rect if necessary
            if (_boundsCache != null)
            {
                // Keeps a bounds cache only when both polys already have one; if the appended poly
                // has none, the cache is dropped and recomputed on demand.
                _boundsCache = poly._boundsCache != null ? new RectangularBounds(_boundsCache.Min, _boundsCache.Max, poly._boundsCache.Min, poly.GetBounds().Max) : null;
            }
            // Arc length, area and centroid are reset because the joined shape changes them,
            // including the new step from the old end to the appended start.
            _arcLengthCache = -1.0;
            _areaCache = -1.0;
            _hasValidCentroid = false;
            _pts.AddRange(poly);
            // The event's starting index is the old count, the position of the first appended
            // point.
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, poly.ToList(), _pts.Count - poly.Count));
        }
        //========================================================================== 
        public void Append(Poly2d poly, int startIndex, int length)
        {
            InvalidateCaches();
            // Copies poly[startIndex] through poly[startIndex + length - 1]; the indexer throws if
            // that range runs past the source.
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                _pts.Add(poly[i]);
            }
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, poly.Skip(startIndex).Take(length).ToList(), _pts.Count - length));
        }
        //==========================================================================
        public void Append(IEnumerable<Point2d> poly)
        {
            InvalidateCaches();
            // Materializes the input once so the points added and the points reported are the
            // same, even for a lazy sequence.
            var added = poly.ToList();
            _pts.AddRange(added);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, _pts.Count - added.Count));
        }
        //==========================================================================

        public void Append(IEnumerable<Point2d> enumerablePoly, int startIndex)
        {
            InvalidateCaches();
            // i counts skipped points and stops growing once it reaches startIndex, after which
            // every remaining point is added. Example: startIndex 2 on a, b, c, d appends c and d.
            int i = 0;
            var poly = enumerablePoly.ToList();

            foreach (Point2d pt in poly)
            {
                if (i >= startIndex)
                {
                    _pts.Add(pt);
                }
                else
                {
                    i++;
                }
            }
            var added = poly.Skip(startIndex).ToList();
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, _pts.Count - added.Count));
        }
        //==========================================================================
        public void Append(IEnumerable<Point2d> enumerablePoly, int startIndex, int length)
        {
            InvalidateCaches();
            int i = 0;
            // Reuses the input when it is already a list; points at positions startIndex to
            // startIndex + length - 1 are added, and the loop stops at the first position past
            // that range.
            var poly = enumerablePoly as IList<Point2d> ?? enumerablePoly.ToList();
            foreach (Point2d pt in poly)
            {
                if (i >= startIndex)
                {
                    if (i >= startIndex + length)
                    {
                        break;
                    }
                    _pts.Add(pt);
                }
                i++;
            }
            var added = poly.Skip(startIndex).Take(length).ToList();
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, _pts.Count - added.Count));
        }
        //==========================================================================
        public void Add(Point2d value)
        {
            // Extends the existing bounds to include the new point instead of discarding them; the
            // other caches are reset.
            if (_boundsCache != null)
            {
                _boundsCache = new RectangularBounds(_boundsCache.Min, _boundsCache.Max, value);
            }
            _arcLengthCache = -1.0;
            _areaCache = -1.0;
            _hasValidCentroid = false;
            _pts.Add(value);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
        }
        //==========================================================================
        public void Add(double x, double y)
        {
            // Same steps as Add(Point2d) for a point built from the coordinates.
            var value = new Point2d(x, y);
            if (_boundsCache != null)
            {
                _boundsCache = new RectangularBounds(_boundsCache.Min, _boundsCache.Max, value);
            }
            _arcLengthCache = -1.0;
            _areaCache = -1.0;
            _hasValidCentroid = false;
            _pts.Add(value);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
        }
        //==========================================================================
        public void Insert(int index, Point2d value)
        {
            // The Add event carries no index here, unlike InsertRange.
            InvalidateCaches();
            _pts.Insert(index, value);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
        }
        //==========================================================================
        public void InsertRange(int index, ICollection<Point2d> c)
        {
            InvalidateCaches();
            // Copies the collection so the inserted items and the event's item list are the same
            // snapshot.
            var added = new List<Point2d>(c);
            _pts.InsertRange(index, added);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, index));
        }
        //==========================================================================
        public bool Remove(Point2d value)
        {
            // Caches are reset and a Remove event is raised whether or not a matching point was
            // found; the return value tells the two apart. List.Remove drops only the first equal
            // point.
            var result = _pts.Remove(value);
            InvalidateCaches();
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value));
            return result;
        }
        //==========================================================================
        public void RemoveAt(int index)
        {
            InvalidateCaches();
            // Reads the point before removal so the event can carry it.
            var point = _pts[index];
            _pts.RemoveAt(index);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, point));
        }
        //==========================================================================
        public Boolean Contains(Point2d value)
        {
            return _pts.Contains(value);
        }
        //==========================================================================
        public void Clear()
        {
            _pts.Clear();
            InvalidateCaches();
            // Reset is raised because the removed points are not listed.
            RaiseCollectionChanged(NotifyCollectionChangedAction.Reset);
        }
        //==========================================================================
        public Int32 IndexOf(Point2d value)
        {
            return (_pts.IndexOf(value));
        }
        //==========================================================================
        public override Int32 GetHashCode()
        {
            // Combines the points in order, so polys that Equals calls equal hash the same.
            int hash = 17;
            foreach (Point2d pt in _pts)
                hash = unchecked(hash * 31 + pt.GetHashCode());
            return (hash);
        }
        //==========================================================================
        public override string ToString()
        {
            // Needs at least one point. The first point uses its default ToString and the rest use
            // the round-trip format, separated by single spaces.
            var stbReturn = new StringBuilder(_pts[0].ToString());

            for (int i = 1; i < Count; i++)
            {
                stbReturn.AppendFormat(" {0:R}", _pts[i]);
            }
            return stbReturn.ToString();
        }
        //==========================================================================
        public override bool Equals(object obj)
        {
            // Reference-equal objects match at once; otherwise any ICollection<Point2d>, not only
            // a Poly2d, matches when it has the same count and exactly equal points in the same
            // order. A poly and its reverse are not equal.
            if (base.Equals(obj))
            {
                return (true);
            }
            var ptsOther = obj as ICollection<Point2d>;
            if ((ptsOther == null) || (ptsOther.Count != Count))
            {
                return (false);
            }
            int iPt = 0;
            foreach (Point2d ptIn in (IEnumerable<Point2d>)obj)
            {
                if (_pts[iPt++] != ptIn)
                {
                    return (false);
                }
            }
            return (true);
        }
        //==========================================================================
        public bool IsLine(double tolerance)
        {
            // Fewer than two points never counts as a line. Otherwise every point, including both
            // ends, must be within tolerance of the Line2d from Start to End as its DistanceTo
            // measures.
            if (Count < 2)
            {
                return false;
            }
            var test = new Line2d(Start, End);
            foreach (Point2d pt in _pts)
            {
                if (test.DistanceTo(pt) > tolerance)
                {
                    return false;
                }
            }
            return true;
        }
        //==========================================================================
        public double DistanceToStart(Point2d pt)
        {
            return pt.DistanceTo(_pts[0]);
        }
        //==========================================================================
        public double DistanceToEnd(Point2d pt)
        {
            return pt.DistanceTo(_pts[Count - 1]);
        }
        //==========================================================================
        public double DistanceToIndex(Point2d pt, int i)
        {
            return (pt.DistanceTo(_pts[i]));
        }
        //==========================================================================
        public double DistanceTo(Point2d pt)
        {
            // Stays at Double.MaxValue for an empty poly.
            double min = Double.MaxValue;

            if (Count == 1) // Special case where poly is only a single point
            {
                min = _pts[0].DistanceTo(pt);
            }
            else if (Count > 1)
            {
                // With two or more points the result is the smallest distance to any segment, as
                // Line2d.DistanceTo measures it.
                for (int i = 1; i < Count; ++i)
                {
                    var l = new Line2d(_pts[i - 1], _pts[i]);
                    double d = l.DistanceTo(pt);
                    if (d < min)
                        min = d;
                }
            }

            return (min);
        }
        public Line2d GetSegment(int i)
        {
            // Clamps the index into 0 to Count - 2, so with four points index 7 gives segment 2
            // and index -1 gives segment 0. Needs at least two points.
            if (i < 0)
                i = 0;
            else if (i > Count - 2)
                i = Count - 2;

            return new Line2d(this[i], this[i + 1]);
        }
        public int ClosestSegment(Point2d pt)
        {
            // Returns -1 when there are no segments; on equal distances the earlier segment wins
            // because only a strictly smaller distance replaces the best.
            int iIndex = 0;
            int iMin = -1;
            double dMin = Double.MaxValue;
            foreach (Line2d l in Segments)
            {
                double d = l.DistanceTo(pt);
                if (d < dMin)
                {
                    iMin = iIndex;
                    dMin = d;
                }
                iIndex++;
            }
            return iMin;
        }
        public int ClosestSegment(Line2d pt)
        {
            // Same search using the distance between two lines.
            int iIndex = 0;
            int iMin = -1;
            double dMin = Double.MaxValue;
            foreach (Line2d l in Segments)
            {
                double d = l.DistanceTo(pt);
                if (d < dMin)
                {
                    iMin = iIndex;
                    dMin = d;
                }
                iIndex++;
            }
            return iMin;
        }

        //==========================================================================
        public Poly2d FilterAllCrossings()
        {
            // Keeps a segment, drops every following segment up to and including the first later
            // one that crosses it, then reconnects the survivors with Unsegments. Example: if
            // segment 1 crosses segment 4, segments 2, 3 and 4 are dropped and the result runs
            // along segment 1, then steps from its end to the start of segment 5.
            return (new Poly2d(Unsegments(FilterPairs(IsCrossing, Segments)), false));
        }
        //==========================================================================
        private static bool AHitsB(Line2d a, Line2d b)
        {
            // r90 is perpendicular to a's direction V.
            var r90 = new Point2d(-a.V.Y, a.V.X);      // 90 degrees rotated

            // dCross is the parameter along b, in units of b.V, where b meets the infinite line
            // through a. For parallel lines the divisor is zero; the resulting infinity or NaN
            // fails the range test, so parallel segments never hit.
            double dCross = (a.A - b.A).Dot(r90) / b.V.Dot(r90);

            // Strict bounds mean that touching at either end of b does not count.
            return ((dCross > 0) && (dCross < 1));
        }
        //==========================================================================
        private static bool IsCrossing(Line2d a, Line2d b)
        {
            // A crossing needs each segment to meet the other strictly inside its own span.
            return (AHitsB(a, b) && AHitsB(b, a));
        }
        //========================================================================== 
        public static IEnumerable<Point2d> Unsegments(IEnumerable<Line2d> lines)
        {
            // Yields each line's start unless it equals the previous line's end, then the last
            // line's end, so a connected chain of n lines gives n + 1 points and a gap between
            // lines becomes a straight step. No lines give no points.
            Point2d? lastOut = null;
            foreach (Line2d l in lines)
            {
                if (!lastOut.HasValue || l.A != lastOut.Value)
                {
                    yield return (l.A);
                }
                lastOut = l.B;
            }
            if (lastOut.HasValue)
            {
                yield return (lastOut.Value);
            }

            yield break;
        }
        //==========================================================================
        public static IEnumerable<T> FilterPairs<T>(Func<T, T, bool> isPair, IEnumerable<T> values)
        {
            // After yielding an item, SkipTo advances the enumerator to the first later item
            // paired with it, and the next MoveNext steps past that partner too. Without a
            // partner, SkipTo returns an enumerator over the items it consumed, so they are still
            // yielded in order. Each kept item may scan the rest of the sequence, so the work can
            // grow with the square of the length.
            var ts = values.GetEnumerator();
            while (ts.MoveNext())
            {
                yield return (ts.Current);
                ts = SkipTo(isPair, ts.Current, ts);
            }
            yield break;
        }
        //==========================================================================
        private static IEnumerator<T> SkipTo<T>(Func<T, T, bool> isPair, T t, IEnumerator<T> ts)
        {
            // Records each consumed item so it can be replayed when no partner is found; on a
            // match the original enumerator is returned positioned on the partner.
            var lstSkipped = new List<T>();
            while (ts.MoveNext())
            {
                lstSkipped.Add(ts.Current);

                if (isPair(t, ts.Current))
                {
                    return (ts);
                }
            }
            return (lstSkipped.GetEnumerator());
        }
        //==========================================================================
        public Poly2d Expand(double width)
        {
            bool bClosed;
            // w bounds the forward search and the mitre length; width itself, with its sign, is
            // passed to Line2d.Expand.
            double w = Math.Abs(width);
            {
                Point2d ptFirst = this.First();
                // The poly counts as closed when its ends lie within 0.011 of each other; a closed
                // poly gets a joined corner at its start instead of two open ends. Needs at least
                // two points so that there is a first offset segment.
                bClosed = ptFirst.IsWithinCircle(this.Last(), 0.011);
            }

            // compute expanded segments
            var lstPts = new List<Point2d>(Points.Count());
            // Each segment is offset on its own; the loop below joins neighbours, trims overlaps
            // and cuts out inner loops that the offsets create.
            var lstSegs = (from s in Segments
                           select s.Expand(width, false, false)).ToList();

            Point2d ptLast = lstSegs[0].A;
            lstPts.Add(ptLast);
            // i only moves forward, by one to the next offset segment or by a jump to an
            // intersecting segment, so the walk ends.
            for (int i = 0; i < lstSegs.Count - 1;)
            {
                // Find point of closest interection for all forward intersections
                double dClosestInt = Double.MaxValue;
                int iClosestSeg = -1;
                Point2d ptClosestInt = Point2d.InvalidPoint;
                // For the first segment of a closed poly the last offset segment is left out of
                // the search, since the closing corner is joined separately after the loop.
                int iEnd = (bClosed && (i == 0)) ? lstSegs.Count - 1 : lstSegs.Count;
                for (int j = i + 1; j < iEnd; ++j)
                {
                    Point2d ptInt;
                    if (lstSegs[i].IsIntersecting(lstSegs[j], out ptInt))
                    {
                        double d = ptLast.DistanceTo(ptInt);
                        if (d < dClosestInt)
                        {
                            dClosestInt = d;
                            iClosestSeg = j;
                            ptClosestInt = ptInt;
                        }
                    }
                    // Limit intersection search to within width of segment end
                    if (lstSegs[j].Length > w)
                    {
                        break;
                    }
                }

                // Use closest intersection to extend or trim last point
                if (iClosestSeg == -1)
                {
                    // No intersection found besides direct next
                    ptLast = lstSegs[i].B;
                    // Offset ends that already meet within 0.011 are joined directly.
                    if (ptLast.IsWithinCircle(lstSegs[i + 1].A, 0.011))
                    {
                        lstPts.Add(lstSegs[i].B);
                    }
                    else
                    {
                        // Extend or trim end
                        Point2d ptInt;
                        // Only the point Intersection writes is used, not its returned code.
                        lstSegs[i].Intersection(lstSegs[i + 1], out ptInt);
                        ptLast = lstSegs[i].B;
                        // A meeting point farther than w from the segment end would make a long
                        // spike, so the corner is bevelled instead: segment i is extended by w at
                        // its end, segment i + 1 by w at its start, and both ends are added.
                        // Otherwise the meeting point becomes the mitred corner.
                        if (ptLast.DistanceTo(ptInt) > w)
                        {
                            Line2d lSegi = lstSegs[i].WithExtensions(0, w);
                            Line2d lSegi1 = lstSegs[i + 1].WithExtensions(w, 0);
                            lstPts.Add(lSegi.B);
                            ptLast = lSegi.B;
                            if (!ptLast.IsWithinCircle(lSegi1.A, 0.011))
                            {
                                lstPts.Add(lSegi1.A);
                            }
                        }
                        else
                        {
                            lstPts.Add(ptInt);
                        }
                    }
                    i++;
                }
                else
                {
                    // Extend/trim end of last segment
                    lstPts.Add(ptClosestInt);
                    // Jumping to the intersecting segment drops the offset segments in between,
                    // removing the loop they formed.
                    i = iClosestSeg;
                }
            }
            // For a closed poly the first point is replaced by, and the last point set to, the
            // meeting point of the last and first offset segments, so the result is closed too.
            if (bClosed)
            {
                Point2d ptInt;
                lstSegs.Last().Intersection(lstSegs.First(), out ptInt);
                lstPts[0] = ptInt;
                lstPts.Add(ptInt);
            }
            else
            {
                lstPts.Add(lstSegs.Last().B);
            }
            // A single output point cannot form a poly, so the input points go into the exception
            // message.
            if (lstPts.Count == 1)
            {
                var sb = new StringBuilder();
                sb.Append(string.Format("One point poly when expanding. Width: {0}, Poly2d:", width));
                foreach (Point2d p in this)
                {
                    sb.Append(string.Format(" ({0}, {1})", p.X, p.Y));
                }
                throw new InvalidOperationException(sb.ToString());
            }
            if (lstPts.Count == 2)
            {
                // A two-point result gets its midpoint inserted so the caller receives at least
                // three points.
                lstPts.Insert(1, (lstPts[0] + lstPts[1]) / 2);
            }
            return new Poly2d(lstPts);
        }
        //==========================================================================
        public ICollection<Point2d> Intersect(Line2d line)
        {
            // Only points lying on both the segment and the line, code OnAandB, are kept.
            var result = new List<Point2d>();
            foreach (var segment in Segments)
            {
                Point2d ptInt;
                if (segment.Intersection(line, out ptInt) == IntersectionCode.OnAandB)
                {
                    result.Add(ptInt);
                }
            }
            return (result);
        }
        public ICollection<Point2d> Intersect(Line2d line, Predicate<IntersectionCode> test)
        {
            var result = new List<Point2d>();
            // Fewer than two points give no segments; the end-segment checks below rely on i
            // counting from 1.
            if (Count < 2)
            {
                return result;
            }
            int i = 0;
            foreach (var segment in Segments)
            {
                // i is the one-based segment number, so the last segment has number Count - 1.
                i++;
                Point2d ptInt;
                IntersectionCode intCode = segment.Intersection(line, out ptInt);
                // test sees every code except InputWasPoint. A point off the segment is kept only for the
                // end segments: from the first when nearer segment.A, from the last when nearer
                // segment.B. So the poly acts as if extended past its two ends.
                if ((intCode != IntersectionCode.InputWasPoint) && test(intCode))
                {
                    // Points on the segment itself, codes OnA and OnAandB, are kept for any
                    // segment once test accepts them.
                    if ((intCode == IntersectionCode.OnA) || (intCode == IntersectionCode.OnAandB))
                    {
                        result.Add(ptInt);
                    }
                    else
                    {
                        var distA = ptInt.DistanceTo(segment.A);
                        var distB = ptInt.DistanceTo(segment.B);
                        if ((i == 1) && (distA < distB))
                        {
                            result.Add(ptInt);
                        }
                        if ((i == Count - 1) && (distA > distB))
                        {
                            result.Add(ptInt);
                        }
                    }
                }
            }
            return (result);
        }
        //==========================================================================
        public ICollection<Point2d> Intersect(Poly2d poly)
        {
            return Intersect(poly, point => true);
        }
        //==========================================================================
        public ICollection<Point2d> Intersect(Poly2d poly, Predicate<IntersectionCode> test)
        {
            var result = new List<Point2d>();
            int i = 0;
            foreach (var segment in Segments)
            {
                i++;
                // first and last are both true for a two-point poly, which has a single segment.
                bool first = i == 1;
                bool last = i == Count - 1;
                // End segments of this poly ask the other poly with the caller's test, which may
                // return points beyond either poly's ends; those are then limited to this segment
                // itself, or to the extension before the start of the first segment or after the
                // end of the last.
                if (first || last)
                {
                    // Check Intersect function, but filter points that don't fall on line segment
                    foreach (var ptInt in poly.Intersect(segment, test))
                    {
                        var distA = ptInt.DistanceTo(segment.A);
                        var distB = ptInt.DistanceTo(segment.B);
                        // A point counts as on the segment when it is nearer than the segment's
                        // length to both of its ends.
                        var dist = segment.Length;
                        // Verify intersection falls on segment
                        if ((distA < dist) && (distB < dist))
                        {
                            result.Add(ptInt);
                        }
                        // Add first poly segment, only if closer to first point in segment
                        else if (first && (distA < distB))
                        {
                            result.Add(ptInt);
                        }
                        // Add last poly segment, only if closer to last point in segment
                        else if (last && (distA > distB))
                        {
                            result.Add(ptInt);
                        }
                    }
                }
                else
                {
                    // Line up between endpoints, so only get intersections between them
                    var ptsInt = poly.Intersect(segment, intCode => intCode == IntersectionCode.OnAandB);
                    result.AddRange(ptsInt);
                }
            }
            return (result);
        }
        //==========================================================================
        public bool Intersects(Poly2d poly)
        {
            // Stops at the first segment that strictly crosses a segment of the other poly; unlike
            // Intersect, no end extensions are considered.
            foreach (var segment in Segments)
            {
                if (poly.Intersect(segment, intCode =>
                    intCode == IntersectionCode.OnAandB).Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        //==========================================================================
        public bool InButNotOnPolygon(Point2d pt, double tolerance = 0.01)
        {
            // First test if in bound rectangle
            if (!GetBounds().ContainsExcludingEdge(pt, 0.01))
            {
                return false;
            }

            // nCount adds one for each edge spanning pt.Y with pt to its left and subtracts one
            // when pt is to its right; the point is inside when the sum is not zero. The bounds
            // test above uses a fixed 0.01 margin whatever tolerance is, and PolygonSegments
            // supplies the closing edge of an open poly.
            int nCount = 0;
            foreach (var line in PolygonSegments)
            {
                // First see if point pt is on the current segment
                if ((Math.Abs(line.A.Y - line.B.Y) <= tolerance) && (Math.Abs(line.A.Y - pt.Y) <= tolerance)
                    && (pt.X >= Math.Min(line.A.X, line.B.X) - tolerance) && (pt.X <= Math.Max(line.A.X, line.B.X) + tolerance)
                    || pt.IsWithinCircle(line.A, tolerance) || pt.IsWithinCircle(line.B, tolerance))
                {
                    // Points within tolerance of a horizontal edge or of any vertex count as on
                    // the outline, so they are not inside.
                    return false;
                }

                // Edges that do not span pt.Y are skipped; the half-open test, one end at or below
                // and the other above, keeps a vertex exactly at pt.Y from counting for both edges
                // meeting there.
                if ((line.A.Y <= pt.Y && line.B.Y <= pt.Y) || (line.A.Y > pt.Y && line.B.Y > pt.Y))
                {
                    continue;
                }

                switch (line.IsLeftOf(pt))
                {
                    case LeftOfCode.Right:
                        --nCount;
                        break;
                    case LeftOfCode.On:
                        return false;
                    case LeftOfCode.Left:
                        ++nCount;
                        break;
                    default:
                        // Any other LeftOfCode value throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return nCount != 0;
        }
        public bool InPolygon(RectangularBounds bounds)
        {
            // Only the four corners are tested, each with the default tolerances, and all must be
            // inside.
            if (InPolygon(bounds.Min))
            {
                if (InPolygon(new Point2d(bounds.Min.X, bounds.Max.Y)))
                {
                    if (InPolygon(bounds.Max))
                    {
                        if (InPolygon(new Point2d(bounds.Max.X, bounds.Min.Y)))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        //==========================================================================
        public bool InPolygon(Point2d pt,
            double windingTolerance = 0.0,
            double edgeTolerance = 0.00,
            bool treatPointsOnPolygonAsInPolygon = false)
        {
            // Quick reject against the bounds grown by edgeTolerance on every side.
            if (!GetBounds().Inflate(new Point2d(edgeTolerance, edgeTolerance)).Contains(pt))
            {
                return false;
            }

            // Winding number: an upward edge with pt on its left adds one, a downward edge with pt
            // on its right subtracts one, and a non-zero total means inside. windingTolerance
            // widens the band of heights at which an edge counts as spanning pt.Y.
            int winding = 0;
            foreach (var line in PolygonSegments)
            {
                // Optionally treat our points on the polygon as in the polygon
                if (treatPointsOnPolygonAsInPolygon && line.IsPointOnLineSegment(pt, edgeTolerance))
                {
                    return true;
                }
                if (line.A.Y <= pt.Y + windingTolerance)
                {
                    if (line.B.Y > pt.Y - windingTolerance && line.IsLeftOf(pt) == LeftOfCode.Left)
                    {
                        ++winding;
                    }
                }
                else
                {
                    if (line.B.Y <= pt.Y + windingTolerance && line.IsLeftOf(pt) == LeftOfCode.Right)
                    {
                        --winding;
                    }
                }
            }

            return winding != 0;
        }
        //==========================================================================
        // Rotate Poly counter-clockwise around origin
        //==========================================================================
        public void Rotate(double dRads)
        {
            // Only the bounds and centroid caches are cleared; arc length and area do not change
            // under rotation.
            _boundsCache = null;
            _hasValidCentroid = false;
            for (int i = 0; i < Count; ++i)
            {
                Point2d ptCur = this[i];
                _pts[i] = ptCur.Rotate(dRads);
            }
            RaiseCollectionChanged(NotifyCollectionChangedAction.Reset);
        }
        //==========================================================================
        // Rotate Poly about a point counter-clockwise
        //==========================================================================
        public void RotateAbout(Point2d ptAbout, double dRads)
        {
            // As in Rotate, only bounds and centroid are cleared, since rotation about any point
            // keeps lengths and area.
            _boundsCache = null;
            _hasValidCentroid = false;
            for (int i = 0; i < Count; ++i)
            {
                Point2d ptCur = this[i];
                _pts[i] = ptCur.RotateAbout(ptAbout, dRads);
            }
            RaiseCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        /// <summary>
        /// IndexerName gives the indexer the property name FromIndex for languages that see it as a
        /// named property.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("FromIndex")]
        public Point2d this[int i]
        {
            get { return _pts[i]; }
            set
            {
                // Any replacement resets every cache and raises Replace carrying the new and old
                // points.
                InvalidateCaches();
                var old = _pts[i];
                _pts[i] = value;
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Replace, value, old));
            }
        }

        Point2d IList<Point2d>.this[int index]
        {
            // Forwards to the public indexer so cache resets and events are the same through
            // IList.
            get { return this[index]; }
            set { this[index] = value; }
        }

        public IEnumerable<Line2d> Segments
        {
            get
            {
                // Built lazily from the list on each step: n points give n - 1 segments, and fewer
                // than two give none. Indexing the list instead of using its enumerator means
                // editing the poly while iterating does not throw but changes the segments
                // produced.
                for (int i = 1; i < _pts.Count; ++i)
                {
                    yield return new Line2d(_pts[i - 1], _pts[i]);
                }
            }
        }
        public IEnumerable<Point2d> Reverse
        {
            get
            {
                // Lazily yields the points from last to first without copying them.
                for (int i = _pts.Count - 1; i >= 0; i--)
                {
                    yield return _pts[i];
                }
            }
        }
        public IEnumerable<Line2d> PolygonSegments
        {
            get
            {
                // Same segments as Segments plus a closing edge from the last point back to the
                // first unless the two are exactly equal, so open and closed polys give the same
                // outline. Needs at least one point, since _pts[0] is read even when no segment
                // was produced.
                for (int i = 1; i < _pts.Count; ++i)
                {
                    yield return new Line2d(_pts[i - 1], _pts[i]);
                }
                if (_pts[0] != _pts[_pts.Count - 1])
                {
                    yield return new Line2d(_pts[_pts.Count - 1], _pts[0]);
                }
            }
        }

        public Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            // Uses the first segment that passes within 0.01 of the point, so a point at a shared
            // vertex takes the earlier segment; throws ArgumentException when no segment
            // qualifies.
            foreach (var line in Segments)
            {
                if (line.IsPointOnLine(point, .01))
                {
                    return line.GetPerpendicularLineAtPoint(point, length);
                }
            }
            throw new ArgumentException("Point not found on polyline.", "point");
        }

        //==========================================================================
        // Return the point counter-clockwise distance units along polyline,
        // first point if distance is not positive, last point if larger than polyline
        //========================================================================== 
        public Point2d PointAtDistance(double d)
        {
            // An empty poly gives Point2d.Zero.
            if (_pts.Count == 0)
            {
                return Point2d.Zero;
            }
            if (d <= 0)
            {
                return _pts[0];
            }
            // Subtracts each whole segment length until d falls inside a segment. Example with
            // segment lengths 3 and 4: d = 5 skips the first, leaving 2, which gives the point
            // halfway along the second.
            foreach (Line2d l in Segments)
            {
                if (l.Length > d)
                {
                    return l.PointAtFraction(d / l.Length);
                }
                d -= l.Length;
            }
            return _pts[_pts.Count - 1];
        }
        //==========================================================================
        // Split out points on either side of an x value
        //==========================================================================
        public bool SplitX(double x, out ICollection<Poly2d> left, out ICollection<Poly2d> right)
        {
            left = new List<Poly2d>();
            right = new List<Poly2d>();

            // Trivial left/right rejection
            if (GetBounds().IsLeftOf(x))
            {
                // Entirely on one side: a clone goes to that side and false reports that nothing
                // was split.
                left.Add(Clone());
                return false;
            }
            if (GetBounds().IsRightOf(x))
            {
                right.Add(Clone());
                return false;
            }

            // These lists collect the segment pieces on each side; their combined count decides
            // the result, which is false only when there is exactly one piece.
            var listLeft = new List<Line2d>();
            var listRight = new List<Line2d>();

            // Split each line segment and collect left right list
            foreach (Line2d l in Segments)
            {
                ICollection<Line2d> left2, right2;
                // Pieces are appended in segment order, so JoinLines can rejoin consecutive pieces
                // on the same side.
                l.SplitX(x, out left2, out right2);
                listLeft.AddRange(left2);
                listRight.AddRange(right2);
            }

            // Join line segments
            JoinLines(listLeft, left);
            JoinLines(listRight, right);

            // Return true if this poly2d actually split
            return !(listLeft.Count + listRight.Count == 1);
        }
        //==========================================================================
        public Poly2d Clone()
        {
            // Copies points and caches through the copy constructor; CollectionChanged subscribers
            // are not carried over.
            return new Poly2d(this);
        }

        #region Private Methods
        private static void JoinLines(IEnumerable<Line2d> lines, ICollection<Poly2d> joined)
        {
            // Starts a new poly whenever a line's start is not exactly equal to the current poly's
            // end, so pieces separated by a stretch on the other side of the split become separate
            // polys.
            Poly2d polyCur = null;
            foreach (Line2d l in lines)
            {
                if (polyCur != null && (l.A == polyCur.End))
                {
                    polyCur.Add(l.B);
                }
                else
                {
                    if (polyCur != null)
                    {
                        joined.Add(polyCur);
                    }
                    polyCur = new Poly2d(l.A, l.B);
                }
            }
            if (polyCur != null)
            {
                joined.Add(polyCur);
            }
        }

        //==========================================================================
        // Converts an entire polygon into an array of points packed into a box 
        // with desired width and height
        //========================================================================== 
        private static Point[] ToBox(Poly2d poly, RectangularBounds mm, int width, int height)
        {
            // Maps each point linearly from the bounds into pixel coordinates from 0 to width and
            // 0 to height, truncating toward zero. Example: bounds starting at x 0 with width 10
            // and a 500-pixel width put x = 2.5 at column 125. BitmapArea returns before calling
            // this when the bounds area is not positive, which keeps the divisions valid.
            var result = new Point[poly.Count];
            int index = 0;
            foreach (Point2d ptCur in poly)
            {
                result[index++] = new Point(
                    (int)(((ptCur.X - mm.Min.X) / mm.Width) * width),
                    (int)(((ptCur.Y - mm.Min.Y) / mm.Height) * height));
            }
            return result;
        }
        #endregion  
        //========================================================================== 
        // Port of published C algorithms for computing arbitrary polygonal area.
        //========================================================================== 
        public static double PS2005Area(Poly2d poly)
        {
            // Measures angles around GetCentroid and works on a closed copy so the walk ends on a
            // repeat of the first vertex.
            Point2d ptOrg = poly.GetCentroid();
            var polyFix = new Poly2d(poly);
            polyFix.Close();
            double sum = 0.0;
            double angle = 0.0;
            // The vertex walk ends at the closing point of the closed copy.
            int jStart = polyFix.Count;
            // p0 fixes the reference direction: every later vertex is rotated by its angle, so
            // angles are measured from the first vertex. A first vertex closer than 0.00001 to the
            // centre is given length 1 to avoid dividing by zero.
            Point2d p0 = poly[0] - ptOrg;
            double d0 = p0.Abs();
            if (d0 < .00001)
            {
                d0 = 1.0;
            }
            double cosA = p0.X / d0;
            double sinA = p0.Y / d0;

            for (int j = 1; j < jStart; ++j)
            {
                Point2d px = polyFix[j] - ptOrg;

                // pTransform is px rotated back by the first vertex's angle, using cosA and sinA.
                var pTransform = new Point2d(px.X * cosA + px.Y * sinA,
                                  px.Y * cosA - px.X * sinA);
                double pAbs = pTransform.X * pTransform.X + pTransform.Y * pTransform.Y;
                if (pAbs < .00001) pAbs = 1.0;
                double pMod = Math.Sqrt(pAbs);

                // The squared distance from pTransform to (pMod, 0) equals 2 r squared (1 - cos
                // angle), so cAngle is the cosine of the vertex's angle from the positive x axis.
                double tArgCos = (pMod - pTransform.X) * (pMod - pTransform.X)
                                  + pTransform.Y * pTransform.Y;
                double cAngle = 1.0 - tArgCos / (2.0 * pAbs);

                // Clamping keeps Acos inside its domain despite rounding.
                cAngle = Math.Max(-.99999, cAngle);
                cAngle = Math.Min(.99999, cAngle);

                double angle2 = Math.Acos(cAngle);
                // Acos gives 0 to pi; a negative y moves the angle into the lower half, giving a
                // full 0 to 2 pi range.
                if (pTransform.Y < 0.0)
                {
                    angle2 = 2 * Math.PI - angle2;
                }
                // The sweep starts at 0 or 2 pi, whichever side the second vertex is nearer, and
                // at the last vertex the angle snaps back to that same side, so the sweep closes
                // without jumping across the 0 and 2 pi seam.
                if (j == 1)
                {
                    if (angle2 > Math.PI)
                    {
                        angle = 2 * Math.PI;
                    }
                    else
                    {
                        angle = 0.0;
                    }
                }

                if (j == (jStart - 1))
                {
                    if (angle > Math.PI)
                    {
                        angle2 = 2 * Math.PI;
                    }
                    else
                    {
                        angle2 = 0.0;
                    }
                }

                // Each step adds the signed triangle between the centre and two consecutive
                // vertices: half of the two radii times the sine of the angle between them.
                sum += .5 * pMod * d0 * Math.Sin(angle2 - angle);

                angle = angle2;
                d0 = pMod;
            }

            return (sum);
        }
        //========================================================================== 
        // Straight away port of a published algorithm for computing an arbitrary 
        // polygon's area.
        //========================================================================== 
        public static double CrossProductArea(Poly2d poly)
        {
            double area = 0;
            foreach (var segment in poly.Segments)
            {
                // Signed sum of cross products of consecutive vertices, with the closing term
                // added only when the first and last points are not exactly equal; needs at least
                // one point.
                area += segment.A.Cross(segment.B);
            }
            if (poly[0] != poly[poly.Count - 1])
            {
                area += poly[poly.Count - 1].Cross(poly[0]);
            }
            return area / 2;
        }
        public override double GetArcLength()
        {
            // Sums the distances between neighbouring points once and caches the total; fewer than
            // two points give 0.
            if (_arcLengthCache < 0)
            {
                double dLen = 0.0;
                for (int i = 0; i < Count - 1; ++i)
                {
                    dLen += _pts[i].DistanceTo(_pts[i + 1]);
                }
                _arcLengthCache = dLen;
            }
            return _arcLengthCache;
        }
        public override IEnumerable<double> GetIndividualArcLengths()
        {
            // Not cached; each call measures again, one length per segment.
            for (int i = 0; i < Count - 1; ++i)
            {
                yield return _pts[i].DistanceTo(_pts[i + 1]);
            }
        }

        /// <summary>
        /// Get the arc length of a given segment of this polyline.
        /// </summary>
        /// <param name="range">A range in Interval space spanning [0, 1] which denotes
        /// the segment of the polyline to return.</param>
        /// <returns>The arc length of the given segment.</returns>
        public double GetArcLength(Interval<double> range)
        {
            // Takes the fraction of the total between range.A and range.B; for range 0.25 to 0.75
            // and a total of 8 the result is 4. The range is not clamped to 0 to 1.
            return range.B * GetArcLength() - range.A * GetArcLength();
        }
        //==========================================================================
        // Compute and area for this polygon
        //==========================================================================
        public double GetArea()
        {
            if (_areaCache < 0)
            {
                // Fewer than three points enclose nothing.
                if (Count < 3)
                {
                    _areaCache = 0.0;
                }
                else if ((Count < MaxAreaCrossingCount) && !HasCrossings(this))
                {
                    // Exact and cheap for small polys without crossings; the absolute value drops
                    // the orientation.
                    _areaCache = Math.Abs(CrossProductArea(this));
                }
                else
                {
                    // Larger or self-crossing polys fall back to the raster estimate on a 500 by
                    // 500 bitmap; the result is cached until the next edit.
                    _areaCache = BitmapArea(this, 500);
                }
            }
            return (_areaCache);
        }
        //==========================================================================
        // Compute signed area, +CCW | -CW
        //==========================================================================
        public double GetSignedArea()
        {
            double dArea = 0;
            // A single point gives 0; an empty poly also gives 0, since Close leaves it empty and
            // the loop does not run.
            if (Points.Count() == 1)
            {
                return dArea;
            }

            //  See http://mathworld.wolfram.com/PolygonArea.html
            var tmpPoly = new Poly2d(this);
            tmpPoly.Close();
            for (int i = 0; i < tmpPoly.Count - 1; ++i)
            {
                Point2d p1 = tmpPoly[i];
                Point2d p2 = tmpPoly[i + 1];
                dArea += (p1.X * p2.Y - p2.X * p1.Y);
            }

            return dArea / 2.0;
        }
        public double GetQuickArea()
        {
            // Signed cross-product area with no crossing check and no caching, unlike GetArea.
            return CrossProductArea(this);
        }
        public double GetSlowArea()
        {
            // Always the unsigned raster estimate.
            return BitmapArea(this, 500);
        }
        //==========================================================================
        // Compute center of mass (not vertex average!)
        //==========================================================================
        public Point2d GetCentroid()
        {
            if (!_hasValidCentroid)
            {
                if (IsEmpty)
                {
                    _centroidCache = Point2d.Zero;
                }

                double totalLength = 0.0;
                var sum = Point2d.Zero;

                // Each segment's midpoint is weighted by its length, so the result is the balance
                // point of the outline as a wire. Example: (0,0),(2,0),(2,1) gives ((1,0) * 2 +
                // (2,0.5) * 1) / 3 = (1.333, 0.167).
                for (int i = 0; i < Count - 1; i++)
                {
                    var diff = _pts[i + 1] - _pts[i];
                    var segment_mid = (_pts[i] + _pts[i + 1]) / 2.0;
                    double len = diff.Abs();

                    totalLength += len;
                    sum += len * segment_mid;
                }

                // Zero total length, from an empty poly, a single point or only repeated points,
                // falls back to the first point or Point2d.Zero.
                if (totalLength.Equals(0.0))
                {
                    _centroidCache = IsEmpty ? Point2d.Zero : _pts[0];
                }
                else
                {
                    _centroidCache = sum / totalLength;
                }
                _hasValidCentroid = true;
            }
            return _centroidCache;
        }

        //==========================================================================
        // Cover a polygon with dots, count up printed pixels/dots for an area
        //==========================================================================
        public static double BitmapArea(Poly2d poly, int scale)
        {
            // The lock serializes all callers because they share one bitmap and one byte buffer.
            lock (BitmapAreaSync)
            {
                // A new scale drops the shared bitmap and buffer so both are rebuilt at that size.
                if (_scale != scale)
                {
                    _bmp = null;
                    _values = null;
                    _scale = scale;
                }
                if (_bmp == null)
                {
                    _bmp = new Bitmap(scale, scale, PixelFormat.Format24bppRgb);
                }

                RectangularBounds mm = poly.GetBounds();
                // Degenerate bounds, such as those of a horizontal or vertical line, have no area
                // to sample.
                if (mm.Area <= 0)
                {
                    return (0);
                }

                var rs = new Rectangle(0, 0, scale, scale);
                using (Graphics g = Graphics.FromImage(_bmp))
                {
                    // Black background and a white polygon filled with the winding rule, so
                    // overlapping loops are counted once.
                    g.FillRectangle(Brushes.Black, rs);
                    g.FillPolygon(Brushes.White, ToBox(poly, mm, scale, scale), FillMode.Winding);
                    g.Flush();
                }

                // Copies the raw pixel rows, including any stride padding, into the shared buffer,
                // which is reused while the scale stays the same.
                BitmapData bd = _bmp.LockBits(rs, ImageLockMode.ReadOnly,
                    PixelFormat.Format24bppRgb);
                IntPtr pt0 = bd.Scan0;
                int bytes = bd.Stride * _bmp.Height;
                if (_values == null)
                {
                    _values = new byte[bytes];
                }
                Marshal.Copy(pt0, _values, 0, bytes);
                _bmp.UnlockBits(bd);

                long countRed = 0;
                // In 24bpp each pixel takes 3 bytes and byte 2 of each is the red channel, which
                // is non-zero only where the polygon was filled.
                for (int i = 2; i < _values.Length; i += 3)
                {
                    if (_values[i] != 0)
                    {
                        countRed++;
                    }
                }
                // The filled fraction of the bitmap scales the bounds area. Example: 125000 of
                // 250000 pixels lit with bounds 4 by 2 gives 0.5 * 8 = 4.
                return countRed / ((double)scale * scale) * mm.Width * mm.Height;
            }
        }
        //==========================================================================
        // Returns the polygon's bounding box
        //==========================================================================
        public override RectangularBounds GetBounds()
        {
            // Computed from all points on first use and kept until an edit clears it; Add and
            // Append(Poly2d) may extend it instead.
            if (_boundsCache == null)
            {
                _boundsCache = new RectangularBounds(_pts);
            }
            return _boundsCache;
        }

        private static bool HasCrossings(Poly2d poly)
        {
            // Tests every qualifying pair of segments, so the cost grows with the square of the
            // point count; GetArea only calls it below MaxAreaCrossingCount points.
            var segs = new List<Line2d>(poly.Segments);
            for (int i = 0; i < segs.Count; i++)
            {
                Line2d lA = segs[i];
                for (int j = i + 2; j < segs.Count; j++)
                {
                    // Segment 0 is never tested against the last segment. Every other pair is
                    // tested only when at least one segment lies between them, so neighbours that
                    // share a corner are not reported.
                    if (i == 0 && j >= segs.Count - 1)
                    {
                        continue;
                    }
                    Line2d lB = segs[j];
                    Point2d ptInt;
                    // Any intersection code at or above OnA in the enum's order counts as a
                    // crossing.
                    if (lA.Intersection(lB, out ptInt) >= IntersectionCode.OnA)
                    {
                        return (true);
                    }
                }
            }
            return (false);

        }

        /// <summary>
        /// Reduce the number of items in a polyline by testing deviations of the midpoints of contiguous points against the poly.
        /// </summary>
        /// <param name="tolerance">The deviation tolerance of midpoints against the poly in inches hm, cm, or j.</param>
        /// <returns>A reduced poly, whose points are within the provided tolerance from the original.</returns>
        public Poly2d Thin(PositiveDouble tolerance)
        {
            // The index list starts with only the first and last points; Refine adds back the
            // points needed to stay within tolerance.
            var indexPoly = new IndexPoly(this);
            indexPoly.Refine(tolerance);
            // When only the two ends survive, their midpoint is inserted so the result still has
            // three points, as Expand also does.
            if (indexPoly.Points.Count() == 2)
            {
                var points = indexPoly.Points.ToList();
                points.Insert(1, (points[0] + points[1]) / 2);
                return new Poly2d(points);
            }
            return new Poly2d(indexPoly.Points, false);
        }
        internal void InvalidateCaches()
        {
            // Also zeroes the centroid value so no stale point remains alongside the cleared flag.
            _arcLengthCache = -1.0;
            _areaCache = -1.0;
            _boundsCache = null;
            _hasValidCentroid = false;
            _centroidCache = Point2d.Zero;
        }

        public override TransformResult Transform(ITransform2d transform)
        {
            // Fewer than two points cannot be transformed, and the result then reports failure
            // with no geometry.
            if (Count < 2)
            {
                return new TransformResult(false, null);
            }
            var transformedStart = transform.Transform(Start);
            var transformedEnd = transform.Transform(End);
            // Arc length and area are left uncomputed because a general transform can change them,
            // while bounds and centroid are transformed from this poly. Arguments are evaluated
            // left to right, so _hasValidCentroid is read before GetCentroid fills the cache; if
            // it was not computed yet, the copy is marked invalid and computes its own.
            var newPoly = new Poly2d(
                transform.Transform(this),
                -1.0, -1.0, GetBounds().Transform(transform),
                _hasValidCentroid, transform.Transform(GetCentroid()));
            // A poly closed within 0.001 that is still closed after the transform is snapped shut
            // again; Close replaces the last point through the indexer, which also resets the
            // copy's caches.
            if (Start.IsWithinCircle(End, 0.001) &&
                transformedStart.IsWithinCircle(transformedEnd, 0.001))
            {
                newPoly.Close();
            }
            return new TransformResult(true, newPoly);
        }

        public override ContinuousGeometry WithHeelExtension(double extension)
        {
            // Works on a copy, so this poly is unchanged; needs at least two points.
            var poly = new Poly2d(this);
            poly.ExtendHeel(extension);
            return poly;
        }

        public override ContinuousGeometry WithToeExtension(double extension)
        {
            // Works on a copy, so this poly is unchanged; needs at least two points.
            var poly = new Poly2d(this);
            poly.ExtendToe(extension);
            return poly;
        }

        public override ContinuousGeometry WithExtensions(double heelExtension, double toeExtension)
        {
            var poly = new Poly2d(this);
            poly.ExtendHeel(heelExtension);
            poly.ExtendToe(toeExtension);
            return poly;
        }

        #region ICollectionChanged Members and helper methods
        /// <summary>
        /// Raised synchronously by each edit, on the thread that made it.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void RaiseCollectionChanged(NotifyCollectionChangedAction action)
        {
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(action));
        }
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }
        #endregion

        public void AppendNonDuplicate(IEnumerable<Point2d> points, double tolerance)
        {
            using (var e = points.GetEnumerator())
            {
                // Empty input changes nothing.
                if (!e.MoveNext())
                    return;
                // An empty poly takes the first input point unconditionally.
                if (Count == 0)
                {
                    Add(e.Current);
                    if (!e.MoveNext())
                        return;
                }
                // Only leading input points within tolerance of the current last point are
                // skipped; once one point is far enough, it and all later points are added,
                // duplicates included. Example with tolerance 0.001, this ending at (0,0), and
                // input (0,0.0005),(1,0),(1,0): the first is skipped and both (1,0) are added.
                while (e.Current.IsWithinCircle(this[Count - 1], tolerance))
                {
                    if (!e.MoveNext())
                        return;
                }
                do
                {
                    // Add extends the bounds cache and raises one event per point.
                    Add(e.Current);
                } while (e.MoveNext());
            }
        }
        public void ExtendHeel(double extensionLength)
        {
            // Moves only the first point along the first segment's line by the amount
            // Line2d.ExtendHeel applies; needs at least two points and raises a Replace event.
            var l = new Line2d(this[0], this[1]);
            l = l.ExtendHeel(extensionLength);
            this[0] = l.A;
        }
        public void ExtendToe(double extensionLength)
        {
            // Moves only the last point along the last segment's line by the amount
            // Line2d.ExtendToe applies; needs at least two points and raises a Replace event.
            var l = new Line2d(this[Count - 2], this[Count - 1]);
            l = l.ExtendToe(extensionLength);
            this[Count - 1] = l.B;
        }

        /// <summary>
        /// Return the portion of the poly line between the specified start and end points of the given polypoly.
        /// Implied is a starting and ending segment to join up to start and end.
        /// </summary>
        /// <param name="start">start</param>
        /// <param name="end">end</param>
        /// <returns>A truncated polypoly representing the portion of the polypoly between the specified points, where
        /// the endpoints of the polypoly are connected to the start and end points to create a closed path starting from start and ending with end.</returns>
        public IEnumerable<Point2d> GetTrimmedPoly(Point2d start, Point2d end)
        {
            // Trivial cases
            if (Count == 0)
            {
                yield return start;
                yield return end;
                yield break;
            }
            if (Count == 1)
            {
                yield return start;
                yield return this[0];
                yield return end;
                yield break;
            }

            // Find which line segments are closest
            int iS = ClosestSegment(start);
            int iE = ClosestSegment(end);

            // If start and end are on the same segment, then ensure end is after start
            if (iS == iE)
            {
                var s = Segments.ElementAt(iS);
                // When end is not on the shared segment's line within 0.001, iE moves up so that
                // the segment's far vertex is emitted before end.
                if (end.DistanceToLine(s.A, s.B) > .001)
                {
                    iE++;
                }
                // And if originally closed, continue on after loop
                if (iS == 0)
                {
                    // For a poly closed within 0.011, start and end both on the first segment
                    // means going all the way round, so every vertex up to the last is emitted.
                    if (this[0].IsWithinCircle(this[Count - 1], .011))
                    {
                        iE = Count - 1;
                    }
                }
            }

            // If first point after start index is the same, don't add duplicate
            if (!this[iS + 1].IsWithinCircle(start, .001))
            {
                yield return start;
            }

            // Add all points between start p0 and end p1
            for (int i = iS + 1; i <= iE; ++i)
            {
                // Emits vertices iS + 1 to iE; if end's segment comes before start's, none are
                // emitted and only start and end remain. Example: on (0,0),(1,0),(2,0),(3,0),
                // start (0.5,0.1) and end (2.5,-0.1) map to segments 0 and 2 and give start,
                // (1,0), (2,0), end.
                yield return this[i];
            }
            yield return end;
        }

        public void Close()
        {
            // Empty polys stay empty. Ends within 0.005 are snapped so that the last point exactly
            // equals the first, otherwise the first point is appended; either way PolygonSegments
            // then adds no extra edge. Example: (0,0),(1,0),(0,0.003) ends with (0,0).
            if (Count > 0)
            {
                var start = this[0];
                var end = this[Count - 1];
                if (start.IsWithinCircle(end, 0.005))
                {
                    this[Count - 1] = start; // Sets slightly off value
                }
                else
                {
                    Add(start);
                }
            }
        }
        public IEnumerable<Point2d> Intersect(Curve2d other, double tolerance)
        {
            // Skips segments whose bounding box misses the other curve's, then turns each
            // remaining segment into a LineCurve2d and converts its intersection parameters into
            // points. The query is lazy and runs on enumeration.
            return (from segment in Segments
                    let asLineCurve = new LineCurve2d(segment)
                    where segment.GetBounds().Intersects(other.GetBounds())
                    from t in asLineCurve.GetIntersectionTvals(other, tolerance)
                    select asLineCurve.AtT(t));
        }

        public Point2d ClosestCurvePoint(Point2d point)
        {
            // Nearest point on the nearest segment; needs at least two points.
            return GetSegment(ClosestSegment(point)).ClosestCurvePoint(point);
        }

        public IEnumerable<Poly2d> Split(params double[] fractions)
        {
            // Duplicate fractions are removed and the rest sorted so pieces come out in order
            // along the poly.
            var sortedFractions = new List<double>(fractions.Distinct());
            sortedFractions.Sort();
            var polys = new List<Poly2d>();
            double arcLengthIncrement = 0.0;
            double totalArcLength = GetArcLength();
            // poly is the piece being built; it starts at Start and is closed off at each split
            // point.
            var poly = new Poly2d { Start };
            foreach (var segment in Segments)
            {
                double nextArcLengthIncrement = arcLengthIncrement + segment.Length;
                // The segment's interval runs from the arc length before it to the arc length
                // after it, both divided by the total, and decides through Contains which
                // fractions split this segment.
                var segmentTInterval = new OpenAInterval<double>(
                    arcLengthIncrement / totalArcLength, nextArcLengthIncrement / totalArcLength);
                var fractionsToSplitWith = from f in sortedFractions
                                           where segmentTInterval.Contains(f)
                                           select f;
                foreach (double fToSplitWith in fractionsToSplitWith)
                {
                    // The fractions on a poly describe points with arc length lengths from 0.0 - 1.0 of the total
                    // poly arc length.  Segments are collected, and the difference between their t values are computed.
                    // These diffs are used to compute where new points along the polys should be created.
                    double segmentNormalizedTVal =
                        (fToSplitWith - segmentTInterval.A) / (segmentTInterval.B - segmentTInterval.A);
                    // segmentNormalizedTVal rescales the fraction to 0 to 1 within this segment.
                    // Example: two segments of length 2 and fraction 0.25: the first segment
                    // covers 0 to 0.5, so t = 0.5 and the split point is its midpoint, giving
                    // pieces from Start to that midpoint and from there to the end.
                    var pt = new Point2d(segment.A.PointAtFraction(segment.B, segmentNormalizedTVal));
                    // Split points within 0.001 of the piece's end are not repeated.
                    if (pt.DistanceTo(poly.End) > 0.001)
                    {
                        poly.Add(pt);
                    }
                    // A piece with a single point is dropped rather than returned.
                    if (poly.Count > 1)
                    {
                        polys.Add(poly);
                    }
                    poly = new Poly2d { pt };
                }
                if (poly.Last().DistanceTo(segment.B) > 0.001)
                {
                    poly.Add(segment.B);
                }

                arcLengthIncrement = nextArcLengthIncrement;
            }
            if (poly.Count > 1)
            {
                polys.Add(poly);
            }
            // Fractions outside every segment's interval add no split.
            return polys.AsReadOnly();
        }

        public double ClosestFraction(Point2d point)
        {
            // Sums the lengths of the segments before the nearest one, plus the distance along it
            // to the nearest point, and divides by the total length. Example: two segments of
            // length 2 and a point beside the middle of the second give (2 + 1) / 4 = 0.75.
            double areaLength = GetArcLength();

            int closestSegmentIndex = ClosestSegment(point);
            double arcLengthFromStart = 0.0;
            for (int i = 0; i < closestSegmentIndex; ++i)
            {
                arcLengthFromStart += GetSegment(i).Length;
            }
            var closestSegment = GetSegment(closestSegmentIndex);
            Point2d closestPointOnSegment = closestSegment.ClosestCurvePoint(point);
            arcLengthFromStart += closestSegment.A.DistanceTo(closestPointOnSegment);

            return arcLengthFromStart / areaLength;
        }

        public double[] ClosestFractions(IEnumerable<Point2d> points)
        {
            return (points.Select(ClosestFraction)).ToArray();
        }

        public ReadOnlyCollection<double> GetSelfIntersectionFractions()
        {
            var fractions = new List<double>();

            var segmentList = Segments.ToList();
            double total = GetArcLength();
            double areaSoFar = 0;
            // Compares each segment with every non-adjacent segment in both directions, so each
            // crossing is reported twice: once at the fraction where the path passes it along the
            // earlier segment and once along the later one. Within one segment the fractions
            // follow the other segment's index, not their position, so the list is not sorted.
            for (int i = 0; i < segmentList.Count; ++i)
            {
                Line2d aSeg = segmentList[i];
                // Check previous
                for (int prev = 0; prev < i; ++prev)
                {
                    Line2d pSeg = segmentList[prev];
                    Point2d res;
                    if (aSeg.Intersection(pSeg, out res) == IntersectionCode.OnAandB &&
                        prev != i - 1)
                    {
                        // The fraction is the arc length to the start of this segment plus the
                        // distance along it to the crossing, divided by the total.
                        fractions.Add((areaSoFar + aSeg.A.DistanceTo(res)) / total);
                    }
                }
                // Check ahead
                for (var ahead = i + 1; ahead < segmentList.Count; ++ahead)
                {
                    Line2d aheadSeg = segmentList[ahead];
                    Point2d res;
                    if (aSeg.Intersection(aheadSeg, out res) == IntersectionCode.OnAandB &&
                        ahead != (i + 1))
                    {
                        fractions.Add((areaSoFar + aSeg.A.DistanceTo(res)) / total);
                    }
                }
                areaSoFar += aSeg.Length;
            }

            return fractions.AsReadOnly();
        }

        public override Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities)
        {
            // Passes this poly itself, not a copy, to the entity.
            return new PolyEntity(layer, secondaryLayers, this, seam, dynamicEntities);
        }

        public bool EqualWithTolerance(Poly2d other, double tolerance)
        {
            // Same count and each point within tolerance of the point at the same index; order
            // matters, so a reversed poly does not match.
            if (_pts.Count != other._pts.Count)
            {
                return false;
            }
            for (int i = 0; i < _pts.Count; ++i)
            {
                if (!_pts[i].IsWithinCircle(other._pts[i], tolerance))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
