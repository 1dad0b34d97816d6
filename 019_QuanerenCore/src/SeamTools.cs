/*
 * Geometry helpers for seams at the corner between two continuous entities and for the straight
 * entity that joins two of them. A corner is checked by measuring the angle between one entity's
 * start direction and the other's reversed end direction, then testing it against a per-style
 * range in degrees. GetJoinEntities picks endpoints from a JoinStyle and yields one LineEntity, or
 * nothing when they are too close.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

using Point = Quaneren.Core.Geometry.Point2d;

using static System.Math;
using static Quaneren.Core.Geometry.Point2d;

using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Quaneren.Core
{
	public static class SeamTools
	{
		/// <summary>
		/// Ranges are in degrees; Extend and any unlisted style accept every angle, and Return
		/// accepts 0 to 180.
		/// </summary>
		static Interval<double> CornerAngleRange(SeamStyle style)
		{
			switch (style)
			{
				case SeamStyle.Extend:
					return Interval<double>.Closed(double.NegativeInfinity, double.PositiveInfinity);

				case SeamStyle.Slant:
					return Interval<double>.Closed(10, 170);

				case SeamStyle.Square:
					return Interval<double>.Closed(10, 170);

				case SeamStyle.Mirror:
					return Interval<double>.Closed(10, 150);

				case SeamStyle.Return:
					return Interval<double>.Closed(0, 180);
			}

			return Interval<double>.Closed(double.NegativeInfinity, double.PositiveInfinity);
		}

		public static bool CornerNeedsReturnPoint(ContinuousEntity first, ContinuousEntity second)
		{
			return first.HasSeam && second.HasSeam &&
				   first.Seam.EndStyle == SeamStyle.Return &&
				   second.Seam.StartStyle == SeamStyle.Return &&
				   IsValidStyleForCornerAngle(second, first, SeamStyle.Return);
		}

		public static bool IsValidStyleForCornerAngle(ContinuousEntity start, ContinuousEntity end, SeamStyle style)
		{
			Point start1 = start.StartVector;
			Point end1 = -end.EndVector;

			// Direction vectors with squared length under 1e-12 have no usable angle, so no style
			// is valid.
			if (start1.AbsSquared() < 0.000000000001 || end1.AbsSquared() < 0.000000000001)
			{
				return false;
			}


			var end2 = end1.Rotate(-start1.Angle);

			// Rotating end1 into start1's frame shows which side the corner turns to; the
			// negative-Y side is valid only for Extend.
			if (end2.Y < 0)
			{
				return style == SeamStyle.Extend;
			}

			var angle = AngleBetween(start1, end1);

			// For example, a 90° corner fits Slant (10 to 170), while 160° fails Mirror (10 to
			// 150).
			return CornerAngleRange(style).Contains(angle * 180.0 / PI);
		}

		#region JOIN SEAM

		public static IEnumerable<ContinuousEntity> GetJoinEntities(ContinuousEntity from, ContinuousEntity to, Layer layer,
			ReadOnlyCollection<Layer> secondaryLayers, JoinStyle joinStyle, double mininumLength)
		{
			Point start;
			Point end;

			start = default(Point);
			end = default(Point);

			switch (joinStyle)
			{
				case JoinStyle.StartToEnd:
					start = from.Start;
					end = to.End;

					var xvectorStart = from.StartVector;
					var xvector = (to.End - from.Start).Unit();

					// Both directions are mapped into 0..2π before subtracting. When from's start
					// direction is within π/16 of the line to to.End, the end moves to the point
					// on to closest to from.Start.
					double startAngle = xvector.Angle < 0 ? xvector.Angle % (2 * PI) + (2 * PI) : xvector.Angle;
					startAngle = (xvectorStart.Angle < 0 ? xvectorStart.Angle % (2 * PI) + (2 * PI) : xvectorStart.Angle) - startAngle;
					if (Abs(startAngle) <= PI / 16)
					{
						end = to.ClosestCurvePoint(from.Start);
					}
					break;

				case JoinStyle.StartToStart:
					start = from.Start;
					end = to.Start;
					break;

				case JoinStyle.EndToEnd:
					start = from.End;
					end = to.End;
					break;

				// Picks the same endpoints as StartToStart.
				case JoinStyle.EquiDistantStartToStart:
					start = from.Start;
					end = to.Start;
					break;

				default:
					start = from.End;
					end = to.Start;

					// End-to-start join: when the closest point on to makes a larger angle with
					// from's reversed end direction than to.Start does, that closest point becomes
					// the end.
					var joinX = from.EndVector.Rotate(PI);
					var fromBlend = (to.Start - from.End).Unit();

					var fromAngle = AngleBetween(joinX, fromBlend);

					var closest = to.ClosestCurvePoint(from.End);
					Point closestAngle = ((closest - from.End).Unit());
					double angle = AngleBetween(joinX, closestAngle);
					if (angle > fromAngle)
					{
						end = closest;
					}

					break;
			}

			// Yields the line only when start is not within mininumLength of end; otherwise the
			// sequence is empty.
			if (!start.IsWithinCircle(end, mininumLength))
			{
				yield return new LineEntity(layer, secondaryLayers, start, end);
			}
			else
			{
				yield break;
			}
		}
		#endregion
	}
}
