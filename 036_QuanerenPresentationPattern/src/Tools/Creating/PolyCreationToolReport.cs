/*
 * Produces the undo/redo entry for a created poly entity, describing its points one per line, each
 * labelled by its index.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class PolyCreationToolReport : OperationReport
	{
		public PolyCreationToolReport(PolyEntity entity)
		{
			var header = GetHeader(entity);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		/// <summary>
		/// The header still comes from the one poly entity, but the identification list covers
		/// every entity in the given collection.
		/// </summary>
		public PolyCreationToolReport(ReadOnlyCollection<Entity> entities, PolyEntity entity)
		{
			var header = GetHeader(entity);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, entities);
		}

		/// <summary>
		/// Joins "index: x, y" lines with "\n"; with no points, the unseeded Aggregate throws
		/// InvalidOperationException.
		/// </summary>
		private string GetHeader(PolyEntity entity)
		{
			return entity.Geometry.Points
				.Select((p, i) => string.Format("{0}: {1:F3}, {2:F3}", i, p.X, p.Y))
				.Aggregate((s1, s2) => s1 + "\n" + s2);
		}

		public override string Title => Resources.PolyCreationToolUndoTitle;
		public override string Description => Resources.PolyCreationToolUndoDescription;
		public override string ImageName => "Polyline";
		public override string Details { get; }
	}
}
