/*
 * Creates the undo-history entry for a thinning step. It keeps the original entities as items and
 * records only the maximum error, alongside the old and new entities, in Details.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class ThinToolReport : OperationReport
    {
        public ThinToolReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities,
            double maximumError) : base(null, null)
        {
            SetItems(oldEntities);

            // Three decimals can hide very small values: 0.0004 prints as 0.000.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Maximum Error: {maximumError:F3}", oldEntities,
                newEntities);
        }

        public override string Title => GetTitle(Resources.ThinElementUndoTitle, Resources.ThinElementsUndoTitle);

        public override string Description => Resources.ThinElementsUndoDescription;
        public override string ImageName => "Thin";
        public override string Details { get; }
    }
}
