/*
 * Finds entities that lie on top of another shown entity of a compatible kind, so they can be
 * selected. Execute splits the keys of EntityVisuals into linear, radial, control-point and
 * discrete groups and compares every pair inside each group with that group's checker. From each
 * matching pair it keeps one member, the shorter one when both are continuous. The linear, radial
 * and control-point checkers throw for type pairs they do not handle, so only the grouping keeps
 * other kinds apart. A token set through SetCancelToken is polled between groups, and cancellation
 * turns the whole result into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
	public class SelectOverlappingEntities : Feature
	{
		/// <summary>
		/// Shared tolerance for distances, radii, heights and rotations. The line endpoint tests
		/// below use a tighter 0.00001 instead.
		/// </summary>
		private const double Tolerance = 0.001;
		/// <summary>
		/// Until SetCancelToken is called this is the default token, which is never cancelled, so
		/// Execute then always runs to the end.
		/// </summary>
		private CancellationToken _cancellationToken;

		public SelectOverlappingEntities(IEditor editor) : base(editor) { }


		public void SetCancelToken(CancellationToken token)
		{
			_cancellationToken = token;
		}

		public override bool CanExecute()
		{
			// At least two visuals are needed, since a single entity has no pair to overlap with.
			var canExecuteState = IsIdle && EntityVisuals.Count > 1;

			// The event fires only when the result differs from the last stored one. Because
			// Execute calls CanExecute, running Execute can also raise it.
			if (canExecuteState != LastCanExecuteState)
			{
				LastCanExecuteState = canExecuteState;
				CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return canExecuteState;
		}

		public override event EventHandler CanExecuteChanged;

		public override object Execute()
		{
			// Null means either not executable or cancelled. An executed run with no overlaps
			// returns an empty list instead.
			if (!CanExecute() || _cancellationToken.IsCancellationRequested) return null;

			var overlappingEntities = new List<Entity>();
			var linearEntities = EntityVisuals.Keys.GetLinearEntities().ToList();

			// Each group is compared only within itself. The checker for a group covers every type
			// pair of that group and throws on anything else.
			overlappingEntities.AddRange(GetOverlappingEntities(linearEntities, CheckLinearOverlaps));

			if (_cancellationToken.IsCancellationRequested) return null;

			var radialEntities = EntityVisuals.Keys.GetRadialEntities().ToList();

			overlappingEntities.AddRange(GetOverlappingEntities(radialEntities, CheckRadialOverlaps));

			if (_cancellationToken.IsCancellationRequested) return null;

			var splineEntities = EntityVisuals.Keys.GetControlPointEntities().ToList();

			overlappingEntities.AddRange(GetOverlappingEntities(splineEntities, CheckControlPointOverlaps));

			if (_cancellationToken.IsCancellationRequested) return null;

			// Discrete entities are picked by type here. Their checker returns false for mixed
			// pairs instead of throwing.
			var discreteEntities = EntityVisuals.Keys.Where(e => e is DiscreteEntity).ToList();

			overlappingEntities.AddRange(GetOverlappingEntities(discreteEntities, CheckDiscreteOverlaps));

			if (_cancellationToken.IsCancellationRequested) return null;

			return overlappingEntities;
		}

		public void SelectEntities(IReadOnlyList<Entity> entities)
		{
			// The same list is handed to the report, so the undo entry describes exactly the
			// entities being selected.
			SelectEntities(entities, new SelectOverlappingEntitiesReport(entities));
		}

		/// <summary>
		/// Only the radial and control-point groups are checked. The first group with any overlap
		/// ends the search with true.
		/// </summary>
		public static bool AnyOverlappingCurveEntities(IList<ContinuousEntity> entities)
		{
			if (GetOverlappingEntities(entities.GetRadialEntities().ToList(), CheckRadialOverlaps).Any())
				return true;

			if (GetOverlappingEntities(entities.GetControlPointEntities().ToList(), CheckControlPointOverlaps).Any())
				return true;

			return false;
		}

		/// <summary>
		/// Visits each unordered pair once, so n entities give n(n-1)/2 checks, for example 4 give
		/// 6. Lists of zero or one entity return nothing.
		/// </summary>
		private static IEnumerable<Entity> GetOverlappingEntities(IReadOnlyList<Entity> entities,
			CheckEntityOverlap checker)
		{
			var overlaps = new List<Entity>();

			for (var index = 0; index < entities.Count - 1; index++)
			{
				for (var otherIndex = index + 1; otherIndex < entities.Count; otherIndex++)
				{
					var a = entities[index];
					var b = entities[otherIndex];

					if (!checker(a, b))
						continue;

					// For three equal-length lines A, B and C, the pairs give B, C and C, because
					// ties go to the second argument. Distinct reduces this to B and C, and A
					// stays unselected.
					overlaps.Add(GetShorterEntity(a, b, out _));
				}
			}

			return overlaps.Distinct();
		}

		private static bool CheckLinearOverlaps(Entity a, Entity b)
		{
			// Each mixed pair appears in both orders and is passed to a helper with its arguments
			// in the same order either way.
			switch (a)
			{
				case LineEntity lineA when b is LineEntity lineB:
					return CheckLineEntityOverlaps(lineA, lineB);

				case PolyEntity polyA when b is PolyEntity polyB:
					return CheckPolyEntityOverlaps(polyA, polyB);

				case LineEntity lineA when b is PolyEntity polyB:
					return CheckLineToPolyEntityOverlaps(lineA, polyB);

				case PolyEntity polyA when b is LineEntity lineB:
					return CheckLineToPolyEntityOverlaps(lineB, polyA);

				case RectangleEntity rectA when b is RectangleEntity rectB:
					return CheckRectangleEntityOverlaps(rectA, rectB);

				case LineEntity lineA when b is RectangleEntity rectB:
					return CheckLineToRectangleEntityOverlaps(lineA, rectB);

				case RectangleEntity rectA when b is LineEntity lineB:
					return CheckLineToRectangleEntityOverlaps(lineB, rectA);

				case PolyEntity polyA when b is RectangleEntity rectB:
					return CheckPolyToRectangleEntityOverlaps(polyA, rectB);

				case RectangleEntity rectA when b is PolyEntity polyB:
					return CheckPolyToRectangleEntityOverlaps(polyB, rectA);

				default:
					// Reached when the linear group contains a type or type pair that none of the
					// cases above covers.
					throw new NotSupportedException("Unsupported entity type combination: a: " + a.GetType().Name +
					                                " b: " + b.GetType().Name);
			}
		}

		private static bool CheckRadialOverlaps(Entity a, Entity b)
		{
			switch (a)
			{
				case ArcEntity arcA when b is ArcEntity arcB:
					return CheckArcEntityOverlaps(arcA, arcB);

				case CircleEntity circA when b is CircleEntity circB:
					return CheckCircleEntityOverlaps(circA, circB);

				case ArcEntity arcA when b is CircleEntity circB:
					return CheckArcToCircleEntityOverlaps(arcA, circB);

				case CircleEntity circA when b is ArcEntity arcB:
					return CheckArcToCircleEntityOverlaps(arcB, circA);

				case EllipseEntity ellipseA when b is EllipseEntity ellipseB:
					return CheckEllipseEntityOverlaps(ellipseA, ellipseB);

				case EllipseEntity ellipseA when b is CircleEntity circleB:
					return CheckCircleToEllipseEntityOverlaps(ellipseA, circleB);

				case CircleEntity circleA when b is EllipseEntity ellipseB:
					return CheckCircleToEllipseEntityOverlaps(ellipseB, circleA);

				case EllipseEntity ellipseA when b is ArcEntity arcB:
					return CheckArcToEllipseEntityOverlaps(ellipseA, arcB);

				case ArcEntity arcA when b is EllipseEntity ellipseB:
					return CheckArcToEllipseEntityOverlaps(ellipseB, arcA);

				default:
					throw new NotSupportedException("Unsupported entity type combination: a: " + a.GetType().Name +
					                                " b: " + b.GetType().Name);
			}
		}

		private static bool CheckControlPointOverlaps(Entity a, Entity b)
		{
			switch (a)
			{
				case SplineEntity spA when b is SplineEntity spB:
					return CheckSplineEntityOverlaps(spA, spB);

				case BezierGroupEntity bgA when b is BezierGroupEntity bgB:
					return CheckBezierGroupEntityOverlaps(bgA, bgB);

				// Splines are never matched against Bezier or Bezier group entities, in either
				// order.
				case SplineEntity _ when b is BezierGroupEntity _:
					return false;

				case BezierGroupEntity _ when b is SplineEntity _:
					return false;

				case BezierEntity beA when b is BezierEntity beB:
					return CheckBezierEntityOverlaps(beA, beB);

				case BezierEntity beA when b is BezierGroupEntity bgB:
					return CheckBezierToBezierGroupEntityOverlaps(beA, bgB);

				case BezierGroupEntity bgA when b is BezierEntity beB:
					return CheckBezierToBezierGroupEntityOverlaps(beB, bgA);

				case SplineEntity _ when b is BezierEntity _:
					return false;

				case BezierEntity _ when b is SplineEntity _:
					return false;

				default:
					throw new NotSupportedException("Unsupported entity type combination: a: " + a.GetType().Name +
					                                " b: " + b.GetType().Name);
			}
		}

		private static bool CheckDiscreteOverlaps(Entity a, Entity b)
		{
			if (a is TextEntity textEntityA && b is TextEntity textEntityB)
				return CheckTextEntityOverlaps(textEntityA, textEntityB);

			if (a is FontEntity fontEntityA && b is FontEntity fontEntityB)
				return CheckFontEntityOverlaps(fontEntityA, fontEntityB);

			if (a is PointEntity pointEntityA && b is PointEntity pointEntityB)
				return CheckPointEntityOverlaps(pointEntityA, pointEntityB);

			if (a is BarcodeEntity barcodeEntityA && b is BarcodeEntity barcodeEntityB)
				return CheckBarcodeEntityOverlaps(barcodeEntityA, barcodeEntityB);

			return false;
		}

		/// <summary>
		/// The order matters: the shorter line must fit inside the longer one.
		/// </summary>
		private static bool CheckLineEntityOverlaps(LineEntity a, LineEntity b)
		{
			var shorter = GetShorterEntity(a, b, out var longer);

			return CheckLineOverlaps(shorter.Geometry, longer.Geometry);
		}

		private static bool CheckLineOverlaps(Line2d shorter, Line2d longer)
		{
			// Both endpoints of the shorter line must lie on the longer segment, which means the
			// shorter line is covered entirely.
			return longer.IsPointOnLineSegment(shorter.A, 0.00001) &&
			       longer.IsPointOnLineSegment(shorter.B, 0.00001);
		}

		private static bool CheckPolyEntityOverlaps(PolyEntity a, PolyEntity b)
		{
			var shorter = GetShorterEntity(a, b, out var longer);

			// Only the vertices of the shorter polyline are tested. Each one must lie on some
			// segment of the longer polyline.
			return shorter.Points.All(point => longer.Geometry.Segments.Any(segment => segment.IsPointOnLineSegment(point, Tolerance)));
		}

		/// <summary>
		/// Checks whether segments of b, taken in order, cover line a. One segment at least as long
		/// as a that contains a is enough. Otherwise a chain must start with a segment that covers
		/// one end of a and ends inside a, and it must continue until a segment reaches the other
		/// end. Example: a runs from (0,0) to (10,0) and b has points (-2,0), (4,0), (12,0). The
		/// first segment covers a.A and ends at (4,0) on a. The second starts on a and covers a.B,
		/// so the summed length 14 exceeds 10 and the result is true.
		/// </summary>
		private static bool CheckLineToPolyOverlaps(Line2d a, Poly2d b)
		{
			var overlapingSegments = new List<Line2d>();

			// Has a been matched on an overlapping segment at one end, have we found a segment that matches the end of a
			var foundAOnTheny = false;
			// Has a been matched on an overlapping segment at one end, have we found a segment that matches the other end of a
			var foundAOnTwoThers = false;

			foreach (var segment in b.Segments)
			{
				if (segment.Length >= a.Length && CheckLineOverlaps(a, segment))
					return true;

				// Before a chain has started, segments that do not end on a are skipped.
				if (!foundAOnTheny && !foundAOnTwoThers)
				{
					if (a.IsPointOnLineSegment(segment.B, 0.00001))
					{
						if (segment.IsPointOnLineSegment(a.A, 0.00001))
						{
							foundAOnTheny = true;
							overlapingSegments.Add(segment);
						}

						if (segment.IsPointOnLineSegment(a.B, 0.00001))
						{
							foundAOnTwoThers = true;
							overlapingSegments.Add(segment);
						}
					}
				}
				else if (CheckLineOverlaps(segment, a))
				{
					overlapingSegments.Add(segment);

					// A segment inside a that reaches the other end of a completes the chain.
					if (((foundAOnTwoThers && segment.IsPointOnLineSegment(a.A, 0.00001)) ||
					     (foundAOnTheny && segment.IsPointOnLineSegment(a.B, 0.00001))) &&
					    overlapingSegments.Sum(s => s.Length) >= a.Length - 0.00001)
					{
						return true;
					}
				}
				else
				{
					// Once a chain has started, a segment that neither lies inside a nor starts on
					// a breaks it, and the whole check fails.
					if (!a.IsPointOnLineSegment(segment.A, 0.00001))
						return false;

					if ((foundAOnTwoThers && segment.IsPointOnLineSegment(a.A, 0.00001)) ||
					    (foundAOnTheny && segment.IsPointOnLineSegment(a.B, 0.00001)))
					{
						overlapingSegments.Add(segment);

						if (overlapingSegments.Sum(s => s.Length) > a.Length)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private static bool CheckLineToPolyEntityOverlaps(LineEntity a, PolyEntity b)
		{
			// A line shorter than the polyline must be covered by its segments. Otherwise every
			// polyline vertex must lie on the line.
			if (IsShorter(a, b))
			{
				return CheckLineToPolyOverlaps(a.Geometry, b.Geometry);
			}
			else
			{
				return b.Points.All(p =>
					a.Geometry.IsPointOnLineSegment(p, Tolerance));
			}
		}

		private static bool CheckLineToRectangleEntityOverlaps(LineEntity a, RectangleEntity b)
		{
			// The rectangle is turned into a polyline and tested against the line with the chain
			// check, whichever of the two is longer.
			return CheckLineToPolyOverlaps(a.Geometry, b.GetPoly(new PositiveDouble(Tolerance)));
		}

		private static bool CheckPolyToRectangleEntityOverlaps(PolyEntity a, RectangleEntity b)
		{
			// The rectangle's AsPoly is compared as a polyline, so the vertex test runs from
			// whichever of the two is shorter.
			return CheckPolyEntityOverlaps(a, b.AsPoly);
		}

		private static bool CheckRectangleEntityOverlaps(RectangleEntity a, RectangleEntity b)
		{
			var tolerance = new PositiveDouble(Tolerance);
			var bPoly = b.GetPoly(tolerance);
			// Each corner of a must be within Tolerance of some corner of b. Only this direction
			// is tested.
			return a.GetPoly(tolerance).Points.All(ap => bPoly.Points.Any(bp => ap.DistanceTo(bp) < Tolerance));
		}

		private static bool CheckArcEntityOverlaps(ArcEntity a, ArcEntity b)
		{
			// Arcs of different radius never overlap. After that, the start, middle and end of the
			// shorter arc must lie on the longer arc.
			if (Math.Abs(a.Radius - b.Radius) > Tolerance)
				return false;

			var shorter = GetShorterEntity(a, b, out var longer);

			return longer.Geometry.PointIsOnArc(shorter.Start, Tolerance) &&
			       longer.Geometry.PointIsOnArc(shorter.Middle, Tolerance) &&
			       longer.Geometry.PointIsOnArc(shorter.End, Tolerance);
		}

		private static bool CheckCircleEntityOverlaps(CircleEntity a, CircleEntity b)
		{
			if (Math.Abs(a.Radius - b.Radius) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		/// <summary>
		/// An arc with the circle's radius and center counts as overlapping it. The pairing code
		/// then keeps whichever of the two has the shorter arc length.
		/// </summary>
		private static bool CheckArcToCircleEntityOverlaps(ArcEntity a, CircleEntity b)
		{
			if (Math.Abs(a.Radius - b.Radius) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		private static bool CheckEllipseEntityOverlaps(EllipseEntity a, EllipseEntity b)
		{
			if (Math.Abs(a.A - b.A) < Tolerance &&
			    Math.Abs(a.B - b.B) < Tolerance &&
			    Math.Abs(a.Rotation - b.Rotation) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		private static bool CheckCircleToEllipseEntityOverlaps(EllipseEntity a, CircleEntity b)
		{
			// Only an ellipse whose axes are within Tolerance of each other is compared as a
			// circle, using A as its radius. For example, A = 5 and B = 5.0005 pass this test, and
			// a circle of radius 5.0002 on the same center then matches.
			if (Math.Abs(a.A - a.B) > Tolerance)
				return false;

			if (Math.Abs(a.A - b.Radius) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		private static bool CheckArcToEllipseEntityOverlaps(EllipseEntity a, ArcEntity b)
		{
			if (Math.Abs(a.A - a.B) > Tolerance)
				return false;

			if (Math.Abs(a.A - b.Radius) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		private static bool CheckSplineEntityOverlaps(SplineEntity a, SplineEntity b)
		{
			var shorter = GetShorterEntity(a, b, out var longer);

			// Every control point of the shorter spline must be near some control point of the
			// longer one. Neither order nor count is compared.
			return shorter.ControlPoints.All(ap =>
				longer.ControlPoints.Any(bp => ap.DistanceTo(bp) < Tolerance));
		}

		private static bool CheckBezierGroupEntityOverlaps(BezierGroupEntity a, BezierGroupEntity b)
		{
			var shorter = GetShorterEntity(a, b, out var longer);

			return shorter.ControlPoints.All(ap =>
				longer.ControlPoints.Any(bp => ap.DistanceTo(bp) < Tolerance));
		}

		private static bool CheckBezierEntityOverlaps(BezierEntity a, BezierEntity b)
		{
			var shorter = GetShorterEntity(a, b, out var longer);

			return shorter.ControlPoints.All(ap =>
				longer.ControlPoints.Any(bp => ap.DistanceTo(bp) < Tolerance));
		}

		private static bool CheckBezierToBezierGroupEntityOverlaps(BezierEntity a, BezierGroupEntity b)
		{
			// Unlike the other control-point tests, no length ordering is applied: the single
			// Bezier's points are looked up in the group.
			return a.ControlPoints.All(ap => b.ControlPoints.Any(bp => ap.DistanceTo(bp) < Tolerance));
		}

		private static bool CheckTextEntityOverlaps(TextEntity a, TextEntity b)
		{
			// The text must match exactly, and height and rotation must match within Tolerance,
			// before the centers are compared.
			if (a.Text == b.Text &&
			    Math.Abs(a.Height - b.Height) < Tolerance &&
			    Math.Abs(a.Rotation - b.Rotation) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		private static bool CheckFontEntityOverlaps(FontEntity a, FontEntity b)
		{
			// Any intersection of the bounds counts here, not only a near-identical copy.
			return a.GetBounds().Intersects(b.GetBounds());
		}

		private static bool CheckBarcodeEntityOverlaps(BarcodeEntity a, BarcodeEntity b)
		{
			if (a.Text == b.Text &&
			    Math.Abs(a.Height - b.Height) < Tolerance &&
			    Math.Abs(a.Rotation - b.Rotation) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		private static bool CheckPointEntityOverlaps(PointEntity a, PointEntity b)
		{
			// Points must also share layer and label before their size, rotation and position are
			// compared.
			if (a.Layer == b.Layer &&
			    a.Label == b.Label &&
			    Math.Abs(a.Radius - b.Radius) < Tolerance &&
			    Math.Abs(a.Rotation - b.Rotation) < Tolerance)
				return a.Center.DistanceTo(b.Center) < Tolerance;

			return false;
		}

		/// <summary>
		/// For two continuous entities, the strictly shorter arc length wins, and ties return b as
		/// the shorter. For any other pair, a is returned and b is reported as the longer.
		/// </summary>
		private static T GetShorterEntity<T>(T a, T b, out T longerEntity) where T : Entity
		{
			if (a is ContinuousEntity ca && b is ContinuousEntity cb)
			{
				if (IsShorter(ca, cb))
				{
					longerEntity = b;
					return a;
				}

				longerEntity = a;
				return b;
			}

			longerEntity = b;

			return a;
		}

		private static bool IsShorter(ContinuousEntity a, ContinuousEntity b)
		{
			return a.GetArcLength() < b.GetArcLength();
		}

		/// <summary>
		/// Signature that every group checker shares, so GetOverlappingEntities can run any of them
		/// over a list.
		/// </summary>
		private delegate bool CheckEntityOverlap(Entity a, Entity b);
	}
}
