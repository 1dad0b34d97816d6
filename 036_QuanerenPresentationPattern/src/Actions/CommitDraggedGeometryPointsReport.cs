/*
 * Undo/redo report for dragging geometry points. The constructor writes a text block holding the
 * displacement and each moved point's Property, then hands it with the entities before and after
 * the move to the helper that fills Details. Title, description and image name are constant.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CommitDraggedGeometryPointsReport : OperationReport
    {
        public CommitDraggedGeometryPointsReport(IEnumerable<Entity> oldEntities,
                                                  IEnumerable<Entity> newEntities,
                                                  IEnumerable<GeometryPoint> geometryPoints,
                                                  Point2d displacement)
            : base(null, null)
        {
            // Despite its name, this builder holds the leading text: one displacement line, then
            // one line per geometry point.
            var beforeList = new System.Text.StringBuilder();

            beforeList.AppendLine($"Displacement: {displacement.X:F3}, {displacement.Y:F3}");

            // Points are written in enumeration order; an empty sequence leaves only the
            // displacement line.
            foreach (var geometryPoint in geometryPoints)
            {
                beforeList.AppendLine($"Geometry Point: {geometryPoint.Property}");
            }

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                beforeList.ToString(),
                oldEntities,
                newEntities);
        }

        public override string Title => Properties.Resources.MoveGeometryPointUndoTitle;

        public override string Description => Properties.Resources.MoveGeometryPointUndoDescription;

        public override string ImageName => "MoveGeometryPoint";

        public override string Details { get; }
    }
}
