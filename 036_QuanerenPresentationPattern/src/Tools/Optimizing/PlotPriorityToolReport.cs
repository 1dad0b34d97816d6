/*
 * Describes plot-priority edits for the undo/redo history. One constructor covers a reassignment
 * and shows each entity's Order before and after; the other covers a reset and lists the entities
 * alone. Both use the fixed image name "PlotSetup".
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    public class PlotPriorityToolReport : OperationReport
    {
        #region Constructor

        /// <summary>
        /// Used when orders are reassigned; Details shows "Order: n" for each entity in both the
        /// old and the new state.
        /// </summary>
        public PlotPriorityToolReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities) :
            base(null, null)
        {
            // Both constructors pass the entities to SetItems before calling GetTitle with a
            // singular and a plural title.
            this.SetItems(oldEntities);

            this.Title              = this.GetTitle(Properties.Resources.PrioritizeElementUndoTitle, Properties.Resources.PrioritizeElementsUndoTitle);
            this.Description        = Properties.Resources.PrioritizeElementsUndoDescription;
            this.Details            = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, oldEntities, newEntities, e => "Order: " + e.Order, e => "Order: " + e.Order);
        }

        /// <summary>
        /// Used for a reset; Details only identifies the entities, with no order values.
        /// </summary>
        public PlotPriorityToolReport(IReadOnlyCollection<Entity> entities) :
            base(null, null)
        {
            this.SetItems(entities);

            this.Title       = base.GetTitle(Properties.Resources.PrioritizeElementResetUndoTitle, Properties.Resources.PrioritizeElementsResetUndoTitle);
            this.Description = Properties.Resources.PrioritizeElementsResetUndoDescription;
            this.Details     = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, entities);
        }

        #endregion

        #region Overrides of OperationReport

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName => "PlotSetup";

        public override string Details { get; }

        #endregion
    }
}
