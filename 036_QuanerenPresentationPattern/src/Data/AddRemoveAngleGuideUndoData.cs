/*
 * Holds the position and angle of an angle guide for undoing or redoing its addition or removal.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using Quaneren.Core.Geometry;

	public class AddRemoveAngleGuideUndoData
	{
		public AddRemoveAngleGuideUndoData(Point2d position, double angle)
		{
			Position = position;
			Angle = angle;
		}

		public Point2d Position { get; set; }

		public double Angle { get; set; }
	}
}
