namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing a notch width.
    /// </summary>
    public class ChangeNotchWidthReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeNotchWidthReport" /> class.
        /// </summary>
        /// <param name="entity">The entity that the notch was updated on.</param>
        /// <param name="notches">The notches that were updated.</param>
        public ChangeNotchWidthReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // Details are fixed at construction, so later edits to the notches are not reflected
            // in the report.
            Details = ChangeNotchReportHelpers.GetDetails(entity, notches);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeNotchWidthUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeNotchWidthUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Notch";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
