/*
 * Describes a finished arc creation as an undo/redo operation report. The constructor formats the
 * arc's center, radius, start angle and sweep angle into a text block and hands it, with the
 * entity, to the shared report helpers. Title and description come from localized resources, and
 * the image key is a fixed name.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Properties;
using System.Windows;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public class ArcCreationToolReport : OperationReport
    {
        #region ctor

        #region public ArcCreationToolReport(ArcEntity entity)

        public ArcCreationToolReport(ArcEntity entity)
            : base(null, null)
        {
            // Each value is formatted with three decimals in the current culture, so a radius of
            // 2.5 shows as "Radius: 2.500". The four lines are joined first, then combined with
            // the identification of the single created entity.
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                EntityReportHelpers.BuildLineSeparatedAggregate(
                    $"Center: {entity.Center.X:F3}, {entity.Center.Y:F3}",
                    $"Radius: {entity.Radius:F3}",
                    $"StartAngle: {entity.StartAngle:F3}",
                    $"SweepAngle: {entity.SweepAngle:F3}"
                ),
                new[] { entity });
        }

        #endregion

        #endregion

        #region Overrides

        #region -- Title --

        /// <summary>Gets a human readable title of this operation.</summary>
        /// <value>The human readable title of this operation.</value>
        public override string Title => Quaneren.Presentation.Pattern.Properties.Resources.ArcCreationToolUndoTitle;

        #endregion

        #region -- Description --

        /// <summary>Gets the description of the operation.</summary>
        /// <value>Description of the operation.</value>
        public override string Description => Quaneren.Presentation.Pattern.Properties.Resources.ArcCreationToolUndoDescription;

        #endregion

        #region -- ImageName --

        /// <summary>
        /// Fixed key, not localized, unlike Title and Description.
        /// </summary>
        public override string ImageName => "Arc";
        #endregion
        #region -- Details --

        /// <summary>Gets the operation details.</summary>
        /// <value>The operation details.</value>
        public override string Details { get; }
        #endregion
        #endregion Overrides
    }
}
