using System;
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    [Serializable]
    public class Poly3d : IList<Point3d>
    {
        #region Construct

        List<Point3d> _pts;

        /// <summary>
        /// The getter returns the live internal list, not a copy. The setter replaces all points in
        /// place.
        /// </summary>
        public IEnumerable<Point3d> Points
        {
            set
            {
                var src = new List<Point3d>(value);
                _pts.Clear();
                _pts.AddRange(src);
            }
            get
            {
                return _pts;
            }
        }

        public Point3d[] ToArray()
        {
            return _pts.ToArray();
        }

        public bool IsEmpty
        {
            get
            {
                return _pts.Count == 0;
            }
        }

        public Poly3d()
        {
            _pts = new List<Point3d>();
        }

        public Poly3d(ICollection<Point3d> col)
        {
            _pts = new List<Point3d>(col);
        }

        public Poly3d(IEnumerable<Point3d> col)
        {
            _pts = new List<Point3d>(col);
        }        

        /// <summary>
        /// The array's elements are copied into a new list, so later changes to the array slot do
        /// not affect the poly.
        /// </summary>
        public Poly3d(params Point3d[] ptsIn)
        {
            _pts = new List<Point3d>(ptsIn.Length);
		    for (int i = 0; i < ptsIn.Length; i++)
		        _pts.Add(ptsIn[i]);
		}

        public Poly3d(Poly3d poly)
        {
            // The poly is enumerated into a new list, so later adds or removes on the source do
            // not affect this one.
            _pts = new List<Point3d>(poly);
        }

        public Poly3d(int nInitCapacity)
        {
            _pts = new List<Point3d>(nInitCapacity);
        }

        #endregion

        #region IList<Point3d> Members

        /// <summary>
        /// Return the Number of Points
        /// </summary>
        public int Count
        {
            get
            {
                return _pts.Count;
            }
        }

        /// <summary>
        /// Copy Points
        /// </summary>
        /// <param name="array">The Array to Copy to</param>
        /// <param name="index">The Index to begin Copying into</param>
        public void CopyTo(Point3d[] array, int index)
        {
            _pts.CopyTo(array, index);
        }

        /// <summary>
        /// Get Enumeration Interface
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator<Point3d> GetEnumerator()
        {
            return _pts.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Return False - the Data Stucture is Mutable
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // List<T> reports false here, so the poly is always writable through ICollection.
                return ((ICollection<Point3d>)_pts).IsReadOnly;
            }
        }

        /// <summary>
        /// Remove Indexed Point
        /// </summary>
        /// <param name="index">The Point Index</param>
        public void RemoveAt(int index)
        {
            _pts.RemoveAt(index);
        }

        /// <summary>
        /// Insert a Point at an Index
        /// </summary>
        /// <param name="index">The Index</param>
        /// <param name="value">Point3d value inserted</param>
        public void Insert(int index, Point3d value)
        {
            _pts.Insert(index, value);
        }

        /// <summary>
        /// Insert Many Points at Index
        /// </summary>
        /// <param name="index">The Index</param>
        /// <param name="c">The Points to Insert</param>
        public void InsertRange(int index, ICollection<Point3d> c)
        {
            // Points are inserted in the collection's order, beginning at index; index may equal
            // Count to append.
            _pts.InsertRange(index, c);
        }

        /// <summary>
        /// Remove the first Point that has the Specified Value
        /// </summary>
        /// <param name="value">The Point to Remove</param>
        /// <returns>True If the Point was Removed</returns>
        public bool Remove(Point3d value)
        {
            return _pts.Remove(value);
        }

        /// <summary>
        /// Determine if the Values is Contained in the Poly
        /// </summary>
        /// <param name="value">The Value</param>
        /// <returns>True if Poly contains the Specified Point</returns>
        public bool Contains(Point3d value)
        {
            return _pts.Contains(value);
        }

        /// <summary>
        /// Remove All Points
        /// </summary>
        public void Clear()
        {
            _pts.Clear();
        }

        /// <summary>
        /// Access the Index of a Point
        /// </summary>
        /// <param name="value">The Poin</param>
        /// <returns>The Index</returns>
        public int IndexOf(Point3d value)
        {
            return _pts.IndexOf(value);
        }

        /// <summary>
        /// Adds the points of a Poly onto this Poly
        /// </summary>
        /// <param name="poly">Poly to Append</param>
        public void Append(Poly3d poly)
        {
            // Appending goes through enumeration of poly, so its points are added in their current
            // order.
            _pts.AddRange(poly);
        }

        /// <summary>
        /// Appends the Points of a Collection
        /// </summary>
        /// <param name="poly">Collection to Append</param>
        public void Append(IEnumerable<Point3d> poly)
        {
            _pts.AddRange(poly);
        }

        /// <summary>
        /// Add a Point to the Poly
        /// </summary>
        /// <param name="value">The Point to Add</param>
        public void Add(Point3d value)
        {
            _pts.Add(value);
        }

        /// <summary>
        /// Add Coordinates as a Point
        /// </summary>
        /// <param name="x">X-Coordinate</param>
        /// <param name="y">Y-Coordinate</param>
        /// <param name="z">Z-Coordinate</param>
        public void Add(double x, double y, double z)
        {
            var p3d = new Point3d(x, y, z);
            _pts.Add(p3d);
        }

        /// <summary>
        /// Calculate a Hash Code
        /// </summary>
        /// <returns>The Hash Code of the Underlying Point List</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                foreach (var p in _pts)
                    hash = hash * 31 + p.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Create a String Denoting all Poitns in the Poly
        /// </summary>
        /// <returns>The String</returns>
        public override string ToString()
        {
            var bldr = new System.Text.StringBuilder(_pts.Count > 0 ? _pts[0].ToString() : string.Empty);

            for (int i = 1; i < Count; i++)
            {
                bldr.AppendFormat(" {0}", _pts[i]);
            }

            return bldr.ToString();
        }

        /// <summary>
        /// Determine if this Poly equals Another
        /// </summary>
        /// <param name="obj">The Other Poly</param>
        /// <returns>True if teh Polys are the same</returns>
        public override bool Equals(object obj)
        {
            // Any ICollection<Point3d> with the same count can compare equal, not only another
            // Poly3d. The comparison is order-sensitive, so a reversed copy is not equal.
            var col = obj as ICollection<Point3d>;
            if (col == null || col.Count != this.Count)
                return false;

            int n = 0;
            // This cast cannot fail once the ICollection cast has succeeded, because
            // ICollection<T> extends IEnumerable<T>.
            var polyThem = obj as IEnumerable<Point3d>;
            if (polyThem == null)
                return false;

            foreach (Point3d item in polyThem)
            {
                // n cannot run past the end, since the counts were checked equal above.
                if (this._pts[n++] != item)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Add an offset to a Poly
        /// </summary>
        /// <param name="lhs">The Poly</param>
        /// <param name="rhs">The Offset</param>
        /// <returns>The Poly Translated by the Specified Offset</returns>
        public static Poly3d operator+(Poly3d lhs, Point3d rhs)
        {
	        // This builds a new poly presized to the point count; lhs is left unchanged.
	        Poly3d poly = new Poly3d(lhs.Count);
            foreach (var p in lhs)
                poly.Add(p + rhs);
	        return poly;
        }

        /// <summary>
        /// Subtract an offset from a Poly
        /// </summary>
        /// <param name="lhs">The Poly</param>
        /// <param name="rhs">The Offset</param>
        /// <returns>The Poly Translated by the Negated Specified Offset</returns>
        public static Poly3d operator-(Poly3d lhs, Point3d rhs)
        {
            // Like operator+, this returns a new poly and leaves lhs unchanged.
            Poly3d poly = new Poly3d(lhs.Count);
            foreach (var p in lhs)
                poly.Add(p - rhs);
            return poly;
        }

        #endregion

        #region Indexer
        /// <summary>
        /// This sets the indexer's metadata name, so other .NET languages see FromIndex instead of
        /// the default Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("FromIndex")]
        public Point3d this[int i]
        {
            get
            {
                return _pts[i];
            }
            set
            {
                _pts[i] = value;
            }
        }
        #endregion

        #region Poly Specific
        /// <summary>
        /// Get An Enumerator for the Line Segments in a Poly
        /// </summary>
        public IEnumerable<Line3d> Segments
        {
            get
            {
                // Segments are produced lazily from the current list, so n points give n - 1
                // segments and fewer than two points give none. Changes made to the poly before
                // enumerating are seen.
                for (int i = 1; i < _pts.Count; i++)
                    yield return new Line3d(_pts[i - 1], _pts[i]);
            }
        }

        public IEnumerable<Point3d> Reverse
        {
            get
            {
                // This yields the points last to first without reordering the stored list.
                for (int i = _pts.Count - 1; i >= 0; i--)
                    yield return _pts[i];
            }
        }

        /// <summary>
        /// Returns The Start Point
        /// </summary>
        public Point3d Start
        {
            get
            {
                if (_pts.Count == 0)
                    throw new InvalidOperationException("There are no points on this poly so it does not have a start.");
                return _pts[0];
            }
        }

        /// <summary>
        /// Returns the End Point
        /// </summary>
        public Point3d End
        {
            get
            {
                if (_pts.Count == 0)
                    throw new InvalidOperationException("There are no points on this poly so it does not have an end.");
                return _pts[_pts.Count - 1];
            }
        }

        /// <summary>
        /// Returns the Last Segment
        /// </summary>
        public Line3d EndLine
        {
            get
            {
                if (_pts.Count < 2)
                    throw new InvalidOperationException("There are not enough points on this poly so it does not have an end line.");           
                return new Line3d(_pts[_pts.Count - 2], _pts[_pts.Count - 1]);
            }
        }

        /// <summary>
        /// Returns the Opening Line
        /// </summary>
        public Line3d StartLine
        {
            get
            {
                if (_pts.Count < 2)
                    throw new InvalidOperationException("There are not enough points on this poly so it does not have an end line.");
                return new Line3d(_pts[0], _pts[1]);
            }
        }

        /// <summary>
        /// Retrieve the i'th Segment of the Poly
        /// </summary>
        /// <param name="i">The Index</param>
        /// <returns>The Segment</returns>
        public Line3d GetSegment(int i)
        {
            // Valid indices run from 0 to Count - 2, so a poly with fewer than two points throws
            // for every i.
            if (i < 0 || i >= (this.Count - 1))
                throw new ArgumentOutOfRangeException("i");
            return new Line3d(this[i], this[i + 1]);
        }

        /// <summary>
        /// Calculate the Arc Length of a Poly
        /// </summary>
        public double ArcLength
        {
            get
            {
                // A poly with fewer than two points has an arc length of 0.
                double dArcLen = 0;
                foreach(var pts in Segments)
                    dArcLen += pts.Abs();
                return dArcLen;
            }
        }

        /// <summary>
        /// Walk a Poly to a Fractional Location and Return a Point
        /// </summary>
        /// <param name="d">The Fraction of the Length of the Poly</param>
        /// <returns>The Point at the Fraction</returns>
        public Point3d PointAtDistance(double d)
        {
            // An empty poly yields Point3d.Zero rather than throwing, unlike Start and End.
            if (_pts.Count == 0)
                return Point3d.Zero;
            // Negative distances clamp to the first point. Because of this, d stays at zero or
            // above inside the loop, so a zero-length segment never passes the strict > test and
            // is never divided by.
            if (d < 0)
                return _pts[0];

            foreach (var line in Segments)
            {
                // The comparison is strict, so a distance landing exactly on a vertex moves on to
                // the next segment at fraction 0, which is the same point.
                if (line.Abs() > d)
                    return line.PointAtFraction(d / line.Abs());
                d -= line.Abs();
            }
            // Reached when d is at or beyond the total length, or when there is only one point;
            // both clamp to the last point.
            return _pts[_pts.Count - 1];
        }


        #endregion

        #region IList<Point3d> Implementation
        /// <summary>
        /// The explicit interface indexer forwards to the public indexer, so both paths read and
        /// write the same list.
        /// </summary>
        Point3d IList<Point3d>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = value; }
        }
        #endregion
    }
}
