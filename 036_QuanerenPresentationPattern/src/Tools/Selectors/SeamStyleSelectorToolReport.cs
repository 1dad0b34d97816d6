/*
 * Undo/redo report for a seam style change: it records the chosen style together with
 * identification of the entities before and after the change, and supplies a resource-based title,
 * description and image name.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Selectors
{
    public class SeamStyleSelectorToolReport : OperationReport
    {
        public SeamStyleSelectorToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, SeamStyle seamStyle)
            : base(null, null)
        {
            // The label comes from the parameter name, so a style renders as "seamStyle: "
            // followed by the style's text, ahead of the old and new entity lists.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"{nameof(seamStyle)}: {seamStyle}", oldEntities, newEntities, null, null);
        }

        #region Properties

        public override string Title => Resources.ChangeSeamStyleUndoTitle;

        public override string Description => Resources.ChangeSeamStyleUndoDescription;

        public override string ImageName => "SeamSelector";

        public override string Details { get; }

        #endregion
    }
}
