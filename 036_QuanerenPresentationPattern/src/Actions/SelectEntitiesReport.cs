/*
 * Describes a selection change as an undo/redo operation report: a title, a description, a
 * "Selector" image and details that identify the selected entities. It never marks the data model
 * as changed. WithDetails builds a new report for another entity collection and keeps the title
 * and description.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectEntitiesReport : OperationReport
    {
        /// <summary>
        /// Title picks the single or plural resource string through GetTitle, which runs after
        /// SetItems has stored the entities.
        /// </summary>
        public SelectEntitiesReport(IReadOnlyCollection<Entity> entities)
        {
            SetItems(entities);

            Title = GetTitle(Resources.SelectElementUndoTitle, Resources.SelectElementsUndoTitle);
            Description = Resources.SelectElementsUndoDescription;
            Details = EntityReportHelpers.BuildEntityIdentificationList("", entities);
        }

        /// <summary>
        /// Used by WithDetails: the title and description are taken as given, and SetItems is not
        /// called.
        /// </summary>
        public SelectEntitiesReport(string title, string description, IReadOnlyCollection<Entity> entities)
        {
            Title = title;
            Description = description;
            Details = EntityReportHelpers.BuildEntityIdentificationList("", entities);
        }

        /// <summary>
        /// Same as the first constructor, but the caller supplies the single and plural titles and
        /// the description instead of the resource strings.
        /// </summary>
        public SelectEntitiesReport(string singleTitle, string multipleTitle, string description, IReadOnlyCollection<Entity> entities)
        {
            SetItems(entities);

            Title = GetTitle(singleTitle, multipleTitle);
            Description = description;
            Details = EntityReportHelpers.BuildEntityIdentificationList("", entities);
        }

        public override string Title { get; }
        public override string Description { get; }
        public override string ImageName => "Selector";
        public override string Details { get; }
        public override bool IsDataModelChanged => false;

        /// <summary>
        /// Any details that are not an entity collection, including null, return this same report
        /// unchanged.
        /// </summary>
        public override OperationReport WithDetails(object details)
        {
            return details is IReadOnlyCollection<Entity> entities
                ? new SelectEntitiesReport(Title, Description, entities)
                : this;
        }
    }
}
