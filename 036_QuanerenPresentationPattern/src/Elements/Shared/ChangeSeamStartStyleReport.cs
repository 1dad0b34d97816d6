namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing the start style of a seam.
    /// </summary>
    public class ChangeSeamStartStyleReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeSeamStartStyleReport" /> class.
        /// </summary>
        /// <param name="entity">The seam that was updated.</param>
        /// <param name="seamStyle">The style applied to the seam.</param>
        public ChangeSeamStartStyleReport(Entity entity, SeamStyle seamStyle) : base(null, null)
        {
            // The style text comes from the enum value's ToString.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Style: {seamStyle}", new[] { entity });
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeSeamStartStyleUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeSeamStartStyleUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Seams";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
