/*
 * Builds the undo-history entry for a circle/point conversion. The constructor records the
 * original entities as the report's items. It then formats the tool parameters and the old and new
 * entity identifications into a Details string that is fixed once built. Title, description and
 * image name come from resources and constants.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class CircleToPointToolReport : OperationReport
    {
        public CircleToPointToolReport(ReadOnlyCollection<Entity> oldEntities, ReadOnlyCollection<Entity> newEntities,
            CircleToPointToolParameters parameters) : base(null, null)
        {
            // Only the entities as they were before the operation become items; the converted ones
            // appear only inside the Details text.
            SetItems(oldEntities);

            // CircleLayer and PointLayer must be non-null because their Name is read. Radii print
            // with three decimals, so 2.5 becomes 2.500, and the flags print as True or False.
            var parameterText =
                $"CircleLayer: {parameters.CircleLayer.Name}\n" +
                $"PointLayer: {parameters.PointLayer.Name}\n" +
                $"IsConvertingCircles: {parameters.IsConvertingCircles}\n" +
                $"IsConvertingPoints: {parameters.IsConvertingPoints}\n" +
                $"OverrideCircleRadius: {parameters.OverrideCircleRadius}\n" +
                $"CircleRadius: {parameters.CircleRadius:F3}\n" +
                $"OverridingPointRadius: {parameters.OverridePointRadius}\n" +
                $"PointRadius: {parameters.PointRadius:F3}";

            Details = EntityReportHelpers.BuildEntityIdentificationList(parameterText, oldEntities, newEntities);
        }

        public override string Title =>
            GetTitle(Resources.ConvertCircleAndOrPointUndoTitle, Resources.ConvertCirclesAndOrPointsUndoTitle);

        public override string Description => Resources.ConvertCirclesAndOrPointsUndoDescription;
        public override string ImageName => "CircleToPoint";
        public override string Details { get; }
    }
}
