using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using static System.Math;

namespace Quaneren.Core.Geometry
{
	/// <summary>
	/// Immutable cubic Bezier segment: Start, StartHandle, EndHandle, End. Parameter t runs from 0
	/// at Start to 1 at End. BezierGroup2d chains these segments end to start.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	[Obfuscation(Exclude = true)]
	[DataContract(Name = "Bezier", Namespace = "http://quaneren.com/xml/geometry")]
	public class Bezier2d : Curve2d, IControlPointProvider
	{
		/// <summary>
		/// How a cubic is fitted to points: Handles and MaxError keep the end tangents and fit only
		/// the handle lengths (MaxError then lowers the largest deviation); the tangent preserving
		/// styles take the end tangents from the input; Optimal and Effective place both handles
		/// freely.
		/// </summary>
		public enum BezierFitStyle
		{
			Handles,
			MaxError,
			TangentPreserving,
			TangentPreservingIgnoreInflection,
			Optimal,
			Effective
		}

		/// <summary>
		/// Tolerance of the polyline an offset curve is fitted to.
		/// </summary>
		public static readonly PositiveDouble OffsetDeviation = new PositiveDouble(0.005);

		/// <summary>
		/// Shortest distance between fitted points that still makes a usable segment.
		/// </summary>
		public static readonly PositiveDouble MinimumLength = new PositiveDouble(0.001);

		/// <summary>
		/// A cubic needs four points to be fitted.
		/// </summary>
		private const int MinimumFitPointCount = 4;

		private const int FitIterations = 40;

		[DataMember(Name = "ControlPoints")]
		private Point2d[] _pts;

		public Bezier2d(Point2d start, Point2d startHandle, Point2d endHandle, Point2d end)
		{
			_pts = new[] { start, startHandle, endHandle, end };
		}

		public Bezier2d(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
			: this(new Point2d(x0, y0), new Point2d(x1, y1), new Point2d(x2, y2), new Point2d(x3, y3))
		{
		}

		public Bezier2d(IEnumerable<Point2d> controlPoints)
		{
			var pts = controlPoints.ToArray();
			if (pts.Length != 4)
			{
				throw new ArgumentException("A cubic Bezier needs exactly four control points, not " + pts.Length + ".", nameof(controlPoints));
			}
			_pts = pts;
		}

		/// <summary>
		/// A straight Bezier with its handles at a third and two thirds of the line, so t runs
		/// evenly along it.
		/// </summary>
		public Bezier2d(Line2d line)
			: this(line.A, line.PointAtFraction(1.0 / 3.0), line.PointAtFraction(2.0 / 3.0), line.B)
		{
		}

		public Bezier2d(Bezier2d bezier)
			: base(bezier)
		{
			_pts = (Point2d[])bezier._pts.Clone();
		}

		#region Control points

		public override Point2d Start => _pts[0];

		public Point2d StartHandle => _pts[1];

		public Point2d EndHandle => _pts[2];

		public override Point2d End => _pts[3];

		/// <summary>
		/// Start handle as a vector from Start.
		/// </summary>
		public Point2d V0 => _pts[1] - _pts[0];

		/// <summary>
		/// End handle as a vector from End.
		/// </summary>
		public Point2d V1 => _pts[2] - _pts[3];

		public IEnumerable<Point2d> ControlPoints => _pts.ToList().AsReadOnly();

		public Point2d GetControlPoint(int i) => _pts[i];

		public int GetControlPointCount() => 4;

		public Bezier2d WithStart(Point2d start) => new Bezier2d(start, StartHandle, EndHandle, End);

		public Bezier2d WithStartHandle(Point2d startHandle) => new Bezier2d(Start, startHandle, EndHandle, End);

		public Bezier2d WithEndHandle(Point2d endHandle) => new Bezier2d(Start, StartHandle, endHandle, End);

		public Bezier2d WithEnd(Point2d end) => new Bezier2d(Start, StartHandle, EndHandle, end);

		private string DebuggerDisplay => $"Bezier {Start} {StartHandle} {EndHandle} {End}";

		#endregion

		#region Evaluation

		public override Point2d AtT(double t)
		{
			var mt = 1 - t;
			var b0 = mt * mt * mt;
			var b1 = 3 * mt * mt * t;
			var b2 = 3 * mt * t * t;
			var b3 = t * t * t;
			return new Point2d(
				b0 * _pts[0].X + b1 * _pts[1].X + b2 * _pts[2].X + b3 * _pts[3].X,
				b0 * _pts[0].Y + b1 * _pts[1].Y + b2 * _pts[2].Y + b3 * _pts[3].Y);
		}

		/// <summary>
		/// First derivative dB/dt.
		/// </summary>
		public Point2d DerivativeAtT(double t)
		{
			var mt = 1 - t;
			return 3 * mt * mt * (_pts[1] - _pts[0]) + 6 * mt * t * (_pts[2] - _pts[1]) + 3 * t * t * (_pts[3] - _pts[2]);
		}

		private Point2d SecondDerivativeAtT(double t)
		{
			return 6 * (1 - t) * (_pts[2] - 2 * _pts[1] + _pts[0]) + 6 * t * (_pts[3] - 2 * _pts[2] + _pts[1]);
		}

		/// <summary>
		/// Unit tangent. Where a handle sits on its end point the derivative vanishes, so the
		/// direction is taken from the next control point that differs.
		/// </summary>
		public override Point2d TangentAtT(double t)
		{
			var d = DerivativeAtT(t);
			if (d.Abs() > 1e-12)
			{
				return d.Unit();
			}

			if (t <= 0.5)
			{
				for (var i = 1; i < 4; i++)
				{
					if (_pts[i].DistanceTo(_pts[0]) > 1e-12)
					{
						return (_pts[i] - _pts[0]).Unit();
					}
				}
			}
			else
			{
				for (var i = 2; i >= 0; i--)
				{
					if (_pts[3].DistanceTo(_pts[i]) > 1e-12)
					{
						return (_pts[3] - _pts[i]).Unit();
					}
				}
			}
			return Point2d.Zero;
		}

		/// <summary>
		/// The handle vector at the end nearer the given point: V0 at the start, V1 at the end.
		/// At a smooth joint the two curves' vectors point in opposite directions.
		/// </summary>
		public Point2d VectorAtPoint(Point2d point)
		{
			return point.DistanceTo(Start) <= point.DistanceTo(End) ? V0 : V1;
		}

		/// <summary>
		/// Curvature as (x'y'' - y'x'') / |B'|³.
		/// </summary>
		public override RoCValue CurvaturePair(double t)
		{
			var d1 = DerivativeAtT(t);
			var d2 = SecondDerivativeAtT(t);
			var speed = d1.Abs();
			return new RoCValue(d1.Cross(d2), speed * speed * speed);
		}

		/// <summary>
		/// Parameters in (0, 1) where the curvature changes sign.
		/// </summary>
		private IEnumerable<double> InflectionTvals()
		{
			// With a, b, c the control polygon's legs: B'/3 = a + 2tp + t²q and B''/6 = p + tq,
			// where p = b - a and q = c - 2b + a, so B' x B'' is a quadratic in t.
			var a = _pts[1] - _pts[0];
			var b = _pts[2] - _pts[1];
			var c = _pts[3] - _pts[2];
			var p = b - a;
			var q = (c - b) - (b - a);
			var k2 = p.Cross(q);
			var k1 = a.Cross(q);
			var k0 = a.Cross(p);
			return SolveQuadratic(k2, k1, k0).Where(t => t > 1e-9 && t < 1 - 1e-9).OrderBy(t => t);
		}

		public IEnumerable<Point2d> InflectionPoints()
		{
			return InflectionTvals().Select(AtT);
		}

		#endregion

		#region Curve2d

		public override Curve2d Clone()
		{
			return new Bezier2d(this);
		}

		public override Curve2d Reverse()
		{
			return new Bezier2d(_pts[3], _pts[2], _pts[1], _pts[0]);
		}

		/// <summary>
		/// Exact bounds from the end points and the roots of the derivative.
		/// </summary>
		public override RectangularBounds GetBounds()
		{
			var builder = new RectangleBuilder();
			builder.Include(Start);
			builder.Include(End);
			foreach (var t in DerivativeRoots(p => p.X).Concat(DerivativeRoots(p => p.Y)))
			{
				builder.Include(AtT(t));
			}
			return builder.GetBounds();
		}

		private IEnumerable<double> DerivativeRoots(Func<Point2d, double> coordinate)
		{
			var p0 = coordinate(_pts[0]);
			var p1 = coordinate(_pts[1]);
			var p2 = coordinate(_pts[2]);
			var p3 = coordinate(_pts[3]);
			// Derivative / 3 = (1-t)²(p1-p0) + 2(1-t)t(p2-p1) + t²(p3-p2)
			var a = p1 - p0;
			var b = p2 - p1;
			var c = p3 - p2;
			return SolveQuadratic(a - 2 * b + c, 2 * (b - a), a).Where(t => t > 0 && t < 1);
		}

		/// <summary>
		/// The curve lies within the hull of its control points, so it is straight within
		/// maxDeviation when both handles lie within maxDeviation of the chord.
		/// </summary>
		public override bool IsLine(double maxDeviation)
		{
			return _pts[1].DistanceToLine(_pts[0], _pts[3]) <= maxDeviation
				&& _pts[2].DistanceToLine(_pts[0], _pts[3]) <= maxDeviation;
		}

		protected override double[] IntersectLineFallback(Line2d ln, Interval<double> I, double tolerance)
		{
			var ts = new List<double>();
			if (ln.DistanceTo(Start) < tolerance)
			{
				ts.Add(0);
			}

			if (ln.DistanceTo(End) < tolerance)
			{
				ts.Add(1);
			}
			return ts.ToArray();
		}

		public override double[] RootsY(Interval<double> I, double yValue)
		{
			return CubicRoots(_pts[0].Y - yValue, _pts[1].Y - yValue, _pts[2].Y - yValue, _pts[3].Y - yValue)
				.Where(I.Contains)
				.ToArray();
		}

		public override double[] RootsX(Interval<double> I, double xValue)
		{
			return CubicRoots(_pts[0].X - xValue, _pts[1].X - xValue, _pts[2].X - xValue, _pts[3].X - xValue)
				.Where(I.Contains)
				.ToArray();
		}

		/// <summary>
		/// Arc length by 16-point Gauss-Legendre integration on each half of the curve.
		/// </summary>
		public override double GetArcLength()
		{
			return ArcLength(0, 0.5) + ArcLength(0.5, 1);
		}

		public override double ArcLengthAtT(double t)
		{
			if (t <= 0)
			{
				return 0;
			}
			if (t >= 1)
			{
				return GetArcLength();
			}
			return t <= 0.5 ? ArcLength(0, t) : ArcLength(0, 0.5) + ArcLength(0.5, t);
		}

		private static readonly double[] GaussAbscissae =
		{
			-0.0950125098376374, 0.0950125098376374, -0.2816035507792589, 0.2816035507792589,
			-0.4580167776572274, 0.4580167776572274, -0.6178762444026438, 0.6178762444026438,
			-0.7554044083550030, 0.7554044083550030, -0.8656312023878318, 0.8656312023878318,
			-0.9445750230732326, 0.9445750230732326, -0.9894009349916499, 0.9894009349916499
		};

		private static readonly double[] GaussWeights =
		{
			0.1894506104550685, 0.1894506104550685, 0.1826034150449236, 0.1826034150449236,
			0.1691565193950025, 0.1691565193950025, 0.1495959888165767, 0.1495959888165767,
			0.1246289712555339, 0.1246289712555339, 0.0951585116824928, 0.0951585116824928,
			0.0622535239386479, 0.0622535239386479, 0.0271524594117541, 0.0271524594117541
		};

		private double ArcLength(double t0, double t1)
		{
			var half = (t1 - t0) / 2;
			var mid = (t1 + t0) / 2;
			var sum = 0.0;
			for (var i = 0; i < GaussAbscissae.Length; i++)
			{
				sum += GaussWeights[i] * DerivativeAtT(mid + half * GaussAbscissae[i]).Abs();
			}
			return sum * half;
		}

		/// <summary>
		/// Bisects on the arc length until the point found is within tolerance of the distance
		/// asked for. Distances outside the curve give its ends.
		/// </summary>
		public override double TAtDistance(double d, double tolerance = 0.005)
		{
			var length = GetArcLength();
			if (d <= 0 || length <= 0)
			{
				return 0;
			}
			if (d >= length)
			{
				return 1;
			}

			double lo = 0, hi = 1, t = d / length;
			for (var i = 0; i < 60; i++)
			{
				var s = ArcLengthAtT(t);
				if (Abs(s - d) <= tolerance / 10)
				{
					break;
				}
				if (s < d)
				{
					lo = t;
				}
				else
				{
					hi = t;
				}
				t = (lo + hi) / 2;
			}
			return t;
		}

		/// <summary>
		/// Coarse sampling finds the nearest region, then Newton steps on (B(t) - p)·B'(t) refine
		/// it within [0, 1].
		/// </summary>
		public override double GetClosestTval(Point2d point)
		{
			const int samples = 32;
			var bestT = 0.0;
			var bestDistance = double.PositiveInfinity;
			for (var i = 0; i <= samples; i++)
			{
				var t = (double)i / samples;
				var distance = AtT(t).DistanceToSquared(point);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					bestT = t;
				}
			}

			for (var i = 0; i < 20; i++)
			{
				var diff = AtT(bestT) - point;
				var d1 = DerivativeAtT(bestT);
				var d2 = SecondDerivativeAtT(bestT);
				var numerator = diff.Dot(d1);
				var denominator = d1.Dot(d1) + diff.Dot(d2);
				if (Abs(denominator) < 1e-15)
				{
					break;
				}
				var next = Max(0, Min(1, bestT - numerator / denominator));
				if (Abs(next - bestT) < 1e-12)
				{
					bestT = next;
					break;
				}
				bestT = next;
			}

			return bestT;
		}

		/// <summary>
		/// Halves the curve until every piece is straight within tolerance and keeps the piece
		/// ends; a straight curve still gets its middle point.
		/// </summary>
		public override Poly2d GetPoly(PositiveDouble tolerance)
		{
			var res = new Poly2d { Start };
			foreach (var piece in Subdivide(c => c.IsLine((double)tolerance)))
			{
				res.Add(piece.End);
			}
			if (res.Count == 2)
			{
				res = new Poly2d(res.Start, AtT(0.5), res.End);
			}
			return res;
		}

		/// <summary>
		/// Like GetPoly, but each vertex between two piece ends is where the pieces' end tangents
		/// meet, so the polyline stays outside a convex curve.
		/// </summary>
		public override Poly2d GetExternalPoly(PositiveDouble tolerance)
		{
			var points = new List<Point2d> { Start };
			foreach (var piece in Subdivide(c => c.IsLine((double)tolerance)).Cast<Bezier2d>())
			{
				var code = Point2d.Intersection(piece.Start, piece.Start + piece.TangentAtStart(),
					piece.End, piece.End + piece.TangentAtEnd(), out var corner);
				if (code != IntersectionCode.InputWasParallel && code != IntersectionCode.InputWasPoint
					&& corner.DistanceToLine(piece.Start, piece.End) <= 2 * (double)tolerance)
				{
					points.Add(corner);
				}
				points.Add(piece.End);
			}
			return new Poly2d(points);
		}

		/// <summary>
		/// tvals are ascending absolute parameters ending with 1; each piece runs from the previous
		/// cut to the next.
		/// </summary>
		protected override List<Curve2d> SplitCore(IEnumerable<double> tvals)
		{
			var result = new List<Curve2d>();
			var remainder = this;
			var consumed = 0.0;
			foreach (var t in tvals)
			{
				if (t >= 1)
				{
					result.Add(remainder);
					break;
				}
				// Maps the absolute t onto the part not yet cut off.
				var localT = (t - consumed) / (1 - consumed);
				remainder.Subdivide(localT, out var left, out var right);
				result.Add(left);
				remainder = right;
				consumed = t;
			}
			return result;
		}

		/// <summary>
		/// One de Casteljau step at t giving the two halves as exact cubics.
		/// </summary>
		public void Subdivide(double t, out Bezier2d left, out Bezier2d right)
		{
			var p01 = _pts[0].PointAtFraction(_pts[1], t);
			var p12 = _pts[1].PointAtFraction(_pts[2], t);
			var p23 = _pts[2].PointAtFraction(_pts[3], t);
			var p012 = p01.PointAtFraction(p12, t);
			var p123 = p12.PointAtFraction(p23, t);
			var mid = p012.PointAtFraction(p123, t);
			left = new Bezier2d(_pts[0], p01, p012, mid);
			right = new Bezier2d(mid, p123, p23, _pts[3]);
		}

		/// <summary>
		/// Affine transforms map control points to control points, so the result is exact.
		/// </summary>
		public override TransformResult Transform(ITransform2d tm)
		{
			return new TransformResult(true, new Bezier2d(tm.Transform(_pts)));
		}

		public override ContinuousGeometry WithHeelExtension(double extension)
		{
			return new BezierGroup2d(this).WithHeelExtension(extension);
		}

		public override ContinuousGeometry WithToeExtension(double extension)
		{
			return new BezierGroup2d(this).WithToeExtension(extension);
		}

		public override ContinuousGeometry WithExtensions(double heelExtension, double toeExtension)
		{
			return new BezierGroup2d(this).WithExtensions(heelExtension, toeExtension);
		}

		public override Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities)
		{
			return new BezierEntity(layer, secondaryLayers, this, seam, dynamicEntities);
		}

		#endregion

		#region Bezier operations

		/// <summary>
		/// Removes the given arc length from the start.
		/// </summary>
		public Bezier2d TrimHeel(double length)
		{
			var t = TAtDistance(length);
			if (t <= 0)
			{
				return new Bezier2d(this);
			}
			Subdivide(t, out _, out var right);
			return right;
		}

		/// <summary>
		/// Removes the given arc length from the end.
		/// </summary>
		public Bezier2d TrimToe(double length)
		{
			var t = TAtDistance(GetArcLength() - length);
			if (t >= 1)
			{
				return new Bezier2d(this);
			}
			Subdivide(t, out var left, out _);
			return left;
		}

		/// <summary>
		/// Offset of this segment by distance to the right of its direction, as a group.
		/// </summary>
		public BezierGroup2d Expand(double distance, bool trimSelfIntersections)
		{
			return new BezierGroup2d(this).Expand(distance, trimSelfIntersections);
		}

		public bool EqualWithTolerance(Bezier2d other, double tolerance)
		{
			for (var i = 0; i < 4; i++)
			{
				if (!_pts[i].IsWithinCircle(other._pts[i], tolerance))
				{
					return false;
				}
			}
			return true;
		}

		#endregion

		#region Fitting

		/// <summary>
		/// A Bezier from its end points and end tangent directions; startVector points away from
		/// start into the curve and endVector points away from end into the curve. Each handle is
		/// a third of the chord long.
		/// </summary>
		public static Bezier2d Fit(Point2d start, Point2d startVector, Point2d endVector, Point2d end)
		{
			var handleLength = start.DistanceTo(end) / 3;
			return new Bezier2d(start, start + startVector.Unit() * handleLength, end + endVector.Unit() * handleLength, end);
		}

		/// <summary>
		/// Fits one cubic through the polyline's end points.
		/// </summary>
		public static BezierFitResult Fit(Poly2d poly, BezierFitStyle fitStyle, PositiveDouble tolerance)
		{
			var points = MinimumViablePoly(poly).ToList();
			var startTangent = FirstDirection(points);
			var endTangent = FirstDirection(Enumerable.Reverse(points).ToList());
			return FitCore(points, startTangent, endTangent, fitStyle, tolerance);
		}

		/// <summary>
		/// Fits one cubic to a curve, taking the end tangents from the curve itself.
		/// </summary>
		public static BezierFitResult Fit(CurveGroup2d curve, BezierFitStyle fitStyle, PositiveDouble tolerance)
		{
			var points = MinimumViablePoly(curve.GetPoly(tolerance)).ToList();
			return FitCore(points, curve.TangentAtStart(), -curve.TangentAtEnd(), fitStyle, tolerance);
		}

		/// <summary>
		/// Keeps the bezier's end points and handle directions and fits the handle lengths to the
		/// polyline; handles are at least minimumStartHandle and minimumEndHandle long.
		/// </summary>
		public static BezierFitResult FitBezierHandles(Bezier2d bezier, Poly2d poly, BezierFitStyle fitStyle, double tolerance,
			double minimumStartHandle = 0.0, double minimumEndHandle = 0.0)
		{
			var points = MinimumViablePoly(poly).ToList();
			var startTangent = bezier.V0.Abs() > 0 ? bezier.V0.Unit() : bezier.TangentAtStart();
			var endTangent = bezier.V1.Abs() > 0 ? bezier.V1.Unit() : -bezier.TangentAtEnd();
			var style = fitStyle == BezierFitStyle.MaxError ? BezierFitStyle.MaxError : BezierFitStyle.Handles;
			return FitHandles(bezier.Start, bezier.End, startTangent, endTangent, points, style, minimumStartHandle, minimumEndHandle);
		}

		/// <summary>
		/// A polyline with fewer than four points gets midpoints on its longest segments until it
		/// has four, so a cubic can be fitted to it.
		/// </summary>
		public static Poly2d MinimumViablePoly(Poly2d poly)
		{
			var result = new Poly2d(poly);
			if (result.Count < 2)
			{
				return result;
			}
			while (result.Count < MinimumFitPointCount)
			{
				var longest = 0;
				for (var i = 1; i < result.Count - 1; i++)
				{
					if (result[i].DistanceTo(result[i + 1]) > result[longest].DistanceTo(result[longest + 1]))
					{
						longest = i;
					}
				}
				result.Insert(longest + 1, result[longest].Center(result[longest + 1]));
			}
			return result;
		}

		private static Point2d FirstDirection(IList<Point2d> points)
		{
			for (var i = 1; i < points.Count; i++)
			{
				if (points[i].DistanceTo(points[0]) > 1e-9)
				{
					return (points[i] - points[0]).Unit();
				}
			}
			return Point2d.Zero;
		}

		private static BezierFitResult FitCore(IList<Point2d> points, Point2d startTangent, Point2d endTangent,
			BezierFitStyle fitStyle, PositiveDouble tolerance)
		{
			var start = points[0];
			var end = points[points.Count - 1];
			switch (fitStyle)
			{
				case BezierFitStyle.Optimal:
				case BezierFitStyle.Effective:
					return FitFree(start, end, points);
				case BezierFitStyle.MaxError:
					return FitHandles(start, end, startTangent, endTangent, points, BezierFitStyle.MaxError, 0, 0);
				default:
					return FitHandles(start, end, startTangent, endTangent, points, BezierFitStyle.Handles, 0, 0);
			}
		}

		/// <summary>
		/// Chord-length parameters of the points, from 0 to 1.
		/// </summary>
		private static double[] ChordParameters(IList<Point2d> points)
		{
			var ts = new double[points.Count];
			for (var i = 1; i < points.Count; i++)
			{
				ts[i] = ts[i - 1] + points[i].DistanceTo(points[i - 1]);
			}
			var total = ts[points.Count - 1];
			for (var i = 1; i < points.Count; i++)
			{
				ts[i] = total > 0 ? ts[i] / total : (double)i / (points.Count - 1);
			}
			return ts;
		}

		/// <summary>
		/// Least squares for the two handle lengths with the tangent directions fixed, alternating
		/// with a reparametrisation of the points onto the curve.
		/// </summary>
		private static BezierFitResult FitHandles(Point2d start, Point2d end, Point2d startTangent, Point2d endTangent,
			IList<Point2d> points, BezierFitStyle fitStyle, double minimumStartHandle, double minimumEndHandle)
		{
			var chord = start.DistanceTo(end);
			var ts = ChordParameters(points);
			var bezier = new Bezier2d(start, start + startTangent * chord / 3, end + endTangent * chord / 3, end);

			for (var iteration = 0; iteration < FitIterations; iteration++)
			{
				double c11 = 0, c12 = 0, c22 = 0, x1 = 0, x2 = 0;
				for (var i = 0; i < points.Count; i++)
				{
					var t = ts[i];
					var mt = 1 - t;
					var b0 = mt * mt * mt;
					var b1 = 3 * mt * mt * t;
					var b2 = 3 * mt * t * t;
					var b3 = t * t * t;
					var a1 = startTangent * b1;
					var a2 = endTangent * b2;
					var rest = points[i] - (start * (b0 + b1) + end * (b2 + b3));
					c11 += a1.Dot(a1);
					c12 += a1.Dot(a2);
					c22 += a2.Dot(a2);
					x1 += a1.Dot(rest);
					x2 += a2.Dot(rest);
				}

				var det = c11 * c22 - c12 * c12;
				double alpha, beta;
				if (Abs(det) > 1e-12)
				{
					alpha = (x1 * c22 - x2 * c12) / det;
					beta = (c11 * x2 - c12 * x1) / det;
				}
				else
				{
					alpha = beta = chord / 3;
				}

				// Negative or vanishing lengths would turn a handle around; the chord third is the
				// usual fallback for such a fit.
				if (alpha < 1e-6 * chord || beta < 1e-6 * chord)
				{
					alpha = beta = chord / 3;
				}
				alpha = Max(alpha, minimumStartHandle);
				beta = Max(beta, minimumEndHandle);

				bezier = new Bezier2d(start, start + startTangent * alpha, end + endTangent * beta, end);
				Reparameterize(bezier, points, ts);
			}

			if (fitStyle == BezierFitStyle.MaxError)
			{
				bezier = LowerMaxError(bezier, startTangent, endTangent, points, minimumStartHandle, minimumEndHandle);
			}

			return Measure(bezier, points);
		}

		/// <summary>
		/// Pattern search on the two handle lengths that lowers the largest deviation.
		/// </summary>
		private static Bezier2d LowerMaxError(Bezier2d bezier, Point2d startTangent, Point2d endTangent, IList<Point2d> points,
			double minimumStartHandle, double minimumEndHandle)
		{
			var alpha = bezier.V0.Abs();
			var beta = bezier.V1.Abs();
			var best = Measure(bezier, points).MaxDeviation;
			var step = Max(alpha, beta) / 4;
			var minimumStep = Max(1e-6, bezier.Start.DistanceTo(bezier.End) * 1e-6);
			while (step > minimumStep)
			{
				var improved = false;
				foreach (var (da, db) in new[] { (step, 0.0), (-step, 0.0), (0.0, step), (0.0, -step) })
				{
					var a = Max(alpha + da, minimumStartHandle);
					var b = Max(beta + db, minimumEndHandle);
					var candidate = new Bezier2d(bezier.Start, bezier.Start + startTangent * a, bezier.End + endTangent * b, bezier.End);
					var deviation = Measure(candidate, points).MaxDeviation;
					if (deviation < best)
					{
						best = deviation;
						alpha = a;
						beta = b;
						bezier = candidate;
						improved = true;
					}
				}
				if (!improved)
				{
					step /= 2;
				}
			}
			return bezier;
		}

		/// <summary>
		/// Least squares for both inner control points with the end points fixed.
		/// </summary>
		private static BezierFitResult FitFree(Point2d start, Point2d end, IList<Point2d> points)
		{
			var ts = ChordParameters(points);
			var bezier = new Bezier2d(start, start.PointAtFraction(end, 1.0 / 3.0), start.PointAtFraction(end, 2.0 / 3.0), end);
			for (var iteration = 0; iteration < FitIterations; iteration++)
			{
				double c11 = 0, c12 = 0, c22 = 0;
				var x1 = Point2d.Zero;
				var x2 = Point2d.Zero;
				for (var i = 0; i < points.Count; i++)
				{
					var t = ts[i];
					var mt = 1 - t;
					var b0 = mt * mt * mt;
					var b1 = 3 * mt * mt * t;
					var b2 = 3 * mt * t * t;
					var b3 = t * t * t;
					var rest = points[i] - (start * b0 + end * b3);
					c11 += b1 * b1;
					c12 += b1 * b2;
					c22 += b2 * b2;
					x1 += rest * b1;
					x2 += rest * b2;
				}

				var det = c11 * c22 - c12 * c12;
				if (Abs(det) < 1e-12)
				{
					break;
				}
				var p1 = (x1 * c22 - x2 * c12) / det;
				var p2 = (x2 * c11 - x1 * c12) / det;
				bezier = new Bezier2d(start, p1, p2, end);
				Reparameterize(bezier, points, ts);
			}
			return Measure(bezier, points);
		}

		/// <summary>
		/// One Newton step per point towards its closest curve parameter; the ends stay at 0 and 1.
		/// </summary>
		private static void Reparameterize(Bezier2d bezier, IList<Point2d> points, double[] ts)
		{
			for (var i = 1; i < points.Count - 1; i++)
			{
				var t = ts[i];
				var diff = bezier.AtT(t) - points[i];
				var d1 = bezier.DerivativeAtT(t);
				var d2 = bezier.SecondDerivativeAtT(t);
				var denominator = d1.Dot(d1) + diff.Dot(d2);
				if (Abs(denominator) > 1e-15)
				{
					ts[i] = Max(0, Min(1, t - diff.Dot(d1) / denominator));
				}
			}
		}

		private static BezierFitResult Measure(Bezier2d bezier, IList<Point2d> points)
		{
			double sos = 0, max = 0;
			foreach (var point in points)
			{
				var distance = bezier.AtT(bezier.GetClosestTval(point)).DistanceTo(point);
				sos += distance * distance;
				max = Max(max, distance);
			}
			return new BezierFitResult(bezier, sos, points.Count > 0 ? Sqrt(sos / points.Count) : 0, max);
		}

		#endregion

		#region Polynomials

		/// <summary>
		/// Real roots of a t² + b t + c; a linear or constant equation is handled too.
		/// </summary>
		private static IEnumerable<double> SolveQuadratic(double a, double b, double c)
		{
			var scale = Max(Abs(a), Max(Abs(b), Abs(c)));
			if (scale == 0)
			{
				yield break;
			}
			if (Abs(a) <= 1e-12 * scale)
			{
				if (Abs(b) > 1e-12 * scale)
				{
					yield return -c / b;
				}
				yield break;
			}
			var disc = b * b - 4 * a * c;
			if (disc < 0)
			{
				if (disc > -1e-12 * b * b)
				{
					yield return -b / (2 * a);
				}
				yield break;
			}
			var sq = Sqrt(disc);
			var q = -0.5 * (b + (b >= 0 ? sq : -sq));
			yield return q / a;
			if (q != 0 && disc > 0)
			{
				yield return c / q;
			}
		}

		/// <summary>
		/// Parameters in [0, 1] where the cubic with Bernstein coefficients p0..p3 is zero. The
		/// closed-form roots are polished with Newton steps; roots just outside [0, 1] by rounding
		/// are clamped onto it.
		/// </summary>
		private static IEnumerable<double> CubicRoots(double p0, double p1, double p2, double p3)
		{
			// Power basis: a t³ + b t² + c t + d
			var a = -p0 + 3 * p1 - 3 * p2 + p3;
			var b = 3 * p0 - 6 * p1 + 3 * p2;
			var c = -3 * p0 + 3 * p1;
			var d = p0;

			IEnumerable<double> candidates;
			var scale = Max(Max(Abs(a), Abs(b)), Max(Abs(c), Abs(d)));
			if (scale == 0)
			{
				return new double[0];
			}
			if (Abs(a) <= 1e-12 * scale)
			{
				candidates = SolveQuadratic(b, c, d);
			}
			else
			{
				candidates = SolveNormalizedCubic(b / a, c / a, d / a);
			}

			const double slack = 1e-9;
			var roots = new List<double>();
			foreach (var root in candidates)
			{
				var t = root;
				for (var i = 0; i < 4; i++)
				{
					var f = ((a * t + b) * t + c) * t + d;
					var df = (3 * a * t + 2 * b) * t + c;
					if (Abs(df) < 1e-15)
					{
						break;
					}
					t -= f / df;
				}
				if (double.IsNaN(t) || t < -slack || t > 1 + slack)
				{
					continue;
				}
				t = Max(0, Min(1, t));
				if (!roots.Any(r => Abs(r - t) < 1e-9))
				{
					roots.Add(t);
				}
			}
			roots.Sort();
			return roots;
		}

		/// <summary>
		/// Real roots of t³ + a t² + b t + c (Cardano, trigonometric form for three roots).
		/// </summary>
		private static IEnumerable<double> SolveNormalizedCubic(double a, double b, double c)
		{
			var q = (a * a - 3 * b) / 9;
			var r = (2 * a * a * a - 9 * a * b + 27 * c) / 54;
			var q3 = q * q * q;
			if (r * r < q3)
			{
				var theta = Acos(Max(-1, Min(1, r / Sqrt(q3))));
				var m = -2 * Sqrt(q);
				return new[]
				{
					m * Cos(theta / 3) - a / 3,
					m * Cos((theta + 2 * PI) / 3) - a / 3,
					m * Cos((theta - 2 * PI) / 3) - a / 3
				};
			}
			var aa = -Sign(r) * Pow(Abs(r) + Sqrt(r * r - q3), 1.0 / 3.0);
			var bb = aa == 0 ? 0 : q / aa;
			var single = aa + bb - a / 3;
			if (Abs(aa - bb) < 1e-12 * Max(1, Abs(aa)))
			{
				// Double root where the two complex roots meet.
				return new[] { single, -(aa + bb) / 2 - a / 3 };
			}
			return new[] { single };
		}

		#endregion
	}
}
