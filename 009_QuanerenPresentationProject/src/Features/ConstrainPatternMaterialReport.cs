/*
 * Builds the undo/redo report for a material constraint change. It records the affected patterns
 * as its items, and its details either name the new material or say the constraint was removed.
 */
using System.Collections.Generic;

using Quaneren.Core;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternMaterialReport : OperationReport
    {
        public ConstrainPatternMaterialReport(IReadOnlyCollection<Pattern> patterns, MaterialTemplate template)
            : base(null, null)
        {
            SetItems(patterns);

            // With a template, the header has two lines, for example "ID: M1" then "Name: Steel".
            // A null template produces "Constraint removed." instead.
            string templateString = template != null ? $"ID: {template.MaterialId}\nName: {template.FriendlyName}" : "Constraint removed.";

            Details = ReportHelpers.BuildPatternIdentificationList(templateString, patterns);
        }

        public override string Title => GetTitle(Resources.ConstrainPatternToMaterial,
            Resources.ConstrainPatternsToMaterial);

        public override string Description => Resources.PatternsWereConstrained;

        public override string ImageName => "MaterialLibrary";

        public override string Details { get; }
    }
}
