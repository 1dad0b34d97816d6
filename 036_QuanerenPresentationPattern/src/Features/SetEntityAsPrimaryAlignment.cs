/*
 * Toggles which entity carries the primary alignment layer,
 * AlignmentLayer.DefaultAlignmentLayer(0). With exactly one alignable entity selected, Execute
 * moves the layer onto it and strips alignment layers from every other entity that had it, all in
 * one replacement. With nothing selected, or with the selected entity already primary, it calls
 * ClearEntityAlignment.RemoveAlignment instead.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
    public class SetEntityAsPrimaryAlignment : Feature
    {
        public SetEntityAsPrimaryAlignment(IEditor editor)
            : base(editor)
        {
        }

        public override bool CanExecute()
        {
           int selectedCount  = EntityVisuals.SelectedInteractive.Count();

            // With no selection it is enabled only when some interactive entity already has the
            // layer, so there is something to clear. With one selected entity, that entity must be
            // alignable.
            bool canExecute = IsIdle &&
                              (
                                selectedCount == 0 && EntityVisuals.Interactive.Any(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(0)))    
                                || (selectedCount == 1 && EntityVisuals.SelectedInteractive.First().IsAlignableEntity())    
                              );
            if (canExecute != LastCanExecuteState)
            {
                LastCanExecuteState = canExecute;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            return canExecute;
        }

        public override event EventHandler CanExecuteChanged;

        public static Entity AddAlignmentLayer(Entity entity)
        {
            // Every existing AlignmentLayer is dropped before the new one is appended, so no
            // earlier alignment layer remains alongside it.
            var secondaryLayers =
            entity.SecondaryLayers.Where(l => !(l is AlignmentLayer)).Concat(new[]
                 {
                     AlignmentLayer.DefaultAlignmentLayer(0)
                 }).ToList().AsReadOnly();
            return entity.With(null, secondaryLayers);
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            if (!EntityVisuals.SelectedInteractive.Any() || (EntityVisuals.SelectedInteractive.Count() == 1 && EntityVisuals.SelectedInteractive.First().HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(0))))
            {
                ClearEntityAlignment.RemoveAlignment(Editor, 0);
                return null;
            }

            Entity newPrimaryEntity = EntityVisuals.SelectedInteractive.First();
            // Example: with A selected and B already primary, the lists become [B, A] and [B
            // without alignment, A with layer 0]. Index i of one list is replaced by index i of
            // the other.
            var existingAlignmentEntities =
            EntityVisuals.Interactive.Except(new[]
            {
                newPrimaryEntity
            }).Where(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(0))).ToList();
            var alignmentEntitiesReset = existingAlignmentEntities.Select(ClearEntityAlignment.RemoveAlignmentLayer).ToList();
            existingAlignmentEntities.Add(newPrimaryEntity);
            alignmentEntitiesReset.Add(AddAlignmentLayer(newPrimaryEntity));

            if (alignmentEntitiesReset.Count == 0)
            {
                return null;
            }
            ReplaceEntities(existingAlignmentEntities.AsReadOnly(), alignmentEntitiesReset.AsReadOnly(), new SetEntityAsPrimaryAlignmentReport(existingAlignmentEntities, alignmentEntitiesReset));
            return null;
        }
    }
}
