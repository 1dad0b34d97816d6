/*
 * Holds the position and radius of a distance guide for undoing or redoing its addition or
 * removal.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using Quaneren.Core.Geometry;

	public class AddRemoveDistanceGuideUndoData
	{
		public AddRemoveDistanceGuideUndoData(Point2d position, double radius)
		{
			Position = position;
			Radius = radius;
		}

		public Point2d Position { get; set; }

		public double Radius { get; set; }
	}
}
