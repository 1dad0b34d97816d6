namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing the end style of a seam.
    /// </summary>
    public class ChangeSeamEndStyleReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeSeamEndStyleReport" /> class.
        /// </summary>
        /// <param name="entity">The seam that was updated.</param>
        /// <param name="seamStyle">The style applied to the seam.</param>
        public ChangeSeamEndStyleReport(Entity entity, SeamStyle seamStyle) : base(null, null)
        {
            // The entity is wrapped in a one-item array because the helper takes a sequence.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Style: {seamStyle}", new[] { entity });
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeSeamEndStyleUndoHeader;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeSeamEndStyleUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Seams";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
