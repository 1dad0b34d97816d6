/*
 * Describes a paste for the undo/redo history. The pasted patterns are registered as the report's
 * items and are listed in Details under a "New patterns:" heading.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions {
    public class PastePatternsReport : OperationReport {
        public PastePatternsReport(IReadOnlyCollection<Pattern> patterns) : base() {
            SetItems(patterns);
            Details = ReportHelpers.BuildPatternIdentificationList("New patterns:", patterns);
        }
        /// <summary>
        /// Both the single-pattern and the multi-pattern title resources go to the base GetTitle to
        /// choose from.
        /// </summary>
        public override string Title => GetTitle(Resources.PastePattern, Resources.PastePatterns);
        public override string Description => Resources.PatternsWereCopied;
        public override string ImageName => "Copy";
        public override string Details { get; }
    }
}
