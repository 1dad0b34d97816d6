/*
 * Produces the undo/redo entry for a created rectangle. Both constructors describe the rectangle
 * through GetHeader as its start corner, width and height. The first identifies only that
 * rectangle; the second identifies every entity in the collection it is given.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class RectangleCreationToolReport : OperationReport
	{
		public RectangleCreationToolReport(RectangleEntity entity)
		{
			var header = GetHeader(entity);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public RectangleCreationToolReport(ReadOnlyCollection<Entity> entities, RectangleEntity entity)
		{
			var header = GetHeader(entity);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, entities);
		}

		/// <summary>
		/// Width and Height are cast to double before formatting, so a width of 10 appears as
		/// "Width: 10.000" under the F3 format.
		/// </summary>
		private string GetHeader(RectangleEntity entity)
		{
			return EntityReportHelpers.BuildLineSeparatedAggregate(
				string.Format("{0}: {1:F3}, {2:F3}", "Start", entity.Start.X, entity.Start.Y),
				string.Format("{0}: {1:F3}", "Width", (double)entity.Width),
				string.Format("{0}: {1:F3}", "Height", (double)entity.Height));
		}

		public override string Title => Resources.RectangleCreationToolUndoTitle;
		public override string Description => Resources.RectangleCreationToolUndoDescription;
		public override string ImageName => "Rectangle";
		public override string Details { get; }
	}
}
