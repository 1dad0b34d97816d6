/*
 * Undo report for extend or trim: it keeps the original entities as its items and lists old and
 * new entities under a fixed Extend icon, with no extra message.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class ExtendTrimToolReport : OperationReport
    {
        public ExtendTrimToolReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities)
            : base(null, null)
        {
            SetItems(oldEntities);

            // No header message is passed, unlike the align and length reports, so the details
            // hold only the identification list.
            Details = EntityReportHelpers.BuildEntityIdentificationList(
                String.Empty,
                oldEntities,
                newEntities);
        }
        
        public override string Title => GetTitle(Resources.ExtendTrimElementUndoTitle, Resources.ExtendTrimElementsUndoTitle);
        public override string Description => Resources.ExtendTrimElementsUndoDescription;
        public override string ImageName => "Extend";
        public override string Details { get; }
    }
}
