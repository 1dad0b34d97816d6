/*
 * Holds an interactive point, a displacement and an offset for undoing or redoing a tangent guide.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using Quaneren.Core.Geometry;

	public class AddRemoveTangentGuideUndoData
	{
		public AddRemoveTangentGuideUndoData(IInteractivePoint interactivePoint, Point2d displacement, double offset)
		{
			InteractivePoint = interactivePoint;
			Displacement = displacement;
			Offset = offset;
		}

		public IInteractivePoint InteractivePoint { get; }

		public Point2d Displacement { get; }

		public double Offset { get; }
	}
}
