/*
 * Creates the undo-history entry for a scaling, giving the base null for both delegates. It keeps
 * the old entities as items and puts the scaling mode and both factors in Details.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class ScaleToolReport : OperationReport
    {
        public ScaleToolReport(ReadOnlyCollection<Entity> oldEntities, ReadOnlyCollection<Entity> newEntities,
            bool isRelativeScaling, double factorX, double factorY) : base(null, null)
        {
            SetItems(oldEntities);

            // Factors use three decimals on separate lines, so 1.5 and 2 print as 1.500 and 2.000.
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                $"IsRelativeScaling: {isRelativeScaling}\nFactorX: {factorX:F3}\nFactorY: {factorY:F3}",
                oldEntities, newEntities);
        }

        public override string Title => GetTitle(Resources.ScaleElementUndoTitle, Resources.ScaleElementsUndoTitle);
        public override string Description => Resources.ScaleElementsUndoDescription;
        public override string ImageName => "Scale";
        public override string Details { get; }
    }
}
