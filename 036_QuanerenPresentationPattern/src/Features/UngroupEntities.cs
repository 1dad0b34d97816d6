/*
 * Removes group layers from the selected entities. Execute replaces every selected entity with a
 * version whose secondary layers exclude any EntityGroupLayer. The old and new lists go with an
 * UngroupEntitiesReport to ReplaceEntities. CanExecute only requires that some selected entity is
 * grouped. The selection queries mirror those in GroupEntities with the polarity reversed.
 */
namespace Quaneren.Presentation.Pattern.Features
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Quaneren.Core.Entities;
	using Quaneren.Presentation.Core.Editors;
	using Quaneren.Presentation.Core.UndoRedo;
	using Quaneren.Presentation.Pattern.Properties;

	public class UngroupEntitiesReport : OperationReport
	{
		public UngroupEntitiesReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities)
			: base(null, null)
		{
			// The report's items are the entities as they were before ungrouping, not the
			// replacements.
			this.SetItems(oldEntities);

			this.Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were replaced:", oldEntities, newEntities);
		}

		public override string Title => this.GetTitle(Resources.UngroupElementUndoTitle, Resources.UngroupElementsUndoTitle);
		public override string Description => Resources.UngroupElementsUndoDescription;
		public override string ImageName => "Ungroup";
		public override string Details { get; }
	}

	public class UngroupEntities : Feature
	{
		/// <inheritdoc />
		public UngroupEntities(IEditor editor) : base(editor)
		{
		}

		/// <inheritdoc />
		public override bool CanExecute()
		{
			// This is enabled when any one selected entity has a group layer, even if the others
			// have none.
			bool valid = this.IsIdle && this.EntityVisuals.SelectedInteractive.Any(GroupEntities.HasGroupLayer);

			if (valid != this.LastCanExecuteState)
			{
				this.LastCanExecuteState = valid;
				this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return valid;
		}

		/// <inheritdoc />
		public override event EventHandler CanExecuteChanged;

		private static Entity WithoutGroupEntitiesLayer(Entity entity)
		{
			// Every group layer is removed, not just the first, while the other secondary layers
			// keep their order.
			var secondaryLayers = entity.SecondaryLayers.Where(l => !(l is EntityGroupLayer)).ToList();

			return entity.With(null, secondaryLayers.AsReadOnly());
		}

		/// <inheritdoc />
		public override object Execute()
		{
			if (!this.CanExecute())
			{
				return null;
			}

			var oldEntities = this.EntityVisuals.SelectedInteractive.ToList().AsReadOnly();
			// Entities without a group layer also go through WithoutGroupEntitiesLayer with their
			// layers unchanged, and they are still part of the replacement.
			var newEntities = oldEntities.Select(WithoutGroupEntitiesLayer).ToList().AsReadOnly();

			if (newEntities.Count == 0)
			{
				return null;
			}

			ReplaceEntities(oldEntities, newEntities, new UngroupEntitiesReport(oldEntities, newEntities), false, true);
			return null;
		}

		/// <summary>
		/// Needs a nonempty selection of other than exactly one entity, all without a group layer;
		/// for example, two ungrouped entities give true and a single one gives false.
		/// </summary>
		public bool IsSelectedEntitiesUngrouped =>
			this.EntityVisuals.SelectedInteractive.Any()
			&& this.EntityVisuals.SelectedInteractive.Count() != 1 // Skip if only one element selected
			&& this.EntityVisuals.SelectedInteractive.All(
				e => e.SecondaryLayers.Count == 0 || GroupEntities.HasNoGroupLayer(e));

		public ElementSelectionResult GetElementSelectionResult()
		{
			var selectedEntities = this.EntityVisuals.SelectedInteractive.ToList();
			if (selectedEntities.Count == 0)
			{
				return ElementSelectionResult.False;
			}

			// at least one entity has a group layer but also at least one entity has no group layer
			if (selectedEntities.Any(GroupEntities.HasGroupLayer) && selectedEntities.Any(GroupEntities.HasNoGroupLayer))
			{
				return ElementSelectionResult.Mixed;
			}

			// An unmixed, nonempty list gives True when none is grouped and False when all are,
			// the reverse of GroupEntities.
			return !selectedEntities.All(GroupEntities.HasNoGroupLayer) ? ElementSelectionResult.False : ElementSelectionResult.True;
		}
	}
}
