/*
 * Strips AlignmentLayer entries from entities' secondary layers, recording each change as an
 * undoable ReplaceEntities call with a ClearEntityAlignmentReport. Execute handles every selected
 * entity that has an alignment layer. The static RemoveAlignment works against any editor and
 * affects only the first interactive entity holding the default alignment layer of a given order.
 * Both paths build the replacements with RemoveAlignmentLayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
    public class ClearEntityAlignmentReport : OperationReport
    {
        public ClearEntityAlignmentReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            // Reuses the sequence when it is already a list, so it is not enumerated twice.
            var oldEntityList = oldEntities as IList<Entity> ?? oldEntities.ToList();

            // Assume that if the first entity is assigned to the layer, it's probably the primary
            var alignmentLayer = (AlignmentLayer)oldEntityList.First().SecondaryLayers.First(l => l is AlignmentLayer);
            // The First calls throw on an empty list or when the first entity has no
            // AlignmentLayer. If the layer is both primary and secondary, the secondary texts win
            // because they are assigned last; if it is neither, Title and Description stay null.
            if (alignmentLayer.IsPrimary)
            {
                Title = Resources.ClearPrimaryAlignmentUndoTitle;
                Description = Resources.ClearPrimaryAlignmentUndoDescription;
            }

            if (alignmentLayer.IsSecondary)
            {
                Title = Resources.ClearSecondaryAlignmentUndoTitle;
                Description = Resources.ClearSecondaryAlignmentUndoDescription;
            }

            Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were replaced:", oldEntityList, newEntities);
        }

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName => "Delete";

        public override string Details { get; }
    }

    public class ClearEntityAlignment : Feature
    {
        public ClearEntityAlignment(IEditor editor)
            : base(editor)
        {
        }

        public override bool CanExecute()
        {
            // Unlike the seam features, this checks only SelectedInteractive, not the
            // real-or-virtual selection.
            var result = IsIdle && EntityVisuals.SelectedInteractive.Any(e => e.HasAlignmentLayer());
            if (result != LastCanExecuteState)
            {
                LastCanExecuteState = result;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        public override event EventHandler CanExecuteChanged;

        /// <summary>
        /// Removes every AlignmentLayer from the entity, not just one, and keeps all other
        /// secondary layers in their original order.
        /// </summary>
        public static Entity RemoveAlignmentLayer(Entity entity)
        {
            var secondaryLayersWithoutAlignmentLayer = entity.SecondaryLayers.Where(l => !(l is AlignmentLayer)).ToList().AsReadOnly();
            return entity.With(null, secondaryLayersWithoutAlignmentLayer);
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            // Only selected entities with an alignment layer are replaced, and each new entity
            // pairs index-for-index with its old one.
            var oldEntities = EntityVisuals.SelectedInteractive.Where(e => e.HasAlignmentLayer()).ToList();
            var newEntities = oldEntities.Select(RemoveAlignmentLayer).ToList();
            if (newEntities.Count == 0)
            {
                return null;
            }

            ReplaceEntities(
                oldEntities.AsReadOnly(),
                newEntities.AsReadOnly(),
                new ClearEntityAlignmentReport(oldEntities, newEntities));

            return null;
        }

        /// <summary>
        /// Skips the IsIdle and CanExecute checks. If no interactive entity has the default
        /// alignment layer for this order, it returns without recording anything.
        /// </summary>
        public static void RemoveAlignment(IEditor editor, int order)
        {
            var entity = editor.EntityVisuals.Interactive.FirstOrDefault(e => e.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(order)));
            if (entity == null)
            {
                return;
            }

            var oldEntities = new List<Entity> { entity }.AsReadOnly();
            var newEntities = oldEntities.Select(RemoveAlignmentLayer).ToList().AsReadOnly();
            if (newEntities.Count == 0)
            {
                return;
            }

            editor.ReplaceEntities(
                oldEntities,
                newEntities,
                new ClearEntityAlignmentReport(oldEntities, newEntities));
        }
    }
}
