/*
 * Builds the undo/redo report for a break operation, with one constructor for each way a break is
 * made: at one geometry point, at a set of intersection points, or by a marquee that maps each
 * entity to its break points. Each constructor picks a localized description and builds a detail
 * header. It then passes that header, with the old and new entities, to
 * EntityReportHelpers.BuildEntityIdentificationList to form Details. Title and image name do not
 * change between cases.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;
using System.Text;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class BreakToolReport : OperationReport
    {
        public BreakToolReport(
            IEnumerable<Entity> oldEntities,
            IEnumerable<Entity> newEntities,
            GeometryPoint geometryPoint) : base(null, null)
        {
            this.Description = Resources.BreakAtGeometryPointUndoDescription;
            var detailText = $"Geometry Point Details\n{geometryPoint}";

            this.Details = EntityReportHelpers.BuildEntityIdentificationList(
                detailText, oldEntities, newEntities, null, null);
        }

        public BreakToolReport(
            IEnumerable<Entity> oldEntities,
            IEnumerable<Entity> newEntities,
            IEnumerable<Point2d> points) : base(null, null)
        {
            this.Description = Resources.BreakAtIntersectionUndoDescription;
            var sb = new StringBuilder();
            sb.AppendLine("Intersections:");
            // Each intersection goes on its own line under the header, formatted with the F3
            // format string.
            foreach (var point in points)
                sb.AppendLine($"{point:F3}");
            // Trim drops the trailing newline left by the last AppendLine. With no points, only
            // "Intersections:" remains.
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(
                sb.ToString().Trim(), oldEntities, newEntities, null, null);
        }

        public BreakToolReport(
            IEnumerable<Entity> oldEntities,
            IEnumerable<Entity> newEntities,
            Dictionary<Entity, List<Point2d>> entities) : base(null, null)
        {
            this.Description = Resources.BreakWithMarqueeUndoDescription;
            var sb = new StringBuilder();
            // Each entity contributes a "PID:" line followed by its break points, one per line. An
            // empty dictionary gives an empty header after Trim.
            foreach (var entity in entities)
            {
                sb.AppendLine($"PID: {entity.Key.PersistentId}");
                foreach (var point in entity.Value)
                    sb.AppendLine($"{point:F3}");
            }
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(
                sb.ToString().Trim(), oldEntities, newEntities, null, null);
        }

        public override string Title => Resources.BreakToolUndoTitle;
        /// <summary>
        /// Get-only, so it is assigned once by whichever constructor ran.
        /// </summary>
        public override string Description { get; }
        public override string ImageName => "BreakAtIntersection";
        public override string Details { get; }
    }
}
