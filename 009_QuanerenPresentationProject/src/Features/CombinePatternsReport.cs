/*
 * Describes a combine-patterns operation for the undo/redo history, with a fixed title,
 * description and image name, and a details text that identifies the patterns that were combined.
 */
using System.Collections.Generic;

using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class CombinePatternsReport : OperationReport
    {
        public CombinePatternsReport(IEnumerable<Pattern> patterns)
            : base(null, null)
        {
            // The details are built once, with an empty header, so they hold only the pattern
            // identification list. Unlike the constraint reports, no SetItems call is made.
            Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, patterns);
        }

        public override string Title => Resources.CombinePatterns;

        public override string Description => Resources.PatternsWereCombined;

        public override string ImageName => "CombineSelected";

        public override string Details { get; }
    }
}
