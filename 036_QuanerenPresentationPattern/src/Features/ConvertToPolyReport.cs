/*
 * Describes a spline-to-poly conversion for the undo history. The replaced entities become the
 * report's items, and Details lists each old entity against its replacement. The title is chosen
 * by GetTitle from a singular and a plural resource.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Features
{
    public class ConvertToPolyReport : OperationReport
    {
        public ConvertToPolyReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities) : base()
        {
            // Items are the entities as they were before conversion.
            SetItems(oldEntities);

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                "The following entities were replaced:",
                oldEntities, newEntities);
        }

        public override string Title
            => GetTitle(Resources.ChangeSplineToPolyUndoTitle, Resources.ChangeSplinesToPolysUndoTitle);

        public override string Description => Resources.ChangeSplinesToPolysUndoDescription;

        public override string ImageName => "SmoothingOff";

        public override string Details { get; }
    }
}
