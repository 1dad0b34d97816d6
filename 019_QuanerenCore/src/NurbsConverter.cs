/*
 * Turns a B-spline or NURBS definition of control points, knots and weights into a list of Curve2d
 * pieces that follow it. GetCurves first runs Normalize, which derives _nOrder from the knot and
 * point counts, decides whether weights matter and rescales the knots to 0..1. PointAt then
 * evaluates the curve with the recursive basis in BSplineBasis, made rational by NURBSBasis when
 * needed. Sample points are kept in a binary tree ordered by T and refined by midpoint
 * subdivision. They are then read back in T order and cut at repeated points into splines or
 * straight lines.
 */
using Quaneren.Core.Geometry;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core
{
	public class NurbsConverter
	{
		int _nOrder;
		Poly2d _pts;
		List<double> _knots;
		List<double> _weights;
		bool _bWeights;

		/// <summary>
		/// Only copies the inputs. _nOrder, _bWeights and the knot scale are set later by
		/// Normalize, so nothing may be evaluated before GetCurves has run it.
		/// </summary>
		public NurbsConverter(IEnumerable<Point2d> controlPoints, IEnumerable<double> knots, IEnumerable<double> weights)
		{
			_pts = new Poly2d(controlPoints, false);
			_knots = new List<double>(knots);
			_weights = new List<double>(weights);
		}

		/// <summary>
		/// ValTiny is the tolerance for a weight counting as 1 and for points counting as
		/// coincident; the other three are the T-span and deviation limits that stop subdivision in
		/// GetCurves.
		/// </summary>
		const double ValTiny = 0.00001;
		const double ValTMin = 0.1;
		const double ValTMax = 0.01;
		const double ValCurveDeviation = 0.01;

		/// <summary>
		/// Returns false when there are fewer knots than points plus one. Weights are used only
		/// when there is one per point and at least one differs from 1 by more than ValTiny. Knots
		/// are mapped linearly so knot[_nOrder] becomes 0 and knot[Count-_nOrder-1] becomes 1.
		/// Example: 4 points with knots 0,0,0,0,2,2,2,2 give _nOrder 3, start 0 and range 2, so the
		/// knots become 0,0,0,0,1,1,1,1.
		/// </summary>
		bool Normalize()
		{
			_nOrder = _knots.Count - _pts.Count - 1;
			if (_nOrder < 0)
			{
				return false;
			}

			_bWeights = false;
			if (_weights.Count == _pts.Count)
			{
				for (int i = 0; i < _weights.Count; i++)
				{
					if (Math.Abs(_weights[i] - 1) > ValTiny)
					{
						_bWeights = true;
						break;
					}
				}
			}

			var fStart = _knots[_nOrder];
			var fRange = _knots[_knots.Count - _nOrder - 1] - fStart;
			for (int i = 0; i < _knots.Count; i++)
			{
				_knots[i] = (_knots[i] - fStart) / fRange;
			}

			return true;
		}

		/// <summary>
		/// Weighted basis of point i divided by the weighted sum over all points; a zero sum
		/// returns 0 instead of dividing.
		/// </summary>
		double NURBSBasis(int i, double t)
		{
			double Vija = BSplineBasis(i, _nOrder, t) * _weights[i];
			double fSum = 0.0;
			for (int j = 0; j < _pts.Count; j++)
			{
				fSum += BSplineBasis(j, _nOrder, t) * _weights[j];
			}

			if (fSum == 0.0)
			{
				return 0.0;
			}
			return Vija / fSum;
		}

		/// <summary>
		/// Recursive basis i of degree j at t. At degree 0 each knot span includes its left end and
		/// excludes its right end, except at t = 1.0, where the right end is included so the
		/// curve's final point still gets a nonzero basis.
		/// </summary>
		double BSplineBasis(int i, int j, double t)
		{
			if (j == 0)
			{
				if ((_knots[i] <= t) && (((t == 1.0) ? (_knots[i + 1] >= t) : (_knots[i + 1] > t))))
				{
					return 1.0;
				}
				else
				{
					return 0.0;
				}
			}

			var A = (t - _knots[i]) * BSplineBasis(i, j - 1, t);
			var B = _knots[i + j] - _knots[i];
			var C = (_knots[i + j + 1] - t) * BSplineBasis(i + 1, j - 1, t);
			var D = _knots[i + j + 1] - _knots[i + 1];

			// A zero knot span from a repeated knot makes its term 0 rather than dividing by zero.
			if (B == 0.0)
			{
				A = 0.0;
				B = 1.0;
			}
			if (D == 0.0)
			{
				C = 0.0;
				D = 1.0;
			}

			return A / B + C / D;
		}

		/// <summary>
		/// Blends the control points by their basis values at t, using the rational basis only when
		/// Normalize found non-unit weights.
		/// </summary>
		Point2d PointAt(double t)
		{
			Point2d pt = Point2d.Zero;
			if (_bWeights)
			{
				for (int i = 0; i < _pts.Count; i++)
				{
					double blend = NURBSBasis(i, t);
					pt += _pts[i] * blend;
				}
			}
			else
			{
				for (int i = 0; i < _pts.Count; i++)
				{
					double blend = BSplineBasis(i, _nOrder, t);
					pt += _pts[i] * blend;
				}
			}

			return pt;
		}

		#region elementary tree
		//Each node has up to two sub nodes.

		//The sub-nodes are ordered by T – the left node has smaller T value than the parent, the right node has larger T.
		class tPTNode
		{
			/// <summary>
			/// _up links each node to its parent so TreeNext can climb without a stack.
			/// </summary>
			tPTNode _left, _right, _up;
			double _t;
			Point2d _pt;

			public tPTNode(tPTNode parent, double t, Point2d pt)
			{
				_t = t;
				_pt = pt;
				_right = null;
				_left = null;
				_up = parent;
			}

			public double T => _t;

			public Point2d Point => _pt;

			public bool IsLeaf => _left == null && _right == null;

			/// <summary>
			/// Descends by T and attaches a new leaf, with equal T going left; returns the new
			/// node, which GetCurves uses as the next span end.
			/// </summary>
			public tPTNode Insert(double t, Point2d pt)
			{
				if (t > _t)
				{
					if (_right != null)
					{
						return _right.Insert(t, pt);
					}

					return _right = new tPTNode(this, t, pt);
				}
				else
				{
					if (_left != null)
					{
						return _left.Insert(t, pt);
					}

					return _left = new tPTNode(this, t, pt);
				}
			}

			/// <summary>
			/// In-order traversal, so points are appended in ascending T.
			/// </summary>
			public void FillPoly(Poly2d poly)
			{
				if (_left != null)
				{
					_left.FillPoly(poly);
				}

				poly.Add(_pt);

				if (_right != null)
				{
					_right.FillPoly(poly);
				}
			}

			public static tPTNode TreeMin(tPTNode node)
			{
				if (node != null)
				{
					while (node._left != null)
					{
						node = node._left;
					}
				}
				return node;
			}

			public static tPTNode TreeMax(tPTNode node)
			{
				if (node != null)
				{
					while (node._right != null)
					{
						node = node._right;
					}
				}
				return node;
			}

			//Find the next node in T order.
			public static tPTNode TreeNext(tPTNode node)
			{
				if (node._right != null)
				{
					return TreeMin(node._right);
				}

				// With no right subtree, climb until arriving from a left child; that ancestor is
				// the successor, or null past the largest T.
				var up = node._up;
				while (up != null && node == up._right)
				{
					node = up;
					up = up._up;
				}
				return up;
			}
		}
		#endregion

		public IEnumerable<Curve2d> GetCurves()
		{
			// Returns null, not an empty list, when the knot count is too small.
			if (!Normalize())
			{
				return null;
			}
			//calculate the points to draw
			double fDeviation = ValCurveDeviation;

			int k = _nOrder;
			//start with the first knot
			tPTNode pptPStart = new tPTNode(null, _knots[k], PointAt(_knots[k]));
			// pptStartSegment is the left end of the span being refined and N its right end; each
			// knot is inserted as a new right end.
			tPTNode pptStartSegment = pptPStart;
			k++;

			//add the points in between - but only if there is sufficient deviation
			for (; k < _knots.Count - (_nOrder); k++)
			{
				tPTNode N = pptPStart.Insert(_knots[k], PointAt(_knots[k]));

				//now test the mid-point of two previous points to see if it fits the curve within tolerance
				bool bDone = false;
				while (!bDone)
				{
					// The curve point at the T midpoint is compared with the chord midpoint, and
					// their distance fDev measures how far the chord strays.
					var t = (N.T + pptStartSegment.T) * 0.5;
					var ptA = N.Point;
					var ptB = pptStartSegment.Point;
					var ptCTest = PointAt(t);
					var ptC = ptA.Center(ptB);
					var fDev = ptC.DistanceTo(ptCTest);

					var dt = N.T - pptStartSegment.T;

					// A span is accepted when fDev is under ValCurveDeviation with a T span under
					// ValTMin, when the span is under ValTMax whatever the error, or when both
					// ends and the midpoint coincide within ValTiny. On acceptance the midpoint is
					// still stored and the span moves to the next node in T order. Otherwise the
					// midpoint becomes N, halving the span.
					if ((fDev < fDeviation && dt < ValTMin) ||
						dt < ValTMax ||
						((ptA.DistanceTo(ptB) < ValTiny) && (ptA.DistanceTo(ptCTest) < ValTiny)))
					{
						//this is close enough - accept this one
						pptPStart.Insert(t, ptCTest);

						pptStartSegment = N;
						//get the next point in the list.
						N = tPTNode.TreeNext(N);
						if (N == null)
						{
							bDone = true;
						}
					}
					else
					{
						//keep this point
						N = pptPStart.Insert(t, ptCTest);
					}
				}
			}

			Poly2d pts = new Poly2d();
			pptPStart.FillPoly(pts);
			var splines = new List<Curve2d>();
			// pts[0] always exists because the first knot's node is created before any refinement.
			var ptLast = pts[0];

			Poly2d subPts = new Poly2d();
			subPts.Add(ptLast);

			for (int i = 1; i < pts.Count; ++i)
			{
				var pt = pts[i];
				// A repeated point or the last point closes the current run. Runs over three
				// points become one Spline2d, runs of two or three become LineCurve2d segments,
				// and a lone point is carried on. The final point is added only when it differs
				// from the one before.
				if (pt == ptLast || i == pts.Count - 1)
				{
					if (subPts.Count > 3)
					{
						if (pt != ptLast && i == pts.Count - 1)
						{
							subPts.Add(pt);
						}

						var spline = new Spline2d(subPts, false);
						splines.Add(spline);
						subPts.Clear();
						subPts.Add(pt);
					}
					else if (subPts.Count > 1)
					{
						if (pt != ptLast && i == pts.Count - 1)
						{
							subPts.Add(pt);
						}

						foreach (var line in subPts.Segments)
						{
							var lineCurve = new LineCurve2d(line);
							splines.Add(lineCurve);
						}

						subPts.Clear();
						subPts.Add(pt);
					}
				}
				else
				{
					subPts.Add(pt);
				}

				ptLast = pt;
			}

			return splines;
		}
	};
}
