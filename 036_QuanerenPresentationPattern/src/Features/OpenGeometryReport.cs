/*
 * Describes an open-geometry operation for the undo history. The closed entities it replaced
 * become the report's items, and Details lists each old entity against its opened copy. GetTitle
 * picks between the singular and plural title resources.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Features
{
    public class OpenGeometryReport : OperationReport
    {
        public OpenGeometryReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities) : base()
        {
            // Items are the entities as they were before opening, that is, the closed versions.
            SetItems(oldEntities);
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                "The following entities were replaced:",
                oldEntities, newEntities);
        }

        public override string Title
            => GetTitle(Resources.OpenElementUndoTitle,Resources.OpenElementsUndoTitle);

        public override string Description => Resources.OpenElementsUndoDescription;

        public override string ImageName => "OpenPoly";

        public override string Details{ get; }
    }
}
