/*
 * Creates the undo-history entry for a move. It passes the undo and redo delegates to the base
 * report and describes the offset plus the old and new entities in Details.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class MoveToolReport : OperationReport
    {
        public MoveToolReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities,
            Point2d offset, System.Action undoAction, System.Action redoAction) : base(undoAction, redoAction)
        {
            SetItems(oldEntities);

            // Each component is formatted separately, so an offset of (1, -2.5) gives "Offset:
            // 1.000, -2.500".
            var parameterText = $"Offset: {offset.X:F3}, {offset.Y:F3}";
            Details = EntityReportHelpers.BuildEntityIdentificationList(parameterText, oldEntities, newEntities);
        }

        public override string Title => GetTitle(Resources.MoveElementUndoTitle, Resources.MoveElementsUndoTitle);
        public override string Description => Resources.MoveElementsUndoDescription;
        public override string ImageName => "MoveFreely";
        public override string Details { get; }
    }
}
