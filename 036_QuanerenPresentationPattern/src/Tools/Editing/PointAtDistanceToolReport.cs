/*
 * Builds the undo/redo report for placing a point at a distance. The constructor formats the
 * distance, its percentage, the datum and the new point's properties into a header.
 * EntityReportHelpers.BuildEntityIdentificationList combines that header with the old and new
 * entities into Details. Title, description and image name are fixed.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class PointAtDistanceToolReport : OperationReport
    {
        public PointAtDistanceToolReport(
            System.Collections.Generic.IEnumerable<Quaneren.Core.Entities.Entity> oldEntities,
            System.Collections.Generic.IEnumerable<Quaneren.Core.Entities.Entity> newEntities,
            double distance,
            double distancePercentage,
            PointAtDistanceToolDatum datum,
            PointEntityProperties pointEntityProperties)
            : base(null, null)
        {
            // Distance and percentage use three decimals, so 12.5 and 25 print as "Distance:
            // 12.500 (25.000%)". The layer prints as its id followed by its name in parentheses.
            // Radius and rotation use default formatting.
            var detailText =
                $"Distance: {distance:F3} ({distancePercentage:F3}%)\n" +
                $"Datum: {datum}\n" +
                "Point Element Properties\n" +
                $"Layer: {pointEntityProperties.Layer.Id} ({pointEntityProperties.Layer.Name})\n" +
                $"Label: {pointEntityProperties.Label}\n" +
                $"Radius: {pointEntityProperties.Radius}\n" +
                $"Rotation: {pointEntityProperties.Rotation}";
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(
                detailText, oldEntities, newEntities, null, null);
        }

        public override string Title => Resources.PointAtDistanceToolUndoTitle;
        public override string Description => Resources.PointAtDistanceToolUndoDescription;
        public override string ImageName => "PointAtDistance";
        public override string Details { get; }
    }
}
