namespace Quaneren.Presentation.Pattern.Actions
{
    using System.Collections.Generic;
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;
    using Properties;

    /// <inheritdoc />
    public sealed class InvertEntitySelectionReport : OperationReport
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvertEntitySelectionReport"/> class.
        /// </summary>
        /// <param name="entities">The collection of entities.</param>
        public InvertEntitySelectionReport(IEnumerable<Entity> entities) : base(null, null)
        {
            // The details list the entities whose selection was inverted, with no prefix text.
            Details = EntityReportHelpers.BuildEntityIdentificationList("", entities);
        }

        /// <inheritdoc />
        public override string Title => Resources.InvertEntitySelectionReportTitle;

        /// <inheritdoc />
        public override string Description => Resources.InvertEntitySelectionReportDescription;

        /// <inheritdoc />
        public override string ImageName => "InvertSelection";

        /// <inheritdoc />
        public override string Details { get; }

        /// <inheritdoc />
        public override bool IsDataModelChanged { get; } = false;
    }
}
