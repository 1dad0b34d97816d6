namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;
    using System.Linq;

    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    ///     Report to reflect the change(s) made when excluding entities from a perimeter.
    /// </summary>
    public class ExcludeEntitiesFromPerimeterReport : OperationReport
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ExcludeEntitiesFromPerimeterReport" /> class.
        /// </summary>
        /// <param name="entities">The entities that will have their ExcludeFromPerimeter property changed.</param>
        /// <param name="excludeFromPerimeter">The new value of the property on the given entities.</param>
        public ExcludeEntitiesFromPerimeterReport(IReadOnlyCollection<Entity> entities, bool excludeFromPerimeter) : base(null, null)
        {
            // SetItems runs before GetTitle, which suggests the title choice depends on the item
            // count.
            SetItems(entities);

            // GetTitle is given a singular and a plural resource, one pair for exclude and one for
            // include.
            Title = excludeFromPerimeter
                        ? GetTitle(Properties.Resources.ExcludeElementFromPerimeterUndoTitle, Properties.Resources.ExcludeElementsFromPerimeterUndoTitle)
                        : GetTitle(Properties.Resources.IncludeElementInPerimeterUndoTitle, Properties.Resources.IncludeElementsInPerimeterUndoTitle);

            // The description is always the plural wording, whatever the count.
            Description = excludeFromPerimeter
                              ? Properties.Resources.ExcludeElementsFromPerimeterUndoDescription
                              : Properties.Resources.IncludeElementsInPerimeterUndoDescription;

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                $"ExcludeFromPerimeter: {excludeFromPerimeter}",
                entities);
        }

        /// <inheritdoc />
        public override string Title { get; }

        /// <inheritdoc />
        public override string Description { get; }

        /// <inheritdoc />
        public override string ImageName => "PerimeterElements";

        /// <inheritdoc />
        public override string Details { get; }
    }
}
