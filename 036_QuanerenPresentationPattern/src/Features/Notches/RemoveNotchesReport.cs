/*
 * Builds undo-history text for removing notches, with three constructors: named notches on one
 * entity, a removal count for one entity, and all notches removed from several entities. Each
 * constructor sets its own title and description, and only the named-notch case uses the
 * multiple-notch resources. Each one passes a summary text and its entities to
 * EntityReportHelpers.BuildEntityIdentificationList to produce Details.
 */
#region Using Directives

using System.Collections.Generic;
using System.Text;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

#endregion

namespace Quaneren.Presentation.Pattern.Features.Notches
{
    public class RemoveNotchesReport : OperationReport
    {
        #region Constructors

        /// <summary>
        /// Writes one line per notch with its distance to three decimals, its placement and its
        /// style; when no notches are passed, the summary is empty.
        /// </summary>
        public RemoveNotchesReport(ContinuousEntity entity, params Notch[] notches) : base(null, null)
        {
            var notchDetails = new StringBuilder();
            foreach (var notch in notches)
            {
                notchDetails.AppendLine(
                    $"Position: {notch.Position.Distance:F3} - {notch.Position.Placement}, Style: {notch.Style}");
            }

            Title = Resources.RemoveMultipleNotchesUndoTitle;
            Description = Resources.RemoveMultipleNotchesUndoDescription;

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                notchDetails.ToString(),
                new[] { entity }
            );
        }

        /// <summary>
        /// Only the number is reported, so 4 gives "Notches Removed: 4".
        /// </summary>
        public RemoveNotchesReport(ContinuousEntity entity, int notchCount) : base(null, null)
        {
            Title = Resources.RemoveAllNotchesUndoTitle;
            Description = Resources.RemoveAllNotchesUndoDescription;

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                $"Notches Removed: {notchCount}",
                new[] { entity }
            );
        }

        /// <summary>
        /// For a list of entities the summary is a fixed sentence with no count.
        /// </summary>
        public RemoveNotchesReport(IReadOnlyList<ContinuousEntity> entities) : base(null, null)
        {
            Title = Resources.RemoveAllNotchesUndoTitle;
            Description = Resources.RemoveAllNotchesUndoDescription;

            Details = EntityReportHelpers.BuildEntityIdentificationList(
                "All notches removed.",
                entities
            );
        }

        #endregion

        #region Properties

        public override string Title { get; }
        public override string Description { get; }
        /// <summary>
        /// The image name is the same for all three constructors.
        /// </summary>
        public override string ImageName => "Delete";
        public override string Details { get; }

        #endregion
    }
}
