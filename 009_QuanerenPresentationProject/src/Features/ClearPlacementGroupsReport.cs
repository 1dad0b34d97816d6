/*
 * Builds the undo/redo report for removing patterns from their placement groups, with a fixed
 * description and a details list that identifies each affected pattern.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ClearPlacementGroupsReport : OperationReport
    {
        public ClearPlacementGroupsReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns)
        {
            SetItems(patterns);
            // An empty header is passed, so the details carry only the pattern identifications.
            Details = ReportHelpers.BuildPatternIdentificationList("", patterns);
        }

        public override string Title => GetTitle(Resources.UngroupPattern, Resources.UngroupPatterns);

        public override string Description => Resources.PlacementGroupRemoved;

        public override string ImageName => "Ungroup";

        public override string Details { get; }
    }
}
