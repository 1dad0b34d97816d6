/*
 * Builds undo/redo reports for point-editing operations: each constructor covers one case (adding
 * a geometry point, creating a point element, removing elements, removing geometry points, joining
 * elements). Each sets Title and Description from resource strings and composes Details through
 * EntityReportHelpers. Every constructor passes default for both base arguments. The text is fixed
 * at construction, and ImageName is "EditPoints" in all cases.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class AddRemovePointsToolReport : Core.UndoRedo.OperationReport
    {
        /// <summary>
        /// Add-geometry-point report: Details lists the old and new entity under a header of
        /// "Point: " followed by the point with a three-decimal format string.
        /// </summary>
        public AddRemovePointsToolReport(Entity oldEntity, Entity newEntity, Point2d point)
            : base(default, default)
        {
            Title = Properties.Resources.AddGeometryPointUndoTitle;
            Description = Properties.Resources.AddGeometryPointUndoDescription;

            this.Details = EntityReportHelpers.BuildEntityIdentificationList($"Point: {point:F3}", new[] { oldEntity }, new[] { newEntity });
        }


        /// <summary>
        /// Create-point-element report; a two-argument call whose second argument is statically a
        /// PointEntity binds here rather than to the params overload below.
        /// </summary>
        public AddRemovePointsToolReport(Entity referenceEntity, PointEntity entity)
            : base(default, default)
        {
            Title = Properties.Resources.CreatePointElementUndoTitle;
            Description = Properties.Resources.CreatePointElementUndoDescription;

            // Centre, radius, quoted label and the reference and new identification blocks are
            // aggregated into one text.
            Details = EntityReportHelpers.BuildLineSeparatedAggregate(new[]
            {
                $"{nameof(entity.Center)}: {entity.Center:F3}",
                $"{nameof(entity.Radius)}: {entity.Radius:F3}",
                $"Label: \"{entity.Label}\"",
                EntityReportHelpers.BuildEntityIdentificationList("Reference element:", new[] { referenceEntity }),
                EntityReportHelpers.BuildEntityIdentificationList("New element:", new[] { entity })
            });
        }


        public AddRemovePointsToolReport(params Entity[] entities)
            : base(default, default)
        {
            // Plural resources are chosen only when more than one entity is passed: three entities
            // give RemoveElementsUndoTitle, while one or zero give the singular title.
            Title = entities.Length > 1 ? Properties.Resources.RemoveElementsUndoTitle : Properties.Resources.RemoveElementUndoTitle;
            Description = entities.Length > 1 ? Properties.Resources.RemoveElementsUndoDescription : Properties.Resources.RemoveElementUndoDescription;

            Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, entities);
        }


        public AddRemovePointsToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, IEnumerable<GeometryPoint> geometryPoints)
            : base(default, default)
        {
            Title = Properties.Resources.RemoveGeometryPointUndoTitle;
            Description = Properties.Resources.RemoveGeometryPointUndoDescription;

            // Header "Points:" then one line per point, so a point with index 2 yields "[2]: "
            // followed by its property and position.
            var geometrySB = new StringBuilder();
            geometrySB.AppendLine("Points:");
            foreach (var point in geometryPoints)
            {
                geometrySB.AppendLine($"[{point.PointIndex}]: {point.Property}, {point.Position:F3}");
            }

            this.Details = EntityReportHelpers.BuildEntityIdentificationList(geometrySB.ToString(), oldEntities, newEntities);
        }

        public AddRemovePointsToolReport(IEnumerable<Entity> entities, Entity entity, IEnumerable<GeometryPoint> geometryPoints)
            : base(default, default)
        {
            Title = Properties.Resources.JoinElementsUndoTitle;
            Description = Properties.Resources.JoinElementsUndoDescription;

            var geometrySB = new StringBuilder();
            geometrySB.AppendLine("Points:");
            foreach (var point in geometryPoints)
            {
                geometrySB.AppendLine($"[{point.PointIndex}]: {point.Property}, {point.Position:F3}");
            }

            // The joined source entities form the old side and the single resulting entity the new
            // side.
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(geometrySB.ToString(), entities, new[] { entity });
        }


        public override string Title { get; }
        public override string Description { get; }
        public override string ImageName => "EditPoints";
        public override string Details { get; }
    }
}
