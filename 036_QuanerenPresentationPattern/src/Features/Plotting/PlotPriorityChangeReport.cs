/*
 * Describes a plot-priority change for the undo history, either for one entity or for a set of
 * replaced entities. Details holds the new priority line followed by entity identification from
 * EntityReportHelpers. Only the set constructor calls SetItems, and only that constructor passes
 * both the old and the new lists.
 */
#region Using Directives

using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

#endregion

namespace Quaneren.Presentation.Pattern.Features.Plotting
{
    public class PlotPriorityChangeReport : OperationReport
    {
        #region Constructors

        public PlotPriorityChangeReport(Entity entity, int plotPriorityNumber) : base(null, null)
        {
            // nameof yields the parameter's name, so a priority of 3 gives the line
            // "plotPriorityNumber: 3".
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                $"{nameof(plotPriorityNumber)}: {plotPriorityNumber}",
                new[] { entity }
            );
        }

        public PlotPriorityChangeReport(
            IReadOnlyCollection<Entity> oldEntities,
            IReadOnlyCollection<Entity> newEntities,
            int plotPriorityNumber)
            : base(null, null)
        {
            // SetItems receives only the new entities; the old ones appear only in Details.
            SetItems(newEntities);

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                $"{nameof(plotPriorityNumber)}: {plotPriorityNumber}",
                oldEntities,
                newEntities
            );
        }

        #endregion

        #region Properties

        /// <summary>
        /// GetTitle receives both the ChangeElement and the ChangeElements title resources and
        /// returns the title that is shown.
        /// </summary>
        public override string Title =>
            GetTitle(Resources.ChangeElementPlotPriorityUndoTitle, Resources.ChangeElementsPlotPriorityUndoTitle);

        public override string Description => Resources.ChangeElementPlotPriorityUndoDescription;
        public override string ImageName => "SortingOptions";

        public override string Details { get; }

        #endregion
    }
}
