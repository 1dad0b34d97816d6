namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Linq;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Anchors;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when adding an anchor to an entity.
    /// </summary>
    public class AddAnchorReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AddAnchorReport" /> class.
        /// </summary>
        /// <param name="oldEntity">The entity before the anchor was added.</param>
        /// <param name="newEntity">The entity after the anchor is added.</param>
        public AddAnchorReport(Entity oldEntity, Entity newEntity) : base(null, null)
        {
            // The anchor is read from newEntity, the state after the add. Throws if the entity is
            // not a ContinuousEntity or has no anchor.
            var anchor = ((ContinuousEntity)newEntity).DynamicEntities.First(de => de is Anchor) as Anchor;
            var anchorStringBuilder =
                $"{nameof(anchor.EntityType)}: {anchor.EntityType}\n" +
                $"Layer: \"{anchor.Layer.Name}\", {anchor.Layer.Id}\n" +
                $"{nameof(anchor.Count)}: {anchor.Count}\n" +
                $"{nameof(anchor.Length)}: {anchor.Length}\n" +
                $"{nameof(anchor.Radius)}: {anchor.Radius}\n" +
                $"{nameof(anchor.DistanceFromStart)}: {anchor.DistanceFromStart}\n" +
                $"{nameof(anchor.DistanceFromEnd)}: {anchor.DistanceFromEnd}";

            // The anchor details head a list of the entity before and after the add.
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                anchorStringBuilder,
                new[] { oldEntity },
                new[] { newEntity });
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.AddAnchorUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.AddAnchorUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Anchor";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
