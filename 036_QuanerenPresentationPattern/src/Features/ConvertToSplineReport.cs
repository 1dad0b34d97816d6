/*
 * Describes a poly-to-spline conversion for the undo history. The replaced entities become the
 * report's items, and Details pairs each old entity with the new one. GetTitle picks between the
 * singular and plural title resources.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Features
{
    public class ConvertToSplineReport : OperationReport
    {
        public ConvertToSplineReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities) : base()
        {
            // Items hold the entities from before conversion, not the new splines.
            SetItems(oldEntities);

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                "The following entities were replaced:",
                oldEntities, newEntities);
        }

        public override string Title
            => GetTitle(
                Resources.ChangePolyToSplineUndoTitle, Resources.ChangePolysToSplinesUndoTitle);

        public override string Description => Resources.ChangePolysToSplinesUndoDescription;

        public override string ImageName => "SmoothingOn";

        public override string Details { get; }
    }
}
