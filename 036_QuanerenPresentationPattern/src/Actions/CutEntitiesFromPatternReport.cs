/*
 * Undo report for cutting entities out of a pattern. Its details name the persistent ids of the
 * old and new patterns on two lines, then identify every cut entity.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CutEntitiesFromPatternReport : OperationReport
    {
        public CutEntitiesFromPatternReport(Quaneren.Core.Pattern oldPattern, IEnumerable<Entity> entities, Quaneren.Core.Pattern newPattern)
            : base(null, null)
        {
            // Both patterns are read in the constructor, so neither argument may be null.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Old Pattern: {oldPattern.PersistentId}\n" + $"New Pattern: {newPattern.PersistentId}", entities);
        }

        public override String Title => Resources.CutElementsUndoTitle;

        public override String Description => Resources.CutElementsUndoDescription;

        public override String ImageName => "Cut";

        public override String Details { get; }
    }
}
