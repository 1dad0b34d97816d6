/*
 * Holds the four corner points of a quadrilateral and rates how nearly equal its two diagonals
 * are. The properties let callers set corners one at a time, and equality compares all four
 * corners exactly.
 */
using System;

using Quaneren.Mathematics;

namespace Quaneren.CadShot
{
	struct DotQuad
	{
		private Point2d _topLeft;
		private Point2d _topRight;
		private Point2d _bottomLeft;
		private Point2d _bottomRight;

		#region Properties
		internal Point2d TopLeft
		{
			get { return this._topLeft; }
			set { this._topLeft = value; }
		}

		internal Point2d TopRight
		{
			get { return this._topRight; }
			set { this._topRight = value; }
		}

		internal Point2d BottomLeft
		{
			get { return this._bottomLeft; }
			set { this._bottomLeft = value; }
		}

		internal Point2d BottomRight
		{
			get { return this._bottomRight; }
			set { this._bottomRight = value; }
		}
		#endregion

		internal DotQuad(Point2d topLeft, Point2d topRight, Point2d bottomLeft, Point2d bottomRight)
		{
			this._topLeft = topLeft;
			this._topRight = topRight;
			this._bottomLeft = bottomLeft;
			this._bottomRight = bottomRight;
		}

		/// <summary>
		/// Returns the shorter diagonal divided by the longer, so the result lies between 0 and 1
		/// and equals 1 when the diagonals match. For example, diagonals of 10 and 8 give 0.8 in
		/// either order. If the second diagonal has zero length and the first does not, the ratio
		/// is infinite and inverts to 0.
		/// </summary>
		internal double Squareness
		{
			get
			{
				double diagdist1 =
					Math.Sqrt(
						Math.Pow(BottomRight.X - TopLeft.X, 2) +
						Math.Pow(BottomRight.Y - TopLeft.Y, 2));

				double diagdist2 =
					Math.Sqrt(
						Math.Pow(TopRight.X - BottomLeft.X, 2) +
						Math.Pow(BottomLeft.Y - TopRight.Y, 2));

				double diagsquare = diagdist1 / diagdist2;

				if (diagsquare > 1)
					diagsquare = 1 / diagsquare;

				return diagsquare;
			}
		}

		#region Equality members

		/// <summary>
		/// Multiplies the X and Y of the summed corners and truncates the product to int, so equal
		/// quads always hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			Point2d center = TopLeft + TopRight + BottomLeft + BottomRight;

			return (int)(center.X * center.Y);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is DotQuad))
				return false;

			return this == (DotQuad)obj;
		}

		public bool Equals(DotQuad obj)
		{
			return (obj.TopLeft == TopLeft &&
				obj.TopRight == TopRight &&
				obj.BottomLeft == BottomLeft &&
				obj.BottomRight == BottomRight);
		}

		public static bool operator ==(DotQuad obj1, DotQuad obj2)
		{
			return obj1.Equals(obj2);
		}

		public static bool operator !=(DotQuad obj1, DotQuad obj2)
		{
			return !obj1.Equals(obj2);
		}

		#endregion
	}
}
