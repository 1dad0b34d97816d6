namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Plotting;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when changing the plotting tool for an entity.
    /// </summary>
    public class ChangeSeamPlottingToolReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeSeamPlottingToolReport" /> class.
        /// </summary>
        /// <param name="entity">The seam that was updated.</param>
        /// <param name="tool">The tool that was set to the seam.</param>
        public ChangeSeamPlottingToolReport(Entity entity, Tool tool) : base(null, null)
        {
            // tool.Name is read with no check, so a null tool throws when the report is built.
            Details = EntityReportHelpers.BuildEntityIdentificationList("Tool Name: " + tool.Name, new[] { entity });
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChangeSeamPlottingToolReport" /> class.
        /// </summary>
        /// <param name="oldEntities">The seams with their old tools set.</param>
        /// <param name="newEntities">The seams with their new tools set.</param>
        /// <param name="tool">The tool that was set to the seam.</param>
        public ChangeSeamPlottingToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, Tool tool) : base(null, null)
        {
            // Old and new entities are passed separately so the helper can list both states; the
            // tool name heads the list.
            Details = EntityReportHelpers.BuildEntityIdentificationList("Tool Name: " + tool.Name, oldEntities, newEntities);
        }

        /// <inheritdoc />
        public override string Title => Properties.Resources.ChangeSeamPlottingToolUndoTitle;

        /// <inheritdoc />
        public override string Description => Properties.Resources.ChangeSeamPlottingToolUndoDescription;

        /// <inheritdoc />
        public override string ImageName => "Seams";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
