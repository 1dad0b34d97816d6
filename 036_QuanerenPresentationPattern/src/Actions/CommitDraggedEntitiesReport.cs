/*
 * Undo/redo report for moving entities freely by dragging. Unlike the other reports here, it
 * forwards optional undo and redo callbacks to the base class and registers the moved entities
 * through SetItems before composing its Details text.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CommitDraggedEntitiesReport : OperationReport
    {
        public CommitDraggedEntitiesReport(IReadOnlyCollection<Entity> entities,
                                           Point2d displacement,
                                           System.Action undoAction = null,
                                           System.Action redoAction = null)
            : base(undoAction, redoAction)
        {
            SetItems(entities);
            // Details starts with the displacement at three decimals in the current culture, e.g.
            // (1.5, -2) gives "Displacement: 1.500, -2.000", followed by the single entity
            // collection.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Displacement: {displacement.X:F3}, {displacement.Y:F3}", entities);
        }

        public override string Title => GetTitle(Properties.Resources.MoveElementUndoTitle, Properties.Resources.MoveElementsUndoTitle);

        public override string Description => Properties.Resources.MoveElementsUndoDescription;

        public override string ImageName => "MoveFreely";

        public override string Details { get; }
    }
}
