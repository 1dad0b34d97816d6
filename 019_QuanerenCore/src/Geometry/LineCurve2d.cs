/*
 * Represents a straight segment as a parametric curve whose parameter t runs from 0 at endpoint A
 * to 1 at endpoint B. Generic curve queries such as intersection, roots, splitting, arc length and
 * tangents are answered through the wrapped Line2d. Reverse, Transform and the extension methods
 * return new curves and leave this one unchanged. For intersections with other kinds of curve, the
 * other curve intersects this line, and its results are mapped back onto this curve's t by
 * projection.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using static System.Math;
using static Quaneren.Core.Geometry.ContinuousGeometry;
using static Quaneren.Core.Geometry.Curve2d;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.ComponentModel;
namespace Quaneren.Core.Geometry
{
	/// <summary>
	/// Straight-line curve whose only state is one Line2d. A and B are the data-contract members,
	/// so the serialized form carries just the two endpoints.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "LineCurve", Namespace = "http://quaneren.com/xml/geometry")]
	public class LineCurve2d : Curve2d
	{
		private Line2d _ln;
		
		public LineCurve2d()
		{}
		
		public LineCurve2d(Line2d ln)
		{
			_ln = ln;
		}
		
		public LineCurve2d(LineCurve2d ln)
		{
			_ln = ln._ln;
		}
		
		public Line2d Line
		{
			get
			{
				return _ln;
			}
		}

        [TypeConverter(typeof(Point2dConverter))]
        [DataMember]
        public Point2d A
        {
            get
            {
                return _ln.A;
            }
            // Used when deserializing. It rebuilds the segment from the new start and the current
            // end, so once both A and B are set the segment holds both values.
            private set
            {
                _ln = new Line2d(value, _ln.B);
            }
        }

        [TypeConverter(typeof(Point2dConverter))]
        [DataMember]
        public Point2d B
        {
            get
            {
                return _ln.B;
            }
            private set
            {
                _ln = new Line2d(_ln.A, value);
            }
        }

		public Point2d V
		{
			get
			{
				return _ln.V;
			}
		}
		
		public override Curve2d Clone()
		{
			return new LineCurve2d(_ln);
		}

		public override Curve2d Reverse()
		{
			return new LineCurve2d(_ln.Reverse());
		}

		public override RectangularBounds GetBounds()
		{
			return _ln.GetBounds();
		}
		
		public override bool IsLine(double maxDeviation)
		{
			return true;
		}
		
		/// <summary>
		/// A line partner goes straight to IntersectLine. Any other curve intersects this line
		/// itself; each of its t values is turned into a point on that curve and projected back
		/// onto this line. The returned values are therefore in this curve's t, not the partner's.
		/// </summary>
		public override ReadOnlyCollection<double> GetIntersectionTvals(Curve2d curve, double tolerance, IntersectionStyle intersectionStyle = IntersectionStyle.Loose)
		{
			LineCurve2d line2 = curve as LineCurve2d;
			
			if(line2 != null)
			{
				return new ReadOnlyCollection<double>(IntersectLine(line2.Line, tolerance));
			}
			
			return new List<double>(from tval in curve.IntersectLine(Line, tolerance) select GetClosestTval(curve.AtT(tval))).AsReadOnly();
		}
		
		public override ReadOnlyCollection<double> GetIntersectionTvals(Poly2d poly, double tolerance)
		{
			List<double> returnList = new List<double>();
			
			foreach(Line2d tempLn in poly.Segments)
			{
				returnList.AddRange(this.Line.IntersectionTvals(tempLn));
			}
			
			return returnList.AsReadOnly();
		}

		/// <summary>
		/// Finds the t where the segment reaches yValue, using fixed 0.01 thresholds. Example: A.Y
		/// = 2, B.Y = 6 and yValue = 3 give (3 − 2) / (6 − 2) = 0.25.
		/// </summary>
		public override double[] RootsY(Interval<double> I, double yValue)
		{
			double maxY = Max(A.Y, B.Y);
			double minY = Min(A.Y, B.Y);

			if (yValue < minY || yValue > maxY)
			{
				return (new double[0]);
			}

			// A nearly horizontal segment would make the division below unstable, so its midpoint
			// is returned as the single root.
			if (maxY - minY < 0.01)
			{
				return (new double[] {0.5});
			}

			if (Abs(yValue - A.Y) < 0.01)
			{
				return (new double[] {0.0});
			}

			return (new double[] {(yValue - A.Y) / (B.Y - A.Y)});
		}
		
		/// <summary>
		/// Classifies how the two lines meet and turns the result into t values on this segment.
		/// Parallel input reports the other line's endpoints that lie on this one. A crossing on
		/// both lines is reported only when its t falls in I. Every other code yields an empty
		/// array.
		/// </summary>
		public override double[] IntersectLine(Line2d ln, Interval<double> I, double tolerance, LineIntersectionStyle intersectionStyle = LineIntersectionStyle.Segment)
		{
			List<double> returnList = new List<double>();
			Point2d ptInt;
			var intCode = _ln.Intersection(ln, out ptInt);
			
			if(intCode == IntersectionCode.InputWasPoint)
			{
				return (new double[0]);
			}
			
			if(intCode == IntersectionCode.InputWasParallel)
			{
				if (Line.IsCloseEnough(ln.A, tolerance))
				{
					// This t is a distance from A divided by the length, so it is never negative.
					returnList.Add(A.DistanceTo(ln.A) / Line.Length);
				}
				
				if (Line.IsCloseEnough(ln.B, tolerance))
				{
					returnList.Add(A.DistanceTo(ln.B) / Line.Length);
				}
				
				if(returnList.Any())
				{
					return returnList.ToArray();
				}
			}
			else if(intCode == IntersectionCode.OnAandB)
			{
				var tval = GetClosestTval(ptInt);
				
				if (I.Contains(tval))
				{
					returnList.Add(tval);
				}
			}
			else
			{
				return (returnList.ToArray());
			}
			
			return (returnList.ToArray());
		}
		
		/// <summary>
		/// Returns 0 and/or 1 for whichever ends of this curve lie within tolerance of ln; both are
		/// returned when the whole segment is that close.
		/// </summary>
		protected override double[] IntersectLineFallback(Line2d ln, Interval<double> I, double tolerance)
		{
			List<double> returnList = new List<double>();
			
			if (ln.DistanceTo(Start) < tolerance)
			{
				returnList.Add(0.0);
			}
			
			if (ln.DistanceTo(End) < tolerance)
			{
				returnList.Add(1.0);
			}

			return (returnList.ToArray());
		}
		
		/// <summary>
		/// Projects the point onto the line, measures from Start and divides by the length. Because
		/// a distance is used the result is never negative, so a projection behind the start gets
		/// the same t as its mirror ahead of it.
		/// </summary>
		public override double GetClosestTval(Point2d point)
		{
			return Start.DistanceTo(Line.Perpendicular(point)) / GetArcLength();
		}

		public override double GetArcLength()
		{
			return _ln.Length;
		}
		
		public override Poly2d GetPoly(PositiveDouble tolerance)
		{
			return new Poly2d(new Point2d[] {A, B});
		}

        public override Poly2d GetExternalPoly(PositiveDouble tolerance)
        {
			return new Poly2d(new Point2d[] {A, B});
		}

        public override Point2d AtT(double t)
        {
			return _ln.PointAtFraction(t);
		}

		/// <summary>
		/// Converts a distance along the segment to t; d = 3 on a length-12 segment gives 0.25. A
		/// zero-length segment gives 0 instead of dividing by zero.
		/// </summary>
		public override double TAtDistance(double d, double tolerance = 0.005)
        {
			double arcLength = GetArcLength();
			
			return !arcLength.Equals(0.0) ? d / arcLength : 0.0;
		}
		
		public override Point2d TangentAtT(double t)
		{
			return _ln.V.Unit();
		}
		
		public override RoCValue CurvaturePair(double t)
		{
			return new RoCValue(0.0, 1.0);
		}
		
		/// <summary>
		/// Each split point is A + t·V, and pieces are chained from A through the points in the
		/// order given. Nothing is added after the last t, so a piece ending at B exists only when
		/// the list ends at 1.
		/// </summary>
		protected override List<Curve2d> SplitCore(IEnumerable<double> tvals)
		{
			List<Curve2d> returnList = new List<Curve2d>();
			Point2d lastPoint = A;
			
			foreach(double t in tvals)
			{
				Point2d newPt = A + t * V;
				returnList.Add(new LineCurve2d(new Line2d(lastPoint, newPt)));
				lastPoint =  newPt;
			}
			
			return returnList;
		}

		public Point2d PointAtFraction(double fraction)
		{
			return A + (V * fraction);
		}
			
		public override TransformResult Transform(ITransform2d tm)
		{
			Line2d ln = new Line2d(tm.Transform(_ln.A), tm.Transform(_ln.B));
			return new TransformResult(true, new LineCurve2d(ln));
		}
		#region HANDLE METHODS
		
		public override ContinuousGeometry WithHeelExtension(double extension)
		{
			return new LineCurve2d(this.Line.ExtendHeel(extension));
		}

		public override ContinuousGeometry WithToeExtension(double extension)
		{
			return new LineCurve2d(this.Line.ExtendToe(extension));
		}

		public override ContinuousGeometry WithExtensions(double heelExtension, double toeExtension)
		{
			return new LineCurve2d(this.Line.WithExtensions(heelExtension, toeExtension));
		}
		
		public override Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities)
		{
			return new LineEntity(layer, secondaryLayers, Line, seam, dynamicEntities);
		}
		
		#endregion
	}
}
