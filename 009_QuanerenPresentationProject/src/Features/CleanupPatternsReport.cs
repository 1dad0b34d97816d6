/*
 * Describes a pattern optimization for the undo/redo history. Its items are the original patterns,
 * and its details identify each old pattern alongside its new one. The title is chosen by GetTitle
 * from the singular and plural resources.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections.ObjectModel;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class CleanupPatternsReport :OperationReport
    {
        public CleanupPatternsReport(ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns)
        {
            SetItems(oldPatterns);
            Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, oldPatterns, newPatterns);
        }

        public override string Title => GetTitle(Project.Properties.Resources.OptimizePattern, Project.Properties.Resources.OptimizePatterns);
        public override string Description => Project.Properties.Resources.PatternsOptimized;
        public override string ImageName => "CutSpeedOptimize";
        public override string Details { get; }
    }
}
