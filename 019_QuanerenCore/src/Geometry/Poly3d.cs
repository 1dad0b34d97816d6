/*
 * Keeps an ordered list of 3D points as an editable polyline and tells subscribers about each edit
 * through CollectionChanged. The centroid and arc length are worked out only when first asked for,
 * then kept. Each editing member clears both cached values before or after it changes the list, so
 * later reads recompute from the current points. Segment, start, end and distance queries all work
 * on the points in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Quaneren.Core.Geometry
{
	public class Poly3d : IList< Point3d >, INotifyCollectionChanged
	{
		/// <summary>
		/// The backing list, which the constructors and the Points setter fill with copies of the
		/// points they are given.
		/// </summary>
		List<Point3d> _pts;
		[NonSerialized] Point3d _centroidCache;
		[NonSerialized] bool _hasValidCentroid;

		public IEnumerable<Point3d> Points { get => _pts.AsReadOnly(); set { InvalidateCaches(); var list = new List<Point3d>( value ); _pts = list; } }
		public Point3d[] ToArray() => _pts.ToArray();

		public bool IsEmpty { get => 0 == _pts.Count; }

		/// <summary>
		/// A negative value means the arc length is stale. The initializer runs for every
		/// constructor, so a new polyline always starts stale.
		/// </summary>
		[NonSerialized] double _arcLengthCache = -1;

		public Poly3d()
		{
			_pts = new List<Point3d>();
		}
		public Poly3d( ICollection< Point3d > points ) : this( points.AsEnumerable() )
		{
		}
		public Poly3d( IEnumerable<Point3d> col )
		{
			_pts = new List< Point3d >( col );
		}
		public Poly3d( params Point3d[] ptsIn )
		{
			_pts = new List< Point3d >( ptsIn.Length );
			foreach( var pt in ptsIn ) {
				_pts.Add( pt );
			}
		}
		public Poly3d( Poly3d poly )
		{
			_pts = new List< Point3d >( poly );
		}
		public Poly3d( int nInitCapacity )
		{
			_pts = new List< Point3d >( nInitCapacity );
		}

		public int Count
		{
			get { return _pts.Count; }
		}

		public void CopyTo( Point3d[] array, int index )
		{
			_pts.CopyTo( array, index );
		}

		#region IEnumerable<Point3d> Members

		public IEnumerator< Point3d > GetEnumerator()
		{
			return ( (IEnumerable< Point3d >)_pts ).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		#endregion

		#region ICollection<Point3d> Members

		public bool IsReadOnly { get => ( (ICollection<Point3d>)_pts ).IsReadOnly; }

		public void RemoveAt( int index )
		{
			InvalidateCaches();
			var removedItem = _pts[ index ];
			_pts.RemoveAt( index );
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, removedItem ) );
		}

		public void Insert( int index, Point3d value )
		{
			InvalidateCaches();
			_pts.Insert( index, value );
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, value ) );
		}

		public void InsertRange( int index, ICollection< Point3d > c )
		{
			InvalidateCaches();
			var added = new List< Point3d >( c );
			_pts.InsertRange( index, added );
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, added, index ) );
		}

		/// <summary>
		/// Clears the caches and raises a Remove event whether or not the point was found. The
		/// returned flag is the only sign that anything changed.
		/// </summary>
		public bool Remove( Point3d value )
		{
			var result = _pts.Remove( value );
			InvalidateCaches();
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, value ) );
			return result;
		}

		public bool Contains( Point3d value )
		{
			return _pts.Contains( value );
		}

		public void Clear()
		{
			_pts.Clear();
			InvalidateCaches();
			RaiseCollectionChanged( NotifyCollectionChangedAction.Reset );
		}

		public int IndexOf( Point3d value )
		{
			return _pts.IndexOf( value );
		}

		public void Append( Poly3d poly )
		{
			InvalidateCaches();
			var start = _pts.Count;
			// The incoming points are copied into one list first, so the points added and the
			// points in the event match. The event records that they start at the old Count.
			var added = new List< Point3d >( poly );
			_pts.AddRange( added );
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, added, start ) );
		}
		public void Append( IEnumerable<Point3d> poly )
		{
			InvalidateCaches();
			var start = _pts.Count;
			var added = new List< Point3d >( poly );
			_pts.AddRange( added );
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, added, start ) );
		}

		public void Add( Point3d value )
		{
			InvalidateCaches();
			_pts.Add( value );
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, value ) );
		}

		public void Add( double x, double y, double z )
		{
			var pt = new Point3d( x, y, z );
			InvalidateCaches();
			_pts.Add( pt );
			RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, pt ) );
		}

		#endregion

		/// <summary>
		/// Folds each point's hash into the result in order, wrapping on overflow, so the same
		/// points in another order usually hash differently. An empty polyline hashes to 17, and
		/// one point with hash h gives 17*31+h = 527+h.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 17;
			foreach( var pt in _pts ) {
				hash = unchecked( hash * 31 + pt.GetHashCode() );
			}
			return hash;
		}
		/// <summary>
		/// The first point uses its default text, and each later point is added after a space with
		/// the "R" round-trip format. An empty polyline gives an empty string.
		/// </summary>
		public override string ToString()
		{
			if( IsEmpty ) {
				return string.Empty;
			}
			var sb = new StringBuilder( _pts[ 0 ].ToString() );
			for( int i = 1; i < Count; i++ ) {
				sb.AppendFormat( " {0:R}", _pts[ i ] );
			}
			return sb.ToString();
		}

		public override bool Equals( object obj )
		{
			if( ReferenceEquals( this, obj ) ) {
				return true;
			}
			// Any ICollection of points can be equal to this polyline, not only another Poly3d.
			// The counts must match, then the points are compared pairwise in order with !=.
			if ( !( obj is ICollection<Point3d> other && other.Count == Count ) ) {
				return false;
			}
			int i = 0;
			foreach( var pt in (IEnumerable< Point3d >)obj ) {
				if( _pts[ i++ ] != pt ) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// IndexerName only changes the name that other .NET languages see for this indexer. C#
		/// callers still use brackets.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName( "FromIndex" )]
		public Point3d this[ int i ]
		{
			get => _pts[ i ];
			set { InvalidateCaches(); var old = _pts[ i ]; _pts[ i ] = value; RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, value, old ) ); }
		}
		/// <summary>
		/// A polyline with n points yields n-1 segments, and one with fewer than two points yields
		/// none.
		/// </summary>
		public IEnumerable<Line3d> Segments {
			get {
				for( int i = 1; i < _pts.Count; i++ ) {
					yield return new Line3d( _pts[ i - 1 ], _pts[ i ] );
				}
			}
		}
		public IEnumerable<Point3d> Reverse {
			get {
				for( int i = _pts.Count - 1; i >= 0; i-- ) {
					yield return _pts[ i ];
				}
			}
		}
		public Point3d Start {
			get {
				if( _pts.Count == 0 ) {
					Debugger.Break();
					throw new InvalidOperationException( "There are no points on this poly so it does not have a start." );
				}
				return _pts[ 0 ];
			}
		}
		public Point3d End {
			get {
				if( _pts.Count == 0 ) {
					Debugger.Break();
					throw new InvalidOperationException( "There are no points on this poly so it does not have an end." );
				}
				return _pts.Last();
			}
		}
		public Line3d EndLine {
			get {
				if( _pts.Count < 2 ) {
					Debugger.Break();
					throw new InvalidOperationException( "There are not enough points on this poly so it does not have an end line." );
				}
				return new Line3d( _pts[ _pts.Count - 2 ], _pts[ _pts.Count - 1 ] );
			}
		}
		public Line3d StartLine {
			get {
				if( _pts.Count < 2 ) {
					Debugger.Break();
					throw new InvalidOperationException( "There are not enough points on this poly so it does not have an end line." );
				}
				return new Line3d( _pts[ 0 ], _pts[ 1 ] );
			}
		}
		public Line3d GetSegment( int i )
		{
			// Valid indices run from 0 to Count-2, so each segment has both of its endpoints.
			if( i < 0 || i >= Count - 1 ) {
				Debugger.Break();
				throw new ArgumentOutOfRangeException( nameof( i ) );
			}
			return new Line3d( this[ i ], this[ i + 1 ] );
		}

		/// <summary>
		/// Adds the distances between neighbouring points and keeps the sum until the next edit.
		/// For example, if the two distances are 5 and 12, the cache holds 17.
		/// </summary>
		public double GetArcLength()
		{
			if( _arcLengthCache < 0 ) {
				var len = 0.0;
				for( int i = 1; i < Count; i++ ) {
					len += _pts[ i ].DistanceTo( _pts[ i - 1 ] );
				}
				_arcLengthCache = len;
			}
			return _arcLengthCache;
		}
		/// <summary>
		/// Walks the segments and takes each length away from d until one is longer than what is
		/// left. With lengths 5 and 12 and d=8, the first segment leaves 3, and the second returns
		/// its point at fraction 3/12=0.25. A d exactly at a vertex lands at fraction 0 of the next
		/// segment, and any d past the end returns the last point.
		/// </summary>
		public Point3d PointAtDistance( double d )
		{
			if( IsEmpty ) {
				return Point3d.Zero;
			} else if( d <= 0 ) {
				return _pts[ 0 ];
			}
			foreach( var ln in Segments ) {
				var thisLen = ln.Abs();
				if( thisLen > d ) {
					return ln.PointAtFraction( d / thisLen );
				}
				d -= thisLen;
			}
			return _pts[ _pts.Count - 1 ];

		}

		/// <summary>
		/// Averages all the points, so (0,0,0) and (2,4,6) give (1,2,3). For an empty polyline it
		/// returns Zero without marking the cache valid, so the check runs again on the next call.
		/// </summary>
		public Point3d GetCentroid()
		{
			if( !_hasValidCentroid ) {
				if( IsEmpty ) {
					_centroidCache = Point3d.Zero;
				} else {
					var total = Points.Aggregate( Point3d.Zero, ( current, point ) => current + point );
					_centroidCache = total / Count;
					_hasValidCentroid = true;
				}
			}
			return _centroidCache;
		}
		internal void InvalidateCaches()
		{
			_hasValidCentroid = false;
			_centroidCache = Point3d.Zero;
			_arcLengthCache = -1;
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		void RaiseCollectionChanged( NotifyCollectionChangedAction action ) => RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( action ) );
		/// <summary>
		/// The null-conditional call means raising the event with no subscribers does nothing.
		/// </summary>
		void RaiseCollectionChanged( NotifyCollectionChangedEventArgs e ) => CollectionChanged?.Invoke( this, e );

		/// <summary>
		/// Sends interface reads and writes to the public indexer, so writes made through IList
		/// also clear the caches and raise Replace.
		/// </summary>
		Point3d IList<Point3d>.this[ int index ]
		{
			get => this[ index ];
			set => this[ index ] = value;
		}

	}
}
