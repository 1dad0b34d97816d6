/*
 * Wraps a pattern with its offset inside a parent pattern and an optional convey distance, and
 * converts parent coordinates into the pattern's local ones.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Plotting.UI
{
	public class AutomatablePattern
	{
		private readonly Point2d _locationWithinParentPattern;

		public AutomatablePattern(Pattern pattern, Point2d? locationWithinParentPattern = null, double? conveyDistance = null)
		{
			this.Pattern = pattern;
			this._locationWithinParentPattern = locationWithinParentPattern ?? Point2d.Zero;
			this.ConveyDistance = conveyDistance ?? 0.0;
			// Records whether a distance was supplied, because a supplied zero and an omitted
			// value both leave ConveyDistance at 0.0.
			this.HasConveyDistance = conveyDistance != null;
		}

		public Pattern Pattern { get; }
		public double ConveyDistance { get; }
		public bool HasConveyDistance { get; }

		public Point2d GetPointRelativeToPattern(Point2d p)
		{
			return p - _locationWithinParentPattern;
		}
	}
}
