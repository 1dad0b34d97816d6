/*
 * Records the addition of one notch to an entity for the undo history. The notch's full
 * description is built into Details once, at construction, under fixed title, description and
 * image name.
 */
#region Using Directives

using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

#endregion

namespace Quaneren.Presentation.Pattern.Features.Tools
{
    public class AddNotchReport : OperationReport
    {
        #region Constructors

        public AddNotchReport(Entity entity, Notch notch) : base(null, null)
        {
            // Every notch and position field gets its own "\n"-separated line. Width, depth and
            // distance are rounded to three decimals in the current culture, so a width of 3.17
            // shows "Width: 3.170".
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

        public override string Title => Resources.AddNotchUndoTitle;
        public override string Description => Resources.AddNotchUndoDescription;
        public override string ImageName => "Notch";
        public override string Details { get; }

        #endregion
    }
}
