/*
 * Groups one notch's point, width, depth, placement, insert vector and style; the width may be
 * zero, but the depth must be positive.
 */
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
namespace Quaneren.Conversion.Gbr
{
	public struct NotchData
	{
		public Point2d NotchPt;

		public NonnegativeDouble Width;

		public PositiveDouble Depth;

		public Position NotchPlacement;

		public Point2d InsertVector;

		public Style Type;
	}
}
