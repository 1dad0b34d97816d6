/*
 * Builds the undo/redo report for removing a notch from an entity, with a title and description
 * from resources, a delete icon, and a details text describing the notch.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    public class RemoveNotchReport : OperationReport
    {
        public RemoveNotchReport(Entity entity, Notch notch)
        {
            // The details are built once here as one string, so later changes to the notch do not
            // show in the report. Numbers use F3, so a width of 2.5 prints as 2.500, and fields
            // are separated by \n.
            Details = $"Entity (PID): {entity.PersistentId}\n" +
                      $"Style: {notch.Style}\n" +
                      $"Width: {notch.Width:F3}\n" +
                      $"Depth: {notch.Depth:F3}\n" +
                      $"Distance: {notch.Position.Distance:F3}\n" +
                      $"Distance Units: {notch.Position.DistanceUnits}\n" +
                      $"Placement: {notch.Position.Placement}\n" +
                      $"Side: {notch.Position.Side}\n" +
                      $"ExecutionStyle: {notch.ExecutionStyle}\n" +
                      $"Layer: {notch.Layer.Name}, {notch.Layer.Id}";
        }

        public override string Title => Resources.RemoveNotchUndoTitle;
        public override string Description => Resources.RemoveNotchUndoDescription;
        public override string ImageName => "Delete";
        public override string Details { get; }
    }
}
