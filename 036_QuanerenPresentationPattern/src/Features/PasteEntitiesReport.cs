/*
 * Describes a paste for the undo history. The public constructors pick a header, either a fixed
 * label or the paste offset formatted to three decimals. The shared private constructor records
 * the entities and builds the Details text from that header and the entities.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features {
	public class PasteEntitiesReport : OperationReport {
		private readonly string _header;

		public PasteEntitiesReport(IReadOnlyCollection<Entity> entities)
			: this("New elements:", entities) { }

		public PasteEntitiesReport(IReadOnlyCollection<Entity> entities, Point2d delta)
			: this($"Delta: {delta:F3}", entities) { }

		private PasteEntitiesReport(string header, IReadOnlyCollection<Entity> entities)
			: base(null, null) {
			_header = header;
			SetItems(entities);
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, entities);
		}

		public override string Title =>
			GetTitle(Resources.PasteElementUndoTitle, Resources.PasteElementsUndoTitle);

		public override string Description => Resources.PasteElementsUndoDescription;

		public override string ImageName => "Copy";

		public override string Details { get; }

		public override OperationReport WithDetails(object details) {
			// Details of any other kind leave this report unchanged. A matching collection gives a
			// new report that keeps the original header, so a delta header survives the swap.
			return details is IReadOnlyCollection<Entity> entities
				? new PasteEntitiesReport(_header, entities)
				: this;
		}
	}
}
