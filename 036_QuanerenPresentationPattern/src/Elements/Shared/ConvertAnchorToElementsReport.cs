namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;
    using System.Linq;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Anchors;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when deleting an anchor and causes the creation of new elements that are
    ///     molded to the given entity.
    /// </summary>
    public class ConvertAnchorToElementsReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConvertAnchorToElementsReport" /> class.
        /// </summary>
        /// <param name="entity">The entity that was updated.</param>
        /// <param name="newEntities"> The new entities created by the conversion. The first item is the masked entity, the rest are the primitives.</param>
        public ConvertAnchorToElementsReport(Entity entity, IEnumerable<Entity> newEntities) : base(null, null)
        {
            // Expects a ContinuousEntity that holds at least one Anchor; otherwise the cast or
            // First throws. Only the first anchor is described.
            var anchor = ((ContinuousEntity)entity).DynamicEntities.First(de => de is Anchor) as Anchor;
            var anchorStringBuilder =
                $"{nameof(anchor.EntityType)}: {anchor.EntityType}\n" +
                $"Layer: \"{anchor.Layer.Name}\", {anchor.Layer.Id}\n" +
                $"{nameof(anchor.Count)}: {anchor.Count}\n" +
                $"{nameof(anchor.Length)}: {anchor.Length}\n" +
                $"{nameof(anchor.Radius)}: {anchor.Radius}\n" +
                $"{nameof(anchor.DistanceFromStart)}: {anchor.DistanceFromStart}\n" +
                $"{nameof(anchor.DistanceFromEnd)}: {anchor.DistanceFromEnd}";

            // The list is materialized so the sequence is enumerated once while Take and Skip each
            // read from it.
            var newEntitiesList = newEntities.ToList();
            // The first list holds the original entity and the first new entity, the masked one.
            // The second list holds the remaining primitives.
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                anchorStringBuilder,
                new[] { entity }.Concat(newEntitiesList.Take(1)))
                      + EntityReportHelpers.BuildEntityIdentificationList(
                          "Primitives:",
                          newEntitiesList.Skip(1));
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ConvertAnchorToElementsReport" /> class.
        /// </summary>
        /// <param name="entities">The entities that were updated.</param>
        public ConvertAnchorToElementsReport(IReadOnlyList<Entity> entities) : base(null, null)
        {
            // This path lists the entities with no anchor header.
            Details = EntityReportHelpers.BuildEntityIdentificationList(string.Empty, entities);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ConvertAnchorToElementsUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ConvertAnchorToElementsUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "ConvertToElement";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
