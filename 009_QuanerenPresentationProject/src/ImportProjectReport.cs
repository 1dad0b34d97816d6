/*
 * Builds the report for a pattern import. The constructor records the imported patterns and builds
 * a details list headed by the displacement with three decimals, while resource strings supply the
 * title and description.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project
{
    public class ImportProjectReport : OperationReport
    {
        public ImportProjectReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns, Point2d displacement)
        {
            SetItems(patterns);
            Details = ReportHelpers.BuildPatternIdentificationList(
                        string.Format("Displacement: {0:F3}, {1:F3}", displacement.X, displacement.Y), patterns);
        }

        /// <summary>
        /// GetTitle is given both a singular and a plural import string.
        /// </summary>
        public override string Title => GetTitle(Resources.ImportPattern, Resources.ImportPatterns);

        public override string Description => Resources.PatternsWereImported;

        public override string ImageName => @"Import";

        public override string Details { get; }
    }
}
