/*
 * Builds the undo/redo report for an arc fillet operation. The title, description and image come
 * from fixed resources, and the details list the replaced and new entities under a header that
 * gives the fillet parameters.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;
    using System.Collections.Generic;
    using Properties = Pattern.Properties.Resources;

    public class ArcFilletToolReport : OperationReport
    {
        public ArcFilletToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, double radius, bool isMeasured)
        {
            // The header has two lines: the radius to three decimals, then the measured flag. For
            // example, a radius of 2.5 gives "Radius: 2.500".
            var info = $"Radius: {radius:F3}\n" + $"Measured: {isMeasured}";

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                info,
                oldEntities,
                newEntities);
        }

        public override string Title => Properties.ArcFilletToolUndoTitle;

        public override string Description => Properties.ArcFilletToolUndoDescription;

        public override string ImageName => "ArcFillet";

        public override string Details { get; }
    }
}
