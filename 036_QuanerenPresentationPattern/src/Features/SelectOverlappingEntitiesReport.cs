/*
 * An undo/redo report for selecting overlapping entities. It registers the entities through
 * SetItems and fixes its details text when it is built.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
	public class SelectOverlappingEntitiesReport : OperationReport
	{
		public SelectOverlappingEntitiesReport(IReadOnlyCollection<Entity> entities)
			: base(null, null)
		{
			SetItems(entities);
			Details = EntityReportHelpers.BuildEntityIdentificationList("The following overlapping entities were selected:", entities);
		}

		/// <summary>
		/// GetTitle, inherited from the base report, chooses between the two resource titles.
		/// </summary>
		public override string Title => GetTitle(Resources.SelectOverlappingElementUndoTitle, Resources.SelectOverlappingElementsUndoTitle);

		public override string Description => Resources.SelectOverlappingElementsUndoDescription;

		public override string ImageName => "Selector";

		/// <summary>
		/// Set once in the constructor from the entities given there.
		/// </summary>
		public override string Details { get; }
	}
}
