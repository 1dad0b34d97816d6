/*
 * Holds the bounds and the line used for horizontal alignment.
 */
using System;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class HorizontalAlignmentSource : VisualSource
	{
		public HorizontalAlignmentSource(EntityVisual visual, RectangularBounds bounds, Line2d line)
			: base(visual)
		{
			Bounds = bounds;
			Line = line;
		}

		public RectangularBounds Bounds { get; private set; }
		public Line2d Line { get; private set; }

		/// <summary>
		/// Theta returns the angle of the line's direction vector V and is read from Line each time
		/// it is requested.
		/// </summary>
		public double Theta
		{
			get
			{
				if (!(Math.Abs(Line.V.Angle) < 0.0))
					return Line.V.Angle;
				return Math.PI;
			}
		}
	}
}
