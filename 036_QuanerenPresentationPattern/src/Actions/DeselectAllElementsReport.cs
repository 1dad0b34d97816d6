/*
 * Report for deselecting all elements. Its details identify the deselected entities, and it marks
 * itself as leaving the data model unchanged.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class DeselectAllElementsReport : OperationReport
    {
        public DeselectAllElementsReport(IEnumerable<Entity> entities)
            : base(null, null)
        {
            // An empty header means the details contain only the entity list.
            Details = EntityReportHelpers.BuildEntityIdentificationList("", entities);
        }

        public override String Title => Resources.DeselectAllElementsReportTitle;

        public override String Description => Resources.DeselectAllElementsReportDescription;

        public override String ImageName => "DeselectAll";

        public override String Details { get; }

        public override Boolean IsDataModelChanged => false;

        /// <summary>
        /// A new report is built only when the details are an IReadOnlyCollection of Entity. Any
        /// other value, null included, returns this report unchanged.
        /// </summary>
        public override OperationReport WithDetails(Object details)
        {
            if(!(details is IReadOnlyCollection<Entity> entities)) return this;
            return new DeselectAllElementsReport(entities);
        }
    }
}
