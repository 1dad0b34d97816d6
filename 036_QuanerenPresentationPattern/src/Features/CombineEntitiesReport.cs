/*
 * Undo report for combining entities. Its details list the removed entities under one heading and
 * the new combined entities under another, separated by a blank line. Title, description and image
 * name are fixed.
 */
using System.Collections.Generic;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
    public class CombineEntitiesReport : OperationReport
    {
        public CombineEntitiesReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            Details =
                EntityReportHelpers.BuildEntityIdentificationList("Removed entities:", oldEntities)
                +
                "\n\n" +
                EntityReportHelpers.BuildEntityIdentificationList("New combined entities:", newEntities);
        }

        public override string Title => Resources.CombineSelectedElementsUndoTitle;

        public override string Description => Resources.CombineSelectedElementsUndoDescription;

        public override string ImageName => "Join";

        public override string Details { get; }
    }
}
