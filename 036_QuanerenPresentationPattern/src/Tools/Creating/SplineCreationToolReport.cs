/*
 * Produces the undo/redo entry for a created spline, listing its control points by index to three
 * decimals and identifying that single entity in Details.
 */
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class SplineCreationToolReport : OperationReport
	{
		public SplineCreationToolReport(SplineEntity entity)
		{
			// An empty control point list makes the unseeded Aggregate throw.
			var header = entity.Geometry.ControlPoints
				.Select((p, i) => string.Format("{0}: {1:F3}, {2:F3}", i, p.X, p.Y))
				.Aggregate((s1, s2) => s1 + "\n" + s2);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public override string Title => Resources.SplineCreationToolUndoTitle;
		public override string Description => Resources.SplineCreationToolUndoDescription;
		public override string ImageName => "Spline";
		public override string Details { get; }
	}
}
