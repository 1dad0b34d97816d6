namespace Quaneren.Presentation.Pattern.Features
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Quaneren.Core;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Entities.Extensions;
	using Quaneren.Presentation.Core.UndoRedo;

	public class SetEntityAsSecondaryAlignment : Feature
	{
		/// <inheritdoc />
		public SetEntityAsSecondaryAlignment(IEditor editor)
			: base(editor)
		{
		}

		/// <inheritdoc />
		public override bool CanExecute()
		{
			int count = this.EntityVisuals.SelectedInteractive.Count();
			// Two cases enable the command: nothing is selected while some interactive entity
			// already carries the secondary alignment layer (running it then clears that layer),
			// or exactly one alignable entity is selected.
			bool valid = this.IsIdle
						&& ((count == 0 &&
							 this.EntityVisuals.Interactive.Any(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(1))))
							 || (count == 1 && this.EntityVisuals.SelectedInteractive.First().IsAlignableEntity()));

			if (valid != this.LastCanExecuteState)
			{
				this.LastCanExecuteState = valid;
				this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return valid;
		}

		/// <inheritdoc />
		public override event EventHandler CanExecuteChanged;

		/// <summary>
		/// Any existing alignment layers are replaced by a single default alignment layer for index
		/// 1. Other secondary layers stay in their order, and the new layer goes last.
		/// </summary>
		public static Entity AddAlignmentLayer(Entity entity)
		{
			// Clear all the alignment layers, but keep the rest as secondary layers
			var secondaryLayers = entity.SecondaryLayers.Where(l => !(l is AlignmentLayer)).Concat(new[] { AlignmentLayer.DefaultAlignmentLayer(1) }).ToList().AsReadOnly();

			return entity.With(null, secondaryLayers);
		}

		/// <inheritdoc />
		public override object Execute()
		{
			if (!this.CanExecute())
			{
				return null;
			}

			// Clear the secondary alignment of selected entities if they are all secondary aligned
			if (!this.EntityVisuals.SelectedInteractive.Any() ||
				(this.EntityVisuals.SelectedInteractive.Count() == 1 &&
				 this.EntityVisuals.SelectedInteractive.First().HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(1))))
			{
				// This works as a toggle. An empty selection, or a single selection that is
				// already secondary aligned, clears the index 1 alignment instead of setting it.
				ClearEntityAlignment.RemoveAlignment(this.Editor, 1);
				return null;
			}

			// Find the entity to mark as secondary aligned -- assume one entity only -- should give an error otherwise
			var entityToAlign = this.EntityVisuals.SelectedInteractive.First();

			// Find other secondary aligned entities
			var otherAlignedEntities =
				this.EntityVisuals.Interactive.Except(new[] { entityToAlign })
					.Where(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(1)))
					.ToList();

			// Remove their alignment layers
			var newEntities = otherAlignedEntities.Select(ClearEntityAlignment.RemoveAlignmentLayer).ToList();

			// Secondary align the target entity
			otherAlignedEntities.Add(entityToAlign);
			// The target goes last in both lists, so otherAlignedEntities[i] is replaced by
			// newEntities[i]. Afterwards only the target carries the secondary alignment layer.
			newEntities.Add(AddAlignmentLayer(entityToAlign));

			if (newEntities.Count == 0)
			{
				return null;
			}

			ReplaceEntities(otherAlignedEntities.AsReadOnly(), newEntities.AsReadOnly(), new SetEntityAsSecondaryAlignmentReport(otherAlignedEntities, newEntities), false, true);
			return null;
		}
	}
}
