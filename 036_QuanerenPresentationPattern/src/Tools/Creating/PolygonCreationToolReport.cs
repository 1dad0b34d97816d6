/*
 * Produces the undo/redo entry for a created polygon, which is held as a PolyEntity, listing each
 * vertex by its index.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class PolygonCreationToolReport : OperationReport
	{
		public PolygonCreationToolReport(PolyEntity entity)
		{
			var header = GetHeader(entity);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		/// <summary>
		/// Only the given polygon feeds the header, whereas all entities in the collection are
		/// identified in Details.
		/// </summary>
		public PolygonCreationToolReport(ReadOnlyCollection<Entity> entities, PolyEntity entity)
		{
			var header = GetHeader(entity);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, entities);
		}

		/// <summary>
		/// Point 0 at (4, 1) yields "0: 4.000, 1.000", and later points follow on new lines; an
		/// empty point list makes Aggregate throw.
		/// </summary>
		private string GetHeader(PolyEntity entity)
		{
			return entity.Geometry.Points
				.Select((p, i) => string.Format("{0}: {1:F3}, {2:F3}", i, p.X, p.Y))
				.Aggregate((s1, s2) => s1 + "\n" + s2);
		}

		public override string Title => Resources.PolygonCreationToolUndoTitle;
		public override string Description => Resources.PolygonCreationToolUndoDescription;
		public override string ImageName => "Polygon";
		public override string Details { get; }
	}
}
