/*
 * Undo/redo report for a merge. Its items are the old entities, and its details are a multi-line
 * text giving the merge distance, the tolerance, the smoothing flag and identification lists of
 * the old and new entities.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Resources = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
	public class MergeToolReport : OperationReport
	{
		/// <summary>
		/// Passes null to both base constructor parameters; the items are then set from the old
		/// entities.
		/// </summary>
		public MergeToolReport(ReadOnlyCollection<Entity> oldEntities, ReadOnlyCollection<Entity> newEntities, double mergeDistance, bool isSmoothing, double tolerance) : base(null, null)
		{
			SetItems(oldEntities);

			// F3 prints three decimals using the current culture, so a merge distance of 0.5 shows
			// as 0.500.
			Details = EntityReportHelpers.BuildLineSeparatedAggregate(
				string.Format("Merge Distance: {0:F3}", mergeDistance),
				string.Format("Tolerance: {0:F3}", tolerance),
				string.Format("Smoothing: {0}", isSmoothing),
				EntityReportHelpers.BuildEntityIdentificationList("Old Elements:", oldEntities),
				EntityReportHelpers.BuildEntityIdentificationList("New Elements:", newEntities)
			);
		}

		#region Overriden Properties

		/// <summary>
		/// The title is chosen between two title resources through the base GetTitle.
		/// </summary>
		public override string Title => GetTitle(Resources.MergeElementUndoTitle, Resources.MergeElementsUndoTitle);

		public override string Description => Resources.MergeElementsUndoDescription;

		public override string ImageName => "Merge";

		/// <summary>
		/// Computed once in the constructor, so later changes to the entities are not reflected.
		/// </summary>
		public override string Details { get; }

		#endregion
	}
}
