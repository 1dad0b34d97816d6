/*
 * Produces the undo/redo report for preparing patterns for templates. The constructor hands the
 * old patterns to SetItems and writes one Details entry per old pattern, followed by one per new
 * pattern. The overridden properties return resource text and the "Templates" image name.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;
using System.Collections.ObjectModel;
using System.Text;
using Quaneren.Core;

namespace Quaneren.PatternSmith.Plugins
{
    public class PrepareTemplatePatternsReport : OperationReport
    {
        public PrepareTemplatePatternsReport(ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns)
            : base(null, null)
        {
            SetItems(oldPatterns);

            var resultBuilder = new StringBuilder();
            foreach (var pattern in oldPatterns)
            {
                // Ids are upper-cased before printing. The embedded "\n" combined with AppendLine
                // ends each entry with an empty line, so two empty collections yield an empty
                // Details string.
                resultBuilder.AppendLine("Old Pattern: " + pattern.PersistentId.ToString().ToUpper() + ": \"" + pattern.Name + "\"\n");
            }
            foreach (var pattern in newPatterns)
            {
                resultBuilder.AppendLine("New Pattern: " + pattern.PersistentId.ToString().ToUpper() + ": \"" + pattern.Name + "\"\n");
            }

            this.Details = resultBuilder.ToString();
        }

        public override string Title
        {
            get
            {
                return GetTitle(Resources.PrepareTemplatePattern, Resources.PrepareTemplatePatterns);
            }
        }

        public override string Description
        {
            get
            {
                return Resources.PatternsPreparedForTemplates;
            }
        }

        public override string ImageName
        {
            get
            {
                return "Templates";
            }
        }

        public override string Details { get; }
    }
}
