namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;

    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing the width of a seam.
    /// </summary>
    public class ChangeSeamWidthReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeSeamWidthReport" /> class.
        /// </summary>
        /// <param name="entity">The seam that was updated.</param>
        /// <param name="width">The width of the seam.</param>
        public ChangeSeamWidthReport(Entity entity, double width) : base(null, null)
        {
            // Width is written with three decimals, so 0.25 shows as "Width: 0.250".
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Width: {width:F3}", new[] { entity });
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeSeamWidthReport"/> class.
        /// </summary>
        /// <param name="oldEntities">The seams that were updated with their old widths.</param>
        /// <param name="newEntities">The seams that were updated with their new widths.</param>
        /// <param name="width">The updated width.</param>
        public ChangeSeamWidthReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, double width) : base(null, null)
        {
            // A single width heads the list, so every seam in the group is reported with the same
            // new value.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Width: {width:F3}", oldEntities, newEntities);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeSeamWidthUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeSeamWidthUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Seams";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
