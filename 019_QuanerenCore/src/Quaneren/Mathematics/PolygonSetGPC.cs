/*
 * Performs polygon union, difference and intersection by converting each Poly2d to a GpcWrapper
 * polygon, clipping the pair, and converting the result back; Remainder chains differences to cut
 * several holes from one perimeter.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Mathematics {
	public class PolygonSetGPC : IPolygonSet {
		public IEnumerable<Poly2d> UnionPair(Poly2d a, Poly2d b) {
			var srcPoly = new GpcWrapper.Polygon(a);
			var dstPoly = new GpcWrapper.Polygon(b);
			var res = GpcWrapper.GpcWrapper.Clip(GpcWrapper.GpcOperation.Union, srcPoly, dstPoly);
			return res.ToPoly2d();
		}

		public IEnumerable<Poly2d> SubtractPair(Poly2d a, Poly2d b) {
			var srcPoly = new GpcWrapper.Polygon(a);
			var dstPoly = new GpcWrapper.Polygon(b);
			var res = GpcWrapper.GpcWrapper.Clip(GpcWrapper.GpcOperation.Difference, srcPoly, dstPoly);
			return res.ToPoly2d();
		}

		public bool HasIntersection(Poly2d a, Poly2d b) {
			var srcPoly = new GpcWrapper.Polygon(a);
			var dstPoly = new GpcWrapper.Polygon(b);
			var res = GpcWrapper.GpcWrapper.Clip(GpcWrapper.GpcOperation.Intersection, srcPoly, dstPoly);
			// Runs the full intersection clip, so one or more resulting contours counts as an
			// intersection.
			return res.NofContours > 0;
		}

		public double IntersectionArea(Poly2d a, Poly2d b) {
			var srcPoly = new GpcWrapper.Polygon(a);
			var dstPoly = new GpcWrapper.Polygon(b);
			var res = GpcWrapper.GpcWrapper.Clip(GpcWrapper.GpcOperation.Intersection, srcPoly, dstPoly);

			var area = 0.0;
			for (var i = 0; i < res.NofContours; i++) {
				var poly = res.Contour[i].ToPoly();
				// Hole contours are subtracted from outer contours, and Math.Abs makes each area
				// independent of winding; an outer of 10 with a hole of 4 gives 6.
				area += Math.Abs(poly.GetArea())*(res.ContourIsHole[i] ? -1 : 1);
			}

			return area;
		}

		public static IEnumerable<Poly2d> Remainder(Poly2d perimeter, IEnumerable<Poly2d> holes) {
			var outPut = new GpcWrapper.Polygon(perimeter);
			foreach (var p in holes) {
				var src = new GpcWrapper.Polygon(p);
				// Each difference starts from the previous result, so holes are removed one after
				// another.
				outPut = GpcWrapper.GpcWrapper.Clip(GpcWrapper.GpcOperation.Difference, outPut, src);
			}
			for (var i = 0; i < outPut.NofContours; ++i) {
				// Hole contours are skipped, so only outer boundaries are returned.
				if (outPut.ContourIsHole[i])
					continue;

				var pts = outPut.Contour[i].ToPoly();
				yield return pts;
			}
		}
	}
}
