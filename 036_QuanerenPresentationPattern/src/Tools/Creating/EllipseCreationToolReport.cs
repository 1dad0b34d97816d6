/*
 * Builds the undo/redo report for a newly created ellipse in the same way as the arc report. The
 * center and the values A and B are formatted into lines, joined, and passed with the entity to
 * the identification helper. Title, description and image key are fixed for this type.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Tools.Editing;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public class EllipseCreationToolReport : OperationReport
    {
        #region ctor

        #region public EllipseCreationToolReport(EllipseEntity entity)

        public EllipseCreationToolReport(EllipseEntity entity)
            : base(null, null)
        {
            // Labels come from nameof, so they follow the property names: A = 10 produces "A:
            // 10.000", and renaming a property changes the report text.
            var notes = EntityReportHelpers.BuildLineSeparatedAggregate($"{nameof(entity.Center)}: {entity.Center.X:F3}, {entity.Center.Y:F3}",
                $"{nameof(entity.A)}: {entity.A:F3}",
                $"{nameof(entity.B)}: {entity.B:F3}"
                );
            // Details has no setter, so this constructor is the only place it is assigned.
            Details = EntityReportHelpers.BuildEntityIdentificationList(notes, new[] { entity });
        }

        #endregion
        #endregion Constructors
        #region Overrides

        #region -- Title --

        /// <summary>Gets a human readable title of this operation.</summary>
        /// <value>The human readable title of this operation.</value>
        public override string Title => Quaneren.Presentation.Pattern.Properties.Resources.EllipseCreationToolUndoTitle;

        #endregion

        #region -- Description --

        /// <summary>Gets the description of the operation.</summary>
        /// <value>Description of the operation.</value>
        public override string Description => Quaneren.Presentation.Pattern.Properties.Resources.EllipseCreationToolUndoDescription;

        #endregion

        #region -- ImageName --
        public override string ImageName => "Ellipse";
        #endregion
        #region -- Details --

        /// <summary>Gets the operation details.</summary>
        /// <value>The operation details.</value>
        public override string Details { get; }
        #endregion

        #endregion
    }
}
