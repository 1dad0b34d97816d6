/*
 * Undo/redo report for snapping geometry points. It builds Details the same way as the
 * dragged-geometry-point report: a displacement line, one line per point's Property, then the
 * entities before and after. It differs only in its snap title, description and image name.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CommitSnappedGeometryPointsReport : OperationReport
    {
        public CommitSnappedGeometryPointsReport(IEnumerable<Entity> oldEntities,
                                                 IEnumerable<Entity> newEntities,
                                                 IEnumerable<GeometryPoint> geometryPoints,
                                                 Point2d displacement)
            : base(null, null)
        {
            var beforeList = new System.Text.StringBuilder();

            // The displacement always comes first, formatted to three decimals, so (0.25, 4) reads
            // "Displacement: 0.250, 4.000".
            beforeList.AppendLine($"Displacement: {displacement.X:F3}, {displacement.Y:F3}");

            // Each point adds its own line; with no points the leading text is the displacement
            // line alone.
            foreach (var geometryPoint in geometryPoints)
            {
                beforeList.AppendLine($"Geometry Point: {geometryPoint.Property}");
            }

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                beforeList.ToString(),
                oldEntities,
                newEntities);
        }

        public override string Title => Properties.Resources.SnapGeometryPointUndoTitle;

        public override string Description => Properties.Resources.SnappedGeometryPointUndoDescription;

        public override string ImageName => "SnapGeometryPoint";

        public override string Details { get; }
    }
}
