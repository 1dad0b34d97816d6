/*
 * Undo/redo report for a mirror. It records the entities it acts on and a Details text giving the
 * mirror source's PersistentId and the source-to-new entity list.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class MirrorToolReport : OperationReport
    {
        public MirrorToolReport(IReadOnlyCollection<Entity> sourceEntities,
                                IReadOnlyCollection<Entity> newEntities,
                                Entity horizonEntity) : base(null, null)
        {
            // The items are the source entities: the selection when adding, or the single mirror
            // source when it is replaced.
            SetItems(sourceEntities);

            Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"Horizon Entity (PID): {horizonEntity.PersistentId}",
                EntityReportHelpers.BuildEntityIdentificationList("Mirrored Entities:", sourceEntities, newEntities));
        }

        public override string Title
        {
            // Chooses between the single and multiple undo titles, as decided by GetTitle.
            get { return GetTitle(Properties.Resources.MirrorToolSingleUndoTitle, Properties.Resources.MirrorToolUndoTitle); }
        }

        public override string Description
        {
            get { return Properties.Resources.MirrorToolUndoDescription; }
        }

        public override string ImageName
        {
            get { return nameof(Pattern.Properties.Resources.Mirror); }
        }

        /// <summary>
        /// Set once in the constructor; the value never changes afterwards.
        /// </summary>
        public override string Details { get; }
    }
}
