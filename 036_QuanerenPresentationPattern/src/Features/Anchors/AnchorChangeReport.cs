/*
 * Describes an anchor change on one entity for the undo history. Details lists the entity's
 * persistent ID and the anchor's type, length, radius, count and distances from start and end,
 * under a fixed title, description and image name.
 */
#region Using Directives

using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

#endregion

namespace Quaneren.Presentation.Pattern.Features.Anchors
{
    public class AnchorChangeReport : OperationReport
    {
        #region Constructors

        public AnchorChangeReport(Entity entity, Anchor anchor) : base(null, null)
        {
            // Lengths print with three decimals in the current culture, so a radius of 2.5 gives
            // "Radius: 2.500"; Count prints unformatted, and the text has no trailing newline.
            var reportMessage =
                $"Entity (PID): {entity.PersistentId}\n" +
                $"Anchor Style: {anchor.EntityType}\n" +
                $"Length: {anchor.Length:F3}\n" +
                $"Radius: {anchor.Radius:F3}\n" +
                $"Count: {anchor.Count}\n" +
                $"Distance From Start: {anchor.DistanceFromStart:F3}\n" +
                $"Distance From End: {anchor.DistanceFromEnd:F3}";

            Details = reportMessage;
        }

        #endregion

        #region Properties

        public override string Title => Resources.ChangeElementAnchorUndoTitle;
        public override string Description => Resources.ChangeElementAnchorUndoDescription;
        public override string ImageName => "Anchor";
        public override string Details { get; }

        #endregion
    }
}
