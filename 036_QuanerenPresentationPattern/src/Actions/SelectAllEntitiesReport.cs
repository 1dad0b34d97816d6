/*
 * Undo/redo report for select-all. It records the selected entities in Details with empty leading
 * text and, unlike the commit reports, flags the operation as leaving the data model unchanged.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectAllEntitiesReport : OperationReport
    {
        public SelectAllEntitiesReport(IEnumerable<Entity> entities) : base(null, null)
        {
            Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, entities);
        }

        public override string Title => Properties.Resources.SelectAllElementsUndoTitle;

        public override string Description => Properties.Resources.SelectAllElementsUndoDescription;

        public override string ImageName => "SelectAll";

        public override string Details { get; }

        /// <summary>
        /// A selection change alone is reported as no data-model change.
        /// </summary>
        public override bool IsDataModelChanged => false;
    }
}
