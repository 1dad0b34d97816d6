using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Mathematics {
	public partial class PolygonSet {
		private static IPolygonSet _defaultImplementation = new PolygonSetGPC();
		private static IPolygonSet _implementation;

		static PolygonSet() {
			// Every facade call goes through Implementation, so it must be set before first use;
			// assigning a different IPolygonSet later redirects all calls.
			Implementation = _defaultImplementation;
		}

		/// <summary>
		/// Calculates the union of several polygons.
		/// </summary>
		/// <returns>List of non-overlapping polygons forming union of polygons from <paramref name="polygons"/>;
		/// empty hole polygons are retained to preserve information about <see cref="Poly2d.Tag"/>s</returns>
		/// <remarks>Currently the result is mushed together.</remarks>
		public static IEnumerable<Poly2d> Union(params Poly2d[] polygons) {
			return Union((IEnumerable<Poly2d>)polygons);
		}

		/// <summary>
		/// Quick implementation of union of simple connected polygons.
		/// </summary>
		/// <param name="polygons">Polygons guaranteed to be simple connected polygons and mutually intersected.</param>
		/// <returns>Polygons that have been created from polygons argument.</returns>
		public static IEnumerable<Poly2d> UnionKnownSimpleConnected(params Poly2d[] polygons) {
			return new[] { UnionKnownSimpleConnected((IEnumerable<Poly2d>)polygons) };
		}

		/// <summary>
		/// Quick implementation of union of simple connected polygons.
		/// </summary>
		/// <param name="polygons">Polygons guaranteed to be simple connected polygons and mutually intersected.</param>
		/// <returns>Polygon that has been created from polygons argument.</returns>
		public static Poly2d UnionKnownSimpleConnected(IEnumerable<Poly2d> polygons) {
			// The null seed makes the first step return the first polygon unchanged through the
			// null checks in UnionPairSortHoles. An empty sequence yields null. Holes from each
			// pair are discarded; only the outer boundary carries on.
			return polygons.Aggregate((Poly2d)null, (a, b) => UnionPairSortHoles(a, b).Key);
		}

		/// <summary>
		/// Preliminary check to speed up operation.
		/// </summary>
		public static bool HasIntersection(Poly2d a, Poly2d b) {
			return Implementation.HasIntersection(a, b);
		}

		/// <summary>
		/// Calulates intersection area of two polygons.
		/// </summary>
		public static double IntersectionArea(Poly2d a, Poly2d b) {
			return Implementation.IntersectionArea(a, b);
		}

		/// <summary>
		/// Currently resulting polygons may contain overlaping holes (i.e. holes inside of holes). 
		/// </summary>
		public static IEnumerable<Poly2d> UnionPair(Poly2d a, Poly2d b) {
			return Implementation.UnionPair(a, b);
		}

		public static KeyValuePair<Poly2d, IEnumerable<Poly2d>> UnionPairSortHoles(Poly2d a, Poly2d b) {
			// A null side stands for "nothing yet", so the other polygon is the boundary and there
			// are no holes.
			if (a == null)
				return new KeyValuePair<Poly2d, IEnumerable<Poly2d>>(b, new Poly2d[0]);
			if (b == null)
				return new KeyValuePair<Poly2d, IEnumerable<Poly2d>>(a, new Poly2d[0]);

			var polySet = UnionPair(a, b).ToArray();
			// If the backend returns nothing, fall back to a as the boundary.
			if (polySet.Length == 0)
				return new KeyValuePair<Poly2d, IEnumerable<Poly2d>>(a, new Poly2d[0]);

			var perim = polySet[0];
			var sortedSet = new HashSet<Poly2d>();
			// Search for the outer boundary. When a polygon contains the first point of the
			// current candidate, that candidate lies inside something else. It is marked as tried
			// and replaced by an untried polygon.
			for (var i = 1; i < polySet.Length; i++) {
				var x = polySet[i];
				if (x.InPolygonOdd(perim[0])) {
					sortedSet.Add(perim);
					for (var j = 1; j < polySet.Length; j++) {
						var p = polySet[j];
						if (!sortedSet.Contains(p)) {
							perim = p;
							// Setting -1 makes the loop increment restart at 0, so the new
							// candidate is tested against every polygon.
							i = -1;
						}
					}
				}
			}

			// Uses reference comparison, so only the chosen boundary instance is removed and every
			// other polygon is returned as a hole, even one equal in value.
			return new KeyValuePair<Poly2d, IEnumerable<Poly2d>>(perim, polySet.Where(p => !ReferenceEquals(p, perim)));
		}

		/// <summary>
		/// a - b
		/// </summary>
		public static IEnumerable<Poly2d> SubtractPair(Poly2d a, Poly2d b) {
			return Implementation.SubtractPair(a, b);
		}

		public static IPolygonSet Implementation {
			get { return _implementation; }
			set { _implementation = value; }
		}

		public static IPolygonSet DefaultImplementation {
			get { return _defaultImplementation; }
		}
	}
}
