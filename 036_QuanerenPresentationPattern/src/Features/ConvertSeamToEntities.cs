/*
 * Turns seams on selected continuous entities into separate entities. Execute groups the editable
 * pattern's seam-bearing entities and passes those groups with the selection to
 * Seam.ConvertSeamsToEntities. That call decides which entities are replaced and what replaces
 * them. Both results go to ReplaceEntities together with a report.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Graphs;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
    public class ConvertSeamToEntitiesReport : OperationReport
    {
        public ConvertSeamToEntitiesReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were replaced:", oldEntities, newEntities);
        }

        public override string Title => Resources.ConvertSeamsToElementsUndoTitle;

        public override string Description => Resources.ConvertSeamsToElementsUndoDescription;

        public override string ImageName => "ConvertToElement";

        public override string Details { get; }
    }

    public class ConvertSeamToEntities : Feature
    {
        public ConvertSeamToEntities(IEditor editor)
            : base(editor)
        {
        }

        public override bool CanExecute()
        {
            var result = IsIdle && SelectedEntitiesWithSeams.Any();
            if (result != LastCanExecuteState)
            {
                LastCanExecuteState = result;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// This is a lazy query, so CanExecute and Execute each evaluate the current selection when
        /// they enumerate it.
        /// </summary>
        public IEnumerable<ContinuousEntity> SelectedEntitiesWithSeams => EntityVisuals.GetRealOrVirtualSelectedInteractive().OfType<ContinuousEntity>().Where(e => e.HasSeam);

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }
            
            const double SpacingForConnectingSeams = 0.011;
            // Grouping covers the whole editable pattern, filtered to entities with a seam, not
            // just the selection; the constant is passed as the spacing argument.
            var groupedEntities = EditingSource.EditablePattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.All, SpacingForConnectingSeams, entity => entity.HasSeam());

            var originalEntities = SelectedEntitiesWithSeams;
            // The first tuple item is used as the set of old entities being replaced, and the
            // second as their replacements.
            var (unchanged, update) = Seam.ConvertSeamsToEntities(groupedEntities, originalEntities);
            ReplaceEntities(unchanged, update, new ConvertSeamToEntitiesReport(unchanged, update), true);
            return null;
        }

        public override event EventHandler CanExecuteChanged;
    }
}
