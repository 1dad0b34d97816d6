/*
 * Undo/redo report for importing variables. Details is built by
 * OperationReportHelper.BuildVariableList under the heading "Imported Variables" from the
 * variables passed in. Title, description and the "Import" icon name are fixed.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class ImportVariablesReport : OperationReport
    {
        public ImportVariablesReport(IEnumerable<Variable> vars) : base(null, null)
        {
            Details = OperationReportHelper.BuildVariableList("Imported Variables", vars);
        }

        public override string Title => Resources.ImportVariablesReportTitle;

        public override string Description => Resources.ImportVariablesReportDescription;

        public override string ImageName => "Import";

        public override string Details { get; }
    }
}
