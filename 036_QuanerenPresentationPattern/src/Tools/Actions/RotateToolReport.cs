/*
 * Creates the undo-history entry for a rotation. It passes the undo and redo delegates to the base
 * and writes the angle and the center-bounds flag, with the old and new entities, into Details.
 */
using System;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class RotateToolReport : OperationReport
    {
        public RotateToolReport(ReadOnlyCollection<Entity> oldEntities, ReadOnlyCollection<Entity> newEntities,
            double rotation, bool isRotatingCenterBounds, System.Action undoAction, System.Action redoAction) : base(undoAction, redoAction)
        {
            SetItems(oldEntities);

            // The two parameter lines are joined by a newline, so rotation 90 with the flag set
            // gives "Rotation: 90.000" and "IsRotatingCenterBounds: True".
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                $"Rotation: {rotation:F3}\nIsRotatingCenterBounds: {isRotatingCenterBounds}",
                oldEntities, newEntities);
        }

        public override string Title => GetTitle(Resources.RotateElementUndoTitle, Resources.RotateElementsUndoTitle);
        public override string Description => Resources.RotateElementsUndoDescription;
        public override string ImageName => "IncrementalRotate";
        public override string Details { get; }
    }
}
