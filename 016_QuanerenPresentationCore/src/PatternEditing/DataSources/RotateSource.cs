/*
 * Carries a rotation center and angle for a visual; the subclass adds a flag for rotating about
 * the centroid.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class RotateSource : VisualSource
	{
		public RotateSource(EntityVisual visual, Point2d center, double angle)
			: base(visual)
		{
			Center = center;
			Angle = angle;
		}

		/// <summary>
		/// Get-only properties, so the center and angle cannot change after construction.
		/// </summary>
		public Point2d Center { get; }
		public double Angle { get; }
	}

	/// <summary>
	/// Adds RotateAboutCentroid while still requiring an explicit center and angle.
	/// </summary>
	public class RotateSourceAboutCentroid : RotateSource
	{
		public RotateSourceAboutCentroid(EntityVisual visual, Point2d center, double angle, bool rotateAboutCentroid)
			: base(visual, center, angle)
		{
			RotateAboutCentroid = rotateAboutCentroid;
		}

		public bool RotateAboutCentroid { get; }
	}
}
