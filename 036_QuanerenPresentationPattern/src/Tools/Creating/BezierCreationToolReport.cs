/*
 * Produces the undo/redo entry for a created Bezier, from either a BezierGroupEntity or a
 * BezierEntity. Both constructors pass the geometry's control points to the shared GetHeader and
 * store the identification list for that entity as Details.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class BezierCreationToolReport : OperationReport
	{
		public BezierCreationToolReport(BezierGroupEntity entity)
		{
			var header = GetHeader(entity.Geometry.ControlPoints);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public BezierCreationToolReport(BezierEntity entity)
		{
			var header = GetHeader(entity.Geometry.ControlPoints);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}
		
		/// <summary>
		/// Each point is labelled with its index, so points (1, 2) and (3.5, 0) give "0: 1.000,
		/// 2.000\n1: 3.500, 0.000"; Aggregate has no seed, so an empty point list throws.
		/// </summary>
		private static string GetHeader(IEnumerable<Point2d> controlPoints)
		{
			return controlPoints
				.Select((p, i) => string.Format("{0}: {1:F3}, {2:F3}", i, p.X, p.Y))
				.Aggregate((s1, s2) => s1 + "\n" + s2);
		}

		public override string Title => Resources.BezierCreationToolUndoTitle;
		public override string Description => Resources.BezierCreationToolUndoDescription;
		public override string ImageName => "Bezier";
		public override string Details { get; }
	}
}
