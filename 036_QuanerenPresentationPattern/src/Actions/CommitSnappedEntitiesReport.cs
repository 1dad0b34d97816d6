/*
 * Undo/redo report for snapping entities to a point. The dictionary pairs each entity before the
 * snap (key) with its result (value). Details lists the snapped-to interactive point and the
 * displacement ahead of those two sets.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CommitSnappedEntitiesReport : OperationReport
    {
        public CommitSnappedEntitiesReport(Dictionary<Entity, Entity> entities,
                                           IInteractivePoint interactivePoint,
                                           Point2d displacement)
            : base(null, null)
        {
            // e.g. Property "P1" and displacement (0, 2.25) give "Interactive Point (Element): P1"
            // and "Displacement: 0.000, 2.250" as separate lines.
            var beforeList = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"Interactive Point (Element): {interactivePoint.Property}",
                $"Displacement: {displacement.X:F3}, {displacement.Y:F3}");

            // Keys and Values of one dictionary enumerate in matching order, so the before and
            // after lists line up entity for entity.
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                beforeList,
                entities.Keys,
                entities.Values);
        }

        public override string Title => Properties.Resources.SnapElementToPointUndoTitle;

        public override string Description => Properties.Resources.SnappedElementToPointUndoDescription;

        public override string ImageName => "SnapEntityPoint";

        public override string Details { get; }
    }
}
