namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;
    using System.Linq;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Anchors;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when removing anchors from entities.
    /// </summary>
    public class RemoveAnchorReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RemoveAnchorReport" /> class.
        /// </summary>
        /// <param name="oldEntity">The entity the anchor was removed from.</param>
        /// <param name="newEntity">The entity after the anchors were removed.</param>
        public RemoveAnchorReport(Entity oldEntity, Entity newEntity) : base(null, null)
        {
            // The anchor is read from oldEntity because newEntity no longer holds it. Throws if
            // the entity is not a ContinuousEntity or has no anchor.
            var anchor = ((ContinuousEntity)oldEntity).DynamicEntities.First(de => de is Anchor) as Anchor;
            var anchorStringBuilder =
                $"{nameof(anchor.EntityType)}: {anchor.EntityType}\n" +
                $"Layer: \"{anchor.Layer.Name}\", {anchor.Layer.Id}\n" +
                $"{nameof(anchor.Count)}: {anchor.Count}\n" +
                $"{nameof(anchor.Length)}: {anchor.Length}\n" +
                $"{nameof(anchor.Radius)}: {anchor.Radius}\n" +
                $"{nameof(anchor.DistanceFromStart)}: {anchor.DistanceFromStart}\n" +
                $"{nameof(anchor.DistanceFromEnd)}: {anchor.DistanceFromEnd}";

            // Single-entity overloads are wrapped in arrays so the paired before and after form of
            // the helper can be used.
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                anchorStringBuilder,
                new[] { oldEntity },
                new[] { newEntity });
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RemoveAnchorReport" /> class.
        /// </summary>
        /// <param name="oldEntities">The entities with the anchors.</param>
        /// <param name="newEntities">The entities with anchors removed.</param>
        public RemoveAnchorReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities) : base(null, null)
        {
            // With many entities no single anchor is described, so the header is empty.
            Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, oldEntities, newEntities);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.RemoveAnchorUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.RemoveAnchorUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Delete";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
