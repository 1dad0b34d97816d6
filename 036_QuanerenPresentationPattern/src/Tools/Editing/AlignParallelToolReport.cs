/*
 * Describes an align-parallel edit for the undo/redo layer, handing the supplied undo and redo
 * actions to the base report and passing the old entities to SetItems. Details records the source
 * and destination persistent IDs above the old and new entity lists.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class AlignParallelToolReport : OperationReport
    {
        public AlignParallelToolReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities, Entity sourceEntity, Entity destinationEntity, System.Action undoAction, System.Action redoAction)
            : base(undoAction, redoAction)
        {
            SetItems(oldEntities);

            // Build the detailed change list.
            var extraInfo = $"Source Entity: {sourceEntity.PersistentId}\n" +
                            $"Destination Entity: {destinationEntity.PersistentId}";
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(extraInfo, oldEntities, newEntities);
        }

        /// <summary>
        /// Computed on each read; GetTitle receives the single-entity title first and the
        /// multi-entity title second.
        /// </summary>
        public override string Title => GetTitle(Properties.Resources.AlignParallelToolSingleUndoTitle, Properties.Resources.AlignParallelToolUndoTitle);
        public override string Description => Properties.Resources.AlignParallelToolUndoDescription;

        public override string ImageName => "AlignParallel";
        public override string Details { get; }
    }
}
