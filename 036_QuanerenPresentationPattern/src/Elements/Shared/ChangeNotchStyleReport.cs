namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing a notch style.
    /// </summary>
    public class ChangeNotchStyleReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeNotchStyleReport" /> class.
        /// </summary>
        /// <param name="entity">The entity that the notch was updated on.</param>
        /// <param name="notches">The notches that were updated.</param>
        public ChangeNotchStyleReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // The notches are enumerated once, here; a lazy sequence is read at this point.
            Details = ChangeNotchReportHelpers.GetDetails(entity, notches);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeNotchStyleUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeNotchStyleUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Notch";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
