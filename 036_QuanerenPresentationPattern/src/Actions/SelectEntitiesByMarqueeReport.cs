/*
 * Undo-history entry for a marquee selection: it records which entities were selected and marks
 * the data model as unchanged.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectEntitiesByMarqueeReport : OperationReport
    {
        /// <summary>
        /// Carries no items or details; WithDetails can later produce a filled-in copy.
        /// </summary>
        public SelectEntitiesByMarqueeReport()
            : base(null, null) { }

        public SelectEntitiesByMarqueeReport(IReadOnlyCollection<Entity> entities)
            : base(null, null)
        {
            SetItems(entities);
            Details = EntityReportHelpers.BuildEntityIdentificationList("", entities);
        }

        /// <summary>
        /// GetTitle receives both the single-element and the multi-element title resources.
        /// </summary>
        public override string Title => GetTitle(Resources.SelectElementWithMarqueeUndoTitle, Resources.SelectElementsWithMarqueeUndoTitle);

        public override string Description => Resources.SelectElementsWithMarqueeUndoDescription;

        public override string ImageName => "MarqueeSelect";

        public override string Details { get; }

        /// <summary>
        /// Reports that only the selection changed, not the pattern's data.
        /// </summary>
        public override bool IsDataModelChanged => false;

        /// <summary>
        /// Returns a new report for a collection of entities; any other details object, including
        /// null, leaves this report as it is.
        /// </summary>
        public override OperationReport WithDetails(object details)
        {
            if (!(details is IReadOnlyCollection<Entity> entities))
            {
                return this;
            }

            return new SelectEntitiesByMarqueeReport(entities);
        }
    }
}
