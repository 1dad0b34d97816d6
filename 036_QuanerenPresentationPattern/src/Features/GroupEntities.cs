/*
 * Puts two or more selected entities into one group by giving each the same new EntityGroupLayer.
 * Any group layer an entity already had is dropped first. CanExecute and Execute follow the same
 * pattern as the other features, and Execute passes old and new entities with a
 * GroupEntitiesReport to ReplaceEntities. The static HasGroupLayer and HasNoGroupLayer tests are
 * shared with UngroupEntities.
 */
namespace Quaneren.Presentation.Pattern.Features
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Quaneren.Core;
	using Quaneren.Core.Entities;
	using Quaneren.Presentation.Core.Editors;
	using Quaneren.Presentation.Core.UndoRedo;
	using Quaneren.Presentation.Pattern.Properties;

	public class GroupEntitiesReport : OperationReport
	{
		/// <inheritdoc />
		public GroupEntitiesReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
			: base(null, null)
		{
			this.Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were replaced:", oldEntities, newEntities);
		}

		public override string Title => Resources.GroupElementsUndoTitle;
		public override string Description => Resources.GroupElementsUndoDescription;
		public override string ImageName => "Grouped";
		public override string Details { get; }
	}

	public class GroupEntities : Feature
	{
		/// <inheritdoc />
		public GroupEntities(IEditor editor)
			: base(editor)
		{
		}

		private static Entity WithSecondaryLayer(Entity entity, Layer layer)
		{
			// Every existing group layer is dropped before the new one is added, so the entity
			// ends up in exactly one group; its other secondary layers keep their order.
			var secondaryLayers = entity.SecondaryLayers.Where(l => !(l is EntityGroupLayer)).ToList();

			secondaryLayers.Add(layer);
			return entity.With(null, secondaryLayers.AsReadOnly());
		}

		/// <inheritdoc />
		public override bool CanExecute()
		{
			var list = this.EntityVisuals.SelectedInteractive.ToList();
			// This is null when no selected entity has a group layer, and then the Contains test
			// below fails for every entity, so any selection of two or more passes.
			var firstGroupLayer = list.SelectMany(e => e.SecondaryLayers).FirstOrDefault(l => l is EntityGroupLayer);
			// Regrouping is blocked only when every selected entity already holds the first group
			// layer found; for example, A and B both in G is blocked, while A in G plus an
			// ungrouped C is allowed.
			bool valid = this.IsIdle && list.Count > 1 && !list.All(e => e.SecondaryLayers.Contains(firstGroupLayer));

			if (valid != this.LastCanExecuteState)
			{
				this.LastCanExecuteState = valid;
				this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return valid;
		}

		/// <inheritdoc />
		public override event EventHandler CanExecuteChanged;

		/// <inheritdoc />
		public override object Execute()
		{
			if (!this.CanExecute())
			{
				return null;
			}

			// Create new layer
			var layer = new EntityGroupLayer();

			// build collection of entities
			var oldEntities = this.EntityVisuals.SelectedInteractive.ToList().AsReadOnly();

			// build collection of entities with the group layer
			var newEntities = oldEntities.Select(e => WithSecondaryLayer(e, layer)).ToList().AsReadOnly();

			if (newEntities.Count == 0)
			{
				return null;
			}

			// Every new entity references the single layer created above, which is what ties them
			// together as one group.
			ReplaceEntities(oldEntities, newEntities, new GroupEntitiesReport(oldEntities, newEntities), false, true);
			return null;
		}

		public static bool HasGroupLayer(Entity entity) =>
			entity.SecondaryLayers.Any(l => l is EntityGroupLayer);

		public static bool HasNoGroupLayer(Entity entity) =>
			entity.SecondaryLayers.Any(l => l is EntityGroupLayer) == false;

		/// <summary>
		/// True only for two or more entities that all carry a group layer, where those layers
		/// reduce to one distinct instance, meaning they form a single group.
		/// </summary>
		public bool IsSelectedEntitiesGrouped => this.EntityVisuals.SelectedInteractive.Count() > 1
												 && this.EntityVisuals.SelectedInteractive.All(HasGroupLayer)
												 && this.EntityVisuals.SelectedInteractive.SelectMany(e => e.SecondaryLayers).OfType<EntityGroupLayer>().Distinct()
													 .Count() == 1;

		public ElementSelectionResult GetElementSelectionResult()
		{
			var selectedEntities = this.EntityVisuals.SelectedInteractive.ToList();
			if (selectedEntities.Count == 0)
			{
				return ElementSelectionResult.False;
			}

			// at least one entity has a group layer but also at least one entity has no group layer
			if (selectedEntities.Any(HasGroupLayer) && selectedEntities.Any(HasNoGroupLayer))
			{
				return ElementSelectionResult.Mixed;
			}

			// After the mixed check the list is either all grouped or all ungrouped: all grouped
			// gives True, none gives False, and entities in different groups still give True.
			return !selectedEntities.All(HasGroupLayer) ? ElementSelectionResult.False : ElementSelectionResult.True;
		}
	}
}
