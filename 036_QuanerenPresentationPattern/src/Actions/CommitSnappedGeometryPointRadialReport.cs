/*
 * Undo report for snapping one geometry point radially. Its details show the point's property, its
 * displacement and the angle, followed by both the old and the new entity.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CommitSnappedGeometryPointRadialReport : OperationReport
    {
        public CommitSnappedGeometryPointRadialReport(Entity oldEntity, Entity newEntity, GeometryPoint geometryPoint, Point2d displacement, String angle)
            : base(null, null)
        {
            // The displacement is written with three decimals, so (1.5, -2) becomes "1.500,
            // -2.000". The angle arrives already formatted as a string and is inserted unchanged.
            String geometryPointDetails = $"Geometry Point: {geometryPoint.Property}\n"
                                        + $"Displacement: {displacement.X:F3}, {displacement.Y:F3}\n"
                                        + $"Angle: {angle}";
            // Both versions of the entity are listed, so the details identify the state before and
            // after the snap.
            Details = EntityReportHelpers.BuildEntityIdentificationList(geometryPointDetails, new[] { oldEntity, newEntity });
        }

        public override String Title => Resources.SnapGeometryPointRadialUndoTitle;

        public override String Description => Resources.SnappedGeometryPointRadialUndoDescription;

        public override String ImageName => "SnapGeometryPoint";

        public override String Details { get; }
    }
}
