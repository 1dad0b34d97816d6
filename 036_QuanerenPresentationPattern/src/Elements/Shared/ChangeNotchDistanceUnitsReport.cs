namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing a notch distance units.
    /// </summary>
    public class ChangeNotchDistanceUnitsReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeNotchDistanceUnitsReport" /> class.
        /// </summary>
        /// <param name="entity">The entity that the notch was updated on.</param>
        /// <param name="notches">The notches that were updated.</param>
        public ChangeNotchDistanceUnitsReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // The notches listed are those passed in, so the report shows each notch's state after
            // the distance units change, not a before and after.
            Details = ChangeNotchReportHelpers.GetDetails(entity, notches);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeNotchDistanceUnitsUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeNotchDistanceUnitsUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Notch";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
