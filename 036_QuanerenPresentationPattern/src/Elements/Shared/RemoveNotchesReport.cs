/*
 * Records a notch removal for undo in one of three shapes, chosen by the constructor. The two
 * remove-all forms set _isRemovingAll, which picks the fixed all-notches title and description.
 * The form given explicit notches instead stores them as items and lets GetTitle choose between
 * the single and multiple texts.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    /// <summary>
    /// Undo report for notches taken off elements: all notches of one element, all notches of
    /// several elements, or the given notches of one element.
    /// </summary>
    public class RemoveNotchesReport : OperationReport
    {
        private readonly bool _isRemovingAll;

        public RemoveNotchesReport(Entity entity) : base(null, null)
        {
            _isRemovingAll = true;
            // Only a ContinuousEntity carries dynamic notches, and any other entity passes an
            // empty sequence. This form sets no items.
            Details = ChangeNotchReportHelpers.GetDetails(entity, (entity as ContinuousEntity)?.DynamicEntities.OfType<Notch>() ?? Enumerable.Empty<Notch>());
        }

        public RemoveNotchesReport(IEnumerable<Entity> entities) : base(null, null)
        {
            _isRemovingAll = true;
            // The entities are copied into a read-only list, so later changes to the caller's
            // collection leave the report's items as they were.
            SetItems(entities.ToList().AsReadOnly());
            Details = EntityReportHelpers.BuildEntityIdentificationList(Resources.RemoveAllNotchesUndoDescription, entities);
        }

        public RemoveNotchesReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // The notches are materialised once, so the items and the details are built from the
            // same list.
            var removed = notches.ToList();
            SetItems(removed.AsReadOnly());
            Details = ChangeNotchReportHelpers.GetDetails(entity, removed);
        }

        public override string Title => _isRemovingAll
            ? Resources.RemoveAllNotchesUndoTitle
            : GetTitle(Resources.RemoveSingleNotchUndoTitle, Resources.RemoveMultipleNotchesUndoTitle);

        public override string Description => _isRemovingAll
            ? Resources.RemoveAllNotchesUndoDescription
            : GetTitle(Resources.RemoveSingleNotchUndoDescription, Resources.RemoveMultipleNotchesUndoDescription);

        public override string ImageName => "Delete";
        public override string Details { get; }
    }
}
