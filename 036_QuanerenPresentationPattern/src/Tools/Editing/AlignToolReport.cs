/*
 * Undo report for an alignment. It records the original entities as its items and picks the
 * horizontal or vertical icon. Its details name the reference entity, the angle and the
 * orientation ahead of the list identifying old and new entities.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class AlignToolReport : OperationReport
    {
        public AlignToolReport(IReadOnlyCollection<Entity> oldEntities, 
            IReadOnlyCollection<Entity> newEntities, 
            Entity alignmentEntity, 
            double theta,
            bool isHorizontal)
            : base(null, null)
        {
            SetItems(oldEntities);
            ImageName = isHorizontal ? "AlignHorizontal" : "AlignVertical";

            // Theta is shown in radians with three decimals and in degrees with two; for example
            // 0.5236 gives "Theta: 0.524 (30.00°)".
            var message = $"Alignment Entity: {alignmentEntity.PersistentId}\n" +
                          $"Theta: {theta:F3} ({CallabexMath.ToDegrees(theta):F2}°)\n" +
                          $"Horizontal Alignment: {isHorizontal}";
            
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                message, 
                oldEntities, 
                newEntities);
        }
        
        /// <summary>
        /// Both the single-entity and the general undo title resources are passed to GetTitle.
        /// </summary>
        public override string Title => GetTitle(Resources.AlignToolSingleUndoTitle, Resources.AlignToolUndoTitle);
        public override string Description => Resources.AlignToolUndoDescription;
        public override string ImageName { get; }
        public override string Details { get; }
    }
}
