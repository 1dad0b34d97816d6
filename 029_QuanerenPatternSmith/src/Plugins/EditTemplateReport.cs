/*
 * Builds the undo/redo operation report for a template edit. The constructor passes the old
 * patterns to SetItems and writes one Details entry per old pattern, then one per new pattern.
 * Title, Description and ImageName return resource text and the "Templates" image name.
 */
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections.ObjectModel;
using System.Text;
using Quaneren.Core;

namespace Quaneren.PatternSmith.Plugins
{
    public class EditTemplateReport : OperationReport
    {
        public EditTemplateReport(ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns)
            : base(null, null)
        {
            SetItems(oldPatterns);

            var resultBuilder = new StringBuilder();
            foreach (var pattern in oldPatterns)
            {
                // Each entry reads Old Pattern: <upper-cased id>: "<name>". The embedded "\n" plus
                // AppendLine's own line break leave a blank line after each entry, and all old
                // entries come before any new ones.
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
                return GetTitle(
                    Quaneren.Presentation.Project.Properties.Resources.EditPattern, 
                    Quaneren.Presentation.Project.Properties.Resources.EditPatterns);
            }
        }

        public override string Description
        {
            get
            {
                return Quaneren.Presentation.Project.Properties.Resources.TemplatesModifiedPatterns;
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
