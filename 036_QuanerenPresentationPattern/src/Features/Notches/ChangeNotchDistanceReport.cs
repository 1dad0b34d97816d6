/*
 * Records a change to a notch's distance on one entity for the undo history. Details is built
 * once, in the constructor, from the entity's persistent ID and every notch field: style, size,
 * position, execution style, and the layer's name and id. Title and description come from the
 * notch-distance resources.
 */
#region Using Directives

using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

#endregion

namespace Quaneren.Presentation.Pattern.Features.Notches
{
    public class ChangeNotchDistanceReport : OperationReport
    {
        #region Constructors

        public ChangeNotchDistanceReport(Entity entity, Notch notch) : base(null, null)
        {
            // Width, depth and distance use three decimals in the current culture, so a distance
            // of 12.3456 reads "Distance: 12.346"; the remaining fields are formatted through
            // ToString.
            var reportMessage =
                $"Entity (PID): {entity.PersistentId}\n" +
                $"Style: {notch.Style}\n" +
                $"Width: {notch.Width:F3}\n" +
                $"Depth: {notch.Depth:F3}\n" +
                $"Distance: {notch.Position.Distance:F3}\n" +
                $"Distance Units: {notch.Position.DistanceUnits}\n" +
                $"Placement: {notch.Position.Placement}\n" +
                $"Side: {notch.Position.Side}\n" +
                $"ExecutionStyle: {notch.ExecutionStyle}\n" +
                $"Layer: {notch.Layer.Name}, {notch.Layer.Id}";

            Details = reportMessage;
        }

        #endregion

        #region Properties

        public override string Title => Resources.ChangeNotchDistanceUndoTitle;
        public override string Description => Resources.ChangeNotchDistanceUndoDescription;
        public override string ImageName => "Notch";
        public override string Details { get; }

        #endregion
    }
}
