/*
 * Produces the undo/redo entry for text creation, from either one entity or a collection.
 * GetHeader chooses the description by entity type. The collection constructor joins the
 * per-entity headers and then builds the identification list for all of the entities.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class TextCreationToolReport : OperationReport
	{
		public TextCreationToolReport(Entity entity)
		{
			Details = EntityReportHelpers.BuildEntityIdentificationList(GetHeader(entity), new[] { entity });
		}

		public TextCreationToolReport(System.Collections.Generic.IReadOnlyCollection<Entity> entities)
		{
			// Headers are separated by a blank line ("\n\n"); an empty collection makes the
			// unseeded Aggregate throw.
			var header = System.Linq.Enumerable.Aggregate(System.Linq.Enumerable.Select(entities, GetHeader), (s1, s2) => s1 + "\n\n" + s2);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, entities);
		}

		private static string GetHeader(Entity entity)
		{
			// Type patterns are checked in order: a PolyEntity gets the fixed line "Empty text
			// bounds.", and any other unmatched type throws ArgumentOutOfRangeException naming the
			// type.
			switch (entity) {
				case TextEntity textEntity:
					return EntityReportHelpers.BuildLineSeparatedAggregate(
						string.Format("{0}: {1:F3}, {2:F3}", "Center", textEntity.Center.X, textEntity.Center.Y),
						"Text: " + textEntity.Text,
						string.Format("{0}: {1:F3}", "Height", textEntity.Height),
						string.Format("{0}: {1:F3}", "Rotation", textEntity.Rotation.ToDegrees())
					);
				// Font-based text adds the font family and style to the four fields it shares with
				// plain text.
				case FontEntity fontEntity:
					return EntityReportHelpers.BuildLineSeparatedAggregate(
						string.Format("{0}: {1:F3}, {2:F3}", "Center", fontEntity.Center.X, fontEntity.Center.Y),
						"Text: " + fontEntity.Text,
						string.Format("{0}: {1:F3}", "Height", fontEntity.Height),
						string.Format("{0}: {1:F3}", "Rotation", fontEntity.Rotation.ToDegrees()),
						string.Format("{0}: {1}", "FontFamily", fontEntity.Font.FontFamily),
						string.Format("{0}: {1}", "Style", fontEntity.Font.Style)
					);
				case PolyEntity polyEntity:
					return "Empty text bounds.";
				default:
					throw new ArgumentOutOfRangeException("entity", entity, string.Format("Entity of type {0} is not supported.", entity.GetType()));
			}
		}

		public override string Title => Resources.TextCreationToolUndoTitle;
		public override string Description => Resources.TextCreationToolUndoDescription;
		public override string ImageName => "Text";

		public override string Details { get; }
	}
}
