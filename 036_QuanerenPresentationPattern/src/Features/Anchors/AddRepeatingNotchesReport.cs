/*
 * Builds undo-history text for adding a run of notches to one entity. The first notch's style,
 * size, placement, side, execution style and layer appear once, followed by one distance line per
 * notch. Title, description and image name are fixed.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

#endregion

namespace Quaneren.Presentation.Pattern.Features.Anchors
{
    public class AddRepeatingNotchesReport : OperationReport
    {
        #region Constructors

        public AddRepeatingNotchesReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // The sequence is indexed and then looped over, so it is turned into a list once, or
            // reused as is when it already implements IList.
            var notchesList = notches as IList<Notch> ?? notches.ToList();

            // At least one notch is required: an empty sequence makes this index throw
            // ArgumentOutOfRangeException.
            var newItem = notchesList[0];

            var reportMessage =
                $"Entity (PID): {entity.PersistentId}\n" +
                $"Style: {newItem.Style}\n" +
                $"Width: {newItem.Width:F3}\n" +
                $"Depth: {newItem.Depth:F3}\n" +
                $"Placement: {newItem.Position.Placement}\n" +
                $"Distance Units: {newItem.Position.DistanceUnits}\n" +
                $"Side: {newItem.Position.Side}\n" +
                $"ExecutionStyle: {newItem.ExecutionStyle}\n" +
                $"Layer: {newItem.Layer.Name}, {newItem.Layer.Id}\n\n";

            var messageBuilder = new StringBuilder();
            foreach (var notch in notchesList)
            {
                // Each notch adds only its distance, with three decimals in the current culture:
                // distances 10 and 20.5 give "Distance: 10.000" and "Distance: 20.500".
                messageBuilder.AppendLine($"Distance: {notch.Position.Distance:F3}");
            }

            Details = reportMessage + messageBuilder;
        }

        #endregion

        #region Properties

        public override string Title => Resources.AddRepeatingNotchesUndoTitle;
        public override string Description => Resources.AddRepeatingNotchesUndoDescription;
        public override string ImageName => "NotchMultiple";
        public override string Details { get; }

        #endregion
    }
}
