/*
 * Reads and sets the material constraint shared by a group of patterns. GetConstraint asks
 * ConstrainHelper whether every pattern has the same material id. If so, it looks that id up among
 * the project's material templates. SetConstraint rebuilds each pattern's constraint container
 * with the chosen template's id through ConstrainHelper and a report, then by default has
 * EnforcePatternMaterialHelper show misplaced copies.
 */
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternMaterial : Feature
    {
        public ConstrainPatternMaterial(IEditor editor)
            : base(editor)
        {
        }

        public MaterialTemplate GetConstraint(IEnumerable<Pattern> patterns)
        {
            ConstrainHelper helper = new ConstrainHelper(Editor);

            string materialId;

            bool patternsAreDifferent = !helper.GetCommonConstraint(
                patterns,
                (container, cons) => container.MaterialId.MaterialId == cons.MaterialId.MaterialId,
                container => container.MaterialId.MaterialId,
                out materialId);

            // When the patterns disagree, the result is null, the same result as when no project
            // template matches the common id.
            if (patternsAreDifferent)
            {
                return null;
            }

            return ProjectDefinition.Project.Materials.Templates.FirstOrDefault(t => t.MaterialId == materialId);
        }

        private static PatternConstraintContainer WithConstraint(PatternConstraintContainer container,
            MaterialTemplate template)
        {
            // A null template becomes an empty material id, which is how the constraint is
            // cleared. The existing constraint type is carried over unchanged.
            MaterialIdConstraint materialIdConstraint = new MaterialIdConstraint(template == null ? "" : template.MaterialId,
                container.MaterialId.ConstraintType);

            // The new constraint goes in the material-id position of With, and the other positions
            // are passed as null.
            return container.With(null, null, materialIdConstraint, null);
        }

        public void SetConstraint(IReadOnlyList<Pattern> patterns, MaterialTemplate template, bool checkCopies = true)
        {
            // While this feature or the nest editor is busy, the call returns without constraining
            // anything or creating a report.
            if (IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            ConstrainHelper helper = new ConstrainHelper(Editor);
            ConstrainPatternMaterialReport report = new ConstrainPatternMaterialReport(patterns, template);
            helper.ConstrainPatterns(patterns, c => WithConstraint(c, template), report);

            // checkCopies defaults to true. Passing false skips the misplaced-copy check after the
            // constraint is applied.
            if (!checkCopies)
            {
                return;
            }
            EnforcePatternMaterialHelper.ShowMisplacedCopies(ProjectDefinition.Project, patterns);
        }
    }
}
