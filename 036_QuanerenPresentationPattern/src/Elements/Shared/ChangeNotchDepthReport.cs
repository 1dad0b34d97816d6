namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing a notch depth.
    /// </summary>
    public class ChangeNotchDepthReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeNotchDepthReport" /> class.
        /// </summary>
        /// <param name="entity">The entity that the notch was updated on.</param>
        /// <param name="notches">The notches that were updated.</param>
        public ChangeNotchDepthReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // Only the states of the given notches are written; the earlier depth does not appear
            // in the details.
            Details = ChangeNotchReportHelpers.GetDetails(entity, notches);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeNotchDepthUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeNotchDepthUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Notch";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
