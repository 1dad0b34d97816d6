namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing a notch side.
    /// </summary>
    public class ChangeNotchSideReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeNotchSideReport" /> class.
        /// </summary>
        /// <param name="entity">The entity that the notch was updated on.</param>
        /// <param name="notches">The notches that were updated.</param>
        public ChangeNotchSideReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // The same helper builds every notch report, so all of them list every notch property,
            // not just the side.
            Details = ChangeNotchReportHelpers.GetDetails(entity, notches);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeNotchSideUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeNotchSideUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Notch";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
